/*
 * Opens a modal dialog for editing a function's return object. EditValue gets IEditorService from
 * the provider, asks it for a form built from the FunctionObject and its current
 * ReturnFunctionObject, and shows that form. On OK with a result, a scalar return receiving a
 * scalar result only has its PropertyName updated. Any other case replaces function.Return with
 * the result. The value passed in is always returned, so the change lives on the FunctionObject
 * itself.
 */
using System;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Drawing.Design;
using System.ComponentModel;
using System.ComponentModel.Design;

using Telremex.Data.VSPEditor.SqlobjectXml.Controls;

namespace Telremex.Data.VSPEditor.SqlobjectXml.TypeEditors
{
    public class ReturnFuncObjectEditor : UITypeEditor
    {
        private IWindowsFormsEditorService service;

        /// <summary>
        /// A context with no instance gets no editing; any other context gets a modal dialog.
        /// </summary>
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            if (context == null || context.Instance == null)
            {
                return UITypeEditorEditStyle.None;
            }
            return UITypeEditorEditStyle.Modal;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            if (provider != null)
            {
                IEditorService editorService = provider.GetService(typeof(IEditorService)) as IEditorService;
                // The dialog opens only when the editor service exists, the instance is a
                // FunctionObject and the value is a ReturnFunctionObject; otherwise nothing
                // changes.
                if (editorService != null && context != null
                    && context.Instance is FunctionObject && value is ReturnFunctionObject)
                {
                    FunctionObject function = context.Instance as FunctionObject;
                    ReturnFunctionObject objValue = value as ReturnFunctionObject;

                    ReturnFuncObjectEditorForm form = editorService.GetReturnFuncObjectEditorForm(function, objValue);
                    // ShowDialog blocks; Cancel or a null Result leaves the function unchanged.
                    if (form.ShowDialog() == DialogResult.OK)
                    {
                        if (form.Result != null)
                        {
                            // When both are scalar, the existing return object is kept and only
                            // its PropertyName is copied over.
                            if (function.Return is ReturnScalarFunctionObject && form.Result is ReturnScalarFunctionObject)
                            {
                                ((ReturnScalarFunctionObject)function.Return).PropertyName
                                    = ((ReturnScalarFunctionObject)form.Result).PropertyName;
                            }
                            else { function.Return = form.Result; }
                        }
                    }
                }
            }
            // The value passed in is returned, not form.Result.
            return value;
        }
    }
}
