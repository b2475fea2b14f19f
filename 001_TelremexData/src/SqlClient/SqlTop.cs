/*
 * Builds a SQL TOP clause and registers its text with the owning container. The setters mark the
 * component as changed only when a value actually differs. ComponentSqlBuilder rebuilds the text
 * only while the component is marked changed, then clears that flag. WITH TIES is written only
 * when the container is an ISelectFrom that has at least one order column.
 */
using Telremex.Data.Common;

namespace Telremex.Data.SqlClient
{
    public class SqlTop : SqlComponentBase
    {
        private uint _value;
        private bool _percent;
        private bool _withTies;
        /// <summary>
        /// Holds the parts of the clause. It is created by InitInstance, so it must exist before
        /// any build runs.
        /// </summary>
        private SqlUnion _sqlUnion;

        public uint Value
        {
            get
            {
                return GetValue();
            }
            set
            {
                SetValue(value);
            }
        }

        public bool Percent
        {
            get
            {
                return GetPercent();
            }
            set
            {
                SetPercent(value);
            }
        }

        public bool WithTies
        {
            get
            {
                return GetWithTies();
            }
            set
            {
                SetWithTies(value);
            }
        }

        /// <summary>
        /// Defaults to TOP(1), with no PERCENT and no WITH TIES.
        /// </summary>
        public SqlTop(ISqlContainer container)
            : this(1, false, false, container)
        {
        }

        public SqlTop(uint value, bool percent, ISqlContainer container)
            : this(value, percent, false, container)
        {
        }

        public SqlTop(uint value, bool percent, bool withTies, ISqlContainer container)
        {
            // Must run before the setters. Each setter marks Changed only if its value differs
            // from the field's default; for example, value 0 with both flags false changes no
            // field here.
            InitInstance();

            SetValue(value);
            SetPercent(percent);
            SetWithTies(withTies);
            SetSqlContainer(container);
        }

        protected virtual uint GetValue()
        {
            return _value;
        }

        protected virtual bool GetPercent()
        {
            return _percent;
        }

        protected virtual bool GetWithTies()
        {
            return _withTies;
        }

        /// <summary>
        /// A null container, a container that is not an ISelectFrom, a null Order or an empty
        /// column list each give false.
        /// </summary>
        protected virtual bool GetSelectAndOrderContainerStatus()
        {
            bool result = false;
            ISelectFrom selectFrom = GetSqlContainer() as ISelectFrom;

            if (selectFrom != null && selectFrom.Order != null && selectFrom.Order.Columns.Count > 0)
            {
                result = true;
            }

            return result;
        }

        protected virtual void SetValue(uint value)
        {
            if (_value != value)
            {
                _value = value;
                Changed = true;
            }
        }

        protected virtual void SetPercent(bool percent)
        {
            if (_percent != percent)
            {
                _percent = percent;
                Changed = true;
            }
        }

        protected virtual void SetWithTies(bool withTies)
        {
            if (_withTies != withTies)
            {
                _withTies = withTies;
                Changed = true;
            }
        }

        protected override bool ComponentSqlBuilder()
        {
            bool result = true;

            // When nothing changed the SQL registered before stands, so true is returned.
            if (Changed)
            {
                ISqlContainer container = GetSqlContainer();

                // Clearing first keeps parts from an earlier build from piling up.
                _sqlUnion.Clear();
                // The value is written into the text itself; for example, 10 with Percent gives
                // the parts "TOP(10)" and "PERCENT".
                _sqlUnion.Add("TOP" + "(" + _value + ")");

                if (_percent)
                {
                    _sqlUnion.Add("PERCENT");
                }

                // When there are no order columns, WithTies is left out of the output without any
                // error.
                if (_withTies && GetSelectAndOrderContainerStatus())
                {
                    _sqlUnion.Add("WITH TIES");
                }

                if (container != null)
                {
                    container.RegisterSql(this, _sqlUnion.ToString());
                    container.RegisterParameter(this, null);
                }

                // Cleared even when the container is null and nothing was registered, so the next
                // build does nothing until a setter changes a value.
                Changed = false;
            }

            return result;
        }

        protected virtual void InitInstance()
        {
            _sqlUnion = new SqlUnion();
        }
    }
}
