/*
 * Base for stored procedure components built from a schema object. The constructor validates the
 * schema with the data factory, takes connection settings from the returned attribute, derives the
 * procedure name and collects the schema's Parameter field values as formal parameters. Name,
 * parameters and schema are served through explicit interface members that forward to virtual
 * getters. The connection string is resolved lazily from the connection name when no explicit
 * string was given.
 */
namespace Telremex.Data.Common {
    using System;
    using System.Reflection;
    using System.Collections.ObjectModel;
    using System.Collections.Generic;
    using Telremex;

    /// <summary>
    /// 表示带形式参数的存储过程组件的基类函数类。
    /// </summary>
    public abstract class UserDefinedStoredProcedure : SqlComponentContainerBase, IUserDefinedStoredProcedure {
        #region Protected Abstract Member
        /// <summary>
        /// 当在派生类中重写时，获取存储过程所有的形式参数对应的组件集合。
        /// </summary>
        protected abstract ParameterComponent[] GetParameterComponents();
        #endregion

        #region Protected Virtual Member
        /// <summary>
        /// 当在派生类中重写时，获取存储过程的结构类型。
        /// </summary>
        protected virtual Object GetDataSchema() {
            return this.dataSchema;
        }

        /// <summary>
        /// 当在派生类中重写时，获取存储过程在数据库中的完整名称。
        /// </summary>
        protected virtual String GetName() {
            return this.dataEntityName;
        }

        /// <summary>
        /// 当在派生类中重写时，获取存储过程所有的形式参数。
        /// </summary>
        protected virtual Parameter[] GetParameters() {
            // Copies into a new array on every call, so callers can reorder or overwrite entries
            // without touching the stored collection; the Parameter objects themselves are shared.
            Parameter[] array = new Parameter[this.parameters.Count];
            this.parameters.CopyTo(array, 0);

            return array;
        }

        /// <summary>
        /// 当在派生类中重写时，设置存储过程的结构类型。
        /// </summary>
        /// <param name="dataSchema">存储过程的结构类型对象。</param>
        protected virtual void SetDataSchema(Object dataSchema) {
            // Compares references. Passing the current object, or passing null while none is
            // stored as happens when the constructor receives null, skips validation and leaves
            // Changed as it was. The new value is stored before validation runs, so it stays
            // stored if ValidationDataSchema throws.
            if (this.dataSchema != dataSchema) {
                this.dataSchema = dataSchema;
                this.ValidationDataSchema();
                this.Changed = true;
            }
        }
        #endregion

        #region Internal Member
        internal Object dataSchema;
        internal Collection<Parameter> parameters;
        internal String dataEntityName = String.Empty;
        private String connectionName = String.Empty;
        private String connectionString = String.Empty;
        private String resolvedConnectionString = String.Empty;
        #endregion

        /// <summary>
        /// 获取存储过程的结构类型。
        /// </summary>
        public Object DataSchema {
            get { return this.GetDataSchema(); }
        }

        internal String ConnectionName {
            get { return this.connectionName; }
        }

        internal String ConnectionString {
            get {
                // An explicit connection string, from the attribute or the setter, wins; the
                // connection name is used only when that string is null or empty.
                if (String.IsNullOrEmpty(this.connectionString)) {
                    // For example, with ConnectionName set and no ConnectionString, the first read
                    // calls DataFactories.GetConnectionString and caches the result, and later
                    // reads return the cache. An empty result leaves the cache empty, so it is
                    // fetched again on the next read.
                    if (String.IsNullOrEmpty(this.resolvedConnectionString) && !String.IsNullOrEmpty(this.connectionName)) {
                        this.resolvedConnectionString = DataFactories.GetConnectionString(this.connectionName);
                    }
                    return this.resolvedConnectionString;
                }
                return this.connectionString;
            }
            set { this.connectionString = value; }
        }

        /// <summary>
        /// 初始化 UserDefinedStoredProcedure 类的新实例。
        /// </summary>
        /// <param name="dataSchema"><see cref="ISqlContainer">ISqlContainer</see>使用的结构类型对象。</param>
        protected UserDefinedStoredProcedure(System.Object dataSchema, ISqlContainer container) {
            // Order matters: InitInstance creates the collection that InitParameters fills, and
            // SetDataSchema must store and validate the schema before the name and parameters are
            // derived from it. All four calls run before SetSqlContainer(container), and as
            // virtual calls from a constructor they reach derived overrides before the derived
            // constructor body runs.
            this.InitInstance();
            this.SetDataSchema(dataSchema);
            this.InitDataEntityName();
            this.InitParameters();

            this.SetSqlContainer(container);
        }

        /// <summary>
        /// 用对象的初始值初始化UserDefinedStoredProcedure类的实例对象。
        /// </summary>
        protected virtual void InitInstance() {
            this.parameters = new Collection<Parameter>();
        }

        /// <summary>
        /// 初始化存储过程的名称。
        /// </summary>
        protected virtual void InitDataEntityName() {
            this.dataEntityName = this.GetDataFactory().ProcedureFactory.GetDataEntityName(this.dataSchema);
        }

        /// <summary>
        /// 解析存储过程的结构类型 DataSchema，为UserDefinedStoredProcedure制定形式参数。
        /// </summary>
        protected virtual void InitParameters() {
            Parameter parameterField;
            Dictionary<String, ParameterFieldInfo> parameterFields = this.GetDataFactory().FunctionFactory.GetParameterFieldInfos(this.dataSchema);
            foreach (ParameterFieldInfo parameterFieldInfo in parameterFields.Values) {
                // Reads each described field's value from the schema instance. Values that are
                // null or not a Parameter are skipped, and the resulting order follows the
                // dictionary's enumeration.
                parameterField = parameterFieldInfo.FieldInfo.GetValue(this.dataSchema) as Parameter;
                if (parameterField != null) {
                    this.parameters.Add(parameterField);
                }
            }
        }

        /// <summary>
        /// 验证结构类型DataSchema是否标注了ProcedureAttribute属性。
        /// </summary>
        protected virtual void ValidationDataSchema() {
            ProcedureAttribute procedureAttribute;
            Boolean exists = this.GetDataFactory().ProcedureFactory.IsValidType(this.dataSchema, out procedureAttribute);
            if (procedureAttribute != null) {
                this.connectionName = procedureAttribute.ConnectionName;
                this.connectionString = procedureAttribute.ConnectionString;
            }
            if (!exists) {
                ExceptionHelper.ThrowArgumentOutOfRange("DataSchema", this.dataSchema);
            }
        }

        #region IStoredProcedure 成员
        Object IDataEntity.DataSchema {
            get { return this.GetDataSchema(); }
        }

        String IStoredProcedure.Name {
            get { return this.GetName(); }
        }

        Parameter[] IUserDefinedStoredProcedure.Parameters {
            get { return this.GetParameters(); }
        }

        IParameterComponent[] IUserDefinedStoredProcedure.ParameterComponents {
            get { return this.GetParameterComponents(); }
        }
        #endregion
    }
}
