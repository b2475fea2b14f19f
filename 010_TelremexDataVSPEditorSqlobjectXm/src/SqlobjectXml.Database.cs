/*
 * Two collections keep each member's back-reference in step with membership: a list of data object
 * groups keyed by namespace under a TelremexData owner, and a list of diagrams under a
 * DiagramGroup owner. Adding or inserting stamps the collection's owner onto the item, and
 * removing clears it. When an owner exists, each of these changes notifies it with the name
 * "Items". Groups are flagged uninitialized while being attached, and their references are
 * resolved if an owner is set or reset if not. UpdateOwners re-stamps every member, which matters
 * when a list built with the parameterless constructor has its owner field assigned later.
 */
[assembly: System.Reflection.AssemblyVersion("1.1.0.0")]
namespace Telremex.Data.VSPEditor.SqlobjectXml
{
    using Telremex;
    using Telremex.Collections.Generic;
    using Telremex.Data.VSPEditor;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Data.OleDb;
    using System.Windows.Forms;
    using System.Xml.Serialization;

    /// <summary>
    /// Items are keyed by their Namespace through GetKeyForItem, and each list mutation goes
    /// through the overrides below so that owner links and change notifications stay consistent.
    /// </summary>
    public class DataObjectGroupList : NotifyKeyedCollection<string, DataObjectGroup>, IList<DataObjectGroup>
    {
        /// <summary>
        /// Stays null with the parameterless constructor; then no change notifications are raised
        /// and attached groups have their references reset.
        /// </summary>
        internal TelremexData owner;

        public DataObjectGroupList() { }

        public DataObjectGroupList(TelremexData owner)
        {
            this.owner = owner;
        }

        public void Add(DataObjectGroup item)
        {
            if (item != null)
            {
                // Initialized stays false through the base add and the attach step and becomes
                // true only after both finish.
                item.Initialized = false;
                // Owner is set before the base add and AttachGroup, so both already see the group
                // pointing at this list's owner.
                item.Owner = owner;
                base.Add(item);
                AttachGroup(item);
                item.Initialized = true;
                if (owner != null)
                {
                    owner.RaiseDataChanged(this, "Items");
                }
            }
        }

        public bool Remove(DataObjectGroup item)
        {
            // An item that is not present returns false, with no notification and its Owner left
            // unchanged.
            if (base.Remove(item))
            {
                item.Owner = null;
                if (owner != null)
                {
                    owner.RaiseDataChanged(this, "Items");
                }
                return true;
            }

            return false;
        }

        /// <summary>
        /// Scans every group and compares Namespace case-insensitively under the invariant culture,
        /// so "Sales" matches "SALES"; an empty list returns false.
        /// </summary>
        public bool Contains(string name)
        {
            foreach (DataObjectGroup dataObjectGroup in this)
            {
                if (dataObjectGroup.Namespace.Equals(name, StringComparison.InvariantCultureIgnoreCase))
                {
                    return true;
                }
            }

            return false;
        }

        public DataObjectGroup Find(string name)
        {
            return Find(name, StringComparison.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// Returns the first match in enumeration order, or null when no namespace matches under
        /// the given comparison.
        /// </summary>
        public DataObjectGroup Find(string name, StringComparison c)
        {
            foreach (DataObjectGroup dataObjectGroup in this)
            {
                if (dataObjectGroup.Namespace.Equals(name, c))
                {
                    return dataObjectGroup;
                }
            }

            return null;
        }

        /// <summary>
        /// Returns null when the group is missing; otherwise the table search is delegated to that
        /// group's Tables.Find.
        /// </summary>
        internal TableObject FindTable(string groupName, string tableName)
        {

            DataObjectGroup dataObjectGroup = Find(groupName);
            if (dataObjectGroup != null)
            {
                return dataObjectGroup.Tables.Find(tableName);
            }

            return null;

        }

        internal void UpdateOwners()
        {
            foreach (DataObjectGroup dataObjectGroup in this)
            {
                dataObjectGroup.Owner = owner;
            }
        }

        /// <summary>
        /// A null group is ignored. Without an owner there is nothing to resolve against, so the
        /// group's references are reset instead.
        /// </summary>
        internal void AttachGroup(DataObjectGroup group)
        {
            if (group == null)
            {
                return;
            }

            if (owner == null)
            {
                group.ResetReferences();
                return;
            }

            group.ResolveReferences();
        }

        protected override string GetKeyForItem(DataObjectGroup item)
        {
            return item.Namespace;
        }

        #region IList<DataObjectGroup> Members

        /// <summary>
        /// Counts positions while enumerating and stops at the first item that is Equal to the
        /// argument. For example, a match on the third item returns 2, and no match returns -1.
        /// </summary>
        public int IndexOf(DataObjectGroup item)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }

            int idx = -1;
            int result = -1;
            foreach (DataObjectGroup _item in this)
            {
                idx++;

                if (_item.Equals(item))
                {
                    result = idx;
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Follows the same steps as Add, but places the item at index through InsertItem.
        /// </summary>
        public void Insert(int index, DataObjectGroup item)
        {
            if (item != null)
            {
                item.Initialized = false;
                item.Owner = owner;
                InsertItem(index, item);
                AttachGroup(item);
                item.Initialized = true;
                if (owner != null)
                {
                    owner.RaiseDataChanged(this, "Items");
                }
            }
        }

        public void RemoveAt(int index)
        {
            // The item is read before removal so that its Owner can be cleared once it is out of
            // the list; a null slot leaves the list and the notification untouched.
            DataObjectGroup dataObjectGroup = GetItem(index);
            if (dataObjectGroup != null)
            {
                RemoveItem(index);
                dataObjectGroup.Owner = null;
                if (owner != null)
                {
                    owner.RaiseDataChanged(this, "Items");
                }
            }
        }

        public DataObjectGroup this[int index]
        {
            get
            {
                return GetItem(index);
            }
            // Owners are swapped only when a different instance is assigned: the old item loses
            // its owner and the new one gains it. The notification is raised even when the same
            // instance is reassigned.
            set
            {
                DataObjectGroup oldItem = GetItem(index);
                if (!ReferenceEquals(oldItem, value))
                {
                    SetItem(index, value);
                    if (oldItem != null)
                    {
                        oldItem.Owner = null;
                    }
                    if (value != null)
                    {
                        value.Owner = owner;
                    }
                }
                if (owner != null)
                {
                    owner.RaiseDataChanged(this, "Items");
                }
            }
        }
        #endregion
    }

    /// <summary>
    /// Diagrams point back through DiagramGroup, and changes are reported through the owner's
    /// OnDataChanged rather than RaiseDataChanged.
    /// </summary>
    public class DiagramList : NotifyCollection<Diagram>
    {
        internal DiagramGroup owner;

        public DiagramList() { }

        public DiagramList(DiagramGroup owner)
        {
            this.owner = owner;
        }

        public void Add(Diagram item)
        {
            if (item != null)
            {
                item.DiagramGroup = owner;
                base.Add(item);
                if (owner != null)
                {
                    owner.OnDataChanged(this, "Items");
                }
            }
        }

        public void Insert(int index, Diagram item)
        {
            if (item != null)
            {
                item.DiagramGroup = owner;
                base.Insert(index, item);
                if (owner != null)
                {
                    owner.OnDataChanged(this, "Items");
                }
            }
        }

        public bool Remove(Diagram item)
        {
            if (base.Remove(item))
            {
                item.DiagramGroup = null;
                if (owner != null)
                {
                    owner.OnDataChanged(this, "Items");
                }
                return true;
            }

            return false;
        }

        public void RemoveAt(int index)
        {
            // Reads the diagram before removing it so its DiagramGroup can be cleared afterwards;
            // a null entry leaves the list unchanged.
            Diagram diagram = base[index];
            if (diagram != null)
            {
                base.RemoveAt(index);
                diagram.DiagramGroup = null;
                if (owner != null)
                {
                    owner.OnDataChanged(this, "Items");
                }
            }
        }

        /// <summary>
        /// Returns the first diagram whose Name matches case-insensitively under the invariant
        /// culture, or null if none does.
        /// </summary>
        public Diagram Find(string name)
        {
            foreach (Diagram dia in this)
            {
                if (dia.Name.Equals(name, StringComparison.InvariantCultureIgnoreCase))
                {
                    return dia;
                }
            }

            return null;
        }

        /// <summary>
        /// Reassigns the current owner, including null, to every diagram in the list.
        /// </summary>
        internal void UpdateOwners()
        {
            foreach (Diagram diagram in this)
            {
                diagram.DiagramGroup = owner;
            }
        }
    }

    internal class BuildFlags
    {
        /// <summary>
        /// Enabled is a compile-time constant, while Active is a per-instance field that starts
        /// true.
        /// </summary>
        internal const bool Enabled = true;
        internal bool Active = true;
    }
}
