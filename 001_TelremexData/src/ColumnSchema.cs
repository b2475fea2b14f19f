namespace Telremex.Data
{
    using System.Text;

    /// <summary>
    /// Fragment list that joins its items with the delimiter and caches the joined text until the
    /// list changes. The delimiter goes only between non-empty items.
    /// </summary>
    public sealed class SqlTextBuilder : Telremex.Collections.Generic.NotifyCollection<string>
    {
        private bool dirty;

        public bool IsDirty
        {
            get { return dirty; }
        }

        public string Delimiter
        {
            get
            {
                return GetDelimiter();
            }
            set
            {
                SetDelimiter(value);
            }
        }

        /// <summary>
        /// Defaults to a single-space delimiter.
        /// </summary>
        public SqlTextBuilder() : this(" ") { }

        private string delimiter = " ", buffer = string.Empty;

        public SqlTextBuilder(string delimiter)
        {
            SetDelimiter(delimiter);
            // Any change to the list marks the cached text as stale.
            this.CollectionChanged += (obj, args) => dirty = true;
        }

        public void ClearAll()
        {
            base.Clear();
        }

        /// <summary>
        /// Returns the cached text while nothing has changed. For items "a", "", "b" with delimiter
        /// ", " the result is "a, b"; an empty list gives an empty string.
        /// </summary>
        public override string ToString()
        {
            if (this.IsDirty == false)
                return buffer;
            StringBuilder builder = new StringBuilder();
            foreach (string item in this)
            {
                if (string.IsNullOrEmpty(item))
                    continue;
                if (builder.Length > 0)
                    builder.Append(delimiter);
                builder.Append(item);
            }
            buffer = builder.ToString();
            dirty = false;
            return buffer;
        }

        private string GetDelimiter()
        {
            return delimiter;
        }

        /// <summary>
        /// Changing the delimiter does not set dirty, so text cached earlier keeps the old
        /// delimiter until the list changes.
        /// </summary>
        private void SetDelimiter(string value)
        {
            delimiter = value;
        }
    }
}
