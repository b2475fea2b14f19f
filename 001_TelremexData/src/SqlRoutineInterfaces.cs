/*
 * Declares contracts for stored routines: scalar, aggregate and table functions, stored procedures
 * and their parameter components. It also declares mappers that execute a scalar function or a
 * procedure and return a DataScalar. The base function interfaces expose parameters and return
 * values as object or ISqlComponent, and the user-defined variants hide these with typed members
 * through new.
 */
namespace Telremex.Data
{
    /// <summary>
    /// Internal, so it is visible only inside its own assembly.
    /// </summary>
    internal interface ISqlIdentifier
    {
        string Name { get; }
        string AliasName { get; }
        string SqllName { get; }
        string SqlAliasName { get; }
    }

    public interface IStoredFunction : ISqlComponent, ISqlContainer
    {
        string Name { get; }
        object[] Parameters { get; }
        ISqlComponent[] ParameterComponents { get; }
    }

    public interface IScalarFunction : IStoredFunction, ISqlComponent, ISqlContainer
    {
        object Return { get; }
        ISqlComponent ReturnComponent { get; }
    }

    public interface IScalarUserDefinedFunction : IScalarFunction, IStoredFunction, ISqlComponent, ISqlContainer, IDataEntity
    {
        /// <summary>
        /// These hide the base members. A caller holding IStoredFunction gets the object[] version,
        /// a caller holding this interface gets Parameter[], and an implementation must supply
        /// both.
        /// </summary>
        new Parameter[] Parameters { get; }
        new IParameterComponent[] ParameterComponents { get; }
        new Return Return { get; }
    }

    /// <summary>
    /// Unlike the scalar function, its ReturnComponent is a column component.
    /// </summary>
    public interface IAggregateFunction : IStoredFunction, ISqlComponent, ISqlContainer
    {
        object Return { get; }
        IColumnComponent ReturnComponent { get; }
    }

    public interface IExecuteScalarFunction : ISqlMapper, ISqlContainer
    {
        IScalarFunction Function { get; }
        DataScalar ExecuteScalar();
    }

    public interface ITableFunction : IStoredFunction, ISqlComponent, ISqlContainer
    {
        object[] Return { get; }
        ISqlComponent ReturnComponent { get; }
    }

    public interface ITableUserDefinedFunction : ITableFunction, IStoredFunction, ISqlComponent, ISqlContainer, IDataEntity
    {
        new Parameter[] Parameters { get; }
        new IParameterComponent[] ParameterComponents { get; }
        new Column[] Return { get; }
        new ITableComponent ReturnComponent { get; }
    }

    public interface IParameterComponent : ISqlComponent
    {
        Parameter Parameter { get; }
    }

    public interface IStoredProcedure : ISqlComponent, ISqlContainer
    {
        string Name { get; }
    }

    public interface IExecuteStoredProcedure : ISqlMapper, ISqlContainer
    {
        IStoredProcedure Procedure { get; }
        DataScalar ExecuteScalar();
    }

    public interface IUserDefinedStoredProcedure : IDataEntity, IStoredProcedure, ISqlComponent, ISqlContainer
    {
        Parameter[] Parameters { get; }
        IParameterComponent[] ParameterComponents { get; }
    }
}
