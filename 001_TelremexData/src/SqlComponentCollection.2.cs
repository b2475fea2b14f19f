/*
 * Wraps an array of ISqlComponent items in a read-only, index-accessible collection. A null array
 * gives an empty collection, and items, including duplicates or nulls, are kept in array order.
 */
namespace Telremex.Data {
    using System.Collections;
    using System.Runtime.InteropServices;

    [ComVisible(true)]
    internal class SqlComponentCollection : ReadOnlyCollectionBase {
        public ISqlComponent this[int index] {
            get {
                return GetItem(index);
            }
        }

        public SqlComponentCollection(ISqlComponent[] components) {
            SetItems(components);
        }

        protected virtual ISqlComponent GetItem(int index) {
            return InnerList[index] as ISqlComponent;
        }

        protected virtual void SetItems(ISqlComponent[] components) {
            // Clearing first means SetItems replaces rather than appends when called again.
            InnerList.Clear();
            if (components != null) {
                foreach (ISqlComponent component in components) {
                    InnerList.Add(component);
                }
            }
        }
    }
}
