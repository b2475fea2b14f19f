namespace Telremex.Data.Common
{
    /// <summary>
    /// Represents a OUTER JOIN syntax.
    /// </summary>
    public abstract class OuterJoin : SqlComponentContainerBase, IJoin
    {
        /// <summary>
        /// Defaults to the first member of OuterJoinType until it is set.
        /// </summary>
        private OuterJoinType joinType;

        /// <summary>
        /// When overridden in a derived class, gets the specified <see cref="T:TableComponent" />.
        /// </summary>
        /// <returns>The specified <see cref="T:TableComponent" />.</returns>
        protected abstract TableComponent GetTableComponent();
        /// <summary>
        /// When overridden in a derived class, gets the specified <see cref="T:Telremex.Data.Common.On" />.
        /// </summary>
        /// <returns>The specified <see cref="T:Telremex.Data.Common.On" />.</returns>
        protected abstract On GetOnCondition();

        /// <summary>
        /// Gets or sets the type of outer join.
        /// </summary>
        public OuterJoinType JoinType
        {
            get
            {
                return this.GetOuterJoinType();
            }
            set
            {
                // Changes go through the virtual setter, so overrides can track the join type in
                // another way.
                this.SetOuterJoinType(value);
            }
        }
        /// <summary>
        /// Gets the specified <see cref="T:Telremex.Data.Common.On" />.
        /// </summary>
        public On On
        {
            get
            {
                return this.GetOnCondition();
            }
        }

        /// <summary>
        /// When overriding in a derived class, gets the outer join type for this outer join.
        /// </summary>
        /// <returns>The <see cref="T:Telremex.Data.Common.OuterJoinType" /> value for this outer join.</returns>
        protected virtual OuterJoinType GetOuterJoinType()
        {
            return this.joinType;
        }
        /// <summary>
        /// When overriding in a derived class, sets the outer join type for this outer join.
        /// </summary>
        /// <param name="joinType">The outer join type to be set.</param>
        protected virtual void SetOuterJoinType(OuterJoinType joinType)
        {
            // Assigning the same value leaves Changed alone, which avoids rebuilding the SQL
            // needlessly.
            if (this.joinType != joinType)
            {
                this.joinType = joinType;
                // Marking the join changed makes the next SQL build regenerate with the new join
                // type.
                this.Changed = true;
            }
        }

        #region IJoin members

        ITableComponent IJoin.TableComponent
        {
            get
            {
                return this.GetTableComponent();
            }
        }

        #endregion
    }
}
