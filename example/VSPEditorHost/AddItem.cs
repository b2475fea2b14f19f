// Stand-in for Visual Studio (no part of the add-in): what Visual Studio does when the add-in's item
// template is added to a project, and no more. It reads the template from the built zip, creates the
// wizard the template names, hands it a DTE whose active project lives in PROJECTDIR (only the
// automation members the wizard calls), writes the template's item into PROJECTDIR, calls the IWizard
// methods in Visual Studio's order and prints the item and the references the wizard added.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Xml;
using Microsoft.VisualStudio.TemplateWizard;
using Members = System.Collections.Generic.Dictionary<string, System.Func<object[], object>>;

namespace VSPEditorHost
{
	internal static partial class Program
	{
		/// <summary>
		/// What Visual Studio does with the item template when an item is added: the template's
		/// replacements and the DTE go to RunStarted, which shows the wizard; the item (named as the
		/// template's default name) is written when ShouldAddProjectItem allows it, then
		/// ProjectItemFinishedGenerating, BeforeOpeningFile and RunFinished.
		/// </summary>
		private static int AddItem(string rootNamespace, string projectDir)
		{
			projectDir = Path.GetFullPath(projectDir);
			List<string> added = new List<string>();

			using (ZipArchive zip = ZipFile.OpenRead(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Telremex.Data.VSPEditor.SqlObjTemplate.CS.zip")))
			{
				XmlDocument template = new XmlDocument();
				using (Stream stream = zip.GetEntry("SqlObjTemplate.CS.vstemplate").Open())
				{
					template.Load(stream);
				}
				XmlNamespaceManager ns = new XmlNamespaceManager(template.NameTable);
				ns.AddNamespace("t", "http://schemas.microsoft.com/developer/vstemplate/2005");

				IWizard wizard = (IWizard)Assembly.Load(template.SelectSingleNode("//t:WizardExtension/t:Assembly", ns).InnerText)
					.CreateInstance(template.SelectSingleNode("//t:WizardExtension/t:FullClassName", ns).InnerText);
				Dictionary<string, string> replacements = new Dictionary<string, string>();
				replacements["$rootnamespace$"] = rootNamespace;
				wizard.RunStarted(Dte(projectDir, added), replacements, WizardRunKind.AsNewItem, new object[0]);

				string path = Path.Combine(projectDir, template.SelectSingleNode("//t:DefaultName", ns).InnerText);
				if (wizard.ShouldAddProjectItem(path))
				{
					zip.GetEntry(template.SelectSingleNode("//t:ProjectItem", ns).InnerText).ExtractToFile(path, true);
					EnvDTE.ProjectItem item = Automation.Of<EnvDTE.ProjectItem>(new Members { { "get_FileNames", a => path } });
					wizard.ProjectItemFinishedGenerating(item);
					wizard.BeforeOpeningFile(item);
					Console.WriteLine("added " + path);
				}
				wizard.RunFinished();
			}

			foreach (string reference in added)
			{
				Console.WriteLine("reference " + reference);
			}
			return 0;
		}

		/// <summary>
		/// The DTE with its active project in <paramref name="projectDir"/>: its file, its target
		/// framework, its active configuration (Any CPU) and its references, which start empty.
		/// </summary>
		private static EnvDTE.DTE Dte(string projectDir, List<string> added)
		{
			List<VSLangProj.Reference> list = new List<VSLangProj.Reference>();
			VSLangProj.References references = Automation.Of<VSLangProj.References>(new Members
			{
				{ "GetEnumerator", a => list.GetEnumerator() },
				{ "Add", a =>
					{
						added.Add((string)a[0]);
						list.Add(Automation.Of<VSLangProj.Reference>(new Members { { "get_Name", b => Path.GetFileNameWithoutExtension((string)a[0]) }, { "get_Path", b => a[0] } }));
						return list[list.Count - 1];
					}
				}
			});
			Dictionary<string, object> properties = new Dictionary<string, object>();
			properties["TargetFrameworkMoniker"] = ".NETFramework,Version=v4.8";
			properties["TargetFramework"] = 0x40008;

			EnvDTE.Project project = Automation.Of<EnvDTE.Project>(new Members
			{
				{ "get_FullName", a => Path.Combine(projectDir, Path.GetFileName(projectDir) + ".csproj") },
				{ "get_Properties", a => Automation.Of<EnvDTE.Properties>(new Members
					{ { "Item", b => Automation.Of<EnvDTE.Property>(new Members { { "get_Value", c => properties[(string)b[0]] } }) } }) },
				{ "get_ConfigurationManager", a => Automation.Of<EnvDTE.ConfigurationManager>(new Members
					{ { "get_ActiveConfiguration", b => Automation.Of<EnvDTE.Configuration>(new Members { { "get_PlatformName", c => "Any CPU" } }) } }) },
				{ "get_Object", a => Automation.Of<VSLangProj.VSProject>(new Members { { "get_References", b => references } }) }
			});
			return Automation.Of<EnvDTE.DTE>(new Members { { "get_ActiveSolutionProjects", a => new object[] { project } } });
		}
	}

	/// <summary>
	/// One of Visual Studio's automation objects (EnvDTE, VSLangProj) as far as the wizard calls it:
	/// the members given, each answering the call's arguments. Any other member is
	/// no part of the stand-in and throws NotImplementedException.
	/// </summary>
	internal sealed class Automation : RealProxy
	{
		private readonly Members members;

		private Automation(Type type, Members members) : base(type)
		{
			this.members = members;
		}

		internal static T Of<T>(Members members)
		{
			return (T)new Automation(typeof(T), members).GetTransparentProxy();
		}

		public override IMessage Invoke(IMessage msg)
		{
			IMethodCallMessage call = (IMethodCallMessage)msg;
			Func<object[], object> member;

			if (!members.TryGetValue(call.MethodName, out member))
			{
				return new ReturnMessage(new NotImplementedException(call.MethodName), call);
			}
			return new ReturnMessage(member(call.Args), null, 0, call.LogicalCallContext, call);
		}
	}
}
