/*
 * Wraps one schema object of type T as a table row and tracks its DataRowState. On construction
 * the row reads the object's column fields through the data factory's table factory. It also
 * subscribes to the change event of each column value that notifies, so a Value change moves an
 * Unchanged row to Modified. The owning TableRowCollection drives the other state changes through
 * the internal methods: taking ownership gives Added, Init gives Unchanged when owned and Detached
 * otherwise, and removal gives Detached. The indexers read a column's Value out of the wrapped
 * object by reflection.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;

namespace Telremex.Data
{
    public sealed class TableRow<T> where T : class
    {
        #region Fields
        private T _instance = default(T);
        private DataRowState _currentState = DataRowState.Unchanged;
        /// <summary>
        /// The owning collection; null means the row has no owner. Init, AddDependens and
        /// ModifyDependens check it before changing state.
        /// </summary>
        private TableRowCollection<T> _dependents;
        /// <summary>
        /// Maps each column name to field metadata for T, filled from the table factory; stays null
        /// when the row is built without a schema object.
        /// </summary>
        private Dictionary<string, ColumnFieldInfo> _columnFields;
        #endregion

        #region Properties
        public T DataItem
        {
            get
            {
                return GetDataItem();
            }
        }

        public DataRowState DataRowState
        {
            get
            {
                return GetCurrentState();
            }
        }

        public object this[Column column]
        {
            get
            {
                return GetColumnValueInternal(column);
            }
        }

        public object this[string columnName]
        {
            get
            {
                return GetColumnValueInternal(columnName);
            }
        }
        #endregion

        #region Constructors
        /// <summary>
        /// Builds a row with no schema object; FindColumnFields then sees no change and leaves the
        /// column map unset.
        /// </summary>
        public TableRow()
            : this(default(T))
        {
        }

        /// <summary>
        /// Init runs first while there is no owner yet, so every new row starts Detached; taking
        /// ownership later moves it to Added.
        /// </summary>
        public TableRow(T dataSchema)
        {
            Init();
            FindColumnFields(dataSchema);
        }
        #endregion

        #region Methods
        /// <summary>
        /// Only rows that are Unchanged or Modified become Deleted; Added and Detached rows keep
        /// their state.
        /// </summary>
        public void Delete()
        {
            if ((_currentState & (DataRowState.Unchanged | DataRowState.Modified)) != 0)
            {
                _currentState = DataRowState.Deleted;
            }
        }
        /// <summary>
        /// Marks the row Added, but only while a collection owns it.
        /// </summary>
        internal void AddDependens()
        {
            if (_dependents != null)
            {
                _currentState = DataRowState.Added;
            }
        }
        /// <summary>
        /// Owned rows become Unchanged and ownerless ones Detached. The collection's AddRow calls
        /// this right after adding, which is why rows added that way end Unchanged instead of
        /// Added.
        /// </summary>
        internal void Init()
        {
            if (_dependents == null)
            {
                _currentState = DataRowState.Detached;
                return;
            }

            _currentState = DataRowState.Unchanged;
        }
        internal void ModifyDependens()
        {
            if (_dependents != null)
            {
                _currentState = DataRowState.Modified;
            }
        }
        internal void ResetState()
        {
            Init();
        }
        /// <summary>
        /// Drops the owner link and always leaves the row Detached, whether or not it had an owner.
        /// </summary>
        internal void RemoveDependens()
        {
            if (_dependents != null)
            {
                _dependents = null;
            }

            _currentState = DataRowState.Detached;
        }
        /// <summary>
        /// Only a different collection counts: the old link is dropped first and the row restarts
        /// as Added. Passing the current owner again does nothing, so re-adding a row to the same
        /// collection keeps its state.
        /// </summary>
        internal void Set_Owner(TableRowCollection<T> tableRowCollection)
        {
            if (_dependents != tableRowCollection)
            {
                RemoveDependens();
                _dependents = tableRowCollection;
                _currentState = DataRowState.Added;
            }
        }
        private DataRowState GetCurrentState()
        {
            return _currentState;
        }

        private object GetColumnValueInternal(Column column)
        {
            if (column == null)
            {
                throw new ArgumentNullException("column");
            }
            // The column's schema object must have exactly type T, so a column taken from an
            // instance of a subclass of T is rejected as out of range even when its name matches.
            if (!_columnFields.ContainsKey(column.Name) || !typeof(T).Equals(column.DataSchema.GetType()))
            {
                throw new ArgumentOutOfRangeException("column", column.Name);
            }

            // The field is read from the wrapped object at call time. A field that is null or
            // holds something other than a Column gives null.
            Column columnValue = _columnFields[column.Name].FieldInfo.GetValue(_instance) as Column;
            if (columnValue != null)
            {
                return columnValue.Value;
            }

            return null;
        }

        /// <summary>
        /// Unlike the Column overload, this one checks only the name, not the schema type.
        /// </summary>
        private object GetColumnValueInternal(string columnName)
        {
            if (!_columnFields.ContainsKey(columnName))
            {
                throw new ArgumentOutOfRangeException("columnName", columnName);
            }

            Column columnValue = _columnFields[columnName].FieldInfo.GetValue(_instance) as Column;
            if (columnValue != null)
            {
                return columnValue.Value;
            }

            return null;
        }

        private T GetDataItem()
        {
            return _instance;
        }

        private void FindColumnFields(T dataSchema)
        {
            // Reference comparison: passing the same object again, or null when no object was set,
            // skips the field lookup and the event rewiring.
            if (_instance != dataSchema)
            {
                _instance = dataSchema;
                _columnFields = Telremex.Data.Common.DataFactory.Instance.TableFactory.GetColumnFieldInfos(_instance);
                RefreshRowChangedEvent();
            }
        }

        void ReferenceColumn_PropertyChanged(object sender, PropertyChangedEventArgs eventArgs)
        {
            // Only Value changes count, and only an Unchanged row moves to Modified; Added,
            // Modified, Deleted and Detached rows keep their state.
            if (eventArgs.PropertyName.Equals("Value") && (_currentState & DataRowState.Unchanged) != 0)
            {
                _currentState = DataRowState.Modified;
            }
        }

        private void RefreshRowChangedEvent()
        {
            // Unsubscribing before subscribing keeps the handler from being attached twice to the
            // same column object.
            RemoveRowChangedEvent();
            AddRowChangedEvent();
        }

        private void AddRowChangedEvent()
        {
            if (_columnFields != null)
            {
                INotifyPropertyChanged propertyChanged = null;

                foreach (ColumnFieldInfo columnField in _columnFields.Values)
                {
                    // 只有引用类型 Column 要建立事件
                    propertyChanged = columnField.FieldInfo.GetValue(_instance) as INotifyPropertyChanged;
                    // Fields whose value is null or does not raise PropertyChanged are skipped.
                    if (propertyChanged != null)
                    {
                        propertyChanged.PropertyChanged += ReferenceColumn_PropertyChanged;
                    }
                }
            }
        }

        private void RemoveRowChangedEvent()
        {
            if (_columnFields != null)
            {
                INotifyPropertyChanged propertyChanged = null;

                foreach (ColumnFieldInfo columnField in _columnFields.Values)
                {
                    propertyChanged = columnField.FieldInfo.GetValue(_instance) as INotifyPropertyChanged;
                    if (propertyChanged != null)
                    {
                        propertyChanged.PropertyChanged -= ReferenceColumn_PropertyChanged;
                    }
                }
            }
        }
        #endregion
    }
}
