namespace Telremex.Data.MySql.Common
{
   using System;
   using System.Data;
   using System.Data.Common;

   using global::MySql.Data.MySqlClient;

   using Telremex.Data.Common;
   using Telremex.Data.MySql.Tables;

   /// <summary>
   /// Provides the factory for MySQL data components.
   /// </summary>
   public class MySqlDataFactory : DataFactory
   {
      /// <summary>
      /// The default instance.
      /// </summary>
      public static readonly MySqlDataFactory Instance = new MySqlDataFactory();

      /// <summary>
      /// Gets or sets the function factory that produce MySQL functions.
      /// </summary>
      public MySqlFunctionFactory FunctionFactory
      {
         // The "as" cast yields null rather than throwing when the base holds a function factory
         // of another type.
         get{return this.GetFunctionFactory() as MySqlFunctionFactory;}
         set{this.SetFunctionFactory(value);}
      }

      /// <summary>
      /// Gets or sets the procedure factory that produce MySQL procedures.
      /// </summary>
      public MySqlProcedureFactory ProcedureFactory
      {
         // Yields null when the stored procedure factory is not a MySqlProcedureFactory.
         get{return this.GetProcedureFactory() as MySqlProcedureFactory;}
         set{this.SetProcedureFactory(value);}
      }

      /// <summary>
      /// Gets or sets the table factory that produce MySQL tables.
      /// </summary>
      public MySqlTableFactory TableFactory
      {
         // Yields null when the stored table factory is not a MySqlTableFactory.
         get{return this.GetTableFactory() as MySqlTableFactory;}
         set{this.SetTableFactory(value);}
      }

      /// <summary>
      /// Prevents a default instance of the <see cref="MySqlDataFactory" /> class from being created.
      /// </summary>
      private MySqlDataFactory()
         : base()
      {
      }

      /// <summary>
      /// Creates the value component.
      /// </summary>
      public override ValueComponent CreateValueComponent(DbType dbType, object value, ISqlContainer container)
      {
         // A generic DbType is first mapped to its default MySqlDbType, so both overloads end in
         // the same MySqlValueComponent.
         return this.CreateValueComponent(MySqlDbTypeMapper.Instance.GetDefaultMySqlDbType(dbType), value, container);
      }

      /// <summary>
      /// Creates the value component.
      /// </summary>
      public virtual ValueComponent CreateValueComponent(MySqlDbType mySqlDbType, object value, ISqlContainer container)
      {
         return new MySqlValueComponent(mySqlDbType, value, container);
      }

      /// <summary>
      /// Creates the table form.
      /// </summary>
      /// <returns>Table</returns>
      public override ISqlComponent CreateTableForm(object dataSchema, ISqlContainer container)
      {
         ISqlComponent result = null;

         // TableFactory comes from the base class getter; if OnCreateTableFactory has not run,
         // this cast can yield null and the call would throw.
         if (this.TableFactory.IsValidType(dataSchema))
         {
            result = new MySqlSelectTable(dataSchema, container);
         }
         else
         {
            // Only schemas the table factory accepts as valid become a table form; anything else
            // throws for a missing TableAttribute, so the null result is never returned.
            ExceptionHelper.ThrowTypeMismatch("dataSchema", dataSchema);
         }

         return result;
      }

      /// <summary>
      /// Creates the SQL exception.
      /// </summary>
      public override SqlObjectException CreateSqlObjectException(String message, Exception innerException)
      {
         return new MySqlObjectException(message, innerException);
      }

      /// <summary>
      /// Creates the SQL site.
      /// </summary>
      public override ISqlSite CreateSqlSite(ISqlComponent component, ISqlContainer container, ISqlMapper mapper)
      {
         return new SqlSite(component, container, mapper);
      }

      /// <summary>
      /// Creates the select-from statement.
      /// </summary>
      /// <returns>MySqlSelectFrom</returns>
      public override SelectFrom CreateSelectFrom(Object dataSchema)
      {
         return new MySqlSelectFrom(dataSchema);
      }

      /// <summary>
      /// Creates the insert-into statement.
      /// </summary>
      public override InsertInto CreateInsertInto(Object dataSchema)
      {
         return new MySqlInsertInto(dataSchema);
      }

      /// <summary>
      /// Creates the update statement.
      /// </summary>
      /// <returns>MySqlUpdate</returns>
      public override Update CreateUpdate(Object dataSchema)
      {
         return new MySqlUpdate(dataSchema);
      }

      /// <summary>
      /// Creates the delete-from statement.
      /// </summary>
      /// <returns>MySqlDeleteFrom</returns>
      public override DeleteFrom CreateDeleteFrom(Object dataSchema)
      {
         return new MySqlDeleteFrom(dataSchema);
      }

      /// <summary>
      /// Creates the parameter component.
      /// </summary>
      public override ParameterComponent CreateParameterComponent(Parameter param, ISqlContainer container)
      {
         return new MySqlParameterComponent(param, container);
      }

      /// <summary>
      /// Gets the DbType type maper.
      /// </summary>
      public override DbTypeMapper GetDbTypeMapper()
      {
         return MySqlDbTypeMapper.Instance;
      }

      /// <summary>
      /// Normalizes the name of the parameter.
      /// </summary>
      internal override String GetParameterName(String name)
      {
         // MySQL parameters take an "@" prefix; for example "id" becomes "@id". The name must be
         // passed without the prefix, or it doubles.
         return '@' + name;
      }

      /// <summary>
      /// Normalizes the name of the variable.
      /// </summary>
      internal override String GetParameterMarker(String name)
      {
         // User variables share the "@" prefix with parameters, so "total" becomes "@total".
         return '@' + name;
      }

      /// <summary>
      /// Gets the client factory.
      /// </summary>
      internal override DbProviderFactory GetDbProviderFactory()
      {
         // Connections, commands and parameters are built through the Connector/NET provider
         // factory.
         return MySqlClientFactory.Instance;
      }

      /// <summary>
      /// Creates the function factory.
      /// </summary>
      protected override void OnCreateFunctionFactory()
      {
         // Called by the base class to create the factory lazily; supplies the MySQL variant.
         this.SetFunctionFactory(new MySqlFunctionFactory());
      }

      /// <summary>
      /// Creates the procedure factory.
      /// </summary>
      protected override void OnCreateProcedureFactory()
      {
         this.SetProcedureFactory(new MySqlProcedureFactory());
      }

      /// <summary>
      /// Creates the table factory.
      /// </summary>
      protected override void OnCreateTableFactory()
      {
         this.SetTableFactory(new MySqlTableFactory());
      }
   }
}
