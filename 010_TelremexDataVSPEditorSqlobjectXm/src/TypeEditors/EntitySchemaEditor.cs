/*
 * Offers a drop-down of schema names for an Entity. The editor first looks up the entity's
 * database by its DatabaseID in the owner's Databases collection. For a table-backed entity the
 * names come from that database's tables. For a function-backed entity they are the distinct
 * schemas of that database's functions. The shared SelectionControl is cleared, bound, shown and
 * waited on. The change handler sets a flag and closes the drop-down, and the picked item becomes
 * the new value only if that flag was set.
 */
using System;
using System.Windows.Forms;
using System.Drawing.Design;
using System.ComponentModel;
using System.Windows.Forms.Design;
using System.Collections.Generic;
using Telremex.Data;
using Telremex.Data.VSPEditor.Controls.TypeEditors;

namespace Telremex.Data.VSPEditor.SqlobjectXml.TypeEditors
{
    /// <summary>
    /// Scheam编辑器
    /// </summary>
    public class EntitySchemaEditor : UITypeEditor
    {
        /// <summary>
        /// Stored so the change handler can close the drop-down. A null provider leaves the service
        /// from an earlier call in place.
        /// </summary>
        private IWindowsFormsEditorService typedoxSvc;
        private SelectionControl selectionControl;/*12-8：使用选择控件代替原来的TreeView*/
        /// <summary>
        /// Set when the user picks an item during the current drop-down.
        /// </summary>
        private bool selectionMade;
        /// <summary>
        /// A null context disables the drop-down button.
        /// </summary>
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            if ((context == null))
            {
                return UITypeEditorEditStyle.None;
            }
            return UITypeEditorEditStyle.DropDown;
        }
        public override Object EditValue(ITypeDescriptorContext context, IServiceProvider provider, Object value)
        {
            if ((provider != null))
            {
                typedoxSvc = provider.GetService(typeof(IWindowsFormsEditorService)) as IWindowsFormsEditorService;
            }
            if ((typedoxSvc != null))
            {
                if ((selectionControl == null))
                {
                    selectionControl = new SelectionControl();
                }
                // Clears child controls from the previous edit before the control is bound again.
                selectionControl.Controls.Clear();/*12-8：清空控件*/
                if (context != null && context.Instance is Entity)
                {
                    Entity entity = (Entity)context.Instance;/*12-8：如果是Entity类型的，则从Entity中提出数据库名称*/
                    // Only table-backed and function-backed entities get a list. Entities backed
                    // by a procedure or relation see an empty drop-down.
                    if (entity.Table != null)
                    {
                        if (entity.Table.ObjectGroup != null && entity.Table.ObjectGroup.Owner != null)
                        {
                            // The schema list depends on DatabaseID. If it matches no database,
                            // nothing is bound, so the database has to be set before the schema.
                            Database database = entity.Table.ObjectGroup.Owner.Databases.Find(entity.DatabaseID);/*12-8：从其父类中找到数据库对象*/
                            if(database!=null)
                            {
                                List<string> schemas=database.Tables.GetAllSchemaName();
                                selectionControl.Bind(schemas);
                                // The current value is preselected only when it appears in the
                                // schema list.
                                if (value is string && schemas.Contains((string)value))//如果当前值不为null，则使用前值值为选中值
                                {
                                    selectionControl.SelectedItem = value;
                                }
                                selectionControl.SelectionItemChanged += new EventHandler<SelectionItemChangedArgs>(OnSelectionControlSelectionItemChanged);//触发是的控件
                            }
                        }
                    }
                    else if (entity.Function != null && entity.Function.ObjectGroup != null && entity.Function.ObjectGroup.Owner != null)
                    {
                        Database database = entity.Function.ObjectGroup.Owner.Databases.Find(entity.DatabaseID);/*12-8：从其父类中找到数据库对象*/
                        if(database!=null)
                        {
                            // Schema names are collected from the database's functions.
                            List<string> functions = new List<string>();
                            // Builds a distinct list in first-seen order. For example, functions
                            // in schemas dbo, sales and dbo give the list dbo, sales.
                            foreach (Function function in database.Functions)
                            {
                                if (!functions.Contains(function.Schema)) { functions.Add(function.Schema); }
                            }
                            selectionControl.Bind(functions);
                            if (value is string && functions.Contains((string)value))//如果当前值不为null，则使用前值值为选中值
                            {
                                selectionControl.SelectedItem = value;
                            }
                            selectionControl.SelectionItemChanged += new EventHandler<SelectionItemChangedArgs>(OnSelectionControlSelectionItemChanged);//触发是的控件
                        }
                    }
                }
                // Reset so that a pick from an earlier drop-down does not carry over.
                selectionMade = false;
                typedoxSvc.DropDownControl(selectionControl);/*11-30：向属性窗口提出下拉控件*/            
                // Closing the drop-down without a pick keeps the original value.
                if (!selectionMade)
                {
                    return value;
                }
                // The lists bound in this editor hold schema-name strings. Those take the else
                // branch and are returned as they are.
                if(selectionControl.SelectedItem is Database)
                {
                    value = ((Database)selectionControl.SelectedItem).ID;
                }
                else
                {
                    value = selectionControl.SelectedItem;
                }
            }
            return value;
        }
        /// <summary>
        /// Unlike the database editor, the flag is set only when the sender is a SelectionControl
        /// and a service is known.
        /// </summary>
        private void OnSelectionControlSelectionItemChanged(object sender, SelectionItemChangedArgs e)
        {
            SelectionControl control = sender as SelectionControl;
            if (control != null && typedoxSvc != null)
            {
                selectionMade = true;
                typedoxSvc.CloseDropDown();
            }
        }
    }
}
