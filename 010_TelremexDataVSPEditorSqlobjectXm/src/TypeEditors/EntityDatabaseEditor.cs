/*
 * Lets the user pick an Entity's database from a drop-down in the property grid. The editor reuses
 * one SelectionControl across edits, clearing it each time. It binds the control to the Databases
 * collection it reaches through the entity's Table, Function or Procedure, by way of
 * ObjectGroup.Owner. It then shows the control and waits. The change handler records that a pick
 * happened and closes the drop-down, and EditValue then turns the picked item into the new value.
 * A picked Database becomes its ID, and any other item is returned as it is.
 */
using System;
using System.Windows.Forms;
using System.Drawing.Design;
using System.ComponentModel;
using System.Windows.Forms.Design;
using System.Data.SqlClient;
using Telremex.Data;
using Telremex.Data.VSPEditor.Controls.TypeEditors;
using Telremex.Data.VSPEditor.SqlobjectXml;
using Telremex.Data.VSPEditor.Controls;

namespace Telremex.Data.VSPEditor.SqlobjectXml.TypeEditors
{
    /// <summary>
    /// Database编辑器
    /// </summary>
    public class EntityDatabaseEditor : UITypeEditor
    {
        /// <summary>
        /// Kept in a field so the change handler can close the drop-down. It is refreshed on each
        /// EditValue call that has a provider, so a null provider leaves the service from an
        /// earlier call in place.
        /// </summary>
        private IWindowsFormsEditorService edSvc;
        /// <summary>
        /// True once the user has picked an item during the current edit.
        /// </summary>
        private bool selectionItemChosen;
        /// <summary>
        /// One control is created on first use and reused for every later edit through this editor
        /// instance.
        /// </summary>
        private SelectionControl selectionControl;/*11-30：使用选择控件代替原来的TreeView*/
        /// <summary>
        /// With no context the grid gets None and shows no drop-down button.
        /// </summary>
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            if ((context == null))
            {
                return UITypeEditorEditStyle.None;
            }
            return UITypeEditorEditStyle.DropDown;
        }
        /// <summary>
        /// The incoming value comes back unchanged when no editor service is available or when the
        /// user closes the drop-down without picking.
        /// </summary>
        public override Object EditValue(ITypeDescriptorContext context, IServiceProvider provider, Object value)
        {           
            if ((provider != null))
            {
                edSvc = provider.GetService(typeof(IWindowsFormsEditorService)) as IWindowsFormsEditorService;
            }            
            if ((edSvc != null))
            {
                if ((selectionControl == null))
                {
                    selectionControl = new SelectionControl();
                }
                // Removes child controls left over from the previous edit before the control is
                // bound again.
                selectionControl.Controls.Clear();/*11-30：清空控件*/
                // Only Entity instances get a list, and any other instance gets an empty
                // drop-down. Table is checked first, then Function, Procedure and Relation, and
                // the first non-null one decides.
                if (context != null && context.Instance is Entity)
                {
                    Entity entity = (Entity)context.Instance;/*11-30：如果是Entity类型的，则从Entity中提出数据库名称*/
                    if (entity.Table != null)
                    {
                        if (entity.Table.ObjectGroup != null && entity.Table.ObjectGroup.Owner != null)
                        {
                            selectionControl.Bind(entity.Table.ObjectGroup.Owner.Databases);//绑定至数据库列表
                            // The current value is preselected only when it names a database that
                            // Find locates. For example, a value that matches no database leaves
                            // nothing selected.
                            if (value is string)//如果当前值不为null，则使用前值值为选中值
                            {
                                Database database = entity.Table.ObjectGroup.Owner.Databases.Find((string)value);//在数据库集合中找到数据库
                                if (database != null)
                                {
                                    selectionControl.SelectedItem = value;
                                }
                            }
                            // The subscription is what lets a pick set the chosen flag and close
                            // the drop-down.
                            selectionControl.SelectionItemChanged += new EventHandler<SelectionItemChangedArgs>(OnSelectionControlSelectionItemChanged);//触发是的控件
                        }
                    }
                    else if (entity.Function != null)
                    {
                        if (entity.Function.ObjectGroup != null && entity.Function.ObjectGroup.Owner != null)
                        {
                            selectionControl.Bind(entity.Function.ObjectGroup.Owner.Databases);//绑定至数据库列表
                            if (value is string)//如果当前值不为null，则使用前值值为选中值
                            {
                                Database database = entity.Function.ObjectGroup.Owner.Databases.Find((string)value);//在数据库集合中找到数据库
                                if (database != null)
                                {
                                    selectionControl.SelectedItem = value;
                                }
                            }
                            selectionControl.SelectionItemChanged += new EventHandler<SelectionItemChangedArgs>(OnSelectionControlSelectionItemChanged);//触发是的控件
                        }
                    }
                    else if (entity.Procedure != null)
                    {
                        if (entity.Procedure.ObjectGroup != null && entity.Procedure.ObjectGroup.Owner != null)
                        {
                            selectionControl.Bind(entity.Procedure.ObjectGroup.Owner.Databases);//绑定至数据库列表
                            if (value is string)//如果当前值不为null，则使用前值值为选中值
                            {
                                Database database = entity.Procedure.ObjectGroup.Owner.Databases.Find((string)value);//在数据库集合中找到数据库
                                if (database != null)
                                {
                                    selectionControl.SelectedItem = value;
                                }
                            }
                            selectionControl.SelectionItemChanged += new EventHandler<SelectionItemChangedArgs>(OnSelectionControlSelectionItemChanged);//触发是的控件
                        }
                    }
                    else if (entity.Relation != null)
                    {
                        // A relation binds no database list. The current value itself is added as
                        // the only item.
                        selectionControl.Add(value);
                    }
                }                
                // Reset before showing, so a pick made in an earlier edit does not count for this
                // one.
                selectionItemChosen = false;
                // DropDownControl blocks until CloseDropDown is called or the user dismisses the
                // drop-down. The checks below therefore see the final selection.
                edSvc.DropDownControl(selectionControl);/*11-30：向属性窗口提出下拉控件*/            
                if(selectionItemChosen && selectionControl.SelectedItem is Database)
                {
                    value = ((Database)selectionControl.SelectedItem).ID;
                }
                else if(selectionItemChosen)
                {
                    value = selectionControl.SelectedItem;
                }
            }
            return value;
        }
        /// <summary>
        /// The flag is set whatever the sender is. The drop-down is closed only when the sender is
        /// a SelectionControl and a service is known.
        /// </summary>
        private void OnSelectionControlSelectionItemChanged(object sender, SelectionItemChangedArgs e)
        {
            SelectionControl control = sender as SelectionControl;
            selectionItemChosen = true;
            if (control != null && edSvc != null)
            {
                edSvc.CloseDropDown();
            }
        }
    }
}
