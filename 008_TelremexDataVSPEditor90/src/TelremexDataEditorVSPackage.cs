using System;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio.Shell;

namespace Telremex.Data.VSPEditor90
{
	/// <summary>
	/// The package Visual Studio 2008 loads for the add-in (the setup action registers it by this
	/// name and GUID). Once sited it registers the .sqlobj editor factory of the 2008 build.
	/// </summary>
	[Guid(PackageIdString)]
	public sealed class TelremexDataEditorVSPackage : Package
	{
		internal const string PackageIdString = "EC36A867-F5E5-4101-AFFF-38168A5ED861";

		protected override void Initialize()
		{
			base.Initialize();
			RegisterEditorFactory(new TelremexDataEditorFactory());
		}
	}

	/// <summary>
	/// The add-in's editor factory under the GUID the setup action registers for Visual Studio 2008
	/// (Editors key): the panes it creates carry this GUID as their editor type and command UI.
	/// </summary>
	[Guid(EditorFactoryIdString)]
	public sealed class TelremexDataEditorFactory : Telremex.Data.VSPEditor.TelremexDataEditorFactory
	{
		internal const string EditorFactoryIdString = "E6A5FC2B-5114-48D2-B04F-4DD0B9F301B2";
	}
}
