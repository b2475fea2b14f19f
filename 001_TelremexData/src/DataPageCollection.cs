/*
 * Splits a row collection into numbered pages and tracks which page is current. The constructor
 * stores the source and builds one page object per Size rows, and changing Size rebuilds them.
 * Number is clamped to the existing pages, and the navigation methods move it through that clamp.
 */
using System.Collections.Generic;

namespace Telremex.Data
{
	public sealed class DataPageCollection : IEnumerable<DataPage>
	{
		private List<DataPage> items;

		private DataRowCollection source;

		private bool enableBindingSource;

		/// <summary>
		/// The current page index, kept by the setters between 0 and Count - 1; with no pages,
		/// Count - 1 is -1.
		/// </summary>
		private int pageKey = 0;

		/// <summary>
		/// The default int.MaxValue puts every row on a single page.
		/// </summary>
		private int size = int.MaxValue;

		public int Count
		{
			get
			{
				return items.Count;
			}
		}

		public int Number
		{
			get
			{
				return pageKey;
			}
			set
			{
				MakeValidPageKey(value);
			}
		}

		public bool EnableBindingSource
		{
			get
			{
				return enableBindingSource;
			}
			set
			{
				enableBindingSource = value;
			}
		}

		public int TotalRowCount
		{
			get
			{
				return source.Count;
			}
		}

		public int Size
		{
			get
			{
				return size;
			}
			set
			{
				MakeValidSize(value);
			}
		}

		public DataPage this[int pageIndex]
		{
			get
			{
				return items[pageIndex];
			}
		}

		internal DataRowCollection Source
		{
			get
			{
				return source;
			}
		}

		public DataPageCollection(DataRowCollection source)
		{
			items = new List<DataPage>();

			// The source must be set first, because MakePages reads its row count.
			InitializeItems(source);

			MakePages();
		}

		public int FirstPage()
		{
			Number = 0;

			return Number;
		}

		public int LastPage()
		{
			// Count is one past the last index, so the Number setter clamps it to Count - 1.
			Number = this.Count;

			return Number;
		}

		public int NextPage()
		{
			Number++;

			return Number;
		}

		public int PreviousPage()
		{
			Number--;

			return Number;
		}

		internal void Add(DataPage item)
		{
			items.Add(item);
		}

		internal void Clear()
		{
			items.Clear();
		}

		internal bool Remove(DataPage item)
		{
			return items.Remove(item);
		}

		internal void RemoveAt(int index)
		{
			items.RemoveAt(index);
		}

		private void InitializeItems(DataRowCollection source)
		{
			this.source = source;
		}

		/// <summary>
		/// With 25 rows and Size 10, pageStart takes 0, 10 and 20, giving pages 0 to 2; an empty
		/// source gives no pages.
		/// </summary>
		private void MakePages()
		{
			int pageIndex = 0;

			DataPage page = null;

			Clear();

			for (int pageStart= 0; pageStart < source.Count; pageStart += Size)
			{
				page = new DataPage(this, pageIndex);

				Add(page);

				pageIndex++;
			}
		}

		private void MakeValidPageKey(int value)
		{
			// Below 0 becomes 0, and Count or more becomes Count - 1, so setting 5 with three
			// pages yields 2.
			if (pageKey != value)
			{
				if (value < 0)
				{
					pageKey = 0;

					return;
				}

				if (value >= Count)
				{
					pageKey = Count - 1;

					return;
				}

				pageKey = value;
			}
		}

		private void MakeValidSize(int value)
		{
			if (size != value)
			{
				size = value;

				MakePages();

				// The rebuild can leave fewer pages, so the current index is pulled back to the
				// new last page.
				if (pageKey >= Count)
				{
					pageKey = Count - 1;
				}
			}
		}

		#region IEnumerable Members

		IEnumerator<DataPage> IEnumerable<DataPage>.GetEnumerator()
		{
			return ((IEnumerable<DataPage>)items).GetEnumerator();
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return ((System.Collections.IEnumerable)items).GetEnumerator();
		}

		#endregion
	}
}
