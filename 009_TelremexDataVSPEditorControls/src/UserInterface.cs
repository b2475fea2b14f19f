/*
 * Declares the shared vocabulary of the editor controls: flag enums that report which coordinates
 * or dimensions changed, enums classifying connectors, list contents and tree nodes, and
 * interfaces for selectable controls, controls with left and right connectors, and painters that
 * redraw virtual controls. The types carry no behavior of their own.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Telremex.Data.VSPEditor.Controls
{
	/// <summary>
	/// Values are distinct bits, so a change to both coordinates is reported as X | Y, which equals
	/// 3.
	/// </summary>
	[Flags()]
	public enum LocationChangedType
	{
		X = 1,
		Y = 2
	}

	/// <summary>
	/// Same bit scheme as LocationChangedType: Height | Width equals 3 when both dimensions
	/// changed.
	/// </summary>
	[Flags()]
	public enum SizeChangedType
	{
		Height = 1,
		Width = 2
	}

	public enum ConnectorType
	{
		NavigationProperty,
		ClassReference,
		ForeignColumn,
		KeyColumn
	}

	public enum ConnectorSide
	{
		/// <summary>
		/// None is the default value of the enum, since it is the first member.
		/// </summary>
		None,
		Left,
		Right
	}

	public enum AccordionListType
	{
		ColumnOfTable,
		RelationColumnOfTable,
		Parameter,
		ColumnOfDataObject
	}

	public enum TreeNodeType
	{
		Column,
		Parameter,
		ParameterOut,
		Relation,
		Navigation,
		Table,
		ScalarFunction,
		TableFunction,
		Procedure,
		Database,
		Databases,
		DataFolder
	}

	public interface ISelectedControl
	{
		bool RootContainerInFocus { get; set; }
		bool Selected { get; set; }
		object RootControl { get; }
		object DataItem { get; set; }
	}

	public interface IRelationControl
	{
		Point LeftPlugInConnPoint { get; }
		Point RightPlugInConnPoint { get; }
		void AddLeftConnector();
		void AddRightConnector();
		void RemoveLeftConnector();
		void RemoveRightConnector();
		void ChangeToLeftConnector();
		void ChangeToRightConnector();
	}

	public interface IControlPainter
	{
		bool IsWinFormControl { get; }
		System.Windows.Forms.Control Control { get; }
		void Repaint(VirtualControlBase c);
		void RepaintMovement(VirtualControlBase c, bool before, bool drawToWindow);
	}
}
