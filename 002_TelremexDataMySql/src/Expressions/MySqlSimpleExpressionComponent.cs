namespace Telremex.Data.MySql.Expressions
{
    using System;
    using System.ComponentModel;

#pragma warning disable 612, 618

    /// <summary>
    /// MySQL 的简易表达式组件。
    /// </summary>
    public class MySqlSimpleExpressionComponent : Telremex.Data.Common.SimpleExpressionComponent
    {
        /// <summary>
        /// 获取简易表达式组件的 MySqlDbType 类型值。
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public global::MySql.Data.MySqlClient.MySqlDbType MySqlDbType
        {
            get
            {
                return this.GetMySqlDbType();
            }
        }

        /// <summary>
        /// Starts as Blob. With the one-argument constructor it stays Blob unless the base
        /// constructor calls SetDbType, in which case the override replaces it with the type mapped
        /// from that DbType.
        /// </summary>
        private global::MySql.Data.MySqlClient.MySqlDbType mySqlDbType
            = global::MySql.Data.MySqlClient.MySqlDbType.Blob;

        /// <summary>
        /// 使用指定的值和包含容器初始化 MySqlSimpleExpressionComponent 类的新实例。
        /// </summary>
        /// <param name="value">要添加到简单表达式组件的值。</param>
        /// <param name="container">要添加到简单表达式组件的包含容器。</param>
        public MySqlSimpleExpressionComponent(object value, ISqlContainer container)
            : base(value, container)
        {
        }

        /// <summary>
        /// 使用指定的 MySqlDbType 类型、值和包含容器初始化 MySqlSimpleExpressionComponent 类的新实例。
        /// </summary>
        /// <param name="mySqlDbType">要添加到简单表达式组件的 MySqlDbType 类型值。</param>
        /// <param name="value">要添加到简单表达式组件的值。</param>
        /// <param name="container">要添加到简单表达式组件的包含容器。</param>
        /// <exception cref="ArgumentException">值不是有效的 MySqlDbType 类型。</exception>
        public MySqlSimpleExpressionComponent(global::MySql.Data.MySqlClient.MySqlDbType mySqlDbType, object value,
            ISqlContainer container)
            : base(System.Data.DbType.Object, value, container)
        {
            // The base first receives DbType.Object. This call then stores the MySQL type and
            // pushes the mapped DbType back to the base. If the requested type already equals the
            // stored one, nothing changes and the DbType left by the base constructor stays.
            this.SetMySqlDbType(mySqlDbType);
        }

        /// <summary>
        /// 获取 SqlComponent 的数据工厂。
        /// </summary>
        /// <returns>SQL 组件的数据工厂。</returns>
        protected override Telremex.Data.Common.DataFactory GetDataFactory()
        {
            return Common.MySqlDataFactory.Instance;
        }

        /// <summary>
        /// 设置简易表达式组件的 DbType 类型值。
        /// </summary>
        /// <param name="dbType">要设置的 DbType 类型值。</param>
        /// <exception cref="ArgumentException">值不是有效的 DbType 类型。</exception>
        protected override void SetDbType(System.Data.DbType dbType)
        {
            // The base is updated first. The MySQL type is then always derived from the new
            // DbType, replacing any MySQL type set earlier.
            base.SetDbType(dbType);

            // 设置 DbType 时，转换为相对应的 MySqlDbType
            this.mySqlDbType = Common.MySqlDbTypeMapper.Instance
                .GetDefaultMySqlDbType(dbType);
        }

        /// <summary>
        /// 返回简易表达式组件的 MySqlDbType 类型值。
        /// </summary>
        /// <returns>简易表达式组件的 MySqlDbType 类型值。</returns>
        protected virtual global::MySql.Data.MySqlClient.MySqlDbType GetMySqlDbType()
        {
            return this.mySqlDbType;
        }

        /// <summary>
        /// 设置简易表达式组件的 MySqlDbType 类型值。
        /// </summary>
        /// <param name="mySqlDbType">要设置的 MySqlDbType 类型值。</param>
        /// <exception cref="ArgumentException">值不是有效的 MySqlDbType 类型。</exception>
        protected virtual void SetMySqlDbType(global::MySql.Data.MySqlClient.MySqlDbType mySqlDbType)
        {
            // Equal values are skipped. This calls base.SetDbType, not the override, so the DbType
            // derived here is not mapped back and cannot replace the MySQL type just stored.
            if (!this.mySqlDbType.Equals(mySqlDbType))
            {
                this.mySqlDbType = mySqlDbType;

                // 设置 MySqlDbType 时，转换为相对应的 DbType
                base.SetDbType(Common.MySqlDbTypeMapper.Instance
                    .GetDefaultDbType(mySqlDbType));
            }
        }
    }
}
