using System;
using System.ComponentModel.Design;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio.Shell;
using Telremex.Data.VSPEditor.Controls;
using Telremex.Data.VSPEditor.SqlobjectXml;

namespace Telremex.Data.VSPEditor90
{
	/// <summary>
	/// The package Visual Studio 2008 loads for the add-in (the setup action registers it by this
	/// name and GUID). It offers the model's type editors their forms (promoted to Visual Studio's
	/// services, where the Properties window finds them); once sited it registers the .sqlobj editor
	/// factory of the 2008 build.
	/// </summary>
	[Guid(PackageIdString)]
	public sealed class TelremexDataEditorVSPackage : Package
	{
		internal const string PackageIdString = "EC36A867-F5E5-4101-AFFF-38168A5ED861";

		public TelremexDataEditorVSPackage()
		{
			((IServiceContainer)this).AddService(typeof(Telremex.Data.VSPEditor.SqlobjectXml.TypeEditors.IEditorService), new Services.EditorService(), true);
		}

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

		protected override Telremex.Data.VSPEditor.TelremexDataEditorControl CreateEditorControl()
		{
			return new TelremexDataEditorControl();
		}
	}

	/// <summary>
	/// The designer of the 2008 build: its diagram boxes come from <see cref="ModelViewBuilder.EntityViewBuilder"/>
	/// and the accordion nodes of mapped functions and procedures from <see cref="Utilities.ConnectionPainter"/>.
	/// </summary>
	internal sealed class TelremexDataEditorControl : Telremex.Data.VSPEditor.TelremexDataEditorControl
	{
		protected override EntityDescriptor CreateEntity(object dataItem)
		{
			if (dataItem is Table)
			{
				return ModelViewBuilder.EntityViewBuilder.BuildTablePanel((Table)dataItem, entityDiagram);
			}
			if (dataItem is Function)
			{
				return ModelViewBuilder.EntityViewBuilder.BuildFunctionPanel((Function)dataItem, entityDiagram);
			}
			if (dataItem is Procedure)
			{
				return ModelViewBuilder.EntityViewBuilder.BuildProcedurePanel((Procedure)dataItem, entityDiagram);
			}
			return ModelViewBuilder.EntityViewBuilder.BuildTableObjectPanel(dataItem as TableObject, entityDiagram);
		}

		protected override SmallAccordionTreeView.TreeNodeExt CreateDataClassNode(DataClass dataClass)
		{
			if (dataClass is FunctionObject)
			{
				return Utilities.ConnectionPainter.GetFunctionPainter((FunctionObject)dataClass, entityDiagram);
			}
			if (dataClass is ProcedureObject)
			{
				return Utilities.ConnectionPainter.GetProcedurePainter((ProcedureObject)dataClass, entityDiagram);
			}
			return base.CreateDataClassNode(dataClass);
		}
	}
}
