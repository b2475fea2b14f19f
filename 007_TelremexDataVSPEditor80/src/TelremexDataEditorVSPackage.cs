using System;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio.Shell;

namespace Telremex.Data.VSPEditor80
{
	/// <summary>
	/// The package Visual Studio 2005 loads for the add-in (the setup action registers it by this
	/// name and GUID). Once sited it registers the .sqlobj editor factory of the 2005 build.
	/// </summary>
	[Guid(PackageIdString)]
	public sealed class TelremexDataEditorVSPackage : Package
	{
		internal const string PackageIdString = "CFBA05EA-7A17-4975-95A4-59D7D96A34CF";

		protected override void Initialize()
		{
			base.Initialize();
			RegisterEditorFactory(new TelremexDataEditorFactory());
		}
	}

	/// <summary>
	/// The add-in's editor factory under the GUID the setup action registers for Visual Studio 2005
	/// (Editors key): the panes it creates carry this GUID as their editor type and command UI.
	/// </summary>
	[Guid(EditorFactoryIdString)]
	public sealed class TelremexDataEditorFactory : Telremex.Data.VSPEditor.TelremexDataEditorFactory
	{
		internal const string EditorFactoryIdString = "E5411820-CBD3-47F8-954F-B6487C13FBE4";
	}
}
