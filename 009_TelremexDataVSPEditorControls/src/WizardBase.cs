/*
 * Runs a multi-step dialog in which the current IWizardStep builds its UI in a content panel and
 * decides which of the Previous, Next, Finish and Cancel buttons are enabled. Button clicks ask
 * the step for a neighbouring step or for permission to finish or cancel, and install a returned
 * step through the Step property. A step's data is loaded when the form loads, and after each Next
 * move through a 50 ms one-shot timer that defers LoadData until after the click handler returns.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

using System.Drawing.Design;


namespace Telremex.Data.VSPEditor.Controls
{
	internal interface IWizardStep
	{
		bool CanDoPrevious { get; }
		bool CanDoNext { get; }
		bool CanDoFinish { get; }
		bool CanDoCancel { get; }
		Form Dialog { get; }
		Panel Container { get; }
		void LoadData();
		void InitializeComponent(Panel content, Form form);
		IWizardStep PreviousStep();
		IWizardStep NextStep();
		bool FinishStep();
		bool CancelStep();
	}

	internal abstract class WizardBase : Form
	{
		protected IWizardStep m_Step;
		protected Panel m_ContentPanel;
		protected System.Windows.Forms.Button m_btnPrevious;
		protected System.Windows.Forms.Button m_btnNext;
		protected System.Windows.Forms.Button m_btnFinish;
		protected System.Windows.Forms.Button m_btnCancel;
		private System.Windows.Forms.Timer m_timer;
		/// <summary>
		/// True only while timer_Tick is inside LoadData, so a re-entered tick does not start a
		/// second load.
		/// </summary>
		private bool m_initialized = false;

		#region abstract functions
		protected abstract void InitializeComponent();
		#endregion

		public virtual IWizardStep Step
		{
			get { return this.m_Step; }
			set 
			{
				// Reassigning the same step does nothing, and a null step is stored without
				// touching the buttons, which keep their previous enabled states.
				if (m_Step != value)
				{
					this.m_Step = value;
					if (m_Step != null)
					{
						// The step builds its UI first, then its CanDo flags are copied onto the
						// buttons; the panel and buttons must already exist from the derived
						// InitializeComponent.
						m_Step.InitializeComponent(this.m_ContentPanel, this);
						this.m_btnPrevious.Enabled = m_Step.CanDoPrevious;
						this.m_btnNext.Enabled = m_Step.CanDoNext;
						this.m_btnFinish.Enabled = m_Step.CanDoFinish;
						this.m_btnCancel.Enabled = m_Step.CanDoCancel;
					}
				}
			}
		}

		public WizardBase()
		{
			//
			// Required for Windows Form Designer support
			//
			if (!this.DesignMode)
			{
				InitializeComponent();
				//
				// Fügen Sie alle Konstruktoranweisungen NACH dem InitializeComponent-Aufruf hinzu
				//
				this.m_timer = new System.Windows.Forms.Timer();
				// The timer is created but not started; only a successful Next click starts it.
				this.m_timer.Interval = 50;
				this.m_timer.Tick += new System.EventHandler(this.timer_Tick);
			}
		}

		protected virtual void timer_Tick(object sender, System.EventArgs e)
		{
			// Disabling first makes each start of the timer produce a single tick.
			this.m_timer.Enabled = false;
			if (!this.m_initialized && this.m_Step != null)
			{
				this.m_initialized = true;
				this.m_Step.LoadData();
				this.m_initialized = false;
			}
		}

		protected override void OnLoad(EventArgs args)
		{
			base.OnLoad(args);
			if (this.m_Step != null)
			{
				this.m_Step.LoadData();
			}
		}

		protected virtual void m_btnPrevious_Click(object sender, EventArgs e)
		{
			if (m_Step != null && m_Step.CanDoPrevious)
			{
				// Going back installs the previous step without reloading its data; only Next
				// schedules LoadData.
				IWizardStep step = m_Step.PreviousStep();
				if (step != null)
				{
					this.Step = step;
				}
			}
		}

		protected virtual void m_btnNext_Click(object sender, EventArgs e)
		{
			if (m_Step != null && m_Step.CanDoNext)
			{
				IWizardStep step = m_Step.NextStep();
				if (step != null)
				{
					this.Step = step;
					// Stopping before starting restarts the interval, so rapid Next clicks yield
					// one deferred load, for whichever step is current when the tick fires.
					if (this.m_timer.Enabled)
					{
						this.m_timer.Enabled = false;
					}
					this.m_timer.Enabled = true;
				}
			}
		}

		protected virtual void m_btnFinish_Click(object sender, EventArgs e)
		{
			if (m_Step != null && m_Step.CanDoFinish && m_Step.FinishStep())
			{
				// A pending deferred load is dropped before the dialog result is set, which closes
				// a modally shown form.
				if (this.m_timer.Enabled)
				{
					this.m_timer.Enabled = false;
				}
				this.DialogResult = DialogResult.OK;
			}
		}

		protected virtual void m_btnCancel_Click(object sender, EventArgs e)
		{
			// If CancelStep returns false, no result is set and the wizard stays open.
			if (m_Step != null && m_Step.CanDoCancel && m_Step.CancelStep())
			{
				if (this.m_timer.Enabled)
				{
					this.m_timer.Enabled = false;
				}
				this.DialogResult = DialogResult.Cancel;
			}
		}
	}
}
