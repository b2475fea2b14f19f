using System;
using System.Data;
using System.Collections.Generic;

using MySql.Data.MySqlClient;

using Telremex.Collections;
using Telremex.Data.Common;
using Telremex.Data.MySql.Common;
using Telremex.Data.MySql.Tables;
using Telremex.Data.MySql.Columns;

namespace Telremex.Data.MySql.Conditions
{
    public sealed class MySqlSelectWhere : MySqlWhere
    {
        private MySqlSelectTableCollection tables;

        /// <summary>
        /// Obtém ou define a coleção de tabelas da instrução "select".
        /// </summary>
        internal MySqlSelectTableCollection Tables
        {
            get
            {
                return this.tables;
            }
            set
            {
                if (this.tables != value)
                {
                    this.tables = value;

                    // The new collection reaches the inner condition so that it can rebind its
                    // handlers and column lookups. The inner condition only exists after
                    // CreateComplexCondition has run.
                    if (this.Condition != null)
                    {
                        (this.Condition as MySqlSelectWhere.ComplexCondition).Tables = value;
                    }
                }
            }
        }

        private MySqlSelectWhere.ComplexCondition Condition
        {
            get
            {
                return this.complexCondition as MySqlSelectWhere.ComplexCondition;
            }
        }

        #region Construtor

        /// <summary>
        /// Cria uma nova instância de <see cref="MySqlSelectWhere"/>.
        /// </summary>
        /// <param name="tables">Coleção de tabelas da instrução "select".</param>
        /// <param name="container">Instância de <see cref="ISqlContainer"/> responsável pela "cláusula where".</param>
        public MySqlSelectWhere(MySqlSelectTableCollection tables, ISqlContainer container)
            : base(container)
        {
            // This goes through the setter, so an inner condition that the base constructor has
            // already created receives the same collection.
            this.Tables = tables;
        }

        #endregion

        /// <summary>
        /// Cria uma nova instância de <see cref="MySqlWhere.ComplexCondition"/>
        /// adequada para a Condição a utilizar.
        /// </summary>
        protected override void CreateComplexCondition()
        {
            // The result is not kept here. The new condition is expected to register itself
            // through the container it is given, which is then read back through the Condition
            // property.
            new MySqlSelectWhere.ComplexCondition(this.tables, this);
        }

        #region class ComplexCondition

        /// <summary>
        /// Representa a condição complexa das cláusulas 'where' para a instrução 'select'.
        /// </summary>
        internal sealed class ComplexCondition : MySqlWhere.ComplexCondition
        {
            private MySqlSelectTableCollection tables;
            /// <summary>
            /// Obtém ou define a coleção de tabelas da instrução "select".
            /// </summary>
            internal MySqlSelectTableCollection Tables
            {
                get
                {
                    return this.tables;
                }
                set
                {
                    if (this.tables != value)
                    {
                        // On the first assignment there is no old collection, so there is nothing
                        // to clear or unsubscribe from. On a later swap, every condition built
                        // against the old tables is cleared before the handler is detached,
                        // because those conditions point at columns of the old collection.
                        if (this.tables != null)
                        {
                            this.Clear();
                            this.tables.FirstDataSchemaChanged -= new NotifyCollectionChangedEventHandler(Tables_CollectionChanged);
                        }
                        this.tables = value;
                        // A null value would throw here, so a condition always needs a table
                        // collection; the constructor passes its argument straight through to this
                        // setter.
                        this.tables.FirstDataSchemaChanged += new NotifyCollectionChangedEventHandler(Tables_CollectionChanged);
                        // Marking the condition as changed makes the SQL builder regenerate the
                        // clause after a swap of tables, even if the cleared list was already
                        // empty.
                        this.Changed = true;
                    }
                }
            }

            /// <param name="tables">Coleção de tabelas da instrução "select".</param>
            /// <param name="container">Instância de <see cref="ISqlContainer"/> responsável pela "condição where".</param>
            public ComplexCondition(MySqlSelectTableCollection tables, ISqlContainer container)
                : base(container)
            {
                this.Tables = tables;
            }

            /// <summary>
            /// Cria uma nova instância de <see cref="MySqlWhere.BetweenCondition"/>
            /// que determina se um valor está compreendido num intervalo de valores.
            /// </summary>
            /// <param name="mySqlDbType">Tipo de dados a utilizar para tratar os valores.</param>
            /// <param name="leftValue">Valor a testar se está dentro do intervalo.</param> 
            /// <param name="minValue">Valor mínimo do intervalo.</param> 
            /// <param name="maxValue">Valor máximo do intervalo.</param>
            /// <returns>Retorno da interface da SGBD.</returns>
            public override MySqlWhere.ComplexCondition Between(
                MySqlDbType mySqlDbType,
                object leftValue,
                object minValue,
                object maxValue)
            {
                // The new condition joins this complex condition through the container argument,
                // which is why the local is not used after its properties are set. The type is set
                // before the operands so that the values are handled with it.
                MySqlSelectWhere.BetweenCondition between = new BetweenCondition(this.tables, this);
                between.MySqlDbType = mySqlDbType;
                between.LeftOperand = leftValue;
                between.MinValue = minValue;
                between.MaxValue = maxValue;

                return this; // Retorno da interface da SGBD
            }

            /// <summary>
            /// Cria uma nova instância de <see cref="MySqlWhere.BetweenCondition"/>
            /// que determina se um valor está compreendido num intervalo de valores.
            /// </summary>
            /// <param name="mySqlDbType">Tipo de dados a utilizar para tratar os valores.</param>
            /// <param name="leftValue">Valor a testar se está dentro do intervalo.</param> 
            /// <param name="minValue">Valor mínimo do intervalo.</param> 
            /// <param name="maxValue">Valor máximo do intervalo.</param>
            /// <param name="cond">Retorna a instância de <see cref="MySqlWhere.BetweenCondition"/>.</param>
            /// <returns>Retorno da interface da SGBD.</returns>
            public override MySqlWhere.ComplexCondition Between(
                MySqlDbType mySqlDbType,
                object leftValue,
                object minValue,
                object maxValue,
                out MySqlWhere.BetweenCondition cond)
            {
                cond = new BetweenCondition(this.tables, this);
                cond.MySqlDbType = mySqlDbType;
                cond.LeftOperand = leftValue;
                cond.MinValue = minValue;
                cond.MaxValue = maxValue;

                return this; // Retorno da interface da SGBD
            }

            /// <summary>
            /// Cria uma nova instância de <see cref="MySqlWhere.ComparisonCondition"/>
            /// que representa uma condição composta por um operador binário.
            /// </summary>
            /// <param name="mySqlDbType">Tipo de dados a utilizar para tratar os valores.</param>
            /// <param name="leftValue">Valor do operador esquerdo.</param> 
            /// <param name="op">Operador de comparação.</param> 
            /// <param name="rightValue">Valor do operador direito.</param>
            /// <returns>Retorno da interface da SGBD.</returns>
            public override MySqlWhere.ComplexCondition Compare(
                MySqlDbType mySqlDbType,
                object leftValue,
                ComparisonOperator op,
                object rightValue)
            {
                MySqlSelectWhere.ComparisonCondition comparison = new ComparisonCondition(op, this.tables, this);
                comparison.MySqlDbType = mySqlDbType;
                comparison.LeftOperand = leftValue;
                comparison.RightOperand = rightValue;

                return this; // Retorno da interface da SGBD
            }

            /// <summary>
            /// Cria uma nova instância de <see cref="MySqlWhere.ComparisonCondition"/>
            /// que representa uma condição composta por um operador binário.
            /// </summary>
            /// <param name="mySqlDbType">Tipo de dados a utilizar para tratar os valores.</param>
            /// <param name="leftValue">Valor do operador esquerdo.</param> 
            /// <param name="op">Operador de comparação.</param> 
            /// <param name="rightValue">Valor do operador direito.</param>
            /// <param name="cond">Retorna a instância de <see cref="MySqlWhere.ComparisonCondition"/>.</param>
            /// <returns>Retorno da interface da SGBD.</returns>
            public override MySqlWhere.ComplexCondition Compare(
                MySqlDbType mySqlDbType,
                object leftValue,
                ComparisonOperator op,
                object rightValue,
                out MySqlWhere.ComparisonCondition cond)
            {
                cond = new ComparisonCondition(op, this.tables, this);
                cond.MySqlDbType = mySqlDbType;
                cond.LeftOperand = leftValue;
                cond.RightOperand = rightValue;

                return this; // Retorno da interface da SGBD
            }

            /// <summary>
            /// Cria uma nova instância de <see cref="MySqlWhere.InCondition"/>
            /// que determina se um valor especificado coincide com qualquer valor numa sub-consulta ou lista de valores.
            /// </summary>
            /// <param name="mySqlDbType">Tipo de dados a utilizar para tratar os valores.</param>
            /// <param name="leftValue">Valor a pesquisar.</param>
            /// <param name="rightValues">Conjunto de valores onde efetuar a pesquisa.</param>
            /// <returns>Retorno da instância de <see cref="ComplexCondition"/> a fim de invocar métodos subsequentes.</returns>
            public override MySqlWhere.ComplexCondition In(
                MySqlDbType mySqlDbType,
                object leftValue,
                params object[] rightValues)
            {
                MySqlSelectWhere.InCondition inCondition = new InCondition(this.tables, this);
                inCondition.MySqlDbType = mySqlDbType;
                inCondition.LeftOperand = leftValue;
                inCondition.RightOperands.AddRange(rightValues);

                return this; // Retorno da instância de ComplexCondition
            }

            /// <summary>
            /// Cria uma nova instância de <see cref="MySqlWhere.InCondition"/>
            /// que determina se um valor especificado coincide com qualquer valor numa sub-consulta ou lista de valores.
            /// </summary>
            /// <param name="cond">Retorna a instância de <see cref="MySqlWhere.InCondition"/>.</param>
            /// <param name="mySqlDbType">Tipo de dados a utilizar para tratar os valores.</param>
            /// <param name="leftValue">Valor a pesquisar.</param>
            /// <param name="rightValues">Conjunto de valores onde efetuar a pesquisa.</param>
            /// <returns>Retorno da instância de <see cref="ComplexCondition"/> a fim de invocar métodos subsequentes.</returns>
            public override MySqlWhere.ComplexCondition In(
                out MySqlWhere.InCondition cond,
                MySqlDbType mySqlDbType,
                object leftValue,
                params object[] rightValues)
            {
                cond = new InCondition(this.tables, this);
                cond.MySqlDbType = mySqlDbType;
                cond.LeftOperand = leftValue;
                cond.RightOperands.AddRange(rightValues);

                return this; // Retorno da instância de ComplexCondition
            }

            /// <summary>
            /// Cria uma nova instância de <see cref="MySqlWhere.LikeCondition"/>
            /// que determina se um valor de carácter se adapta a um padrão especificado.
            /// </summary>
            /// <param name="mySqlDbType">Tipo de dados a utilizar para tratar os valores.</param>
            /// <param name="leftValue">Valor a testar se se adapta ao padrão especificado.</param>
            /// <param name="rightValue">Padrão contra o qual se testa o valor esquerdo.</param>
            /// <returns>Retorno da instância de <see cref="ComplexCondition"/> a fim de invocar métodos subsequentes.</returns>
            public override MySqlWhere.ComplexCondition Like(
                MySqlDbType mySqlDbType,
                object leftValue,
                object rightValue)
            {
                MySqlSelectWhere.LikeCondition like = new LikeCondition(this.tables, this);
                like.MySqlDbType = mySqlDbType;
                like.LeftOperand = leftValue;
                like.RightOperand = rightValue;

                return this; // Retorno da instância de ComplexCondition
            }

            /// <summary>
            /// Cria uma nova instância de <see cref="MySqlWhere.LikeCondition"/>
            /// que determina se um valor de carácter se adapta a um padrão especificado.
            /// </summary>
            /// <param name="mySqlDbType">Tipo de dados a utilizar para tratar os valores.</param>
            /// <param name="leftValue">Valor a testar se se adapta ao padrão especificado.</param>
            /// <param name="rightValue">Padrão contra o qual se testa o valor esquerdo.</param>
            /// <param name="cond">Retorna a instância de <see cref="MySqlWhere.LikeCondition"/>.</param>
            /// <returns>Retorno da instância de <see cref="ComplexCondition"/> a fim de invocar métodos subsequentes.</returns>
            public override MySqlWhere.ComplexCondition Like(
                MySqlDbType mySqlDbType,
                object leftValue,
                object rightValue,
                out MySqlWhere.LikeCondition cond)
            {
                cond = new LikeCondition(this.tables, this);
                cond.MySqlDbType = mySqlDbType;
                cond.LeftOperand = leftValue;
                cond.RightOperand = rightValue;

                return this; // Retorno da instância de ComplexCondition
            }

            #region protected

            /// <summary>
            /// Cria uma nova instância de <see cref="Telremex.Data.Common.BetweenCondition"/>.
            /// </summary>
            /// <param name="dbType">Tipo de dados a utilizar para tratar os valores.</param>
            /// <param name="leftValue">Valor a testar se está dentro do intervalo.</param>
            /// <param name="minValue">Valor mínimo do intervalo.</param>
            /// <param name="maxValue">Valor máximo do intervalo.</param>
            /// <returns>Nova instância de <see cref="Telremex.Data.Common.BetweenCondition"/>.</returns>
            protected override Telremex.Data.Common.BetweenCondition CreateBetween(
                DbType dbType,
                object leftValue,
                object minValue,
                object maxValue)
            {
                MySqlWhere.BetweenCondition between = null;

                // The generic DbType is converted to the default MySqlDbType, so a condition built
                // through the common API takes the same path as the MySQL-specific overloads.
                this.Between(
                    MySqlDbTypeMapper.Instance.GetDefaultMySqlDbType(dbType),
                    leftValue,
                    minValue,
                    maxValue,
                    out between);

                return between;
            }

            /// <summary>
            /// Cria uma nova instância de <see cref="Telremex.Data.Common.ComparisonCondition"/>
            /// que representa uma condição composta por um operador binário.
            /// </summary>
            /// <param name="dbType">Tipo de dados a utilizar para tratar os valores.</param>
            /// <param name="leftValue">Valor do operador esquerdo.</param>
            /// <param name="op">Operador de comparação.</param>
            /// <param name="rightValue">Valor do operador direito.</param>
            /// <returns>Nova instância de <see cref="Telremex.Data.Common.ComparisonCondition"/>.</returns>
            protected override Telremex.Data.Common.ComparisonCondition CreateCompare(
                DbType dbType,
                object leftValue,
                ComparisonOperator op,
                object rightValue)
            {
                MySqlWhere.ComparisonCondition comparison = null;

                this.Compare(
                    MySqlDbTypeMapper.Instance.GetDefaultMySqlDbType(dbType),
                    leftValue,
                    op,
                    rightValue,
                    out comparison);

                return comparison;
            }

            /// <summary>
            /// Cria uma nova instância de <see cref="Telremex.Data.Common.InCondition"/>
            /// que determina se um valor especificado coincide com qualquer valor numa sub-consulta ou lista de valores.
            /// </summary>
            /// <param name="dbType">Tipo de dados a utilizar para tratar os valores.</param>
            /// <param name="leftValue">Valor a pesquisar.</param>
            /// <param name="rightValues">Conjunto de valores onde efetuar a pesquisa.</param>
            /// <returns>Nova instância de <see cref="Telremex.Data.Common.InCondition"/>.</returns>
            protected override Telremex.Data.Common.InCondition CreateIn(
                DbType dbType,
                object leftValue,
                params object[] rightValues)
            {
                MySqlWhere.InCondition cond = null;

                this.In(
                    out cond,
                    MySqlDbTypeMapper.Instance.GetDefaultMySqlDbType(dbType),
                    leftValue,
                    rightValues);

                return cond;
            }

            /// <summary>
            /// Cria uma nova instância de <see cref="Telremex.Data.Common.LikeCondition"/>
            /// que determina se um valor de carácter se adapta a um padrão especificado.
            /// </summary>
            /// <param name="dbType">Tipo de dados a utilizar para tratar os valores.</param>
            /// <param name="leftValue">Valor a testar se se adapta ao padrão especificado.</param>
            /// <param name="rightValue">Padrão contra o qual se testa o valor esquerdo.</param>
            /// <returns>Nova instância de <see cref="Telremex.Data.Common.LikeCondition"/>.</returns>
            protected override Telremex.Data.Common.LikeCondition CreateLike(
                DbType dbType,
                object leftValue,
                object rightValue)
            {
                MySqlWhere.LikeCondition cond = null;

                this.Like(
                    MySqlDbTypeMapper.Instance.GetDefaultMySqlDbType(dbType),
                    leftValue,
                    rightValue,
                    out cond);

                return cond;
            }

            #endregion

            private void Tables_CollectionChanged(
                object sender,
                NotifyCollectionChangedEventArgs e)
            {
                // Only removals and replacements can take columns out of the query; additions
                // never invalidate an existing condition, so other actions are ignored.
                if (e.Action == NotifyCollectionChangedAction.Remove || e.Action == NotifyCollectionChangedAction.Replace)
                {
                    List<Column> removeColumns = new List<Column>();
                    List<ISqlComponent> removeComponents = new List<ISqlComponent>();

                    // Recolhe as colunas que deixaram de fazer parte dos resultados da consulta
                    foreach (KeyValuePair<object, MySqlSelectTableCollection.SelectTableData> pair in e.OldItems)
                    {
                        foreach (Column column in pair.Value.TableComponent.Columns.Schema)
                        {
                            removeColumns.Add(column);
                        }
                    }

                    // Caso exista algumas colunas removidas
                    if (removeColumns.Count > 0)
                    {
                        ICondition condition = null;
                        Column column = null;

                        // Verifica se a condição where contém alguma coluna que deixou de estar nos resultados da consulta
                        foreach (ISqlComponent component in this.components.Keys)
                        {
                            if (component is ICondition)
                            {
                                condition = component as ICondition;

                                foreach (object operand in condition.Operands)
                                {
                                    if (operand is Column)
                                    {
                                        column = operand as Column;

                                        // Se a coluna que deixou de estar nos resultados fazer parte de uma condição existente
                                        // regista essa condição num array que será utilizado em seguida para a eliminar da collection.
                                        if (removeColumns.Contains(column))
                                        {
                                            removeComponents.Add(component);
                                            // One removed column is enough to drop the whole
                                            // condition; the break keeps the same condition from
                                            // being added to the list twice.
                                            break;
                                        }
                                    }
                                }
                            }
                        }

                        // Remove as condições que tem colunas que deixaram de estar nos resultados
                        foreach (ISqlComponent component in removeComponents)
                        {
                            this.RemoveComponent(component);
                        }

                        // Caso tenham sido removidas algumas condições
                        if (removeComponents.Count > 0)
                        {
                            // Notificações para o SqlBuilder de que deve regenerar os componentes SQL das condições
                            this.Changed = true;
                        }
                    }
                }
            }
        }

        #endregion

        #region class BetweenCondition

        /// <summary>
        /// Representa uma condição de intervalo entre dois valores.
        /// </summary>
        /// <remarks>Gera texto SQL no formato <em>LeftOperand [Not] Between MinValue And MaxValue</em>.</remarks>
        public sealed class BetweenCondition : MySqlWhere.BetweenCondition
        {
            private MySqlSelectTableCollection tables;

            /// <param name="tables">Coleção de tabelas da instrução "select".</param>
            /// <param name="container">Instância de <see cref="ISqlContainer"/> responsável pela "condição where".</param>
            public BetweenCondition(MySqlSelectTableCollection tables, ISqlContainer container)
                : base(container)
            {
                this.tables = tables;
            }

            /// <summary>
            /// Adiciona um ISqlComponent ao componente.
            /// </summary>
            /// <remarks>Identifica as colunas para poderem aceder ao DataSchema dessas colunas</remarks>
            /// <param name="component">Componente SQL a adicionar.</param>
            protected override void AddComponent(ISqlComponent component)
            {
                if (component is MySqlSelectColumn || component is MySqlValueComponent)
                {
                    // Reassigning an operand calls AddComponent again with the same component. It
                    // is only re-attached when its site is missing or belongs to another
                    // container, so it is never registered twice.
                    if (component == this.leftComponent)
                    {
                        if (this.leftComponent.Site == null || this.leftComponent.Site.Container != this)
                        {
                            base.AddLeftOperandComponent(this.leftComponent);
                        }
                    }
                    else if (component == this.minComponent)
                    {
                        if (this.minComponent.Site == null || this.minComponent.Site.Container != this)
                        {
                            base.AddMinValueComponent();
                        }
                    }
                    else if (component == this.maxComponent)
                    {
                        if (this.maxComponent.Site == null || this.maxComponent.Site.Container != this)
                        {
                            base.AddMaxValueComponent();
                        }
                    }
                    else
                    {
                        // A component that is not yet known fills the first empty slot in the
                        // order left operand, minimum, then maximum. For example, three value
                        // components added one after another become the left operand, the minimum
                        // and the maximum. A fourth one throws.
                        if (this.leftComponent == null)
                        {
                            this.leftComponent = component;
                            base.AddLeftOperandComponent(this.leftComponent);
                        }
                        else if (this.minComponent == null)
                        {
                            this.minComponent = component;
                            base.AddMinValueComponent();
                        }
                        else if (this.maxComponent == null)
                        {
                            this.maxComponent = component;
                            base.AddMaxValueComponent();
                        }
                        else
                        {
                            ExceptionHelper.ThrowComponentExists("component", component, this);
                        }
                    }
                }
                else if (component is SqlComponent)
                {
                    base.AddComponent(component);
                }
                else
                {
                    ExceptionHelper.ThrowInvalidComponentType(
                        "component",
                        this,
                        new Type[] { typeof(MySqlSelectColumn), typeof(MySqlValueComponent), typeof(SqlComponent) });
                }
            }

            /// <summary>
            /// Notificação para criar um componente SQL para o valor do operador esquerdo desconhecido.
            /// </summary>
            /// <param name="value">Valor a analisar para criar o componente.</param>
            protected override ISqlComponent CreateExpressionComponent(object value)
            {
                ISqlComponent component = null;

                if (value is Column)
                {
                    Column column = value as Column;
                    MySqlSelectColumn sqlColumn = null;

                    // Any failure in the lookup counts as "column not in the query", whether the
                    // table is missing from the collection or the column is missing from the
                    // table. Both cases end in the same ThrowNotInDataSchema error.
                    try
                    {
                        sqlColumn = this.tables[column.DataSchema].Columns[column];

                        if (sqlColumn == null)
                        {
                            throw new Exception();
                        }
                    }
                    catch
                    {
                        ExceptionHelper.ThrowColumnNotFound(column.Name);
                    }

                    // A ConditionColumn wraps the query's column under this condition's container,
                    // so the condition renders its own copy and does not take over the column that
                    // was selected.
                    component = new ConditionColumn(
                        sqlColumn,
                        this);

                    // The value type comes from the column's DbType, so a column operand sets the
                    // type used for the other operands of the condition.
                    this.MySqlDbType = MySqlDbTypeMapper.Instance.GetDefaultMySqlDbType(column.DbType);
                }
                else if (value != null)
                {
                    this.MySqlDbType = MySqlDbTypeMapper.Instance.GetDefaultMySqlDbType(value.GetType());

                    component = new MySqlValueComponent(
                        this.MySqlDbType,
                        value,
                        this);
                }
                else
                {
                    // A null value has no runtime type to map from, so Blob is used as a fixed
                    // type for it.
                    this.MySqlDbType = MySqlDbType.Blob;

                    component = new MySqlValueComponent(
                        this.MySqlDbType,
                        value,
                        this);
                }

                return component;
            }
        }

        #endregion

        #region class ConditionColumn

        /// <summary>
        /// Representa uma coluna da instrução "select" utilizada numa condição.
        /// </summary>
        private sealed class ConditionColumn : MySqlSelectColumn
        {
            /// <param name="column">Coluna da instrução "select" a utilizar.</param>
            /// <param name="container">Instância de <see cref="ISqlContainer"/> responsável pela coluna.</param>
            internal ConditionColumn(MySqlSelectColumn column, ISqlContainer container)
                : base(column, container)
            {
            }

            /// <param name="column">Coluna do DataSchema.</param>
            /// <param name="table">Tabela da instrução "select" a que pertence a coluna.</param>
            /// <param name="container">Instância de <see cref="ISqlContainer"/> responsável pela coluna.</param>
            internal ConditionColumn(Column column, MySqlSelectTable table, ISqlContainer container)
                : base(column, table, container)
            {
            }

            /// <summary>
            /// Regista o texto SQL da coluna no contentor quando este foi alterado.
            /// </summary>
            /// <returns>Indica se o texto SQL foi gerado.</returns>
            protected override bool ComponentSqlBuilder()
            {
                // SQL is registered only when something has changed, and the flag is cleared even
                // without a container. The method always returns true, so this column always
                // counts as generated.
                if (this.Changed)
                {
                    ISqlContainer container = this.GetSqlContainer();

                    if (container != null)
                    {
                        container.RegisterSql(this, this.HostName);
                    }

                    this.Changed = false;
                }

                return true;
            }
        }

        #endregion

        #region class ComparisonCondition

        /// <summary>
        /// Representa uma condição que consiste num operador binário e dois operandos. O operador pode ser e qualquer operador de comparação.
        /// </summary>
        /// <remarks>Gera texto SQL no formato <em>Expression Comparison VALUE</em>.</remarks>
        public sealed class ComparisonCondition : MySqlWhere.ComparisonCondition
        {
            private MySqlSelectTableCollection tables;

            /// <param name="tables">Coleção de tabelas da instrução "select".</param>
            /// <param name="container">Instância de <see cref="ISqlContainer"/> responsável pela "condição where".</param>
            public ComparisonCondition(MySqlSelectTableCollection tables, ISqlContainer container)
                : base(ComparisonOperator.Equal, container)
            {
                this.tables = tables;
            }

            /// <param name="op">Operador da condição.</param>
            /// <param name="tables">Coleção de tabelas da instrução "select".</param>
            /// <param name="container">Instância de <see cref="ISqlContainer"/> responsável pela "condição where".</param>
            public ComparisonCondition(ComparisonOperator op, MySqlSelectTableCollection tables, ISqlContainer container)
                : base(op, container)
            {
                this.tables = tables;
            }

            /// <summary>
            /// Adiciona um ISqlComponent ao componente.
            /// </summary>
            /// <remarks>Identifica as colunas para poderem aceder ao DataSchema dessas colunas</remarks>
            /// <param name="component">Componente SQL a adicionar.</param>
            protected override void AddComponent(ISqlComponent component)
            {
                if (component is MySqlSelectColumn || component is MySqlValueComponent)
                {
                    if (component == this.leftOperandComponent)
                    {
                        if (this.leftOperandComponent.Site == null || this.leftOperandComponent.Site.Container != this)
                        {
                            base.AddLeftOperandComponent(this.leftOperandComponent);
                        }
                    }
                    else if (component == this.rightOperandComponent)
                    {
                        if (this.rightOperandComponent.Site == null || this.rightOperandComponent.Site.Container != this)
                        {
                            base.AddRightOperandComponent();
                        }
                    }
                    else
                    {
                        // Unknown components fill the left operand first and then the right
                        // operand; a third one throws.
                        if (this.leftOperandComponent == null)
                        {
                            this.leftOperandComponent = component;
                            base.AddLeftOperandComponent(this.leftOperandComponent);
                        }
                        else if (this.rightOperandComponent == null)
                        {
                            this.rightOperandComponent = component;
                            base.AddRightOperandComponent();
                        }
                        else
                        {
                            ExceptionHelper.ThrowComponentExists("component", component, this);
                        }
                    }
                }
                else if (component is ComparisonOperatorComponent)
                {
                    base.AddComponent(component);
                }
                else
                {
                    ExceptionHelper.ThrowInvalidComponentType(
                        "component",
                        this,
                        new Type[] { typeof(MySqlSelectColumn), typeof(MySqlValueComponent), typeof(ComparisonOperatorComponent) });
                }
            }

            /// <summary>
            /// Notificação para criar um componente SQL para o valor do operador esquerdo desconhecido.
            /// </summary>
            /// <param name="value">Valor a analisar para criar o componente.</param>
            protected override ISqlComponent CreateExpressionComponent(object value)
            {
                ISqlComponent component = null;

                if (value is Column)
                {
                    Column column = value as Column;
                    MySqlSelectColumn sqlColumn = null;

                    try
                    {
                        sqlColumn = this.tables[column.DataSchema].Columns[column];

                        if (sqlColumn == null)
                        {
                            throw new Exception();
                        }
                    }
                    catch
                    {
                        ExceptionHelper.ThrowColumnNotFound(column.Name);
                    }

                    component = new ConditionColumn(
                        sqlColumn,
                        this);

                    this.MySqlDbType = MySqlDbTypeMapper.Instance.GetDefaultMySqlDbType(column.DbType);
                }
                else if (value != null)
                {
                    this.MySqlDbType = MySqlDbTypeMapper.Instance.GetDefaultMySqlDbType(value.GetType());

                    component = new MySqlValueComponent(
                        this.MySqlDbType,
                        value,
                        this);
                }
                else
                {
                    this.MySqlDbType = MySqlDbType.Blob;

                    component = new MySqlValueComponent(
                        this.MySqlDbType,
                        value,
                        this);
                }

                return component;
            }
        }

        #endregion

        #region class InCondition

        /// <summary>
        /// Representa uma condição que determina se um valor especificado coincide com qualquer valor numa sub-consulta ou lista de valores.
        /// </summary>
        /// <remarks>Gera texto SQL no formato <em>Expression In (Value[,...])</em>.</remarks>
        public sealed class InCondition : MySqlWhere.InCondition
        {
            private MySqlSelectTableCollection tables;

            /// <param name="tables">Coleção de tabelas da instrução "select".</param>
            /// <param name="container">Instância de <see cref="ISqlContainer"/> responsável pela "condição where".</param>
            public InCondition(MySqlSelectTableCollection tables, ISqlContainer container)
                : base(container)
            {
                this.tables = tables;
            }

            /// <summary>
            /// Adiciona um ISqlComponent ao componente.
            /// </summary>
            /// <remarks>Identifica as colunas para poderem aceder ao DataSchema dessas colunas</remarks>
            /// <param name="component">Componente SQL a adicionar.</param>
            protected override void AddComponent(ISqlComponent component)
            {
                if (component is MySqlSelectColumn || component is MySqlValueComponent)
                {
                    if (component == this.leftComponent)
                    {
                        if (this.leftComponent.Site == null || this.leftComponent.Site.Container != this)
                        {
                            base.AddLeftOperandComponent(this.leftComponent);
                        }
                    }
                    else
                    {
                        // Only the left operand goes through this path. The list values are added
                        // to the operand collection, which is handed on to the base class by the
                        // branch below.
                        if (this.leftComponent == null)
                        {
                            this.leftComponent = component;
                            base.AddLeftOperandComponent(this.leftComponent);
                        }
                        else
                        {
                            ExceptionHelper.ThrowComponentExists("component", component, this);
                        }
                    }
                }
                else if (component is SqlComponent || component is SqlContainer)
                {
                    base.AddComponent(component);
                }
                else
                {
                    ExceptionHelper.ThrowInvalidComponentType(
                        "component",
                        this,
                        new Type[] { typeof(MySqlSelectColumn), typeof(MySqlValueComponent), typeof(SqlComponent), typeof(SqlContainer) });
                }
            }

            /// <summary>
            /// Notificação para criar um componente SQL para o valor do operador esquerdo desconhecido.
            /// </summary>
            /// <param name="container">Instância de <see cref="ISqlContainer"/> responsável pelo conteúdo do valor.</param>
            /// <param name="value">Valor a analisar para criar o componente.</param>
            protected override ISqlComponent CreateExpressionComponent(ISqlContainer container, object value)
            {
                ISqlComponent component = null;

                if (value is Column)
                {
                    Column column = value as Column;
                    MySqlSelectColumn sqlColumn = null;

                    try
                    {
                        sqlColumn = this.tables[column.DataSchema].Columns[column];

                        if (sqlColumn == null)
                        {
                            throw new Exception();
                        }
                    }
                    catch
                    {
                        ExceptionHelper.ThrowColumnNotFound(column.Name);
                    }

                    component = new ConditionColumn(
                        sqlColumn,
                        container);

                    // This type is set for every value that is added, so the type of the last item
                    // processed is the one the condition keeps.
                    this.MySqlDbType = MySqlDbTypeMapper.Instance.GetDefaultMySqlDbType(column.DbType);
                }
                else if (value != null)
                {
                    this.MySqlDbType = MySqlDbTypeMapper.Instance.GetDefaultMySqlDbType(value.GetType());

                    component = new MySqlValueComponent(
                        this.MySqlDbType,
                        value,
                        container);
                }
                else
                {
                    this.MySqlDbType = MySqlDbType.Blob;

                    component = new MySqlValueComponent(
                        this.MySqlDbType,
                        value,
                        container);
                }

                return component;
            }
        }

        #endregion

        #region class LikeCondition

        /// <summary>
        /// Representa uma condição que determina se um valor de carácter se adapta a um padrão especificado.
        /// </summary>
        /// <remarks>Gera texto SQL no formato <em>Expression Like 'VALUE'</em>.</remarks>
        public sealed class LikeCondition : MySqlWhere.LikeCondition
        {
            private MySqlSelectTableCollection tables;

            /// <param name="tables">Coleção de tabelas da instrução "select".</param>
            /// <param name="container">Instância de <see cref="ISqlContainer"/> responsável pela "condição where".</param>
            public LikeCondition(MySqlSelectTableCollection tables, ISqlContainer container)
                : base(container)
            {
                this.tables = tables;
            }

            /// <summary>
            /// Adiciona um ISqlComponent ao componente.
            /// </summary>
            /// <remarks>Identifica as colunas para poderem aceder ao DataSchema dessas colunas</remarks>
            /// <param name="component">Componente SQL a adicionar.</param>
            protected override void AddComponent(ISqlComponent component)
            {
                if (component is MySqlSelectColumn || component is MySqlValueComponent)
                {
                    if (component == this.leftComponent)
                    {
                        if (this.leftComponent.Site == null || this.leftComponent.Site.Container != this)
                        {
                            base.AddLeftOperandComponent(this.leftComponent);
                        }
                    }
                    else if (component == this.rightComponent)
                    {
                        if (this.rightComponent.Site == null || this.rightComponent.Site.Container != this)
                        {
                            base.AddRightOperandComponent();
                        }
                    }
                    else
                    {
                        // Unknown components fill the tested value first and then the pattern; a
                        // third one throws.
                        if (this.leftComponent == null)
                        {
                            this.leftComponent = component;
                            base.AddLeftOperandComponent(this.leftComponent);
                        }
                        else if (this.rightComponent == null)
                        {
                            this.rightComponent = component;
                            base.AddRightOperandComponent();
                        }
                        else
                        {
                            ExceptionHelper.ThrowComponentExists("component", component, this);
                        }
                    }
                }
                else if (component is SqlComponent)
                {
                    base.AddComponent(component);
                }
                else
                {
                    ExceptionHelper.ThrowInvalidComponentType(
                        "component",
                        this,
                        new Type[] { typeof(MySqlSelectColumn), typeof(MySqlValueComponent), typeof(SqlComponent) });
                }
            }

            /// <summary>
            /// Notificação para criar um componente SQL para o valor do operador esquerdo desconhecido.
            /// </summary>
            /// <param name="value">Valor a analisar para criar o componente.</param>
            protected override ISqlComponent CreateExpressionComponent(object value)
            {
                ISqlComponent component = null;

                if (value is Column)
                {
                    Column column = value as Column;
                    MySqlSelectColumn sqlColumn = null;

                    try
                    {
                        sqlColumn = this.tables[column.DataSchema].Columns[column];

                        if (sqlColumn == null)
                        {
                            throw new Exception();
                        }
                    }
                    catch
                    {
                        ExceptionHelper.ThrowColumnNotFound(column.Name);
                    }

                    component = new ConditionColumn(
                        sqlColumn,
                        this);

                    this.MySqlDbType = MySqlDbTypeMapper.Instance.GetDefaultMySqlDbType(column.DbType);
                }
                else if (value != null)
                {
                    this.MySqlDbType = MySqlDbTypeMapper.Instance.GetDefaultMySqlDbType(value.GetType());

                    component = new MySqlValueComponent(
                        this.MySqlDbType,
                        value,
                        this);
                }
                else
                {
                    this.MySqlDbType = MySqlDbType.Blob;

                    component = new MySqlValueComponent(
                        this.MySqlDbType,
                        value,
                        this);
                }

                return component;
            }
        }

        #endregion
    }
}
