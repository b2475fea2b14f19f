// Stand-in for Microsoft.Data.ConnectionUI (the data connection dialog of Visual Studio), which no
// package registry serves: a small dialog to pick a data source and provider and to edit and test
// the connection string.
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Drawing;
using System.Windows.Forms;

namespace Microsoft.Data.ConnectionUI
{
	public class DataConnectionDialog : Form
	{
		private readonly List<DataSource> _dataSources = new List<DataSource>();
		private readonly ComboBox _sourceBox = new ComboBox();
		private readonly ComboBox _providerBox = new ComboBox();
		private readonly TextBox _connectionStringBox = new TextBox();
		private readonly Button _testButton = new Button();
		private readonly Button _okButton = new Button();
		private readonly Button _cancelButton = new Button();

		public DataConnectionDialog()
		{
			Text = "Add Connection";
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MinimizeBox = MaximizeBox = false;
			ClientSize = new Size(420, 170);

			_sourceBox.DropDownStyle = _providerBox.DropDownStyle = ComboBoxStyle.DropDownList;
			_sourceBox.SetBounds(10, 10, 400, 21);
			_providerBox.SetBounds(10, 40, 400, 21);
			_connectionStringBox.SetBounds(10, 70, 400, 21);
			_testButton.SetBounds(10, 130, 100, 25);
			_okButton.SetBounds(230, 130, 85, 25);
			_cancelButton.SetBounds(325, 130, 85, 25);
			_testButton.Text = "Test Connection";
			_okButton.Text = "OK";
			_cancelButton.Text = "Cancel";
			_okButton.DialogResult = DialogResult.OK;
			_cancelButton.DialogResult = DialogResult.Cancel;
			AcceptButton = _okButton;
			CancelButton = _cancelButton;

			_sourceBox.SelectedIndexChanged += delegate { FillProviders(); };
			_testButton.Click += delegate { TestConnection(); };
			Controls.AddRange(new Control[] { _sourceBox, _providerBox, _connectionStringBox, _testButton, _okButton, _cancelButton });
		}

		/// <summary>
		/// The data sources offered; the caller fills it before the dialog is shown.
		/// </summary>
		public ICollection<DataSource> DataSources
		{
			get { return _dataSources; }
		}

		public DataSource SelectedDataSource
		{
			get { return _sourceBox.SelectedItem as DataSource; }
			set
			{
				if (value != null && !_sourceBox.Items.Contains(value))
				{
					_sourceBox.Items.Add(value);
				}
				_sourceBox.SelectedItem = value;
			}
		}

		public DataProvider SelectedDataProvider
		{
			get { return _providerBox.SelectedItem as DataProvider; }
			set
			{
				if (value != null && !_providerBox.Items.Contains(value))
				{
					_providerBox.Items.Add(value);
				}
				_providerBox.SelectedItem = value;
			}
		}

		public string ConnectionString
		{
			get { return _connectionStringBox.Text; }
			set { _connectionStringBox.Text = value ?? string.Empty; }
		}

		/// <summary>
		/// Shows the dialog modally with the sources the caller gave it.
		/// </summary>
		public static DialogResult Show(DataConnectionDialog dialog)
		{
			if (dialog == null)
			{
				throw new ArgumentNullException("dialog");
			}
			DataSource selected = dialog.SelectedDataSource;
			DataProvider provider = dialog.SelectedDataProvider;
			dialog._sourceBox.Items.Clear();
			foreach (DataSource source in dialog._dataSources)
			{
				dialog._sourceBox.Items.Add(source);
			}
			dialog.SelectedDataSource = selected;
			dialog.SelectedDataProvider = provider;
			return dialog.ShowDialog();
		}

		private void FillProviders()
		{
			DataProvider selected = SelectedDataProvider;
			_providerBox.Items.Clear();
			DataSource source = SelectedDataSource;
			if (source != null)
			{
				foreach (DataProvider provider in source.Providers)
				{
					_providerBox.Items.Add(provider);
				}
			}
			if (selected != null && _providerBox.Items.Contains(selected))
			{
				_providerBox.SelectedItem = selected;
			}
			else if (_providerBox.Items.Count > 0)
			{
				_providerBox.SelectedIndex = 0;
			}
		}

		private void TestConnection()
		{
			DataProvider provider = SelectedDataProvider;
			try
			{
				if (provider == null || provider.TargetConnectionType == null)
				{
					throw new InvalidOperationException("No data provider is selected.");
				}
				using (DbConnection connection = (DbConnection)Activator.CreateInstance(provider.TargetConnectionType))
				{
					connection.ConnectionString = ConnectionString;
					connection.Open();
				}
				MessageBox.Show(this, "Test connection succeeded.", Text);
			}
			catch (Exception ex)
			{
				MessageBox.Show(this, ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}
	}
}
