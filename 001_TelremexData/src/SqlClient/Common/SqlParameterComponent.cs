/*
 * Turns one Parameter into an ADO.NET SqlParameter and the SQL text that refers to it. The
 * constructor fixes the name once: it uses the Parameter's own Name when fixedName is set and
 * otherwise the next value from UniqueNames.Parameter. SqlDataFactory derives two things from that
 * name: the SqlParameter name and the marker written into the statement. ComponentSqlBuilder works
 * only while Changed is set. A parameter whose IsNull is true registers DEFAULT. Any other
 * parameter gets a fresh SqlParameter, and both its SQL text and the parameter itself are
 * registered with the container before Changed is cleared.
 */
using System;
using System.Data.SqlClient;

using Telremex.Data.Common;

namespace Telremex.Data.SqlClient.Common{
    /// <summary>
    /// SqlParameter管理器
    /// </summary>
    public class SqlParameterComponent:ParameterComponent{
        private bool fixedName = false;
        private SqlParameter sqlParameter = null;
        /// <summary>
        /// _name is the base name, parameterName is the name given to the SqlParameter, and sqlName
        /// is the marker put into SQL text; InitSqlParameter sets all three.
        /// </summary>
        private string _name = string.Empty;
        private string parameterName = string.Empty;
        private string sqlName = string.Empty;
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public System.Data.SqlDbType SqlDbType{
            get{
                return GetSqlDbType();
            }
        }
        internal string SqlParameterName{
            get{
                return parameterName;
            }
        }
        internal SqlDataFactory SqlDataFactory{
            get{
                return GetDataFactory() as SqlDataFactory;
            }
        }
        #region 构造器
        public SqlParameterComponent(Parameter param,ISqlContainer container):this(param,false,container){
        }
        /// <summary>
        /// SetFixedName must run before InitSqlParameter, because InitSqlParameter reads fixedName
        /// to pick the name; in the other order the field would still hold its default false.
        /// </summary>
        public SqlParameterComponent(Parameter param,bool fixedName,ISqlContainer container):base(param,container){
            SetFixedName(fixedName);
            InitSqlParameter();
        }
        #endregion
        protected override DataFactory GetDataFactory(){
            return SqlDataFactory.Instance;
        }
        #region 保护方法
        protected virtual bool GetFixedName(){
            return fixedName;
        }
        protected virtual System.Data.SqlDbType GetSqlDbType(){
            // The SQL type comes from the default mapping of the Parameter's DbType and is looked
            // up again on each call.
            return SqlDbTypeMapper.Instance.GetDefaultSqlDbType(this.Parameter.DbType);
        }
        protected virtual SqlParameter GetSqlParameter(){
            return sqlParameter;
        }
        protected virtual void SetFixedName(bool value){
            if(fixedName != value){
                fixedName = value;
                this.Changed = true;
            }
        }
        protected virtual void SetSqlParameter(SqlParameter param){
            sqlParameter = param;
        }
        #endregion
        /// <summary>
        /// 组建SQL语句
        /// </summary>
        protected override bool ComponentSqlBuilder(){
            bool ret = false;
            
            // An unchanged component reports success without rebuilding or registering again;
            // every path returns true.
            if(this.Changed){
                ISqlContainer container = GetSqlContainer();

                // No SqlParameter is built or registered for a null parameter, only the DEFAULT
                // keyword.
                if(this.IsNull){
                    if(container != null){
                        container.RegisterSql(this,"DEFAULT");
                    }
                }
                else{
                    // Each rebuild replaces any earlier SqlParameter. A null Value becomes
                    // DBNull.Value so the provider sends SQL NULL.
                    sqlParameter = new SqlParameter(parameterName,null);
                    sqlParameter.Direction = this.Parameter.ParameterDirection;
                    sqlParameter.SqlDbType   = GetSqlDbType();
                    sqlParameter.Size       = this.Parameter.Size;
                    sqlParameter.Value      = this.Parameter.Value==null ? DBNull.Value : this.Parameter.Value;
                    // Output parameters need a size; when none was given, value types with a fixed
                    // layout use their marshalled size and strings use int.MaxValue.
                    if(sqlParameter.Direction == System.Data.ParameterDirection.Output && sqlParameter.Size<1){
                        Type defaultType = SqlDbTypeMapper.Instance.GetDefaultType(sqlParameter.SqlDbType);

                        // Only value types with sequential or explicit layout are sized this way,
                        // because Marshal.SizeOf measures their unmanaged size. If the mapped type
                        // is neither such a value type nor string, Size stays below 1.
                        if(defaultType.IsValueType && !defaultType.IsAutoLayout){
                            sqlParameter.Size = System.Runtime.InteropServices.Marshal.SizeOf(defaultType);
                        }
                        else if(defaultType == typeof(System.String)){
                            sqlParameter.Size = int.MaxValue;
                        }
                    }

                    if(container != null){
                        // Output and InputOutput parameters are written with OUT; other directions outside Input
                        // register no SQL text but still register the SqlParameter.
                        if(this.Parameter.ParameterDirection == System.Data.ParameterDirection.Output
                            || this.Parameter.ParameterDirection == System.Data.ParameterDirection.InputOutput){
                            container.RegisterSql(this,string.Format("{0} {1}",sqlName,"OUT"));
                        }
                        else if(this.Parameter.ParameterDirection == System.Data.ParameterDirection.Input){
                            container.RegisterSql(this,sqlName);
                        }

                        // The SqlParameter is registered for every direction, so the container can
                        // bind it even when no SQL text was added, as for ReturnValue.
                        container.RegisterParameter(this,new System.Data.IDataParameter[]{sqlParameter});
                    } 
                }
                
                ret = true;
                // Clearing Changed last makes later calls no-ops until a setter marks the
                // component changed again.
                this.Changed = false;
            }
            else{
                ret = true;
            }
            
            return ret;
        }
        
        /// <summary>
        /// Called only from the constructor, so a later SetFixedName does not recompute the names.
        /// </summary>
        protected virtual void InitSqlParameter(){
            if(fixedName){
                _name = this.Parameter.Name;
            }
            else{
                // Without fixedName the name comes from UniqueNames.Parameter, and Parameter.Name
                // is ignored.
                _name = UniqueNames.Parameter.Next();
            }
            
            parameterName   = this.SqlDataFactory.GetParameterName(_name);
            sqlName         = GetDataFactory().GetParameterMarker(_name);
        }
    }
}
