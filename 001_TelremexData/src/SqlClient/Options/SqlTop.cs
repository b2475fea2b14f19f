/*
 * Renders a TOP clause from a row count, a percent flag and a with-ties flag. Each setter marks
 * the component Changed only when the new value differs. ComponentSqlBuilder rebuilds the text and
 * registers it with the container only while that flag is set, then clears it. WITH TIES is
 * checked against the container's ordering when the text is built, not when the flag is set.
 */
using Telremex.Data.Common;

namespace Telremex.Data.SqlClient.Options
{
    public class SqlTop : SqlComponentBase
    {
        private uint value;
        private bool percent;
        private bool withTies;
        private SqlTextBuilder parameters;

        public uint Value
        {
            get { return GetValue(); }
            set { SetValue(value); }
        }

        public bool Percent
        {
            get { return GetPercent(); }
            set { SetPercent(value); }
        }

        public bool WithTies
        {
            get { return GetWithTies(); }
            set { SetWithTies(value); }
        }

        /// <summary>
        /// True only when the container is an ISelectFrom whose Order has at least one column; any
        /// other container, or none, gives false.
        /// </summary>
        internal bool OrderConfirmed
        {
            get
            {
                ISelectFrom sf = GetSqlContainer() as ISelectFrom;
                if (sf != null && sf.Order != null && sf.Order.Columns.Count > 0)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Defaults to TOP(1) with no PERCENT and no WITH TIES.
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
            // Creates the text builder that ComponentSqlBuilder later clears and fills.
            InitInstance();
            SetValue(value);
            SetPercent(percent);
            SetWithTies(withTies);
            SetSqlContainer(container);
        }

        protected virtual uint GetValue()
        {
            return this.value;
        }

        protected virtual bool GetPercent()
        {
            return percent;
        }

        protected virtual bool GetWithTies()
        {
            return withTies;
        }

        /// <summary>
        /// Assigning the value already held leaves Changed as it is, so no rebuild is requested.
        /// </summary>
        protected virtual void SetValue(uint value)
        {
            if (this.value != value)
            {
                this.value = value;
                Changed = true;
            }
            
        }

        protected virtual void SetPercent(bool percent)
        {
            if (this.percent != percent)
            {
                this.percent = percent;
                Changed = true;
            }
        }

        protected virtual void SetWithTies(bool withTies)
        {
            if (this.withTies != withTies)
            {
                this.withTies = withTies;
                Changed = true;
            }
            
        }

        protected override bool ComponentSqlBuilder()
        {
            bool effected = true;
            // Rebuilds only when a setting changed; otherwise the text registered before stands
            // and true is returned.
            if (Changed)
            {
                ISqlContainer sqlContainer = GetSqlContainer();
                parameters.Clear();
                // Throws before any text is added when WITH TIES is set without order columns,
                // leaving parameters empty and Changed still true.
                CheckWithTies();
                // Example: Value 10 with Percent and WithTies set gives the parts TOP(10), PERCENT
                // and WITH TIES, joined by SqlTextBuilder.
                parameters.Add("TOP" + "(" + value.ToString() + ")");
                if (percent)
                {
                    parameters.Add("PERCENT");
                }
                if (withTies)
                {
                    parameters.Add("WITH TIES");
                }
                if (sqlContainer != null)
                {
                    sqlContainer.RegisterSql(this, parameters.ToString());
                    // The count is written into the text itself, so null is registered as the
                    // parameter.
                    sqlContainer.RegisterParameter(this, null);
                }
                Changed = false;

            }
            return effected;
        }

        protected virtual void InitInstance()
        {
            parameters = new SqlTextBuilder();
        }

        private void CheckWithTies()
        {
            if (withTies && !OrderConfirmed)
            {
                ExceptionHelper.ThrowInvalidComponent("WithTies", this);
            }
        }
    }
}
