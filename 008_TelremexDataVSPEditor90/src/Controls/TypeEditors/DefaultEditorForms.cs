/*
 * Two fixed-size modal dialogs built in code: one edits the database, schema and name a mapped
 * object points to, the other picks the kind of a function's return. Each fills its controls from
 * the current value and lays them out at fixed pixel positions. On OK, each copies the choice into
 * fields of its base form (_database, _schema and _entityName, or _result) and closes with
 * DialogResult.OK. Cancel closes through CancelButton and leaves those fields untouched.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Telremex.Data.VSPEditor.SqlobjectXml;
using Telremex.Data.VSPEditor.SqlobjectXml.Controls;

namespace Telremex.Data.VSPEditor90.Controls.TypeEditors
{
    /// <summary>
    /// The dialog the editor service gives for a MapTo entity: the database, schema and name of the
    /// database object a table, function, procedure or relation maps to, filled from its current
    /// MapTo.
    /// </summary>
    internal class DefaultEntityEditorForm : EntityEditorForm
    {
        private readonly TextBox txtDatabase = new TextBox();
        private readonly TextBox txtSchema = new TextBox();
        private readonly TextBox txtName = new TextBox();

        /// <summary>
        /// Unlike the table, function and procedure overloads, this one and the relation overload
        /// set no _mode, so it stays as the base form leaves it.
        /// </summary>
        public DefaultEntityEditorForm(Entity entity)
        {
            InitializeComponent(entity);
        }

        public DefaultEntityEditorForm(TableObject tableObject)
        {
            _mode = EntityEditorMode.Table;
            // A null object passes a null entity, which leaves all three text boxes empty.
            InitializeComponent(tableObject != null ? tableObject.MapTo : null);
        }

        public DefaultEntityEditorForm(FunctionObject functionObject)
        {
            _mode = EntityEditorMode.Function;
            InitializeComponent(functionObject != null ? functionObject.MapTo : null);
        }

        public DefaultEntityEditorForm(ProcedureObject procedureObject)
        {
            _mode = EntityEditorMode.Procedure;
            InitializeComponent(procedureObject != null ? procedureObject.MapTo : null);
        }

        public DefaultEntityEditorForm(RelationObject relationObject)
        {
            InitializeComponent(relationObject != null ? relationObject.MapTo : null);
        }

        /// <summary>
        /// The rows stand 30 pixels apart, at tops 12, 42 and 72, with each label 3 pixels lower to
        /// line up with its text box. After the loop top is 102, so the buttons sit at 108 and the
        /// client area is 142 high.
        /// </summary>
        private void InitializeComponent(Entity entity)
        {
            if (entity != null)
            {
                txtDatabase.Text = entity.DatabaseID;
                txtSchema.Text = entity.Schema;
                txtName.Text = entity.Name;
            }

            Button btnOk = new Button();
            Button btnCancel = new Button();
            int top = 12;
            foreach (Control[] row in new Control[][] {
                new Control[] { new Label { Text = "Database:" }, txtDatabase },
                new Control[] { new Label { Text = "Schema:" }, txtSchema },
                new Control[] { new Label { Text = "Name:" }, txtName } })
            {
                row[0].SetBounds(12, top + 3, 70, 20);
                row[1].SetBounds(90, top, 230, 20);
                Controls.AddRange(row);
                top += 30;
            }
            btnOk.Text = "OK";
            btnOk.SetBounds(164, top + 6, 75, 23);
            btnOk.Click += delegate
            {
                _database = txtDatabase.Text;
                _schema = txtSchema.Text;
                _entityName = txtName.Text;
                DialogResult = DialogResult.OK;
            };
            btnCancel.Text = "Cancel";
            btnCancel.DialogResult = DialogResult.Cancel;
            btnCancel.SetBounds(245, top + 6, 75, 23);
            Controls.Add(btnOk);
            Controls.Add(btnCancel);
            AcceptButton = btnOk;
            CancelButton = btnCancel;
            ClientSize = new Size(332, top + 40);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Map To";
        }
    }

    /// <summary>
    /// The dialog the editor service gives for a function's return: a scalar property, the
    /// table's own columns, or a reference to a mapped class.
    /// </summary>
    internal class DefaultReturnFuncObjectEditorForm : ReturnFuncObjectEditorForm
    {
        private readonly RadioButton rbScalar = new RadioButton();
        private readonly RadioButton rbColumns = new RadioButton();
        private readonly RadioButton rbReference = new RadioButton();
        private readonly TextBox txtPropertyName = new TextBox();

        public DefaultReturnFuncObjectEditorForm(FunctionObject functionObject, ReturnFunctionObject result)
        {
            // tableFunction stays null unless the current return is a ReturnTableFunctionObject; a
            // newly made columns or reference return is built on it.
            ReturnTableFunction tableFunction = result is ReturnTableFunctionObject ? ((ReturnTableFunctionObject)result).TableFunction : null;

            rbScalar.Text = "Scalar value";
            rbColumns.Text = "Columns";
            rbReference.Text = "Class reference";
            // With a null result no button starts checked, and pressing OK then sets no _result
            // but still closes with OK.
            rbScalar.Checked = result is ReturnScalarFunctionObject;
            rbColumns.Checked = result is TableFunctionColumns;
            rbReference.Checked = result is TableFunctionReference;
            if (result is ReturnScalarFunctionObject)
            {
                txtPropertyName.Text = ((ReturnScalarFunctionObject)result).PropertyName;
            }
            // All three radio buttons sit directly on the form, so checking one unchecks the
            // others.
            rbScalar.SetBounds(12, 12, 150, 20);
            txtPropertyName.SetBounds(170, 12, 150, 20);
            rbColumns.SetBounds(12, 42, 150, 20);
            rbReference.SetBounds(12, 72, 150, 20);

            Button btnOk = new Button();
            Button btnCancel = new Button();
            btnOk.Text = "OK";
            btnOk.SetBounds(164, 106, 75, 23);
            btnOk.Click += delegate
            {
                // The same kind of return keeps the object it had; another kind starts a new one.
                if (rbScalar.Checked)
                {
                    // A scalar return is always made new, with the name typed in the text box,
                    // even when the current return was already scalar.
                    ReturnScalarFunctionObject scalar = new ReturnScalarFunctionObject();
                    scalar.PropertyName = txtPropertyName.Text;
                    _result = scalar;
                }
                else if (rbColumns.Checked)
                {
                    _result = result is TableFunctionColumns ? result : new TableFunctionColumns(tableFunction);
                }
                else if (rbReference.Checked)
                {
                    _result = result is TableFunctionReference ? result : new TableFunctionReference(tableFunction);
                }
                DialogResult = DialogResult.OK;
            };
            btnCancel.Text = "Cancel";
            btnCancel.DialogResult = DialogResult.Cancel;
            btnCancel.SetBounds(245, 106, 75, 23);
            Controls.AddRange(new Control[] { rbScalar, txtPropertyName, rbColumns, rbReference, btnOk, btnCancel });
            AcceptButton = btnOk;
            CancelButton = btnCancel;
            ClientSize = new Size(332, 141);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Return";
        }
    }
}
