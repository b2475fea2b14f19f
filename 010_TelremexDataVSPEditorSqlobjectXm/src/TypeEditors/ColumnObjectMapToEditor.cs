/*
 * Provides a drop-down in the property grid for choosing which source column a ColumnObject maps
 * to. EditValue gets the editor service and reuses one SelectionControl. It binds that control to
 * the column list of the ColumnObject's owner and preselects the current value when it names a
 * column in that list. It then blocks in DropDownControl until control_SelectionItemChanged closes
 * the drop-down. A newly picked Column comes back as its name, and in every other case the
 * incoming value is returned unchanged.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;

using Telremex.Data.VSPEditor.Controls.TypeEditors;

namespace Telremex.Data.VSPEditor.SqlobjectXml.TypeEditors
{
    public class ColumnObjectMapToEditor : UITypeEditor
    {
        /// <summary>
        /// Editor service from the latest EditValue call that had a provider;
        /// control_SelectionItemChanged uses it to close the drop-down. A later call with a null
        /// provider keeps the service from an earlier call.
        /// </summary>
        private IWindowsFormsEditorService service;
        /// <summary>
        /// Created on the first edit and then reused for every later edit by this editor instance.
        /// </summary>
        private SelectionControl control;

        #region Editor Methods

        /// <summary>
        /// A context with no instance gets no editing; any other context gets a drop-down.
        /// </summary>
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            if (context == null || context.Instance == null)
            {
                return UITypeEditorEditStyle.None;
            }
            return UITypeEditorEditStyle.DropDown;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            if (provider != null)
            {
                service = provider.GetService(typeof(IWindowsFormsEditorService)) as IWindowsFormsEditorService;
            }

            if (service != null)
            {
                if (control == null) { control = new SelectionControl(); }
                // Child controls are removed before each new binding so the reused control starts
                // from an empty state.
                control.Controls.Clear();

                // Only a ColumnObject instance gets a column list bound; for any other instance
                // the control is shown without new binding or subscription.
                if (context != null && context.Instance is ColumnObject)
                {
                    ColumnObject columnObject = context.Instance as ColumnObject;
                    // Owners are checked in a fixed order: table object, then table function
                    // object, then single-result object. Only the first non-null owner is tried,
                    // so a table object whose SourceTable has no Columns leaves the list unbound
                    // even if a later owner exists.
                    if (columnObject.OwnerTableObject != null)
                    {
                        if (columnObject.OwnerTableObject.SourceTable != null
                            && columnObject.OwnerTableObject.SourceTable.Columns != null)
                        {
                            control.Bind(columnObject.OwnerTableObject.SourceTable.Columns);
                            // Preselection needs a string that Find resolves to a column;
                            // SelectedItem receives that string itself, not the found Column.
                            if (value is string)
                            {
                                Column c = columnObject.OwnerTableObject.SourceTable.Columns.Find(value.ToString());
                                if (c != null) { control.SelectedItem = value; }
                            }
                            // Any selection change now closes the drop-down. The handler is added
                            // again on every call that reaches this line.
                            control.SelectionItemChanged += new EventHandler<SelectionItemChangedArgs>(control_SelectionItemChanged);
                        }
                    }
                    else if (columnObject.OwnerTableFunctionObject != null)
                    {
                        if (columnObject.OwnerTableFunctionObject.TableFunction != null && columnObject.OwnerTableFunctionObject.TableFunction.Columns != null)
                        {
                            control.Bind(columnObject.OwnerTableFunctionObject.TableFunction.Columns);
                            if (value is string)
                            {
                                Column c = columnObject.OwnerTableFunctionObject.TableFunction.Columns.Find(value.ToString());
                                if (c != null) { control.SelectedItem = value; }
                            }
                            control.SelectionItemChanged += new EventHandler<SelectionItemChangedArgs>(control_SelectionItemChanged);
                        }
                    }
                    else if (columnObject.OwnerSingleResultObject != null && columnObject.OwnerSingleResultObject.Table != null
                        && columnObject.OwnerSingleResultObject.Table.Columns != null)
                    {
                        control.Bind(columnObject.OwnerSingleResultObject.Table.Columns);
                        if (value is string)
                        {
                            Column c = columnObject.OwnerSingleResultObject.Table.Columns.Find(value.ToString());
                            if (c != null) { control.SelectedItem = value; }
                        }
                        control.SelectionItemChanged += new EventHandler<SelectionItemChangedArgs>(control_SelectionItemChanged);
                    }
                }

                // Captured after preselection so the check below can tell a real pick from the
                // preset. For example, with value "Id", SelectedItem holds the string "Id";
                // picking column Id makes it a Column object, which differs, so the result becomes
                // that column's Name.
                object initialSelection = control.SelectedItem;
                // Blocks until the drop-down closes, either through the selection handler or by
                // the user dismissing it.
                service.DropDownControl(control);

                // A newly chosen Column is stored by name; otherwise the current value is kept.
                if (control.SelectedItem is Column && control.SelectedItem != initialSelection)
                {
                    value = ((Column)control.SelectedItem).Name;
                }
            }

            // With no editor service, or no new Column picked, this is the value that was passed
            // in.
            return value;
        }

        /// <summary>
        /// Ends the blocking DropDownControl call in EditValue as soon as the control reports a new
        /// selection, so a single click both picks and commits.
        /// </summary>
        private void control_SelectionItemChanged(object sender, SelectionItemChangedArgs e)
        {
            SelectionControl control = sender as SelectionControl;
            if (control != null && service != null) { service.CloseDropDown(); }
        }

        #endregion
    }
}
