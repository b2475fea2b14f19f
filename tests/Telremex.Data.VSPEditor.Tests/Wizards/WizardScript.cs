using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using MySql.Data.MySqlClient;

namespace Telremex.Data.VSPEditor.Tests.Wizards
{
	/// <summary>
	/// Drives a modal wizard from a timer: each yielded condition is waited for (the timer ticks in
	/// every message loop, modal ones too) before the script goes on.
	/// </summary>
	internal sealed class WizardScript : IDisposable
	{
		private readonly IEnumerator<Func<bool>> steps;
		private readonly Timer timer = new Timer();
		private readonly DateTime deadline = DateTime.Now.AddSeconds(30);
		private Func<bool> waitingFor;
		private int step;
		internal Exception Failure;
		internal bool Done;

		private readonly System.Threading.SynchronizationContext previousContext = System.Threading.SynchronizationContext.Current;

		internal WizardScript(IEnumerable<Func<bool>> script)
		{
			// As on Visual Studio's UI thread, background workers report back through the
			// WinForms message loop.
			// (Mono's WinForms context posts to the first thread that used WinForms in the
			// process, and each new control puts it back.)
			WindowsFormsSynchronizationContext.AutoInstall = false;
			System.Threading.SynchronizationContext.SetSynchronizationContext(new ThreadContext());
			steps = script.GetEnumerator();
			timer.Interval = 50;
			timer.Tick += delegate { Tick(); };
			timer.Start();
		}

		private void Tick()
		{
			try
			{
				if (DateTime.Now > deadline)
				{
					throw new TimeoutException("The wizard script timed out at step " + step + ". Open: " + string.Join(" | ", Application.OpenForms.Cast<Form>().Select(f => f.GetType().Name + ": " + f.Text + " " + string.Join(",", f.GetType().GetFields(System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Where(x => x.FieldType == typeof(string)).Select(x => (string)x.GetValue(f))) + " " + string.Join(";", f.Controls.Cast<Control>().Select(c => c.Text)))));
				}
				while (waitingFor == null || waitingFor())
				{
					if (!steps.MoveNext())
					{
						timer.Stop();
						Done = true;
						return;
					}
					waitingFor = steps.Current;
					step++;
				}
			}
			catch (Exception e)
			{
				timer.Stop();
				Failure = e;
				foreach (Form form in Application.OpenForms.Cast<Form>().ToArray())
				{
					if (form.Modal)
					{
						form.DialogResult = DialogResult.Abort;
					}
				}
			}
		}

		internal void Check()
		{
			if (Failure != null)
			{
				throw new Exception("The wizard script failed: " + Failure, Failure);
			}
		}

		public void Dispose()
		{
			timer.Stop();
			timer.Dispose();
			System.Threading.SynchronizationContext.SetSynchronizationContext(previousContext);
			WindowsFormsSynchronizationContext.AutoInstall = true;
		}

		/// <summary>
		/// Runs the wizard on a thread of its own, as Visual Studio's UI thread, and passes its
		/// failure on.
		/// </summary>
		internal static void OnUiThread(Action action)
		{
			Exception failure = null;
			System.Threading.Thread thread = new System.Threading.Thread(delegate()
			{
				try
				{
					action();
				}
				catch (Exception e)
				{
					failure = e;
				}
			});
			thread.SetApartmentState(System.Threading.ApartmentState.STA);
			thread.Start();
			thread.Join();
			if (failure != null)
			{
				throw new Exception("On the UI thread: " + failure, failure);
			}
		}

		internal static T OpenForm<T>() where T : Form
		{
			return Application.OpenForms.OfType<T>().LastOrDefault();
		}
	}

	/// <summary>
	/// Posts to the message loop of the thread that made it (WinForms' own context posts to the
	/// first thread that used WinForms in the process, which under a test runner is another one).
	/// </summary>
	internal sealed class ThreadContext : System.Threading.SynchronizationContext
	{
		private readonly Control invoker = new Control();

		internal ThreadContext()
		{
			invoker.CreateControl();
		}

		public override void Post(System.Threading.SendOrPostCallback d, object state)
		{
			invoker.BeginInvoke(d, state);
		}

		public override void Send(System.Threading.SendOrPostCallback d, object state)
		{
			invoker.Invoke(d, state);
		}

		public override System.Threading.SynchronizationContext CreateCopy()
		{
			return this;
		}
	}

	/// <summary>
	/// A MariaDB database made for one test and dropped after it.
	/// </summary>
	internal sealed class TestDatabase : IDisposable
	{
		internal readonly string Name = "wiz" + Guid.NewGuid().ToString("N").Substring(0, 12);
		private readonly string server = Environment.GetEnvironmentVariable("TELREMEX_MYSQL") ?? "Server=127.0.0.1;Port=3306;Uid=telremex;Pwd=telremex;";

		internal TestDatabase(params string[] statements)
		{
			Execute(server, "CREATE DATABASE `" + Name + "`");
			foreach (string statement in statements)
			{
				Execute(ConnectionString, statement);
			}
		}

		internal string ConnectionString
		{
			get { return server.TrimEnd(';') + ";Database=" + Name + ";"; }
		}

		private static void Execute(string connectionString, string sql)
		{
			using (MySqlConnection connection = new MySqlConnection(connectionString))
			{
				connection.Open();
				using (MySqlCommand command = new MySqlCommand(sql, connection))
				{
					command.ExecuteNonQuery();
				}
			}
		}

		public void Dispose()
		{
			Execute(server, "DROP DATABASE IF EXISTS `" + Name + "`");
		}
	}
}
