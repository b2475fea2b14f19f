/*
 * Exposes one fixed-size page of the rows held in the `Source` of a `DataPageCollection`, with the
 * page size taken from that collection's `Size`. A page's `RowCollection` works out its start and
 * end positions in the shared source on every access, from the page number, the page size and the
 * current source count. The indexer maps a page-local index onto the source, and enumeration walks
 * the same window. The enumerator fixes its bounds and source reference when it is created.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;

//ReSharper disable InconsistentNaming

namespace Telremex.Data {
	public sealed class DataPage {
	
		#region Fields (3)

		private DataPageCollection _masterPages;
		private int _number;
		private RowCollection _rows;

		#endregion Fields
		
		#region Constructors (1)

		/// <summary>
		/// The row collection is built at once and keeps a reference back to this page, so the page
		/// number and `masterPages` must be set first.
		/// </summary>
		public DataPage(DataPageCollection masterPages, int number) {
			_masterPages = masterPages;
			_number = number;
			InitializeRows();
		}

		#endregion Constructors
		
		#region Properties (4)

		internal DataPageCollection MasterPages {
			get { return _masterPages; }
		}
		
		public int Number {
			get { return _number; }
		}
		
		public DataRow this[int rowIndex] {
			get { return Rows[rowIndex]; }
		}
		
		public RowCollection Rows {
			get { return _rows; }
		}

		#endregion Properties

		#region Methods (1)

		// Private Methods (1) 

		private void InitializeRows() {
			_rows = new RowCollection(this);
		}
		#endregion Methods

		#region Nested Classes (1)

		public sealed class RowCollection : IEnumerable<DataRow>, IEnumerable {
		
			#region Fields (1)

			private DataPage _page;

			#endregion Fields

			#region Constructors (1)

			public RowCollection(DataPage page) {
				_page = page;
			}

			#endregion Constructors

			#region Properties (10)

			public int Count {
				// Recomputed on every call, so it follows changes in the source row count.
				get { return EndIndex - StartIndex + 1; }
			}
			
			public DataRow this[int rowIndex] {
				get { return GetRow(rowIndex); }
			}
			
			internal DataRowCollection RawRows {
				get { return GetRawRows(); }
			}
			
			internal DataPage Page {
				get { return _page; }
			}
			
			internal int Number {
				get { return Page.Number; }
			}
			
			internal int TotalCount {
				get { return RawRows.Count; }
			}
			
			internal int PageSize {
				get { return Page.MasterPages.Size; }
			}
			
			internal int Size {
				get { return CalculateSize(); }
			}

			internal int StartIndex {
				get { return CalculateStartIndex(); }
			}

			internal int EndIndex {
				get { return CalculateEndIndex(); }
			}

			#endregion Properties

			#region Methods (5)

			// Private Methods (5) 

			private DataRow GetRow(int rowIndex) {
				// The index is local to the page and is checked against the current page size, not
				// the source count.
				if (rowIndex < 0 || rowIndex >= Size) {
					ExceptionHelper.ThrowArgumentOutOfRange("index", rowIndex);
				}

				int startIndex = StartIndex;
				// Page-local index to source index: with page 2 and size 10 the start is 20, so
				// `rowIndex` 3 reads source row 23.
				return RawRows[startIndex + rowIndex];
			
			}
			
			private DataRowCollection GetRawRows() {
				return Page.MasterPages.Source;
			}
			
			private int CalculateStartIndex() {
				int startIndex = 0;

				// Page numbers count from zero: page 0 starts at 0, page 1 at `PageSize`.
				startIndex = Number * PageSize;

				return startIndex;
			}
			
			private int CalculateEndIndex() {
				int startIndex = CalculateStartIndex();
				int endIndex = 0;
				
				// A short last page ends at the source's last row. For example, with 25 rows and
				// size 10, page 2 starts at 20, 20 + 10 >= 25, so it ends at 24 and holds 5 rows.
				// Page 1 takes the else branch and ends at 19.
				if (startIndex + PageSize >= TotalCount) {
					endIndex = TotalCount - 1;
				}
				else {
					endIndex = (Number + 1) * PageSize - 1;
				}

				return endIndex;
			}
			
			private int CalculateSize() {
				return EndIndex - StartIndex + 1;
			}

			#endregion Methods

			#region Interface Implementations (2)

			System.Collections.Generic.IEnumerator<DataRow> IEnumerable<DataRow>.GetEnumerator() {
				// The bounds are read once here, so the enumerator does not see later changes to
				// the source count.
				return new Enumerator(this, StartIndex, EndIndex);
			}
			
			System.Collections.IEnumerator IEnumerable.GetEnumerator() {
				return new Enumerator(this, StartIndex, EndIndex);
			}

			#endregion Interface Implementations
			
			#region Nested Classes (1)

			private class Enumerator : IEnumerator<DataRow>, IDisposable, IEnumerator {
			
				#region Fields (5)

				private RowCollection _rows;
				private DataRowCollection _rawRows;
				private int _startIndex;
				private int _endIndex;
				/// <summary>
				/// The constructor overwrites this value through `ResetPosition`.
				/// </summary>
				private int _position = -1;

				#endregion Fields

				#region Constructors (1)
				
				[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Security", "CA2119:SealMethodsThatSatisfyPrivateInterfaces")]
				public Enumerator(RowCollection rows, int startIndex, int endIndex) {
					_rows = rows;

					_startIndex = startIndex;
					_endIndex = endIndex;

					_rawRows = _rows.RawRows;
					ResetPosition();
				}

				#endregion Constructors

				#region Properties (3)

				DataRow IEnumerator<DataRow>.Current {
					get { return GetCurrent(); }
				}
				
				//ReSharper disable UnusedMember.Local
				object IEnumerator.Current {
					get { return GetCurrent(); }
				}
				//ReSharper restore UnusedMember.Local
				
				internal DataRowCollection RawRows {
					get { return _rawRows; }
				}
				
				#endregion Properties
				
				#region Methods (5)

				// Private Methods (2) 

				private DataRow GetCurrent() {
					return RawRows[_position];
				}

				private void ResetPosition() {
					// Sits one before the page start, so the first `MoveNext` lands on the first
					// row of the page.
					_position = _startIndex - 1;
				}

				void IDisposable.Dispose() {
					// After `Dispose`, the source reference is null, so `Current` can no longer
					// read rows.
					_rawRows = null;
					_rows = null;
				}

				bool IEnumerator.MoveNext() {
					bool returnValue = false;
					
					_position++;
					// The position keeps increasing past the end. Each later call still returns
					// false until `Reset`.
					returnValue = _position >= _startIndex && !(_position > _endIndex);

					return returnValue;
				}

				void IEnumerator.Reset() {
					ResetPosition();
				}

				#endregion Methods
			}

			#endregion Nested Classes
		}

		#endregion Nested Classes
	}
}
