using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Telremex.Data.VSPEditor.Controls;
using Telremex.Data.VSPEditor.SqlobjectXml;
using Telremex.Data.VSPEditor.SqlobjectXml.Controls;

namespace Telremex.Data.VSPEditor90.Controls.TypeEditors
{
    partial class EntityEditorForm2
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Designer generated code
        private void InitializeComponent()
        {
            this.lblInfo = new System.Windows.Forms.Label();
            this.pnlDatabases = new System.Windows.Forms.Panel();
            this.cagDatabases = new SmallAccordionGroup();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnOk = new System.Windows.Forms.Button();
            this.labelLine = new System.Windows.Forms.Label();
            this.pnlDatabases.SuspendLayout();
            this.SuspendLayout();
            // 
            // lblInfo
            // 
            this.lblInfo.AutoSize = true;
            this.lblInfo.Location = new System.Drawing.Point(10, 15);
            this.lblInfo.Name = "lblInfo";
            this.lblInfo.Size = new System.Drawing.Size(159, 13);
            this.lblInfo.TabIndex = 1;
            this.lblInfo.Text = "Select an entity mapping target :";
            // 
            // pnlDatabases
            // 
            this.pnlDatabases.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.pnlDatabases.BackColor = System.Drawing.Color.White;
            this.pnlDatabases.Controls.Add(this.cagDatabases);
            this.pnlDatabases.Location = new System.Drawing.Point(10, 32);
            this.pnlDatabases.Name = "pnlDatabases";
            this.pnlDatabases.Size = new System.Drawing.Size(272, 191);
            this.pnlDatabases.TabIndex = 2;
            this.pnlDatabases.SizeChanged += new System.EventHandler(this.OnSizeChanged);
            // 
            // cagDatabases
            // 
            this.cagDatabases.BackColor = System.Drawing.Color.White;
            this.cagDatabases.Location = new System.Drawing.Point(0, 0);
            this.cagDatabases.Name = "SmallAccordionGroup";
            this.cagDatabases.Size = new System.Drawing.Size(272, 191);
            this.cagDatabases.TabIndex = 0;
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCancel.AutoEllipsis = true;
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(207, 238);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 9;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.OnCancel);
            // 
            // btnOk
            // 
            this.btnOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnOk.AutoEllipsis = true;
            this.btnOk.Enabled = false;
            this.btnOk.Location = new System.Drawing.Point(126, 238);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(75, 23);
            this.btnOk.TabIndex = 8;
            this.btnOk.Text = "OK";
            this.btnOk.UseVisualStyleBackColor = true;
            this.btnOk.Click += new System.EventHandler(this.Ok_Click);
            // 
            // labelLine
            // 
            this.labelLine.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.labelLine.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.labelLine.Location = new System.Drawing.Point(10, 230);
            this.labelLine.Name = "labelLine";
            this.labelLine.Size = new System.Drawing.Size(272, 2);
            this.labelLine.TabIndex = 10;
            this.labelLine.Text = "label5";
            // 
            // EntityEditorForm
            // 
            this.AcceptButton = this.btnOk;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(292, 273);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.labelLine);
            this.Controls.Add(this.pnlDatabases);
            this.Controls.Add(this.lblInfo);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "EntityEditorForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Entity Editor";
            this.pnlDatabases.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion

        #region Private fields
        private Label lblInfo;
        private Panel pnlDatabases;
        private SmallAccordionGroup cagDatabases;
        private Button btnCancel;
        private Button btnOk;

        private Label labelLine;
        #endregion
    }
}
