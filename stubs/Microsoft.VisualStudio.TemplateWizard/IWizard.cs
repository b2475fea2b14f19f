// Stand-in for Microsoft.VisualStudio.TemplateWizard (the template wizard interface of Visual Studio),
// which no package registry serves: only the names the add-in's template wizard uses, as plain types.
using System.Collections.Generic;

namespace Microsoft.VisualStudio.TemplateWizard
{
	/// <summary>
	/// How a template wizard is run (the add-in's item template: a single item).
	/// </summary>
	public enum WizardRunKind
	{
		AsNewItem = 4
	}

	/// <summary>
	/// A custom template wizard: Visual Studio calls these as it adds a template to a solution.
	/// Project and item arguments are the host's automation objects (EnvDTE), passed as object.
	/// </summary>
	public interface IWizard
	{
		void RunStarted(object automationObject, Dictionary<string, string> replacementsDictionary, WizardRunKind runKind, object[] customParams);
		void ProjectFinishedGenerating(object project);
		void ProjectItemFinishedGenerating(object projectItem);
		bool ShouldAddProjectItem(string filePath);
		void BeforeOpeningFile(object projectItem);
		void RunFinished();
	}
}
