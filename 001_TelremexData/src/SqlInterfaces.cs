/*
 * Declares the contracts of a query-building model: table and column components, clause components
 * (WHERE, ON, HAVING, JOIN, ORDER BY, GROUP BY, PARTITION BY, OVER), statement mappers for select,
 * insert, update and delete, and the operator and option enums they use. Each clause interface
 * extends both ISqlComponent and ISqlContainer, so a clause can hold nested components and
 * register SQL for them. The statement interfaces extend ISqlMapper, which adds provider and
 * connection details. Select returns a DataView from Execute, while insert, update and delete
 * return an int.
 */
namespace Telremex.Data
{
    using System;
    using System.Runtime.InteropServices;
    using System.Collections;
    using System.Collections.Generic;

    public interface IColumnSchema : IEnumerable, ICopyable
    {
        IColumnComponent this[Column column]
        {
            get;
        }

        Column[] Schema
        {
            get;
        }

        int Count
        {
            get;
        }
    }

    public interface IDataEntity
    {
        object DataSchema { get; }
    }

    public interface ITableComponent : IDataEntity, ISqlComponent
    {
        string Name { get; }
        IColumnSchema Columns { get; }
    }

    public interface ITableCollection : IEnumerable
    {
        ITableComponent this[object dataSchema] { get; }
    }

    [ComVisible(true)]
    public interface ISqlMapper : ISqlContainer, IDisposable
    {
        ProviderName ProviderName { get; }
        object ProviderVersion { get; set; }
        string ConnectionString { get; set; }
    }

    public interface IColumnComponent : ISqlComponent, ICopyable
    {
        Column ColumnSchema { get; }
        string Name { get; }
        System.Data.DbType DbType { get; }
        object Value { get; set; }
        ITableComponent Table { get; }
    }

    public interface IColumnCollection : ISqlComponent, ISqlContainer, IEnumerable
    {
        int Count { get; }
        IColumnComponent this[Column column] { get; }
        void Add(Column column);
        void Clear();
        bool Remove(Column column);
    }

    public interface ICondition : ISqlComponent, ISqlContainer
    {
        object[] Operands { get; }
        object Operator { get; set; }
    }

    /// <summary>
    /// No method takes a position or a grouping argument, so how conditions nest is set only by the
    /// order in which brackets, connectors and conditions are added.
    /// </summary>
    public interface IComplexCondition
    {
        void OpenCurveBracket();
        void CloseCurveBracket();
        void And();
        void Or();
        void Add(ICondition condition);
        bool Remove(ICondition condition);
        void Clear();
    }

    /// <summary>
    /// WHERE 子句。
    /// </summary>
    public interface IWhere : ISqlComponent, ISqlContainer, IComplexCondition
    {
    }

    /// <summary>
    /// ON 子句。
    /// </summary>
    public interface IOn : ISqlComponent, ISqlContainer, IComplexCondition
    {
    }

    /// <summary>
    /// HAVING 子句。
    /// </summary>
    public interface IHaving : ISqlComponent, ISqlContainer, IComplexCondition
    {
    }

    public interface IJoin : ISqlComponent, ISqlContainer
    {
        ITableComponent TableComponent { get; }
    }

    public interface IOrderBy : ISqlComponent, ISqlContainer
    {
        IColumnCollection Columns { get; }
        void By(Column column);
    }

    /// <summary>
    /// Unlike IOrderBy, it also exposes the HAVING clause that filters its groups.
    /// </summary>
    public interface IGroupBy : ISqlComponent, ISqlContainer
    {
        IColumnCollection Columns { get; }
        void By(Column column);
        IHaving Having { get; }
    }

    public interface IPartitionBy : ISqlComponent, ISqlContainer
    {
        object[] Expressions { get; }
        void By(object expr);
    }

    public interface IOver : ISqlComponent, ISqlContainer
    {
        IPartitionBy Partition { get; }
        IOrderBy Order { get; }
    }

    public interface ISelect : ISqlMapper, ISqlContainer, ISqlComponent
    {
        IColumnCollection Columns { get; }
        DataView Execute();
    }

    /// <summary>
    /// Repeating interfaces that are already inherited has no effect here. Beyond ISelect, this
    /// adds the FROM tables and the WHERE, GROUP BY and ORDER BY clauses.
    /// </summary>
    public interface ISelectFrom : ISelect, ISqlMapper, ISqlContainer, ISqlComponent
    {
        ITableCollection Tables { get; }
        IWhere Where { get; }
        IGroupBy Group { get; }
        IOrderBy Order { get; }
    }

    public interface IInsertInto : ISqlMapper, ISqlContainer
    {
        IColumnCollection Columns { get; }
        ITableComponent Table { get; }
        int Execute();
    }

    public interface IUpdate : ISqlMapper, ISqlContainer
    {
        IColumnCollection Columns { get; }
        ITableComponent Table { get; }
        IWhere Where { get; }
        int Execute();
    }

    public interface IDeleteFrom : ISqlMapper, ISqlContainer
    {
        ITableComponent Table { get; }
        IWhere Where { get; }
        int Execute();
    }

    /// <summary>
    /// With no explicit values the members number from 0, so Add is the value of an unset field.
    /// </summary>
    public enum ArithmeticOperator
    {
        Add,
        Subtract,
        Multiply,
        Divide,
        Modulo
    }

    public enum ComparisonOperator
    {
        Less,
        LessOrEqual,
        Greater,
        GreaterOrEqual,
        Equal,
        NotEqual
    }

    public enum LogicalOperator
    {
        And,
        Or
    }

    public enum UnaryOperator
    {
        Positive,
        Negative
    }

    public enum CurveBracket
    {
        Open, Close
    }

    public enum SquareBracket
    {
        Open, Close
    }

    /// <summary>
    /// Powers of two let states combine; for example, Added | Modified is 20. No member is 0, so
    /// default(DataRowState) has no name. This enum is separate from System.Data.DataRowState
    /// despite the shared name.
    /// </summary>
    [Flags]
    public enum DataRowState
    {
        Detached = 1,
        Unchanged = 2,
        Added = 4,
        Deleted = 8,
        Modified = 16
    }

    public enum FunctionType
    {
        Scalar,
        Table
    }

    public enum OuterJoinType
    {
        Left,
        Right,
        Full
    }

    /// <summary>
    /// The members before Unknown take 0 to 5, so an unset field reads as Odbc, not Unknown.
    /// </summary>
    public enum ProviderName
    {
        Odbc,
        OleDb,
        SqlClient,
        OracleClient,
        SqlServerCe,
        MySql,
        Unknown = -1
    }

    /// <summary>
    /// Ascending is 0 and so is the default value.
    /// </summary>
    public enum SortOrder
    {
        Ascending,
        Descending
    }

    public enum TableStatus
    {
        PrimaryOrUniqueTable,
        ForeignTable
    }

    #region Delegates
    /// <summary>
    /// The handler returns nothing, so it can report a problem only through side effects or an
    /// exception.
    /// </summary>
    public delegate void ComponentValidation(ISqlComponent component);
    #endregion
}
