using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using Telremex.Collections.Generic;

namespace Telremex.Data.VSPEditor.SqlobjectXml
{
    /// <summary>
    /// A list of the properties of one mapped type; adding links the item to its owner, removing
    /// unlinks it. Mirrors the database-side lists (ColumnList, RelationList, ColumnPairList).
    /// IList is declared again so that callers through the interface (the collection editors)
    /// reach these Add/Remove members too.
    /// </summary>
    public abstract class OwnedObjectList<T> : NotifyCollection<T>, IList<T> where T : class
    {
        public new void Add(T item)
        {
            if (item != null)
            {
                Link(item);
                base.Add(item);
            }
        }

        public new void Insert(int index, T item)
        {
            if (item != null)
            {
                Link(item);
                base.Insert(index, item);
            }
        }

        public new bool Remove(T item)
        {
            if (base.Remove(item))
            {
                Unlink(item);
                return true;
            }
            return false;
        }

        public new void RemoveAt(int index)
        {
            T item = this[index];
            base.RemoveAt(index);
            if (item != null)
            {
                Unlink(item);
            }
        }

        public new void Clear()
        {
            UnlinkItems();
            base.Clear();
        }

        /// <summary>
        /// Links every item to the owner, e.g. after the list was read from XML.
        /// </summary>
        internal void LinkItems()
        {
            foreach (T item in this)
            {
                Link(item);
            }
        }

        /// <summary>
        /// Unlinks every item but leaves it in the list.
        /// </summary>
        internal void UnlinkItems()
        {
            foreach (T item in this)
            {
                Unlink(item);
            }
        }

        internal abstract void Link(T item);

        internal abstract void Unlink(T item);
    }

    /// <summary>
    /// The columns of a TableObject.
    /// </summary>
    [Editor(typeof(TypeEditors.ColumnObjectCollectionEditor), typeof(UITypeEditor))]
    public class ColumnObjectList : OwnedObjectList<ColumnObject>
    {
        internal TableObject OwnerTable;

        public ColumnObjectList() { }

        public ColumnObjectList(TableObject owner)
        {
            OwnerTable = owner;
        }

        internal void CopyAllValues() { UnlinkItems(); }

        internal void AttachOwner() { LinkItems(); }

        internal override void Link(ColumnObject item) { item.OwnerTableObject = OwnerTable; }

        internal override void Unlink(ColumnObject item) { item.OwnerTableObject = null; }
    }

    /// <summary>
    /// The columns returned by a table function, as TableFunctionColumns maps them.
    /// </summary>
    [Editor(typeof(TypeEditors.ColumnObjectCollectionEditor), typeof(UITypeEditor))]
    public class TableFunctionColumnObjectList : OwnedObjectList<ColumnObject>
    {
        internal TableFunctionColumns parentColumns;

        public TableFunctionColumnObjectList() { }

        public TableFunctionColumnObjectList(TableFunctionColumns owner)
        {
            parentColumns = owner;
        }

        internal void ClearItemLinks() { UnlinkItems(); }

        internal void AssignParentToItems() { LinkItems(); }

        internal override void Link(ColumnObject item) { item.OwnerTableFunctionObject = parentColumns; }

        internal override void Unlink(ColumnObject item) { item.OwnerTableFunctionObject = null; }
    }

    /// <summary>
    /// The columns of a procedure's single result, as SingleResultColumns maps them.
    /// </summary>
    [Editor(typeof(TypeEditors.ColumnObjectCollectionEditor), typeof(UITypeEditor))]
    public class SingleResultColumnObjectList : OwnedObjectList<ColumnObject>
    {
        internal SingleResultColumns AttachedTable;

        public SingleResultColumnObjectList() { }

        public SingleResultColumnObjectList(SingleResultColumns owner)
        {
            AttachedTable = owner;
        }

        internal void DetachItems() { UnlinkItems(); }

        internal void AttachItems() { LinkItems(); }

        internal override void Link(ColumnObject item) { item.OwnerSingleResultObject = AttachedTable; }

        internal override void Unlink(ColumnObject item) { item.OwnerSingleResultObject = null; }
    }

    /// <summary>
    /// The relations of a TableObject.
    /// </summary>
    [Editor(typeof(TypeEditors.RelationObjectCollectionEditor), typeof(UITypeEditor))]
    public class RelationObjectList : OwnedObjectList<RelationObjectBase>
    {
        internal TableObject OwnerTable;

        public RelationObjectList() { }

        public RelationObjectList(TableObject owner)
        {
            OwnerTable = owner;
        }

        internal void CopyAllValues() { UnlinkItems(); }

        internal void FixAllValues() { LinkItems(); }

        internal override void Link(RelationObjectBase item) { item.Parent = OwnerTable; }

        internal override void Unlink(RelationObjectBase item) { item.Parent = null; }
    }

    /// <summary>
    /// The column pairs of a UserRelationObject; mirrors ColumnPairList.
    /// </summary>
    [Editor(typeof(TypeEditors.ColumnObjectPairCollectionEditor), typeof(UITypeEditor))]
    public class ColumnObjectPairList : OwnedObjectList<ColumnPair>
    {
        internal RelationObjectBase ParentRelation;

        public ColumnObjectPairList() { }

        public ColumnObjectPairList(RelationObjectBase owner)
        {
            ParentRelation = owner;
        }

        internal void OnParentAttached() { LinkItems(); }

        internal override void Link(ColumnPair item) { item.RelationObject = ParentRelation; }

        internal override void Unlink(ColumnPair item) { item.RelationObject = null; }
    }

    /// <summary>
    /// The parameters of a ProcedureObject; mirrors FuncParameterObjectList.
    /// </summary>
    [Editor(typeof(TypeEditors.ParameterObjectCollectionEditor), typeof(UITypeEditor))]
    public class ProcParameterObjectList : OwnedObjectList<ParameterObject>
    {
        internal ProcedureObject Owner;

        public ProcParameterObjectList() { }

        public ProcParameterObjectList(ProcedureObject owner)
        {
            Owner = owner;
        }

        internal void DetachItemsFromOwner() { UnlinkItems(); }

        internal void AttachItemsToOwner() { LinkItems(); }

        internal override void Link(ParameterObject item) { item.Procedure = Owner; }

        internal override void Unlink(ParameterObject item) { item.Procedure = null; }
    }

    /// <summary>
    /// The result tables of a procedure with several results.
    /// </summary>
    [Editor(typeof(TypeEditors.TableProcedureReferenceCollectionEditor), typeof(UITypeEditor))]
    public class MultiResultsTableList : OwnedObjectList<TableProcedureReference>
    {
        internal MultiResults Owner;

        public MultiResultsTableList() { }

        public MultiResultsTableList(MultiResults owner)
        {
            Owner = owner;
        }

        internal void ClearResultTables() { UnlinkItems(); }

        internal void AddResultTables() { LinkItems(); }

        /// <summary>
        /// Takes the tables' names out of the procedure before it is swapped.
        /// </summary>
        internal void RemovePropertyReferences()
        {
            if (Owner != null && Owner.Procedure != null)
            {
                foreach (TableProcedureReference item in this)
                {
                    Owner.Procedure._properties.Remove(item.PropertyName);
                }
            }
        }

        /// <summary>
        /// Puts the tables' names into the new procedure.
        /// </summary>
        internal void AddPropertyReferences()
        {
            if (Owner != null && Owner.Procedure != null)
            {
                foreach (TableProcedureReference item in this)
                {
                    if (!string.IsNullOrEmpty(item.PropertyName) && !Owner.Procedure._properties.ContainsKey(item.PropertyName))
                    {
                        Owner.Procedure._properties.Add(item.PropertyName, item);
                    }
                }
            }
        }

        internal override void Link(TableProcedureReference item) { item.multiResults = Owner; }

        internal override void Unlink(TableProcedureReference item) { item.multiResults = null; }
    }
}
