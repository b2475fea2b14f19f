using System;
using System.ComponentModel;

using Telremex.Data.Common;

namespace Telremex.Data.OracleClient
{
    /// <summary>
    /// Provides methods or properties for ColumnSchema Object - 提供方法或屬性用於存取欄位架構物件
    /// </summary>
    public class OracleInsertColumnSchema : ColumnSchema
    {
        /// <summary>
        /// Indexer of ColumnSchema collection - ColumnSchema集合的索引子
        /// </summary>
        public OracleInsertColumn this[Column column] {
            // The cast yields null when the stored component is not an OracleInsertColumn, as well
            // as when the column has no component.
            get { return GetColumnComponent(column) as OracleInsertColumn; }
        }
        /// <summary>
        /// Owner table component - 擁有者資料表元件
        /// </summary>
        public OracleInsertTable Table {
            // Returns null if the owner table set through the base constructor is not an
            // OracleInsertTable.
            get { return GetTable() as OracleInsertTable; }
        }

        /// <summary>
        /// Constructor of OracleInsertColumnSchema - OracleInsertColumnSchema建構式
        /// </summary>
        protected internal OracleInsertColumnSchema(Column[] schemaList, OracleInsertTable table)
            : base(schemaList, table)
        { }
        /// <summary>
        /// Constructor of OracleInsertColumnSchema - OracleInsertColumnSchema建構式
        /// </summary>
        protected internal OracleInsertColumnSchema(ColumnSchema schemaList, OracleInsertTable table)
            : base(schemaList, table)
        { }

        /// <summary>
        /// Checks the collection contains specified column component - 檢查集合中是否包含指定的欄位元件
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override bool ContainsComponent(ColumnComponent column)
        {
            // This override only hides the general overload from the editor; callers are steered
            // to the typed overload below.
            return base.ContainsComponent(column);
        }
        /// <summary>
        /// Checks the collection contains specified column component - 檢查集合中是否包含指定的欄位元件
        /// </summary>
        public bool ContainsComponent(OracleInsertColumn column)
        {
            // Same check as the general overload, typed so callers working with insert columns
            // need no cast.
            return base.ContainsComponent(column);
        }
        /// <summary>
        /// When overridden in a derived class, copies the ColumnComponent elements of an ColumnSchemaCollection to an array of ColumnComponent, starting at a particular index - 當被繼承時，從指定索引開始，複製ColumnSchemaCollection的欄位元件元素到ColumnComponent陣列
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override void CopyTo(ColumnComponent[] array, int arrayIndex)
        {
            base.CopyTo(array, arrayIndex);
        }
        /// <summary>
        /// Copies all columns of the ColumnSchemaCollection to a compatible one-dimensional Array, starting at the specified index of the target array - 從目標陣列指定的索引開始，複製目前欄位集合中所有欄位到一個相容的一維陣列
        /// </summary>
        public void CopyTo(OracleInsertColumn[] array, int arrayIndex)
        {
            // Delegates to the base copy, so index and length rules are the base class's rules.
            base.CopyTo(array, arrayIndex);
        }
        /// <summary>
        /// When overridden in a derived class, creates a new column component
        /// using a column schema and a table component that are specified - 當被繼承時，使用特定的欄位結構及資料表元件建立一個新的欄位元件
        /// </summary>
        protected override ColumnComponent CreateColumnComponent(Column schema, TableComponent table)
        {
            // Every column made by this schema gets the owner table cast to OracleInsertTable and
            // a null third argument; a non-Oracle table arrives here as null.
            return new OracleInsertColumn(schema, table as OracleInsertTable, null);
        }
    }
}
