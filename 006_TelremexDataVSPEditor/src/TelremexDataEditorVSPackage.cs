using System;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio.Shell;

namespace Telremex.Data.VSPEditor
{
	/// <summary>
	/// The package Visual Studio loads for the add-in (the setup action registers it by this name
	/// and GUID). Once sited it registers the .sqlobj editor factory.
	/// </summary>
	[Guid(EditorGuids.PackageIdString)]
	public sealed class TelremexDataEditorVSPackage : Package
	{
		protected override void Initialize()
		{
			base.Initialize();
			RegisterEditorFactory(new TelremexDataEditorFactory());
		}
	}
}
