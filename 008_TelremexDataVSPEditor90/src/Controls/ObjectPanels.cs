using Telremex.Data.VSPEditor.Controls;
using Telremex.Data.VSPEditor.SqlobjectXml;

namespace Telremex.Data.VSPEditor90.Controls
{
    /// <summary>
    /// The diagram box of a database table; its accordions list the columns and relations.
    /// </summary>
    internal class TablePanel : EntityDescriptor
    {
        public TablePanel(Table table, IControlPainter painter)
            : base(painter)
        {
            Table = table;
            HeaderTitle = table.Name;
            Name = table.FullName;
            DataItem = table;
        }

        internal Table Table { get; private set; }
    }

    /// <summary>
    /// The diagram box of a database function; its accordions list parameters and return.
    /// </summary>
    internal class FunctionPanel : EntityDescriptor
    {
        public FunctionPanel(Function function, IControlPainter painter)
            : base(painter)
        {
            Function = function;
            HeaderTitle = function.Name;
            DataItem = function;
        }

        internal Function Function { get; private set; }
    }

    /// <summary>
    /// The diagram box of a database procedure; its accordions list parameters and results.
    /// </summary>
    internal class ProcedurePanel : EntityDescriptor
    {
        public ProcedurePanel(Procedure procedure, IControlPainter painter)
            : base(painter)
        {
            Procedure = procedure;
            HeaderTitle = procedure.Name;
            DataItem = procedure;
        }

        internal Procedure Procedure { get; private set; }
    }

    /// <summary>
    /// The diagram box of a mapped class.
    /// </summary>
    internal class TableObjectPanel : EntityDescriptor
    {
        public TableObjectPanel(TableObject tableObject, IControlPainter painter)
            : base(painter)
        {
            TableObject = tableObject;
            HeaderTitle = tableObject.TypeName;
            DataItem = tableObject;
        }

        internal TableObject TableObject { get; private set; }
    }
}
