/*
 * Builds a two-column dialog in code: a read-only column listing the foreign table's columns and a
 * drop-down offering the master table's columns plus an empty choice. Rows start from the
 * relation's existing pairs. OK turns every row with a master column chosen into a new
 * ColumnObjectPairList, and ColumnPairs stays null when the dialog is cancelled.
 */
using System;
using System.Windows.Forms;

namespace Telremex.Data.VSPEditor.Controls.TypeEditors
{
    /// <summary>
    /// Pairs the columns of a user relation: for each column of the foreign table, the master
    /// table's column it refers to. On OK, ColumnPairs holds the pairs chosen.
    /// </summary>
    internal sealed class ColumnsPairEditorForm : Form
    {
        /// <summary>
        /// The empty first item of the drop-down; a row left on it gives no pair on OK.
        /// </summary>
        private const string NoColumn = "";

        private readonly SqlobjectXml.UserRelationObject _relationObject;
        private readonly System.Windows.Forms.DataGridView grdPairs;
        private SqlobjectXml.ColumnObjectPairList _columnPairs;

        public ColumnsPairEditorForm(SqlobjectXml.UserRelationObject relationObject, SqlobjectXml.TableObject foreignTable,
          SqlobjectXml.TableObject masterTable)
        {
            _relationObject = relationObject;

            DataGridViewTextBoxColumn foreignColumn = new DataGridViewTextBoxColumn();
            foreignColumn.HeaderText = foreignTable.TypeName;
            foreignColumn.ReadOnly = true;
            DataGridViewComboBoxColumn masterColumn = new DataGridViewComboBoxColumn();
            masterColumn.HeaderText = masterTable.TypeName;
            // Added first so every row has a value the drop-down can show even without a pair,
            // since a combo cell's value must be one of its column's Items.
            masterColumn.Items.Add(NoColumn);

            if (masterTable.Columns != null)
            {
                foreach (SqlobjectXml.ColumnObject column in masterTable.Columns)
                {
                    masterColumn.Items.Add(column.PropertyName);
                }
            }

            grdPairs = new System.Windows.Forms.DataGridView();
            grdPairs.Dock = DockStyle.Fill;
            grdPairs.AllowUserToAddRows = false;
            grdPairs.AllowUserToDeleteRows = false;
            grdPairs.RowHeadersVisible = false;
            grdPairs.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            grdPairs.Columns.Add(foreignColumn);
            grdPairs.Columns.Add(masterColumn);

            // Each foreign column starts with the master column it is already paired with.
            if (foreignTable.Columns != null)
            {
                foreach (SqlobjectXml.ColumnObject column in foreignTable.Columns)
                {
                    string master = NoColumn;

                    if (relationObject.ColumnPairs != null)
                    {
                        foreach (SqlobjectXml.ColumnPair pair in relationObject.ColumnPairs)
                        {
                            // Only pairs whose principal column is among the drop-down items are
                            // used, so a row is never given a value the drop-down cannot show.
                            // When several pairs name the same dependant column, the last match
                            // wins.
                            if (pair.DependantColumn == column.PropertyName && masterColumn.Items.Contains(pair.PrincipalColumn))
                            {
                                master = pair.PrincipalColumn;
                            }
                        }
                    }

                    // Cells go in column order: the foreign column name, then the chosen master
                    // column.
                    grdPairs.Rows.Add(column.PropertyName, master);
                }
            }

            Button btnOk = new Button();
            btnOk.Text = "OK";
            btnOk.Click += new EventHandler(btnOk_Click);
            Button btnCancel = new Button();
            btnCancel.Text = "Cancel";
            // Cancel closes through its DialogResult, while OK uses a handler because the pairs
            // must be built before the dialog closes.
            btnCancel.DialogResult = DialogResult.Cancel;
            FlowLayoutPanel pnlButtons = new FlowLayoutPanel();
            pnlButtons.Dock = DockStyle.Bottom;
            pnlButtons.FlowDirection = FlowDirection.RightToLeft;
            pnlButtons.Height = 35;
            // In a right-to-left flow the first control added sits rightmost, so Cancel ends up to
            // the right of OK.
            pnlButtons.Controls.Add(btnCancel);
            pnlButtons.Controls.Add(btnOk);

            // Docking lays out controls from the last added to the first, so the bottom panel
            // takes its strip first and the Fill grid gets the space above it.
            Controls.Add(grdPairs);
            Controls.Add(pnlButtons);
            AcceptButton = btnOk;
            CancelButton = btnCancel;
            ClientSize = new System.Drawing.Size(360, 260);
            MaximizeBox = false;
            MinimizeBox = false;
            ShowIcon = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Foreign and Master Columns";
        }

        /// <summary>
        /// The pairs chosen on OK (dependant: the foreign column; principal: the master column);
        /// null until then.
        /// </summary>
        public SqlobjectXml.ColumnObjectPairList ColumnPairs
        {
            get { return _columnPairs; }
        }

        private void btnOk_Click(object sender, EventArgs e)
        {
            // Built anew from the grid on each OK, so it holds only rows shown in the grid.
            _columnPairs = new SqlobjectXml.ColumnObjectPairList(_relationObject);

            foreach (DataGridViewRow row in grdPairs.Rows)
            {
                // An empty cell gives null through the as cast, so IsNullOrEmpty skips both unset
                // cells and the NoColumn choice.
                string master = row.Cells[1].Value as string;

                if (!string.IsNullOrEmpty(master))
                {
                    // The master column is passed before the foreign column name.
                    _columnPairs.Add(new SqlobjectXml.ColumnPair(_relationObject, master, (string)row.Cells[0].Value));
                }
            }

            // Setting DialogResult closes the modal dialog with OK, once ColumnPairs is ready.
            DialogResult = DialogResult.OK;
        }
    }
}
