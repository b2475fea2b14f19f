/*
 * Opens a modal dialog to create or edit the Entity that a table, function, procedure or relation
 * maps to. The dialog comes from an IEditorService that the provider supplies. If the current
 * value is already an Entity, the dialog edits it in place. Otherwise the type of the object being
 * edited picks the dialog. On OK a new Entity is filled from the dialog, assigned to that object's
 * MapTo and returned. Cancelling leaves the value unchanged.
 */
using System;
using System.Drawing.Design;
using System.ComponentModel;
using System.Windows.Forms.Design;
using System.Windows.Forms;
using Telremex.Data.VSPEditor.SqlobjectXml.Controls;
namespace Telremex.Data.VSPEditor.SqlobjectXml.TypeEditors
{
    /// <summary>
    /// Entity编辑器
    /// </summary>
    public class EntityEditor : UITypeEditor
    {
        /// <summary>
        /// Modal makes the property grid show an ellipsis button that opens the dialog. With no
        /// context it shows nothing.
        /// </summary>
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            if ((context == null))
            {
                return UITypeEditorEditStyle.None;
            }            
            return UITypeEditorEditStyle.Modal;
        }
        public override Object EditValue(ITypeDescriptorContext context, IServiceProvider provider, Object value)
        {
            if ((provider != null))
            {
                // This is the project's IEditorService, not the WinForms editor service. It
                // supplies the dialogs, and without it the value is returned untouched.
                IEditorService edSvc = provider.GetService(typeof(IEditorService)) as IEditorService;                
                if ((edSvc != null))
                {                    
                    EntityEditorForm dialog = null;                    
                    Entity entity = null;
                    // An existing Entity is changed in place, so the same reference is returned.
                    // The grid receives the same object with updated fields.
                    if (value is Entity)
                    {                        
                        entity = (Entity)value;/*11-27:如果当前值不为null，则使用当前值的INSTANCE作为其弹出窗口默认的值*/     
                        dialog = edSvc.GetEntityEditorForm(entity);                        
                        // Database, schema and name are copied only when the dialog returns OK.
                        // Cancel leaves the entity as it was.
                        if ((dialog.ShowDialog() == DialogResult.OK))
                        {
                            entity.DatabaseID = dialog.Database;
                            entity.Schema = dialog.Schema;
                            entity.Name = dialog.EntityName;
                        }
                    }
                    else if (context.Instance is TableObject)
                    {
                        TableObject table = (TableObject)context.Instance;/*11-27:如果为表则直接开启其窗口*/        
                        // The new Entity is kept only on OK. On Cancel it is dropped and the
                        // original value is returned.
                        entity = new Entity();                        
                        dialog = edSvc.GetEntityEditorForm(table);   
                        if ((dialog.ShowDialog() == DialogResult.OK))
                        {
                            entity.DatabaseID = dialog.Database;
                            entity.Schema = dialog.Schema;
                            entity.Name = dialog.EntityName;
                            // The owner's MapTo is set as well as the returned value, so the
                            // owning object holds the mapping directly.
                            table.MapTo=entity;
                            value = entity;
                        }
                    }
                    else if (context.Instance is FunctionObject)
                    {
                        FunctionObject func = (FunctionObject)context.Instance;/*11-28:如果为函数则直接开启窗口*/        
                        entity = new Entity();                        
                        dialog = edSvc.GetEntityEditorForm(func);   
                        if ((dialog.ShowDialog() == DialogResult.OK))
                        {
                            entity.DatabaseID = dialog.Database;
                            entity.Schema = dialog.Schema;
                            entity.Name = dialog.EntityName;
                            func.MapTo = entity;
                            value = entity;
                        }
                    }
                    else if (context.Instance is ProcedureObject)
                    {
                        ProcedureObject proc = (ProcedureObject)context.Instance;/*11-28:如果为存储过程则直接开启窗口*/        
                        entity = new Entity();                        
                        dialog = edSvc.GetEntityEditorForm(proc);   
                        if ((dialog.ShowDialog() == DialogResult.OK))
                        {
                            entity.DatabaseID = dialog.Database;
                            entity.Schema = dialog.Schema;
                            entity.Name = dialog.EntityName;
                            proc.MapTo = entity;
                            value = entity;
                        }
                    }
                    else if (context.Instance is RelationObject)
                    {
                        RelationObject rel = (RelationObject)context.Instance;/*11-28:如果为关系则直接开启窗口*/        
                        entity = new Entity();                        
                        dialog = edSvc.GetEntityEditorForm(rel);   
                        if ((dialog.ShowDialog() == DialogResult.OK))
                        {
                            entity.DatabaseID = dialog.Database;
                            entity.Schema = dialog.Schema;
                            entity.Name = dialog.EntityName;
                            rel.MapTo = entity;
                            value = entity;
                        }
                    }
                }
            }
            return value;
        }
    }
}
