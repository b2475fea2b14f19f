/*
 * Opens a modal window for choosing the table that a relation, user relation, table function
 * reference or table procedure reference points at. GetEditStyle offers the window only for those
 * four owner types. EditValue gets the window from the IEditorService found through the provider.
 * When the user presses OK, it copies Namespace and TypeName from the window into a
 * TableObjectReference, and it returns that reference as the new property value.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;


using Telremex.Data.VSPEditor.SqlobjectXml.Controls;

namespace Telremex.Data.VSPEditor.SqlobjectXml.TypeEditors
{
    public class TableObjectReferenceEditor : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            // For any other instance, None is returned, so the grid shows no editor button.
            if (!(context.Instance is RelationObject || context.Instance is UserRelationObject || context.Instance is TableFunctionReference || context.Instance is TableProcedureReference))
            {
                return UITypeEditorEditStyle.None;
            }
            return UITypeEditorEditStyle.Modal;
        }

        /// <summary>
        /// 表項目參考物件編輯
        /// </summary>
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            // Without a provider or an IEditorService, the incoming value is returned unchanged.
            if (!(provider == null))
            {
                IEditorService editorService = provider.GetService(typeof(IEditorService)) as IEditorService;
                if (editorService != null)
                {
                    TableObjectRefEditorForm editorForm = null;
                    TableObjectReference tableObj = null;

                    // An existing reference is edited in place, and its window is built from the
                    // reference. The branches below build the window from the owner instead.
                    if (value is TableObjectReference)
                    {
                        tableObj = value as TableObjectReference;
                        editorForm = editorService.GetTableObjectRefEditorForm(tableObj);   // 顯示表項目參考物件編輯視窗
                    }
                    else if (context.Instance is RelationObject)
                    {
                        RelationObject obj = context.Instance as RelationObject;

                        // With no reference yet, a new empty one is attached to the owner before
                        // the window opens, so it stays attached even if the window is cancelled.
                        tableObj = obj.TableObjectReference = new TableObjectReference();
                        editorForm = editorService.GetTableObjectRefEditorForm(obj); // 顯示表項目參考物件編輯視窗
                    }
                    else if (context.Instance is UserRelationObject)
                    {
                        UserRelationObject obj = context.Instance as UserRelationObject;

                        tableObj = obj.TableObjectReference = new TableObjectReference();
                        editorForm = editorService.GetTableObjectRefEditorForm(obj); // 顯示表項目參考物件編輯視窗
                    }
                    else if (context.Instance is TableFunctionReference)
                    {
                        TableFunctionReference obj = context.Instance as TableFunctionReference;

                        tableObj = obj.TableObjectReference = new TableObjectReference();
                        editorForm = editorService.GetTableObjectRefEditorForm(obj); // 顯示表項目參考物件編輯視窗
                    }
                    else if (context.Instance is TableProcedureReference)
                    {
                        TableProcedureReference obj = context.Instance as TableProcedureReference;

                        tableObj = obj.TableObjectReference = new TableObjectReference();
                        editorForm = editorService.GetTableObjectRefEditorForm(obj); // 顯示表項目參考物件編輯視窗
                    }

                    // Only OK copies the chosen Namespace and TypeName. On cancel the reference
                    // keeps its former values, or stays empty if it was just created.
                    if (editorForm.ShowDialog() == DialogResult.OK)
                    {
                        tableObj.Namespace = editorForm.Namespace;
                        tableObj.TypeName = editorForm.TypeName;
                    }

                    // The reference is returned whichever way the dialog closed, so the grid
                    // stores the same object the owner now holds.
                    value = tableObj;
                }
            }
            return value;
        }
    }
}
