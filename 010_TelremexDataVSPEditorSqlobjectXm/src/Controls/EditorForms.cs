using System;
using System.Windows.Forms;

namespace Telremex.Data.VSPEditor.SqlobjectXml.Controls
{
    /// <summary>
    /// Base of the dialog that picks the table a reference points at (IEditorService returns it;
    /// the add-in's forms derive from it). On OK, Namespace and TypeName hold the choice.
    /// </summary>
    public class TableObjectRefEditorForm : Form
    {
        protected string _namespace = string.Empty;
        protected string _typeName = string.Empty;
        protected TableObjectReference _tableObjectReference;
        protected RelationObjectBase _relationObject;
        protected TableFunctionReference _tableFunctionReference;
        protected TableProcedureReference _tableProcedureReference;
        private TableObjectRefEditorMode _mode;

        public TableObjectRefEditorForm()
        {
        }

        public TableObjectRefEditorMode Mode
        {
            get { return _mode; }
        }

        public string Namespace
        {
            get { return _namespace; }
        }

        public string TypeName
        {
            get { return _typeName; }
        }

        public TableObjectReference TableObjectReference
        {
            get { return _tableObjectReference; }
            set
            {
                _tableObjectReference = value;
                if (value != null)
                {
                    _namespace = value.Namespace;
                    _typeName = value.TypeName;
                }
            }
        }

        public RelationObjectBase RelationObject
        {
            get { return _relationObject; }
            set
            {
                _relationObject = value;
                _mode = TableObjectRefEditorMode.Relation;
                TableObjectReference = value != null ? value.TableObjectReference : null;
            }
        }

        public TableFunctionReference TableFunctionReference
        {
            get { return _tableFunctionReference; }
            set
            {
                _tableFunctionReference = value;
                _mode = TableObjectRefEditorMode.FunctionReturn;
                TableObjectReference = value != null ? value.TableObjectReference : null;
            }
        }

        public TableProcedureReference TableProcedureReference
        {
            get { return _tableProcedureReference; }
            set
            {
                _tableProcedureReference = value;
                _mode = TableObjectRefEditorMode.ProcedureResult;
                TableObjectReference = value != null ? value.TableObjectReference : null;
            }
        }

        /// <summary>
        /// Turns the OK button on or off; the derived forms own the button.
        /// </summary>
        protected virtual void ControlEnabled(bool enabled)
        {
        }
    }

    /// <summary>
    /// Base of the dialog that picks the database object (database, schema, name) a mapped type
    /// or relation maps to. On OK, Database, Schema and EntityName hold the choice.
    /// </summary>
    public class EntityEditorForm : Form
    {
        protected string _database = string.Empty;
        protected string _schema = string.Empty;
        protected string _entityName = string.Empty;
        protected EntityEditorMode _mode;

        public EntityEditorForm()
        {
        }

        public EntityEditorMode Mode
        {
            get { return _mode; }
        }

        public string Database
        {
            get { return _database; }
        }

        public string Schema
        {
            get { return _schema; }
        }

        public string EntityName
        {
            get { return _entityName; }
        }
    }

    /// <summary>
    /// Base of the dialog that chooses a mapped function's return. On OK, Result holds it.
    /// </summary>
    public class ReturnFuncObjectEditorForm : Form
    {
        protected ReturnFunctionObject _result;

        public ReturnFuncObjectEditorForm()
        {
        }

        public ReturnFunctionObject Result
        {
            get { return _result; }
        }
    }
}
