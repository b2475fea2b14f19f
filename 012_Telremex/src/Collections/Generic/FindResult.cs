namespace Telremex.Collections.Generic
{
    /// <summary>
    /// The outcome of a key look-up: whether an item was found, and the item.
    /// </summary>
    public struct FindResult<T>
    {
        private readonly T m_Item;
        private readonly bool m_Result;

        public FindResult(T item, bool result)
        {
            m_Item = item;
            m_Result = result;
        }

        public T Item
        {
            get { return m_Item; }
        }

        public bool Result
        {
            get { return m_Result; }
        }
    }
}
