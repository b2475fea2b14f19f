/*
 * Builds the VALUES clause of an INSERT statement for SQL Server Compact from an insert column
 * collection, then registers the text and parameters with the SQL container. The constructor
 * creates the working collections, stores the columns and attaches the container. When the site's
 * container can broadcast changes, it also subscribes to that broadcast. ComponentSqlBuilder
 * rebuilds only when this component or its column collection is flagged as changed. It turns each
 * column's value into a fragment through BuildValues, joins the fragments and gathers their
 * parameters. Setting a different collection or receiving a broadcast about a column collection
 * raises Changed, and a successful build clears it.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using Telremex.Collections.Generic;
using Telremex.Data.Common;
using Telremex.Data.SqlServerCe.Columns;
using Telremex.Data.SqlServerCe.Common;
using System.ComponentModel;

namespace Telremex.Data.SqlServerCe.Insert
{
    /// <summary>
    /// 이 클래스는 Microsoft SQL Server Compact 용 INSERT INTO 절의 VALUE를 정의합니다.
    /// </summary>
    public class SqlCeInsertValues : InsertValuesComponent
    {
        /// <summary>
        /// Maps each column to the text and parameters that BuildValues produced for it, and is
        /// cleared at the start of every rebuild.
        /// </summary>
        private Dictionary<ISqlComponent,CommandData> columnsCommand;
        private SqlCeInsertColumnCollection columns;
        private ParameterCollection param;
        private SqlTextBuilder sqlText;

        /// <summary>
        /// 데이터베이스 정보를 초기화합니다.
        /// </summary>
        /// <param name="columns">실행 하려는 열 데이터</param>
        /// <param name="container">데이터베이스 컨테이너</param>
        public SqlCeInsertValues( SqlCeInsertColumnCollection columns, ISqlContainer container )
        {
            // Must run first, because the collections it creates are cleared and filled whenever a
            // build runs.
            InitInstance( );
            SetInsertColumns( columns );

            SetSqlContainer( container );
        }

        /// <summary>
        /// 실행 하려는 열 데이터
        /// </summary>
        [EditorBrowsable( EditorBrowsableState.Never )]
        public new SqlCeInsertColumnCollection Columns { get { return GetSelectedColumns( ) as SqlCeInsertColumnCollection; } }

        /// <summary>
        /// 데이터베이스 처리를 수행할 Factory 클래스 유형을 가져옵니다.
        /// </summary>
        /// <returns>데이터베이스 처리를 수행할 Factory 클래스 유형</returns>
        protected override DataFactory GetDataFactory( )
        {
            return SqlCeDataFactory.Instance;
        }

        protected override InsertColumnCollection GetSelectedColumns( )
        {
            return columns;
        }

        /// <summary>
        /// 실행 하려는 Insert 열 목록을 등록합니다.
        /// </summary>
        /// <param name="columns">실행 하려는 Insert 열 목록</param>
        protected virtual void SetInsertColumns( SqlCeInsertColumnCollection columns )
        {
            // This is a reference comparison, so passing the same collection instance again leaves
            // Changed untouched and forces no rebuild.
            if( ( this.columns != columns ) )
            {
                this.columns = columns;
                Changed = true;
            }
        }

        protected override void SetSqlContainer( ISqlContainer container )
        {
            base.SetSqlContainer( container );

            ISqlSite site = GetSqlSite( );

            // Subscribing lets a change announced by the container raise Changed, so the next
            // build regenerates the clause.
            if( site != null && site.Container is IBroadcastSqlContainerChanged )
            {
                ( site.Container as IBroadcastSqlContainerChanged ).SqlComponentChanged += new SqlComponentChangedEventHandler( SqlCeInsertValues_SqlComponentChanged );
            }
        }

        /// <summary>
        /// SQL 문장을 생성합니다.
        /// </summary>
        /// <returns>성공 여부</returns>
        protected override Boolean ComponentSqlBuilder( )
        {
            Boolean result = false;

            // When neither flag is set, the SQL registered earlier is kept and the method reports
            // success without doing any work.
            if( Changed || columns.Changed )
            {
                columnsCommand.Clear( );
                sqlText.Clear( );
                param.Clear( );

                // With no columns nothing is registered and the method returns false, and Changed
                // stays set below, so a later call builds again.
                if( ((IColumnCollection)columns).Count > 0 )
                {
                    // A separate builder with "," makes each column fragment one comma-separated
                    // item inside the parentheses.
                    SqlTextBuilder values = new SqlTextBuilder( "," );
                    CommandData data = null;

                    foreach( SqlCeInsertColumn item in columns.Children )
                    {
                        data = BuildValues( item, item.Value );

                        columnsCommand.Add( item, data );
                    }

                    foreach( KeyValuePair<ISqlComponent,CommandData> item in columnsCommand )
                    {
                        // A column whose fragment is empty adds no text, but its parameters are
                        // still collected below.
                        if( !String.IsNullOrEmpty( item.Value.SqlText ) )
                        {
                            values.Add( item.Value.SqlText );
                        }

                        if( item.Value.Parameters != null )
                        {
                            param.AddRange( item.Value.Parameters );
                        }
                    }

                    sqlText.Add( "VALUES" );
                    sqlText.Add( "(" );
                    sqlText.Add( values.ToString( ) );
                    sqlText.Add( ")" );

                    // Without a container the text is built but not registered, and the build
                    // still counts as successful.
                    if( GetSqlContainer( ) != null )
                    {
                        GetSqlContainer( ).RegisterSql( this, sqlText.ToString( ) );
                        GetSqlContainer( ).RegisterParameter( this, param.ToArray( ) );
                    }

                    result = true;
                }

                Changed = !result;
            }
            else
            {
                result = true;
            }

            return result;
        }

        protected virtual void InitInstance( )
        {
            columnsCommand = new Dictionary<ISqlComponent,CommandData>( );
            sqlText = new SqlTextBuilder( );
            param = new ParameterCollection( );
        }

        private void SqlCeInsertValues_SqlComponentChanged( object sender, SqlComponentChangedEventArgs e )
        {
            // Any SqlCeInsertColumnCollection reported by the container marks this component
            // changed, not only the one it holds, while other component types are ignored.
            if( e != null && e.SqlComponent is SqlCeInsertColumnCollection )
            {
                Changed = true;
            }
        }
    }
}
