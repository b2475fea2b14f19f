using Telremex.Data.VSPEditor.Controls;
using Telremex.Data.VSPEditor.SqlobjectXml;

namespace Telremex.Data.VSPEditor90.Controls
{
    /// <summary>
    /// A tree node showing a mapped function; it keeps the painter it is drawn with.
    /// </summary>
    internal class FunctionTreeNode : SmallAccordionTreeView.TreeNodeExt
    {
        public FunctionTreeNode(FunctionObject dataItem, IControlPainter painter)
            : base(dataItem.TypeName, dataItem.Return is ReturnScalarFunctionObject ? TreeNodeType.ScalarFunction : TreeNodeType.TableFunction)
        {
            DataItem = dataItem;
            Painter = painter;
        }

        internal IControlPainter Painter { get; private set; }
    }

    /// <summary>
    /// A tree node showing a mapped procedure; it keeps the painter it is drawn with.
    /// </summary>
    internal class ProcedureTreeNode : SmallAccordionTreeView.TreeNodeExt
    {
        public ProcedureTreeNode(ProcedureObject dataItem, IControlPainter painter)
            : base(dataItem.TypeName, TreeNodeType.Procedure)
        {
            DataItem = dataItem;
            Painter = painter;
        }

        internal IControlPainter Painter { get; private set; }
    }
}
