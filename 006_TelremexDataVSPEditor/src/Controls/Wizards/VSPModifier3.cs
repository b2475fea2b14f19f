/*
 * Holds the state of the object-selection wizard step, one shared instance reached through
 * Instance. Its flags gate navigation: forward only once a load has finished without errors, back
 * at any time. The target database is read from the owning wizard, and LoadObjects starts the
 * background load of the database tree.
 */
using System.ComponentModel;
using System.Windows.Forms;

namespace Telremex.Data.VSPEditor.Controls.Wizards
{
  internal partial class VSPModifier
  {
    #region Второй шаг мастера - Выбор объектов базы данных

    private partial class ObjectSelectionWizardStep : IWizardStep
    {
      #region Глобальные переменные и константы

      // Константы для определения этапов выполнения команд
      private const string AddFunctionsStage = "AddFunctions";
      private const string AddTablesStage = "AddTables";
      private const string AddProceduresStage = "AddProcedures";
      private const string ModFunctionsStage = "ModFunctions";
      private const string ModTablesStage = "ModTables";
      private const string ModProceduresStage = "ModProcedures";
      private const string DelFunctionsStage = "DelFunctions";
      private const string DelTablesStage = "DelTables";
      private const string DelProceduresStage = "DelProcedures";
      private const string FunctionsStage = "Functions";
      private const string TablesStage = "Tables";
      private const string ProceduresStage = "Procedures";
      private const string FunctionStage = "Function";
      private const string TableStage = "Table";
      private const string ProcedureStage = "Procedure";
      /// <summary>
      /// LoadObjects passes this value to the background worker as the argument for its loading
      /// run.
      /// </summary>
      private const string LoadingStage = "Loading";
      private const string DataOnlyLoadingStage = "DataOnlyLoading";
      private const string FinalizingStage = "Finalizing";

      #endregion Глобальные переменные и константы

      #region Закрытые поля класса

      /// <summary>
      /// Created on the first read of Instance and returned on every later read.
      /// </summary>
      private static ObjectSelectionWizardStep instance;

      internal TreeView DatabaseTreeView;
      internal CheckBox FunctionsCheckBox;
      internal CheckBox TablesCheckBox;
      internal CheckBox ProceduresCheckBox;
      internal CheckBox DataOnlyCheckBox;
      internal CheckBox CommentsCheckBox;
      internal Label FilterLabel;
      internal TextBox FilterTextBox;
      internal Label StatusLabel;
      internal TabControl ObjectsTabControl;
      internal TabPage FunctionsTabPage;
      internal TabPage TablesTabPage;
      internal TabPage ProceduresTabPage;
      internal Label DescriptionLabel;
      internal TreeView TablesTreeView;
      internal CheckBox ClassSignatureCheckBox;
      internal CheckBox RoutinesCommentCheckBox;
      internal TreeView ProceduresTreeView;
      internal IWizardStep NextStep;

      /// <summary>
      /// With isLoaded and hasErrors, this flag decides CanMoveNext.
      /// </summary>
      private bool isLoading;
      private bool hasErrors;
      private bool isActivated;
      private bool isLoaded;
      private VSPModifier owner;
      private Panel stepPanel;
      private BackgroundWorker loadingWorker;

      #endregion Закрытые поля класса

      #region Свойства класса

      internal static ObjectSelectionWizardStep Instance
      {
        get
        {
          if (instance == null)
          {
            instance = new ObjectSelectionWizardStep();
          }
          return instance;
        }
      }

      internal bool IsFirstStep
      {
        get { return false; }
      }

      internal bool IsFinalStep
      {
        get { return false; }
      }

      internal bool CanMoveNext
      {
        // All three conditions must hold. For example, isLoaded true with hasErrors true still
        // blocks the move forward.
        get { return isLoaded && !isLoading && !hasErrors; }
      }

      internal bool CanMoveBack
      {
        get { return true; }
      }

      internal VSPModifier Owner
      {
        get { return owner; }
      }

      internal Panel StepPanel
      {
        get { return stepPanel; }
      }

      internal Telremex.Data.VSPEditor.SqlobjectXml.Database Database
      {
        get
        {
          // Returns null when there is no owner or the owner has no target database.
          if (owner != null && owner.TargetDatabase != null)
          {
            return owner.TargetDatabase;
          }
          return null;
        }
      }

      #endregion Свойства класса

      #region Конструкторы класса

      /// <summary>
      /// Being private, it makes Instance the only way to get this step.
      /// </summary>
      private ObjectSelectionWizardStep()
      {
      }

      #endregion Конструкторы класса

      #region Методы класса

      internal void LoadObjects()
      {
        // Loading runs only after the step is activated and before a load has completed. This
        // method does not set either flag itself.
        if (isActivated && !isLoaded)
        {
          // Old nodes are removed before the new load starts. The tree is cleared even when the
          // worker is busy and no new run begins.
          DatabaseTreeView.Nodes.Clear();
          // RunWorkerAsync throws InvalidOperationException if the worker is already running, so a
          // busy worker is left to finish its current run.
          if (!loadingWorker.IsBusy)
          {
            loadingWorker.RunWorkerAsync(LoadingStage);
          }
        }
      }

      #endregion Методы класса
    }

    #endregion Второй шаг мастера
  }
}
