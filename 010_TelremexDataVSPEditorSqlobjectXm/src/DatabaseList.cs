/*
 * Keeps Database items linked to an owning TelremexData: adding or inserting sets an item's Parent
 * to Owner, removing sets it back to null, and each successful change calls the owner's
 * RaiseDataChanged with "Items". If Owner is null, items get a null Parent and no change is
 * raised.
 */
using System;

namespace Telremex.Data.VSPEditor.SqlobjectXml;

public class DatabaseList : Telremex.Collections.Generic.NotifyCollection<Database> {
    internal TelremexData Owner;

    public DatabaseList() {
    }
    public DatabaseList(TelremexData owner) {
        Owner = owner;
    }
    /// <summary>
    /// A null item is skipped with no error and no change raised.
    /// </summary>
    public void Add(Database item) {
        if (item != null) {
            item.Parent = Owner;
            base.Add(item);
            if (Owner != null) {
                Owner.RaiseDataChanged(this, "Items");
            }
        }
    }
    public void Insert(int index, Database item) {
        if (item != null) {
            item.Parent = Owner;
            base.Insert(index, item);
            if (Owner != null) {
                Owner.RaiseDataChanged(this, "Items");
            }
        }
    }
    public bool Remove(Database item) {
        if (base.Remove(item)) {
            // Parent is cleared only if the item was found and removed.
            item.Parent = null;
            if (Owner != null) {
                Owner.RaiseDataChanged(this, "Items");
            }
            return true;
        }
        return false;
    }
    public void RemoveAt(int index) {
        // The item is read before removal so its Parent can be cleared afterwards; a null entry at
        // index stays in place.
        Database c = base[index];
        if (c != null) {
            base.RemoveAt(index);
            c.Parent = null;
            if (Owner != null) {
                Owner.RaiseDataChanged(this, "Items");
            }
        }
    }
    public bool Contains(string id) {
        foreach (var x in this) {
            // IDs match case-insensitively, so "Main" finds "MAIN".
            if (x.ID.Equals(id, System.StringComparison.InvariantCultureIgnoreCase)) {
                return true;
            }
        }
        return false;
    }
    public Database Find(string id) {
        foreach (var x in this) {
            if (x.ID.Equals(id, System.StringComparison.InvariantCultureIgnoreCase)) {
                return x;
            }
        }
        return null;
    }

    /// <summary>
    /// Sets every item's Parent to the current Owner, for items added while Owner was different.
    /// </summary>
    internal void AssignOwner() {
        foreach (var x in this) {
            x.Parent = Owner;
        }
    }
}
