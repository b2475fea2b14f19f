/*
 * Base collection editor that adds a read-only mode to the standard CollectionEditor. A collection
 * is editable only when both the global EditorOptions.ReadOnly switch and the instance flag are
 * off. The flag is pushed into the form through a non-public property found by reflection.
 */
namespace Telremex.Data.VSPEditor.SqlobjectXml.TypeEditors
{
    using System;
    using System.ComponentModel;
    using System.ComponentModel.Design;
    using System.Drawing.Design;
    using System.Reflection;

    public abstract class CollectionEditorBase : CollectionEditor
    {
        protected bool _readOnly;

        public CollectionEditorBase(Type type, bool readOnly) : base(type)
        {
            this._readOnly = readOnly;
        }

        protected override CollectionForm CreateCollectionForm()
        {
            // Either the global switch or the instance flag makes the form non-editable.
            bool collectionEditable = !Telremex.Data.VSPEditor.SqlobjectXml.EditorOptions.ReadOnly && !this._readOnly;
            CollectionForm form = base.CreateCollectionForm();
            Type type = typeof(CollectionForm);
            // If the non-public property is not found, the form keeps its default editability.
            PropertyInfo prop = type.GetProperty("CollectionEditable", BindingFlags.Instance | BindingFlags.NonPublic);
            if (prop != null)
            {
                prop.SetValue(form, collectionEditable, null);
            }
            return form;
        }

        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            // The global switch hides the edit button entirely. An instance-level read-only editor
            // still opens its modal form, but without editing.
            if (Telremex.Data.VSPEditor.SqlobjectXml.EditorOptions.ReadOnly)
            {
                return UITypeEditorEditStyle.None;
            }
            return UITypeEditorEditStyle.Modal;
        }
    }
}
