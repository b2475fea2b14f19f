using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using Telremex.Collections;
using Telremex.Collections.Generic;

namespace Telremex.Data.VSPEditor.Controls
{
    /// <summary>
    /// 데이터 표시 그리드 뷰를 구현합니다. 
    /// </summary>
    public class DataGridView : Panel
    {
        // 속성용 필드
        private bool _readOnly;
        private Header _headerBox;
        private NotifyCollection<Row> _rows;
        private Row _selectedRow;
        private RowCell _selectedRowCell;

        /// <summary>
        /// 읽기 전용 여부가 변경되면 발생합니다.
        /// </summary>
        public event EventHandler ReadOnlyChanged;

        /// <summary>
        /// 헤더 컨트롤을 가져옵니다.
        /// </summary>
        public Header HeaderBox
        {
            get { return _headerBox; }
        }

        /// <summary>
        /// 행 목록을 가져옵니다.
        /// </summary>
        public IList<Row> Rows
        {
            get { return _rows; }
        }

        /// <summary>
        /// 읽기 전용 여부를 가져오거나 설정합니다.
        /// </summary>
        public bool ReadOnly
        {
            get => _readOnly;
            set => SetReadOnly(value);
        }

        /// <summary>
        /// 선택된 행을 가져오거나 설정합니다.
        /// </summary>
        public Row SelectedRow
        {
            get => _selectedRow;
            set => SetSelectedRow(value);
        }

        /// <summary>
        /// 선택된 행 셀을 가져오거나 설정합니다.
        /// </summary>
        public RowCell SelectedRowCell
        {
            get => _selectedRowCell;
            set => SetSelectedRowCell(value);
        }

        // 선택 색상
        private Color SELECTED_ROW_FORECOLOR = Color.White;
        private Color SELECTED_ROW_BACKCOLOR = DrawingResources.Colors.Selection;
        /// <summary>
        /// A selected cell uses a darker colour than the selected row, so it stands out inside the
        /// highlighted row.
        /// </summary>
        private Color SELECTED_ROWCELL_BACKCOLOR = Color.FromArgb(255, 58, 84, 154);

        /// <summary>
        /// 이 클래스의 인스턴스를 초기화합니다.
        /// </summary>
        public DataGridView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 컨트롤이 컨트롤 컬렉션에 추가되었을 때 발생합니다.
        /// </summary>
        /// <param name="e">이벤트 데이터입니다.</param>
        protected override void OnControlAdded(ControlEventArgs e)
        {
            base.OnControlAdded(e);

            // The Contains guard matters because adding to _rows raises CollectionChanged, and
            // that handler adds the row to Controls. Without the guard, the two paths would add
            // the same row twice.
            if (e.Control is Row && !_rows.Contains((Row)e.Control))
            {
                _rows.Add((Row)e.Control);
            }
        }

        /// <summary>
        /// 컨트롤이 컨트롤 컬렉션에서 제거되었을 때 발생합니다.
        /// </summary>
        /// <param name="e">이벤트 데이터입니다.</param>
        protected override void OnControlRemoved(ControlEventArgs e)
        {
            base.OnControlRemoved(e);

            // The Contains guard keeps this path and the Remove branch of Rows_CollectionChanged
            // from undoing each other's work.
            if (e.Control is Row && _rows.Contains((Row)e.Control))
            {
                _rows.Remove((Row)e.Control);
            }
        }

        /// <summary>
        /// <see cref="ReadOnlyChanged" /> 이벤트를 발생시킵니다.
        /// </summary>
        protected virtual void OnReadOnlyChanged()
        {
            if (ReadOnlyChanged != null)
            {
                ReadOnlyChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// 읽기 전용 여부를 갱신합니다.
        /// </summary>
        /// <param name="value">읽기 전용 여부</param>
        protected virtual void SetReadOnly(bool value)
        {
            // Setting the same value does nothing and raises no event.
            if (_readOnly != value)
            {
                _readOnly = value;

                // Header and rows are notified before the event is raised, so ReadOnlyChanged
                // handlers see the content controls already updated.
                _headerBox.TellReadOnlyChanged();

                foreach (Row row in _rows)
                {
                    row.TellReadOnlyChanged();
                }

                OnReadOnlyChanged();
            }
        }

        /// <summary>
        /// 선택된 행을 갱신합니다.
        /// </summary>
        /// <param name="row">새로 선택할 행</param>
        protected virtual void SetSelectedRow(Row row)
        {
            if (_selectedRow != row)
            {
                if (_selectedRow != null)
                {
                    // The selected cell is cleared only when it belongs to the row being left. A
                    // selected cell in another row keeps its highlight.
                    if (_selectedRowCell != null && _selectedRowCell.Parent == _selectedRow)
                    {
                        _selectedRowCell.Selected = false;
                        _selectedRowCell = null;
                    }

                    _selectedRow.Selected = false;
                }

                _selectedRow = row;

                if (_selectedRow != null)
                {
                    _selectedRow.Selected = true;
                }
            }
        }

        /// <summary>
        /// 선택된 행 셀을 갱신합니다.
        /// </summary>
        /// <param name="rc">새로 선택할 행 셀</param>
        protected virtual void SetSelectedRowCell(RowCell rc)
        {
            if (_selectedRowCell != rc)
            {
                // With no cell selected, choosing a cell first clears the current row
                // highlight. The cell's row is then selected below, so the row colours are
                // reapplied before the cell colour.
                if (_selectedRowCell == null)
                {
                    if (_selectedRow != null)
                    {
                        _selectedRow.Selected = false;
                    }
                }
                else
                {
                    _selectedRowCell.Selected = false;

                    // The old cell's row is deselected only while it is still the selected row.
                    // The row highlight and cell highlight are then rebuilt from the new cell.
                    if (_selectedRow != null && _selectedRowCell.Parent == _selectedRow)
                    {
                        _selectedRow.Selected = false;
                    }
                }

                _selectedRowCell = rc;

                if (_selectedRowCell != null)
                {
                    // Selecting a cell always makes its parent row the selected row. The field is
                    // assigned directly, so the previous row is not deselected through
                    // SetSelectedRow.
                    _selectedRow = _selectedRowCell.Parent;

                    if (_selectedRow != null)
                    {
                        _selectedRow.Selected = true;
                    }

                    // The row is selected before the cell so the cell's selected colour is applied
                    // last and is not overwritten when the row pushes its colours down to its
                    // cells.
                    _selectedRowCell.Selected = true;
                }
            }
        }

        #region 비공개 메서드

        // 지정한 색인부터 모든 행의 위치를 다시 계산합니다.
        private void RelocateRows(int startIndex)
        {
            // Every row from the start index on is placed in order, because each one depends on
            // the Bottom of the row before it.
            for (int i = startIndex; i < _rows.Count; i++)
            {
                RelocateRow(_rows[i], i);
            }
        }

        // 지정한 색인에 맞게 행의 위치를 계산합니다.
        private void RelocateRow(Row row, int index)
        {
            // The first row sits directly under the header. Negative indexes leave the row where
            // it is.
            if (index == 0)
            {
                row.Location = new Point(0, _headerBox.Bottom);
                return;
            }

            if (index > 0)
            {
                Row prev = _rows[index - 1];
                // Rows overlap by one pixel so neighbouring borders share a single line. For
                // example, a previous row whose Bottom is 40 places this row at Y 39.
                row.Location = new Point(0, prev.Bottom - 1);
            }
        }

        // 행 목록이 변경되면 컨트롤 컬렉션과 행 위치에 반영합니다.
        private void Rows_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                Row added = e.NewItems[0] as Row;

                // A row can already be a child control when it was created with this grid as its
                // parent. In that case it is not added a second time.
                if (!this.Controls.Contains(added))
                {
                    this.Controls.Add(added);
                }

                // Appending to the end only needs the new row placed under the last one. An insert
                // in the middle also shifts every following row, so those are relocated from the
                // insert index on.
                if (e.NewStartingIndex == _rows.Count - 1)
                {
                    RelocateRow(added, e.NewStartingIndex);
                    return;
                }

                RelocateRows(e.NewStartingIndex);
                return;
            }

            if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                if (e.OldItems != null)
                {
                    foreach (object item in e.OldItems)
                    {
                        if (item is Row)
                        {
                            Row removed = item as Row;

                            if (this.Controls.Contains(removed))
                            {
                                this.Controls.Remove(removed);
                            }
                        }
                    }
                }

                RelocateRows(Math.Max(e.OldStartingIndex, 0));
            }
            else if (e.Action == NotifyCollectionChangedAction.Move)
            {
                Row moved = e.OldItems[0] as Row;

                if (!this.Controls.Contains(moved))
                {
                    this.Controls.Add(moved);
                }

                // Rows are relocated from the lower of the old and new positions onward.
                RelocateRows(Math.Min(e.OldStartingIndex, e.NewStartingIndex));
            }
        }

        #endregion

        #region 폼 디자이너 생성 코드

        /// <summary>
        /// 디자이너 지원에 필요한 메서드입니다. 
        /// 이 메서드의 내용을 코드 편집기로 수정하지 마세요.
        /// </summary>
        private void InitializeComponent()
        {
            // 초기화 전 처리
            _headerBox = new Header(this);
            _rows = new NotifyCollection<Row>();
            _rows.CollectionChanged += new NotifyCollectionChangedEventHandler(Rows_CollectionChanged);

            // 폼 초기화 정보
            this.SuspendLayout();

            _headerBox.Location = new Point(0, 0);

            this.AutoScroll = true;
            this.BackColor = SystemColors.AppWorkspace;
            this.BorderStyle = BorderStyle.FixedSingle;

            this.ResumeLayout(true);
        }

        #endregion

        #region 하위 클래스

        /// <summary>
        /// 헤더 클래스입니다.
        /// </summary>
        public class Header : PanelControlBase<DataGridView>
        {
            /// <summary>
            /// This is also the height each header cell starts with, before the header pushes its
            /// own height onto them.
            /// </summary>
            internal const int DEFAULT_HEIGHT = 17;

            // 속성용 필드
            private List<HeaderCell> _cells;

            /// <summary>
            /// 셀 목록을 가져옵니다.
            /// </summary>
            /// <remarks>
            /// 이 속성으로 반환되는 컬렉션에 셀을 추가 또는 제거하려면 <see cref="P:System.Windows.Forms.Control.Controls"/>를 사용해야 합니다.
            /// </remarks>
            public IList<HeaderCell> Cells
            {
                get { return _cells; }
            }

            /// <summary>
            /// 읽기 전용 여부를 반환합니다.
            /// </summary>
            public bool ReadOnly
            {
                get { return Parent.ReadOnly; }
            }

            /// <summary>
            /// 이 클래스의 인스턴스를 초기화합니다.
            /// </summary>
            public Header()
                : this(null)
            {
            }

            /// <summary>
            /// 부모 컨트롤을 지정해 이 클래스의 인스턴스를 초기화합니다.
            /// </summary>
            /// <param name="parent">부모 컨트롤</param>
            public Header(DataGridView parent)
                : base(parent)
            {
                InitializeComponent();
            }

            /// <summary>
            /// <see cref="T:DataGridView.HeaderLabelCell" /> 컨트롤을 새로 생성해 이 인스턴스에 추가합니다.
            /// </summary>
            /// <param name="text">해당 셀에 표시할 텍스트</param>
            /// <returns>생성한 <see cref="T:DataGridView.HeaderLabelCell" /> 컨트롤 인스턴스</returns>
            public HeaderLabelCell AddHeaderLabelCell(string text)
            {
                HeaderLabelCell hc = new HeaderLabelCell(this);
                hc.Text = text;
                return hc;
            }

            /// <summary>
            /// <see cref="T:DataGridView.HeaderTextCell" /> 컨트롤을 새로 생성해 이 인스턴스에 추가합니다.
            /// </summary>
            /// <param name="text">해당 셀에 표시할 텍스트</param>
            /// <returns>생성한 <see cref="T:DataGridView.HeaderTextCell" /> 컨트롤 인스턴스</returns>
            public HeaderTextCell AddHeaderTextCell(string text)
            {
                HeaderTextCell hc = new HeaderTextCell(this);
                hc.Text = text;
                return hc;
            }

            #region 재정의 메서드

            /// <summary>
            /// 컨트롤이 컨트롤 컬렉션에 추가되었을 때 발생합니다.
            /// </summary>
            /// <param name="e">이벤트 데이터입니다.</param>
            protected override void OnControlAdded(ControlEventArgs e)
            {
                base.OnControlAdded(e);

                if (e.Control is HeaderCell)
                {
                    _cells.Add((HeaderCell)e.Control);
                    CalculateCellLocations();
                    AdjustSizeToCellsSize();
                    // Subscribing after the first layout pass means the resize handler is not run
                    // for the cell's own initial placement.
                    e.Control.SizeChanged += new EventHandler(CellControl_SizeChanged);
                }
            }

            /// <summary>
            /// 컨트롤이 컨트롤 컬렉션에서 제거되었을 때 발생합니다.
            /// </summary>
            /// <param name="e">이벤트 데이터입니다.</param>
            protected override void OnControlRemoved(ControlEventArgs e)
            {
                base.OnControlRemoved(e);

                if (e.Control is HeaderCell)
                {
                    // Unsubscribing with a new delegate still detaches the handler, because
                    // delegates with the same target and method compare equal.
                    e.Control.SizeChanged -= new EventHandler(CellControl_SizeChanged);
                    _cells.Remove((HeaderCell)e.Control);
                    CalculateCellLocations();
                    AdjustSizeToCellsSize();
                }
            }

            /// <summary>
            /// 컨트롤의 크기가 변경되면 발생합니다.
            /// </summary>
            /// <param name="e">이벤트 데이터입니다.</param>
            protected override void OnSizeChanged(EventArgs e)
            {
                base.OnSizeChanged(e);

                foreach (HeaderCell hc in _cells)
                {
                    // The header height is forced onto every header cell, so a cell's own height
                    // setting lasts only until the header is resized.
                    hc.Height = this.Height;
                }
            }

            #endregion

            #region 내부용 메서드

            internal protected virtual void TellReadOnlyChanged()
            {
                foreach (HeaderCell a in _cells)
                {
                    a.TellReadOnlyChanged();
                }
            }

            #endregion

            #region 비공개 메서드

            // 모든 셀의 위치를 다시 계산합니다.
            private void CalculateCellLocations()
            {
                // The first cell is only remembered as the reference point. Each later cell is
                // placed against the Right edge of the cell before it.
                HeaderCell last = null;

                foreach (HeaderCell hc in _cells)
                {
                    if (last == null)
                    {
                        last = hc;
                    }
                    else
                    {
                        // Header cells overlap by one pixel, the same way rows do. A first cell
                        // 100 wide ends at Right 100, so the second cell starts at X 99. The first
                        // cell keeps whatever location it already has.
                        hc.Location = new Point(last.Right - 1, 0);
                        last = hc;
                    }
                }
            }

            // 모든 셀의 크기를 기준으로 이 컨트롤의 크기를 조정합니다.
            private void AdjustSizeToCellsSize()
            {
                int w = 0;
                int h = 0;

                foreach (HeaderCell hc in _cells)
                {
                    // Every cell after the first adds its width minus the one shared pixel. Widths
                    // 100, 80 and 60 give 100 + 79 + 59 = 238. While the running total is still
                    // zero, a cell counts in full, so a leading zero-width cell does not take a
                    // pixel away.
                    if (w <= 0)
                    {
                        w += hc.Width;
                    }
                    else
                    {
                        w += hc.Width - 1;
                    }

                    if (hc.Height > h)
                    {
                        h = hc.Height;
                    }
                }

                // The header is sized to cover exactly the cells' combined width and their tallest
                // height.
                this.Size = new Size(w, h);
            }

            #endregion

            #region 비공개 이벤트 처리기

            // 셀 컨트롤의 Size 속성이 변경되면 이 컨트롤 크기를 새로 계산합니다.
            private void CellControl_SizeChanged(object sender, EventArgs e)
            {
                CalculateCellLocations();
                AdjustSizeToCellsSize();
            }

            #endregion

            #region 폼 디자이너 생성 코드

            /// <summary>
            /// 디자이너 지원에 필요한 메서드입니다. 
            /// 이 메서드의 내용을 코드 편집기로 수정하지 마세요.
            /// </summary>
            private void InitializeComponent()
            {
                // 초기화 전 처리
                _cells = new List<HeaderCell>();

                // 폼 초기화 정보
                this.SuspendLayout();

                this.AutoScroll = false;
                this.AutoSize = false;
                this.BorderStyle = BorderStyle.None;
                this.Size = new Size(100, DEFAULT_HEIGHT);

                this.ResumeLayout(true);
            }

            #endregion
        }

        #endregion
        #region 하위 클래스

        /// <summary>
        /// 헤더 셀 클래스입니다.
        /// </summary>
        public abstract class HeaderCell : PanelControlBase<Header>
        {
            // internal 필드

            internal const int WIDENING_AREA = 5;

            /// <summary>
            /// This is the smallest width a drag may give a column.
            /// </summary>
            internal const int DEFAULT_WIDTH = 10;

            // 변수
            
            /// <summary>
            /// 넓히기 작동 여부를 나타내는 필드입니다.
            /// </summary>
            protected bool _isWideningContinued;

            /// <summary>
            /// 마우스가 이 컨트롤을 클릭했을 때 내부 컨트롤이 클릭된 지점의 좌표와
            /// 이 컨트롤 우하단의 좌표를 나타내는 필드입니다.
            /// </summary>
            protected Point _mouseDownOffset;

            /// <summary>
            /// 이 컨텐츠 컨트롤을 나타내는 필드입니다.
            /// </summary>
            protected Control _contentControl;

            /// <summary>
            /// 넓히기를 시작했을 때의 폭을 나타내는 필드입니다.
            /// </summary>
            protected int _wideningActivatedWidth = 100;

            /// <summary>
            /// 컨텐츠 컨트롤을 생성합니다.
            /// </summary>
            /// <returns>컨텐츠 컨트롤</returns>
            protected abstract Control CreateContentControl();

            /// <summary>
            /// 배경 색상을 가져오거나 설정합니다.
            /// </summary>
            /// <remarks>
            /// 자식 컨트롤에도 배경 색상이 설정됩니다.
            /// </remarks>
            public override Color BackColor
            {
                get
                {
                    return base.BackColor;
                }
                set
                {
                    base.BackColor = value;

                    if (_contentControl != null)
                    {
                        // The header content follows the header cell's background so the gradient
                        // and the content match.
                        _contentControl.BackColor = value;
                    }
                }
            }

            /// <summary>
            /// 읽기 전용 여부를 나타냅니다.
            /// </summary>
            public bool ReadOnly
            {
                get
                {
                    // A header cell not yet attached to a header reads as not read-only.
                    return Parent != null && Parent.ReadOnly;
                }
            }

            /// <summary>
            /// 이 셀에 표시할 텍스트를 가져오거나 설정합니다.
            /// </summary>
            public string Text
            {
                get => _text;
                set => SetText(value);
            }

            /// <summary>
            /// 이 셀에 표시할 텍스트를 나타내는 필드입니다.
            /// </summary>
            protected string _text = string.Empty;

            internal protected abstract void TellReadOnlyChanged();

            #region 생성자 및 초기화 메서드

            /// <summary>
            /// 이 클래스의 인스턴스를 초기화합니다.
            /// </summary>
            public HeaderCell()
                : this(null)
            {
            }

            /// <summary>
            /// 지정한 부모 컨트롤에 컨트롤을 추가하는 방식으로
            /// 이 클래스의 인스턴스를 초기화합니다.
            /// </summary>
            /// <param name="parent"></param>
            public HeaderCell(Header parent)
            {
                InitializeComponent();

                if (parent != null)
                {
                    parent.Controls.Add(this);
                }
            }

            #endregion

            #region 재정의 메서드

            /// <summary>
            /// 마우스 단추를 눌렀을 때 발생합니다.
            /// </summary>
            /// <param name="e">이벤트 데이터입니다.</param>
            protected override void OnMouseDown(MouseEventArgs e)
            {
                if (e.Button == MouseButtons.Left)
                {
                    // The press point is stored negated so that offsetting later mouse positions
                    // by it gives the drag distance directly.
                    _mouseDownOffset = new Point(-e.X, -e.Y);

                    if (IsPointForResize(e.Location))
                    {
                        _isWideningContinued = true;
                        _wideningActivatedWidth = this.Width;
                    }
                }

                base.OnMouseDown(e);
            }

            /// <summary>
            /// 마우스 포인터가 컨트롤 위에 있을 때 마우스 포인터를 움직이면 발생합니다.
            /// </summary>
            /// <param name="e">이벤트 데이터입니다.</param>
            protected override void OnMouseMove(MouseEventArgs e)
            {
                if (e.Button == MouseButtons.Left)
                {
                    if (_isWideningContinued)
                    {
                        Point pt = new Point(e.X, e.Y);

                        pt.Offset(_mouseDownOffset.X, _mouseDownOffset.Y);

                        // The offset is the horizontal drag distance since the press. A cell 100
                        // wide pressed at X 97 and dragged to X 120 gets an offset of 23, so the
                        // new width is 123.
                        int offset = pt.X;
                        int p = _wideningActivatedWidth + offset;

                        // Widths never drop below DEFAULT_WIDTH (10), however far left the drag
                        // goes.
                        if (p < DEFAULT_WIDTH)
                        {
                            p = DEFAULT_WIDTH;
                        }

                        // Width is set and the cell redrawn only when the value actually changes,
                        // so holding the mouse still causes no layout work.
                        if (p != this.Width)
                        {
                            this.Width = p;
                            Invalidate();
                        }
                    }
                }
                else
                {
                    // When no button is held, the cursor only shows whether the pointer is over
                    // the resize grip.
                    if (IsPointForResize(e.Location))
                    {
                        this.Cursor = Cursors.SizeWE;
                    }
                    else
                    {
                        this.Cursor = Cursors.Default;
                    }
                }

                base.OnMouseMove(e);
            }

            /// <summary>
            /// 마우스 포인터가 컨트롤 경계를 벗어났을 때 발생합니다.
            /// </summary>
            /// <param name="e">이벤트 데이터입니다.</param>
            protected override void OnMouseLeave(EventArgs e)
            {
                // The cursor is reset on leaving, so the resize cursor does not stay after the
                // pointer exits through the grip.
                this.Cursor = Cursors.Default;
                base.OnMouseLeave(e);
            }

            /// <summary>
            /// 마우스 단추를 놓았을 때 발생합니다.
            /// </summary>
            /// <param name="e">이벤트 데이터입니다.</param>
            protected override void OnMouseUp(MouseEventArgs e)
            {
                // The resize ends on left-button release, whether or not the release happened over
                // the resize grip.
                if (e.Button == MouseButtons.Left && _isWideningContinued)
                {
                    _isWideningContinued = false;
                }

                base.OnMouseUp(e);
            }

            /// <summary>
            /// 배경을 그립니다.
            /// </summary>
            /// <param name="e">컨트롤의 그리기 이벤트가 발생했습니다.</param>
            protected override void OnPaint(PaintEventArgs e)
            {
                base.OnPaint(e);

                // The gradient is drawn after the base paint, so it covers the plain background.
                Renderers.SpecialRenderers.DrawRaisedBorder(this.ClientRectangle, e.Graphics, this.BackColor);
            }

            /// <summary>
            /// 컨트롤의 크기가 변경되면 발생합니다.
            /// </summary>
            /// <param name="e">이벤트 데이터입니다.</param>
            protected override void OnSizeChanged(EventArgs e)
            {
                base.OnSizeChanged(e);

                if (_contentControl != null)
                {
                    // Header content is inset by three pixels rather than two, leaving room for
                    // the gradient edge at the right and bottom.
                    _contentControl.Size = new Size(this.Width - 3, this.Height - 3);
                    InitContentControlLocation();
                }
            }

            /// <summary>
             /// System.ComponentModel.Component를 비롯해 이 컴포넌트가 보유한 리소스를 해제합니다.
             /// </summary>
             /// <param name="disposing">
             /// 관리되는 리소스를 삭제할 경우 true이고, 관리되지 않는 리소스를 삭제할 경우 false입니다.
             /// </param>
            protected override void Dispose(bool disposing)
            {
                // The IsDisposed guard stops a second Dispose call from disposing the content
                // control again.
                if (!this.IsDisposed)
                {
                    if (disposing && _contentControl != null)
                    {
                        _contentControl.Dispose();
                    }

                    base.Dispose(disposing);
                }
            }

            #endregion

            #region 비공개 메서드

            /// <summary>
            /// The content control covers almost the whole cell and receives the mouse itself. Its
            /// events are passed on so that pressing, dragging and releasing still reach the resize
            /// logic.
            /// </summary>
            private void MyContentControl_MouseDown(object sender, MouseEventArgs e)
            {
                OnMouseDown(e);
            }

            private void MyContentControl_MouseMove(object sender, MouseEventArgs e)
            {
                OnMouseMove(e);
            }

            private void MyContentControl_MouseUp(object sender, MouseEventArgs e)
            {
                OnMouseUp(e);
            }

            #endregion

            /// <summary>
            /// 속성 <see cref="Text" /> 값을 설정합니다.
            /// </summary>
            /// <param name="value">"Text" 속성을 나타내는 값입니다.</param>
            protected virtual void SetText(string value)
            {
                if (_text != value)
                {
                    _text = value;
                    // The header cell is redrawn only when the text actually changes.
                    Invalidate();
                }
            }

            /// <summary>
            ///  이 컨텐츠 컨트롤의 위치를 설정합니다.
            /// </summary>
            protected virtual void InitContentControlLocation()
            {
                InitContentControlLocation(_contentControl);
            }

            /// <summary>
            /// 컨텐츠 컨트롤의 위치를 설정합니다.
            /// </summary>
            /// <param name="c">컨트롤</param>
            protected virtual void InitContentControlLocation(Control c)
            {
                if (c == null)
                {
                    return;
                }

                // The subtraction is integer division, so any odd remainder is dropped before the
                // float is taken. A height of 23 with content 20 high gives 1, not 1.5.
                float y = (this.Height - c.Height) / 2;

                c.Location = new Point(1, (int)y);
            }

            /// <summary>
            /// 폭 넓히기 작업을 수행할 수 있는 좌표인지 확인합니다.
            /// </summary>
            /// <param name="pt">검사할 좌표</param>
            /// <returns>true이면 폭 넓히기가 활성화 가능, false이면 아님</returns>
            protected bool IsPointForResize(Point pt)
            {
                int left = 0;

                // A cell narrower than WIDENING_AREA makes its whole width act as the resize grip.
                // Otherwise only the rightmost five pixels do: a cell 100 wide accepts X from 95
                // through 100.
                if (this.Width >= WIDENING_AREA)
                {
                    left = this.Width - WIDENING_AREA;
                }

                // The Y bounds are strict, so the top and bottom edge pixels never start a resize.
                return (pt.X >= left && pt.X <= this.Width)
                    && (pt.Y > 0 && pt.Y < this.Height);
            }

            #region 폼 디자이너 생성 코드

            /// <summary>
            /// 디자이너 지원에 필요한 메서드입니다. 
            /// 이 메서드의 내용을 코드 편집기로 수정하지 마세요.
            /// </summary>
            private void InitializeComponent()
            {
                // 초기화 전 처리
                _contentControl = CreateContentControl();

                // 폼 초기화 정보
                this.SuspendLayout();

                if (_contentControl != null)
                {
                    if (!this.Controls.Contains(_contentControl))
                    {
                        this.Controls.Add(_contentControl);
                    }

                    // 컨텐츠 컨트롤이 Mouse 이벤트를 독점하므로 이렇게라도 하자 (어쩔 수 없다)
                    _contentControl.MouseDown += new MouseEventHandler(MyContentControl_MouseDown);
                    _contentControl.MouseMove += new MouseEventHandler(MyContentControl_MouseMove);
                    _contentControl.MouseUp += new MouseEventHandler(MyContentControl_MouseUp);
                }

                this.AutoScroll = false;
                this.AutoSize = false;
                this.BorderStyle = BorderStyle.None;
                this.Size = new Size(100, Header.DEFAULT_HEIGHT);

                this.ResumeLayout(true);
            }

            #endregion
        }

        /// <summary>
        /// 표준 라벨 컨트롤을 표시하는 헤더 셀을 나타냅니다.
        /// </summary>
        public class HeaderLabelCell : HeaderCell
        {
            /// <summary>
            /// 표시하는 텍스트의 정렬 방식을 나타냅니다.
            /// </summary>
            public ContentAlignment TextAlign
            {
                get { return this.Label.TextAlign; }
                set { this.Label.TextAlign = value; }
            }

            /// <summary>
            /// 표시하는 <see cref="Label" /> 컨트롤을 반환합니다.
            /// </summary>
            public Label Label
            {
                get { return _contentControl as Label; }
            }

            /// <summary>
            /// 기본 생성자입니다.
            /// </summary>
            public HeaderLabelCell()
                : this(null)
            {
            }

            /// <summary>
            /// 부모를 지정해 이 클래스의 인스턴스를 생성합니다.
            /// </summary>
            /// <param name="parent">부모 셀이 될 <see cref="Header" /> 컨트롤입니다.</param>
            public HeaderLabelCell(Header parent)
                : base(parent)
            {
            }

            /// <summary>
            /// <see cref="Text" /> 속성을 설정하는 값을 갱신합니다.
            /// </summary>
            /// <param name="value">"Text" 속성을 설정할 값입니다.</param>
            protected override void SetText(string value)
            {
                base.SetText(value);

                if (Label != null)
                {
                    Label.Text = Text;
                }
            }

            /// <summary>
            /// 컨텐츠 컨트롤을 생성합니다.
            /// </summary>
            /// <returns>컨텐츠 컨트롤</returns>
            protected override Control CreateContentControl()
            {
                Label ret = new Label();
                ret.AutoEllipsis = true;
                ret.AutoSize = false;
                ret.Height = this.Height;
                ret.Width = this.Width;
                ret.TextAlign = ContentAlignment.MiddleCenter;

                // The header cell's background copies the label's default, so the gradient and the
                // label start with the same colour.
                this.BackColor = ret.BackColor;

                InitContentControlLocation(ret);
                return ret;
            }

            internal protected override void TellReadOnlyChanged()
            {
                // do nothing
            }
        }

        /// <summary>
        /// 필드를 구분하기 위한 표준 텍스트 상자 컨트롤을 표시하는 헤더 셀을 나타냅니다.
        /// </summary>
        public class HeaderTextCell : HeaderCell
        {
            /// <summary>
            /// 표시하는 텍스트의 정렬 방식을 나타냅니다.
            /// </summary>
            public HorizontalAlignment TextAlign
            {
                get { return TextBox.TextAlign; }
                set { TextBox.TextAlign = value; }
            }

            /// <summary>
            /// 표시하는 <see cref="TextBox" /> 컨트롤을 반환합니다.
            /// </summary>
            public TextBox TextBox
            {
                get { return _contentControl as TextBox; }
            }

            /// <summary>
            /// 기본 생성자입니다.
            /// </summary>
            public HeaderTextCell()
                : this(null)
            {
            }

            /// <summary>
            /// 부모를 지정해 이 클래스의 인스턴스를 생성합니다.
            /// </summary>
            /// <param name="parent">부모 셀이 될 <see cref="Header" /> 컨트롤입니다.</param>
            public HeaderTextCell(Header parent)
                : base(parent)
            {
                // While the content control was being created the cell had no parent yet, so
                // ReadOnly read as false. Here the base constructor has already attached the cell
                // to the header, so the value is reapplied.
                TextBox.ReadOnly = this.ReadOnly;
            }

            /// <summary>
            /// <see cref="Text" /> 속성을 설정하는 값을 갱신합니다.
            /// </summary>
            /// <param name="value">"Text" 속성을 설정할 값입니다.</param>
            protected override void SetText(string value)
            {
                base.SetText(value);
                TextBox.Text = this.Text;
            }

            /// <summary>
            /// 컨텐츠 컨트롤을 생성합니다.
            /// </summary>
            /// <returns>컨텐츠 컨트롤</returns>
            protected override Control CreateContentControl()
            {
                TextBox ret = new TextBox();
                ret.BorderStyle = BorderStyle.None;
                ret.Height = this.Height;
                ret.Width = this.Width;
                ret.ReadOnly = this.ReadOnly;
                // The header cell takes the text box's default background, so no border of a
                // different colour shows around the box.
                this.BackColor = ret.BackColor;

                InitContentControlLocation(ret);
                return ret;
            }

            internal protected override void TellReadOnlyChanged()
            {
                // A header text box follows the grid's read-only state through its ReadOnly
                // property, which still lets text be selected and copied.
                TextBox.ReadOnly = this.ReadOnly;
            }
        }

        #endregion

        #region 하위 클래스

        /// <summary>
        /// 행 클래스입니다.
        /// </summary>
        public class Row : PanelControlBase<DataGridView>
        {
            /// <summary>
            /// This is also the height each row cell starts with, so new cells line up with the row
            /// before any resize.
            /// </summary>
            internal const int HEIGHT_DEFAULT = 23;

            /// <summary>
            /// 이 행에 연결된 데이터를 나타냅니다.
            /// </summary>
            public object DataItem;

            /// <summary>
            /// A new row starts unselected. Its colours stay at their defaults until SetSelected
            /// changes them.
            /// </summary>
            private bool _selected = false;

            /// <summary>
            ///  배경 색상을 가져오거나 설정합니다.
            /// </summary>
            /// <remarks>
            /// 자식 컨트롤에도 배경 색상이 설정됩니다.
            /// </remarks>
            public override Color BackColor
            {
                get
                {
                    return base.BackColor;
                }
                set
                {
                    base.BackColor = value;

                    // The row's background is copied to every cell, and from there to each cell's
                    // content control.
                    foreach (RowCell rc in _cells)
                    {
                        rc.BackColor = this.BackColor;
                    }
                }
            }

            /// <summary>
            /// 전경 색상을 가져오거나 설정합니다.
            /// </summary>
            /// <remarks>
            /// 자식 컨트롤에도 전경 색상이 설정됩니다.
            /// </remarks>
            public override Color ForeColor
            {
                get
                {
                    return base.ForeColor;
                }
                set
                {
                    base.ForeColor = value;

                    // The foreground is propagated the same way as the background, down to every
                    // cell.
                    foreach (RowCell rc in _cells)
                    {
                        rc.ForeColor = this.ForeColor;
                    }
                }
            }

            // 속성용 필드
            private List<RowCell> _cells;

            /// <summary>
            /// 셀 목록을 가져옵니다.
            /// </summary>
            /// <remarks>
            /// 이 속성으로 반환되는 컬렉션에 셀을 추가 또는 제거하려면 <see cref="P:System.Windows.Forms.Control.Controls"/>를 사용해야 합니다.
            /// </remarks>
            public IList<RowCell> Cells
            {
                get { return _cells; }
            }

            /// <summary>
            /// 읽기 전용 여부를 나타냅니다.
            /// </summary>
            public bool ReadOnly
            {
                get { return Parent.ReadOnly; }
            }
            /// <summary>
            /// 선택 여부를 나타냅니다.
            /// </summary>
            public bool Selected
            {
                get => _selected;
                internal set => SetSelected(value);
            }
            internal Header HeaderBox
            {
                get
                {
                    if (Parent != null)
                    {
                        // The header is reached through the grid. A row not yet placed in a grid
                        // has no header, and the Add methods then throw.
                        return Parent.HeaderBox;
                    }

                    return null;
                }
            }

            #region 생성자

            /// <summary>
            /// 이 클래스 형식의 새 인스턴스를 초기화합니다.
            /// </summary>
            public Row()
                : this(null)
            {
            }

            ToolStripSeparator _myToolStripSeparator = new ToolStripSeparator();

            /// <summary>
            /// 해당 부모 컨트롤을 포함해 이 클래스 형식의 새 인스턴스를 초기화합니다.
            /// </summary>
            /// <param name="parent">이 셀을 담는 컨트롤</param>
            public Row(DataGridView parent)
                : base(parent)
            {
                InitializeComponent();
            }

            #endregion

            #region public 메서드

            /// <summary>
            /// <see cref="T:DataGridView.RowLabelCell" /> 컨트롤을 새로 생성해 이 인스턴스에 추가합니다.
            /// </summary>
            /// <param name="text">해당 셀에 표시할 텍스트</param>
            /// <returns>생성한 <see cref="T:DataGridView.RowLabelCell" /> 컨트롤 인스턴스</returns>
            public RowLabelCell AddRowLabelCell(string text)
            {
                // A row may never hold more cells than the header has columns. Each new cell is
                // paired with the header cell at the same index, so header cells must be added
                // first.
                if (HeaderBox == null || _cells.Count >= this.HeaderBox.Cells.Count)
                {
                    throw new ApplicationException(@"열 머리글을 추가(AddHeaderCell), 만들기(CreateHeaderCell) 또는 삽입(InsertHeaderCell)을 사용해 먼저 추가하십시오.");
                }

                RowLabelCell rLabelCell = new RowLabelCell(this, GetHeaderCell());

                rLabelCell.Text = text;

                return rLabelCell;
            }

            /// <summary>
            /// <see cref="T:DataGridView.RowCheckBoxCell" /> 컨트롤을 새로 생성해 이 인스턴스에 추가합니다.
            /// </summary>
            /// <param name="text">해당 셀에 표시할 텍스트</param>
            /// <returns>생성한 <see cref="T:DataGridView.RowCheckBoxCell" /> 컨트롤 인스턴스</returns>
            public RowCheckBoxCell AddRowCheckBoxCell(string text)
            {
                if (HeaderBox == null || _cells.Count >= this.HeaderBox.Cells.Count)
                {
                    throw new ApplicationException(@"열 머리글을 추가(AddHeaderCell), 만들기(CreateHeaderCell) 또는 삽입(InsertHeaderCell)을 사용해 먼저 추가하십시오.");
                }

                RowCheckBoxCell rCheckBoxCell = new RowCheckBoxCell(this, GetHeaderCell());

                rCheckBoxCell.Text = text;

                return rCheckBoxCell;
            }

            /// <summary>
            /// <see cref="T:DataGridView.RowTextBoxCell" /> 컨트롤을 새로 생성해 이 인스턴스에 추가합니다.
            /// </summary>
            /// <param name="text">해당 셀에 표시할 텍스트</param>
            /// <returns>생성한 <see cref="T:DataGridView.RowTextBoxCell" /> 컨트롤 인스턴스</returns>
            public RowTextBoxCell AddRowTextBoxCell(string text)
            {
                if (HeaderBox == null || _cells.Count >= this.HeaderBox.Cells.Count)
                {
                    throw new ApplicationException(@"열 머리글을 추가(AddHeaderCell), 만들기(CreateHeaderCell) 또는 삽입(InsertHeaderCell)을 사용해 먼저 추가하십시오.");
                }

                RowTextBoxCell rTextBoxCell = new RowTextBoxCell(this, GetHeaderCell());

                rTextBoxCell.Text = text;

                return rTextBoxCell;
            }

            /// <summary>
            /// <see cref="T:DataGridView.RowComboBoxCell" /> 컨트롤을 새로 생성해 이 인스턴스에 추가합니다.
            /// </summary>
            /// <param name="items">해당 셀 콤보 박스에 바인드할 객체들</param>
            /// <param name="selectedIndex">선택 항목 색인</param>
            /// <returns>생성한 <see cref="T:DataGridView.RowComboBoxCell" /> 컨트롤 인스턴스</returns>
            public RowComboBoxCell AddRowComboBoxCell(object[] items, int selectedIndex)
            {
                return AddRowComboBoxCell(items, string.Empty, string.Empty, selectedIndex);
            }

            /// <summary>
            /// <see cref="T:DataGridView.RowComboBoxCell" /> 컨트롤을 새로 생성해 이 인스턴스에 추가합니다.
            /// </summary>
            /// <param name="items">해당 셀 콤보 박스에 바인드할 객체들</param>
            /// <param name="displayMember">항목 표시에 사용할 객체 속성</param>
            /// <param name="valueMember">항목 값에 사용할 객체 속성</param>
            /// <param name="selectedIndex">선택 항목 색인</param>
            /// <returns>생성한 <see cref="T:DataGridView.RowComboBoxCell" /> 컨트롤 인스턴스</returns>
            public RowComboBoxCell AddRowComboBoxCell(object[] items, string displayMember, string valueMember, int selectedIndex)
            {
                if (HeaderBox == null || _cells.Count >= this.HeaderBox.Cells.Count)
                {
                    throw new ApplicationException(@"열 머리글을 추가(AddHeaderCell), 만들기(CreateHeaderCell) 또는 삽입(InsertHeaderCell)을 사용해 먼저 추가하십시오.");
                }

                RowComboBoxCell rComboBoxCell = new RowComboBoxCell(this, GetHeaderCell());
                
                // DisplayMember and ValueMember are set before the items are added, so the list
                // shows the chosen member from the start.
                rComboBoxCell.ComboBox.DisplayMember = displayMember;
                rComboBoxCell.ComboBox.ValueMember = valueMember;
                if (items != null)
                {
                    rComboBoxCell.ComboBox.Items.AddRange(items);
                }

                // SelectedIndex must be -1 or a valid index into the items just added. ComboBox
                // throws ArgumentOutOfRangeException for anything else, including any non-negative
                // value when items is null.
                rComboBoxCell.ComboBox.SelectedIndex = selectedIndex;

                return rComboBoxCell;
            }

            #endregion

            #region 재정의 메서드

            /// <summary>
            /// 컨트롤이 컨트롤 컬렉션에 추가되었을 때 발생합니다.
            /// </summary>
            /// <param name="e">이벤트 데이터입니다.</param>
            protected override void OnControlAdded(ControlEventArgs e)
            {
                base.OnControlAdded(e);

                if (e.Control is DataGridView.RowCell)
                {
                    _cells.Add((RowCell)e.Control);
                    CalculateCellLocations();
                    AdjustSizeToCellsSize();
                    e.Control.SizeChanged += new EventHandler(CellControl_SizeChanged);
                }
            }

            /// <summary>
            /// 컨트롤이 컨트롤 컬렉션에서 제거되었을 때 발생합니다.
            /// </summary>
            /// <param name="e">이벤트 데이터입니다.</param>
            protected override void OnControlRemoved(ControlEventArgs e)
            {
                base.OnControlRemoved(e);

                if (e.Control is DataGridView.RowCell)
                {
                    e.Control.SizeChanged -= new EventHandler(CellControl_SizeChanged);
                    _cells.Remove((RowCell)e.Control);
                    CalculateCellLocations();
                    AdjustSizeToCellsSize();
                }
            }

            /// <summary>
            /// 마우스 단추를 눌렀을 때 발생합니다.
            /// </summary>
            /// <param name="e">이벤트 데이터입니다.</param>
            protected override void OnMouseDown(MouseEventArgs e)
            {
                if (e.Button == MouseButtons.Left)
                {
                    if (Parent != null)
                    {
                        // A left click on the row background selects the whole row with no cell
                        // selection.
                        Parent.SelectedRow = this;
                    }
                }

                base.OnMouseDown(e);
            }

            /// <summary>
            /// 컨트롤의 크기가 변경되면 발생합니다.
            /// </summary>
            /// <param name="e">이벤트 데이터입니다.</param>
            protected override void OnSizeChanged(EventArgs e)
            {
                base.OnSizeChanged(e);

                foreach (RowCell rc in _cells)
                {
                    // The row height is forced onto every cell. Cell height then changes each
                    // cell's content size and position through OnSizeChanged.
                    rc.Height = this.Height;
                }
            }

            #endregion

            /// <summary>
            /// <see cref="P:Selected" />를 설정하는 값을 갱신합니다.
            /// </summary>
            /// <param name="value"><see cref="P:Selected" />를 설정하는 값입니다.</param>
            protected virtual void SetSelected(bool value)
            {
                // Repeating the current value returns early, so colours set from outside are not
                // overwritten.
                if (_selected == value) { return; }

                _selected = value;

                if (_selected)
                {
                    if (Parent != null)
                    {
                        // Setting the row colours also pushes them to every cell through the
                        // overridden BackColor and ForeColor setters. This is why a cell's own
                        // highlight has to be applied after the row's.
                        BackColor = Parent.SELECTED_ROW_BACKCOLOR;
                        ForeColor = Parent.SELECTED_ROW_FORECOLOR;
                    }
                }
                else
                {
                    // On deselection the row and all its cells return to the window and control
                    // text colours, whatever colours they had been given earlier.
                    BackColor = SystemColors.Window;
                    ForeColor = SystemColors.ControlText;
                }
            }
            #region 내부용 메서드

            internal protected virtual void TellReadOnlyChanged()
            {
                foreach (RowCell a in _cells)
                {
                    a.TellReadOnlyChanged();
                }
            }

            #endregion

            #region 비공개 메서드

            // 모든 셀의 위치를 다시 계산합니다.
            private void CalculateCellLocations()
            {
                // The first cell keeps its location. Each later cell is placed against the Right
                // edge of the cell before it.
                RowCell last = null;

                foreach (RowCell rc in _cells)
                {
                    if (last == null)
                    {
                        last = rc;
                    }
                    else
                    {
                        // Row cells overlap by one pixel, matching the header layout. Cell i
                        // therefore lines up with header cell i as long as their widths agree.
                        rc.Location = new Point(last.Right - 1, 0);
                        last = rc;
                    }
                }
            }

            // 모든 셀의 크기를 기준으로 이 컨트롤의 크기를 조정합니다.
            private void AdjustSizeToCellsSize()
            {
                int w = 0;
                int h = 0;

                foreach (RowCell rc in _cells)
                {
                    // The width sum mirrors the header's overlap rule. Widths 100, 80 and 60 give
                    // 238, so the row spans exactly as far as the header. With no cells the row
                    // shrinks to 0 by 0.
                    if (w <= 0)
                    {
                        w += rc.Width;
                    }
                    else
                    {
                        w += rc.Width - 1;
                    }

                    if (rc.Height > h)
                    {
                        h = rc.Height;
                    }
                }

                // The row is sized to its cells. DataGridView then positions rows using this
                // height.
                this.Size = new Size(w, h);
            }

            /// <summary>
            /// 다음에 추가할 셀에 대응하는 <see cref="HeaderCell" />을 반환합니다.
            /// </summary>
            private HeaderCell GetHeaderCell()
            {
                if (_cells.Count >= HeaderBox.Cells.Count)
                {
                    return null;
                }

                // The next cell is paired with the header cell at the index equal to the current
                // cell count. Cell 0 follows header cell 0, cell 1 follows header cell 1, and so
                // on. When every column already has a cell, this returns null.
                return HeaderBox.Cells[_cells.Count];
            }
           

            #endregion

            #region 폼 디자이너 생성 코드

            /// <summary>
            /// 디자이너 지원에 필요한 메서드입니다. 
            /// 이 메서드의 내용을 코드 편집기로 수정하지 마세요.
            /// </summary>
            private void InitializeComponent()
            {
                // 초기화 전 처리
                _cells = new List<DataGridView.RowCell>();

                // 폼 초기화 정보
                this.SuspendLayout();

                this.AutoScroll = false;
                this.AutoSize = false;
                this.BorderStyle = BorderStyle.None;
                this.Size = new Size(100, HEIGHT_DEFAULT);

                this.ResumeLayout(true);
            }

            // 이벤트 처리기

            // 셀 컨트롤의 Size 속성이 변경되면 이 컨트롤 크기를 새로 계산합니다.
            private void CellControl_SizeChanged(object sender, EventArgs e)
            {
                CalculateCellLocations();
                AdjustSizeToCellsSize();
            }

            #endregion
        }

        #endregion
        #region 하위 클래스

        /// <summary>
        /// 행 셀 클래스입니다.
        /// </summary>
        public abstract class RowCell : PanelControlBase<Row>
        {
            /// <summary>
            /// 이 셀에 연결된 데이터를 나타냅니다.
            /// </summary>
            public object DataItem;

            /// <summary>
            /// 선택 여부를 나타내는 필드입니다.
            /// </summary>
            protected bool _selected;

            /// <summary>
            /// 참조하는 헤더 셀을 나타내는 필드입니다.
            /// </summary>
            protected HeaderCell _headerCell;

            /// <summary>
            /// 경계선 색상을 가져오거나 설정합니다.
            /// </summary>
            public Color BorderColor
            {
                get { return _borderColor; }
                set
                {
                    if (_borderColor != value)
                    {
                        _borderColor = value;
                        // The cell is redrawn only when the border colour really changes, because
                        // OnPaint draws the border from this field.
                        Invalidate();
                    }
                }
            }

            /// <summary>
            /// 배경 색상을 가져오거나 설정합니다.
            /// </summary>
            /// <remarks>
            /// 자식 컨트롤에도 배경 색상이 설정됩니다.
            /// </remarks>
            public override Color BackColor
            {
                get
                {
                    return base.BackColor;
                }
                set
                {
                    base.BackColor = value;

                    if (_contentControl != null)
                    {
                        // The content control covers most of the cell, so it has to follow the
                        // cell's colour or the highlight would show only as a thin frame.
                        _contentControl.BackColor = value;
                    }
                }
            }

            /// <summary>
            /// 전경 색상을 가져오거나 설정합니다.
            /// </summary>
            /// <remarks>
            /// 자식 컨트롤에도 전경 색상이 설정됩니다.
            /// </remarks>
            public override Color ForeColor
            {
                get
                {
                    return base.ForeColor;
                }
                set
                {
                    base.ForeColor = value;

                    if (_contentControl != null)
                    {
                        // The content control follows the cell's foreground, so selected text is
                        // drawn in the selection colour.
                        _contentControl.ForeColor = value;
                    }
                }
            }

            /// <summary>
            /// 읽기 전용 여부를 나타냅니다.
            /// </summary>
            public bool ReadOnly
            {
                get
                {
                    // A cell not yet attached to a row reads as not read-only. This is the value
                    // seen during CreateContentControl.
                    return Parent != null && Parent.ReadOnly;
                }
            }
            /// <summary>
            /// 선택 여부를 나타냅니다.
            /// </summary>
            public bool Selected
            {
                get => _selected;
                internal set => SetSelected(value);
            }
            /// <summary>
            /// 이 셀에 표시할 텍스트를 가져오거나 설정합니다.
            /// </summary>
            public string Text
            {
                get => _text;
                set => SetText(value);
            }

            // 변수

            /// <summary>
            /// 경계선 색상을 나타내는 변수입니다.
            /// </summary>
            protected Color _borderColor = Color.FromArgb(128, 128, 128);

            /// <summary>
            /// 이 셀에 표시할 텍스트를 나타내는 필드입니다.
            /// </summary>
            protected string _text = string.Empty;

            /// <summary>
            /// 컨텐츠 컨트롤을 나타냅니다.
            /// </summary>
            protected internal Control _contentControl;

            protected ToolStripSeparator _myToolStripSeparator = new ToolStripSeparator();

            /// <summary>
            /// 컨텐츠 컨트롤을 새로 만듭니다.
            /// </summary>
            /// <returns>컨텐츠 컨트롤</returns>
            protected abstract Control CreateContentControl();

            #region 생성자

            /// <summary>
            /// 이 인스턴스를 초기화합니다.
            /// </summary>
            public RowCell()
                : this(null, null)
            {
            }

            /// <summary>
            /// 지정한 <see cref="T:DataGridView.Row" /> 컨트롤에 컨트롤을 추가하는 방식으로
            /// 이 클래스의 인스턴스를 초기화합니다.
            /// </summary>
            /// <param name="parent">이 셀을 담을 부모 행 컨트롤</param>
            /// <param name="hc">부모에 할당할 헤더 셀 컨트롤</param>
            public RowCell(Row parent, HeaderCell hc)
            {
                InitializeComponent();

                SetHeaderCell(hc);

                if (parent != null)
                {
                    parent.Controls.Add(this);
                }
            }

            #endregion

            #region 재정의 메서드

            /// <summary>
            /// 마우스 단추를 눌렀을 때 발생합니다.
            /// </summary>
            /// <param name="e">이벤트 데이터입니다.</param>
            protected override void OnMouseDown(MouseEventArgs e)
            {
                if (e.Button == MouseButtons.Left)
                {
                    if (Parent != null && Parent.Parent != null)
                    {
                        // Cell selection goes through the grid two levels up, so the grid's
                        // bookkeeping of the selected row and cell stays consistent. A cell not in
                        // a grid ignores clicks for selection.
                        Parent.Parent.SelectedRowCell = this;
                    }
                }

                base.OnMouseDown(e);
            }

            /// <summary>
            /// 컨트롤을 그립니다.
            /// </summary>
            /// <param name="e">컨트롤의 그리기 이벤트가 발생했습니다.</param>
            protected override void OnPaint(PaintEventArgs e)
            {
                base.OnPaint(e);

                // The border is drawn after the base paint, so it sits on top of the background.
                Renderers.SpecialRenderers.DrawBorder(this.ClientRectangle, e.Graphics, _borderColor);
            }

            /// <summary>
            /// 컨트롤의 크기가 변경되면 발생합니다.
            /// </summary>
            /// <param name="e">이벤트 데이터입니다.</param>
            protected override void OnSizeChanged(EventArgs e)
            {
                base.OnSizeChanged(e);

                if (_contentControl != null)
                {
                    InitContentControlSize();
                    InitContentControlLocation();
                }
            }

            /// <summary>
             /// System.ComponentModel.Component를 비롯해 이 컴포넌트가 보유한 리소스를 해제합니다.
             /// </summary>
             /// <param name="disposing">
             /// 관리되는 리소스를 삭제할 경우 true이고, 관리되지 않는 리소스를 삭제할 경우 false입니다.
             /// </param>
            protected override void Dispose(bool disposing)
            {
                // Dispose runs its body only once. The content control is released only on the
                // managed path.
                if (!this.IsDisposed)
                {
                    if (disposing && _headerCell != null)
                    {
                        _headerCell.SizeChanged -= new EventHandler(HeaderCell_SizeChanged);
                    }
                    if (disposing && _contentControl != null)
                    {
                        _contentControl.Dispose();
                    }

                    base.Dispose(disposing);
                }
            }

            #endregion

            /// <summary>
            /// 참조할 헤더 셀을 갱신합니다.
            /// </summary>
            /// <param name="hc">새 헤더 셀</param>
            protected virtual void SetHeaderCell(HeaderCell hc)
            {
                if (_headerCell != hc)
                {
                    if (_headerCell != null)
                    {
                        // The old header cell is unsubscribed before switching. Otherwise both
                        // columns would keep resizing this cell.
                        _headerCell.SizeChanged -= new EventHandler(HeaderCell_SizeChanged);
                    }

                    _headerCell = hc;

                    if (_headerCell != null)
                    {
                        // The cell takes the header cell's width right away. From then on the
                        // SizeChanged handler keeps it in step whenever the column is resized.
                        this.Width = _headerCell.Width;
                        _headerCell.SizeChanged += new EventHandler(HeaderCell_SizeChanged);
                    }
                }
            }

            /// <summary>
            /// 이 값으로 <see cref="P:Selected" />를 갱신합니다.
            /// <c>true</c>이면 구성표 색상이 변경됩니다.
            /// </summary>
            /// <param name="value"><see cref="P:Selected" />를 설정할 값입니다.</param>
            protected virtual void SetSelected(bool value)
            {
                // The early return keeps a repeated selection from resetting colours that were
                // changed after the last change of state.
                if (_selected == value) { return; }

                _selected = value;

                if (_selected)
                {
                    if (Parent != null && Parent.Parent != null)
                    {
                        // The selected cell uses the grid's darker cell colour together with the
                        // shared selected foreground. A cell outside a grid keeps its colours.
                        BackColor = Parent.Parent.SELECTED_ROWCELL_BACKCOLOR;
                        ForeColor = Parent.Parent.SELECTED_ROW_FORECOLOR;
                    }
                }
                else
                {
                    // A cell that loses selection inside a row that is still selected takes the
                    // row's highlight colours instead of the plain window colours.
                    if (Parent != null && Parent.Selected)
                    {
                        BackColor = Parent.BackColor;
                        ForeColor = Parent.ForeColor;
                    }
                    else
                    {
                        BackColor = SystemColors.Window;
                        ForeColor = SystemColors.ControlText;
                    }
                }
            }

            // 이벤트 핸들러

            // 참조한 헤더 셀의 크기가 변경되면 이 셀의 폭에 새로 반영합니다.
            private void HeaderCell_SizeChanged(object sender, EventArgs e)
            {
                if (sender is HeaderCell)
                {
                    HeaderCell hc = sender as HeaderCell;

                    // The cell follows the column width as the user drags the header cell's edge.
                    this.Width = hc.Width;
                    Invalidate();
                }
            }

            /// <summary>
            /// <see cref="Text" /> 속성을 설정하는 값을 갱신합니다.
            /// </summary>
            /// <param name="value">"Text" 속성을 설정할 값입니다.</param>
            protected virtual void SetText(string value)
            {
                if (_text != value)
                {
                    _text = value;
                    // Text is stored and the cell redrawn only on change. Subclasses copy the
                    // stored value into their content control after this call.
                    Invalidate();
                }
            }

            #region 내부용 이벤트 처리기

            internal protected abstract void TellReadOnlyChanged();

            #endregion

            #region 비공개 이벤트 처리기

            /// <summary>
            /// Clicks on the content control are passed to the cell so that clicking inside a text
            /// box or label still selects the cell.
            /// </summary>
            private void MyContentControl_MouseDown(object sender, MouseEventArgs e)
            {
                OnMouseDown(e);
            }
            #endregion

            /// <summary>
            ///  이 컨텐츠 컨트롤의 위치를 설정합니다.
            /// </summary>
            protected virtual void InitContentControlLocation()
            {
                InitContentControlLocation(_contentControl);
            }

            /// <summary>
            /// 컨텐츠 컨트롤의 위치를 설정합니다.
            /// </summary>
            /// <param name="c">컨트롤</param>
            protected virtual void InitContentControlLocation(Control c)
            {
                if (c == null)
                {
                    return;
                }

                // Vertical centring works as in the header: 23 minus 20 gives 1 after integer
                // division. The content always sits at X 1, inside the one-pixel border.
                float y = (this.Height - c.Height) / 2;

                c.Location = new Point(1, (int)y);
            }

            /// <summary>
            /// 컨텐츠 컨트롤의 크기를 초기화합니다.
            /// </summary>
            protected virtual void InitContentControlSize()
            {
                InitContentControlSize(_contentControl);
            }

            /// <summary>
            /// 컨텐츠 컨트롤의 크기를 초기화합니다.
            /// </summary>
            protected virtual void InitContentControlSize(Control c)
            {
                // The content is inset by two pixels overall so it fits inside the one-pixel
                // border drawn on each side when placed at X 1. A cell 100 by 23 holds content 98
                // by 21.
                c.Size = new Size(this.Width - 2, this.Height - 2);
            }

            #region 폼 디자이너 생성 코드

            /// <summary>
            /// 디자이너 지원에 필요한 메서드입니다. 
            /// 이 메서드의 내용을 코드 편집기로 수정하지 마세요.
            /// </summary>
            private void InitializeComponent()
            {
                // 초기화 전 처리
                _contentControl = CreateContentControl();

                // 폼 초기화 정보
                this.SuspendLayout();

                if (_contentControl != null)
                {
                    if (!this.Controls.Contains(_contentControl))
                    {
                        this.Controls.Add(_contentControl);
                    }

                    // 컨텐츠 컨트롤이 Mouse 이벤트를 독점하므로 이렇게라도 하자 (어쩔 수 없다)
                    _contentControl.MouseDown += new MouseEventHandler(MyContentControl_MouseDown);
                }

                this.AutoScroll = false;
                this.AutoSize = false;
                this.BorderStyle = BorderStyle.None;
                this.Size = new Size(100, Row.HEIGHT_DEFAULT);

                this.ResumeLayout(true);
            }

            #endregion
        }

        /// <summary>
        /// 표준 체크 상자 컨트롤을 표시하는 행 셀을 나타냅니다.
        /// </summary>
        public class RowCheckBoxCell : RowCell
        {
            /// <summary>
            /// This width is used when the check box has no caption.
            /// </summary>
            internal const int COMFORTABLE_CHECKING_CLIENT_WIDTH = 20;

            /// <summary>
            /// 표시하는 <see cref="CheckBox" /> 컨트롤을 반환합니다.
            /// </summary>
            public CheckBox CheckBox
            {
                get { return _contentControl as CheckBox; }
            }

            /// <summary>
            /// 기본 생성자입니다.
            /// </summary>
            public RowCheckBoxCell()
                : this(null, null)
            {
            }

            /// <summary>
            /// 부모 컨트롤을 지정해 이 클래스의 인스턴스를 초기화합니다.
            /// </summary>
            /// <param name="parent">부모 행 컨트롤</param>
            /// <param name="hc">부모에 할당할 헤더 셀 컨트롤</param>
            public RowCheckBoxCell(Row parent, HeaderCell hc)
                : base(parent, hc)
            {
                // The cell is attached to its row by this point, so Enabled is refreshed from the
                // grid's real read-only state.
                CheckBox.Enabled = !ReadOnly;
            }

            /// <summary>
            /// <see cref="Text" /> 속성을 설정하는 값을 갱신합니다.
            /// </summary>
            /// <param name="value">"Text" 속성을 설정할 값입니다.</param>
            protected override void SetText(string value)
            {
                base.SetText(value);

                // Size and location are recomputed only when the caption really changes, because
                // going between empty and non-empty text changes the size rule.
                if (CheckBox != null && CheckBox.Text != Text)
                {
                    CheckBox.Text = Text;
                    InitContentControlSize();
                    InitContentControlLocation();
                }
            }

            /// <summary>
            /// 컨텐츠 컨트롤을 생성합니다.
            /// </summary>
            /// <returns>컨텐츠 컨트롤</returns>
            protected override Control CreateContentControl()
            {
                CheckBox ret = new CheckBox();
                ret.AutoSize = false;
                ret.AutoEllipsis = true;
                ret.Enabled = !ReadOnly;

                // Cell and check box both start on the window colour, which matches the unselected
                // colour that SetSelected restores.
                this.BackColor = ret.BackColor = SystemColors.Window;

                InitContentControlSize(ret);
                InitContentControlLocation(ret);

                return ret;
            }

            protected override void InitContentControlLocation(Control c)
            {
                if (c == null)
                {
                    return;
                }

                float y = (this.Height - c.Height) / 2;
                // Horizontal centring is used only here. It matters when the caption is empty and
                // the content is narrower than the cell.
                float x = (this.Width - c.Width) / 2;

                c.Location = new Point((int)x, (int)y);
            }

            protected override void InitContentControlSize(Control c)
            {
                if (string.IsNullOrEmpty(c.Text))
                {
                    // With no caption, the check box is kept 20 wide so that centring puts the box
                    // mark in the middle of the cell. A cell 100 wide gets content 20 wide at X
                    // 40. A cell narrower than 22 falls back to the full inner width.
                    if (this.Width - 2 >= COMFORTABLE_CHECKING_CLIENT_WIDTH)
                    {
                        c.Size = new Size(COMFORTABLE_CHECKING_CLIENT_WIDTH, this.Height - 2);
                    }
                    else
                    {
                        c.Size = new Size(this.Width - 2, this.Height - 2);
                    }
                }
                else
                {
                    c.Size = new Size(this.Width - 2, this.Height - 2);
                }
            }

            internal protected override void TellReadOnlyChanged()
            {
                // A check box has no read-only mode, so being disabled is used to block changes.
                CheckBox.Enabled = !this.ReadOnly;
            }
        }

        /// <summary>
        /// 표준 콤보 박스 컨트롤을 표시하는 행 셀을 나타냅니다.
        /// </summary>
        public class RowComboBoxCell : RowCell
        {
            /// <summary>
            /// 콤보 박스 목록에 바인드할 객체들을 가져옵니다.
            /// 표시하는 <see cref="ComboBox" /> 컨트롤의 <see cref="P:System.Windows.Forms.ComboBox.Items" />를 반환합니다.
            /// </summary>
            public ComboBox.ObjectCollection Items
            {
                get
                {
                    if (this.ComboBox != null)
                    {
                        return this.ComboBox.Items;
                    }

                    return null;
                }
            }

            /// <summary>
            /// 표시하는 <see cref="ComboBox" /> 컨트롤을 반환합니다.
            /// </summary>
            public ComboBox ComboBox
            {
                get { return _contentControl as ComboBox; }
            }

            /// <summary>
            /// 기본 생성자입니다.
            /// </summary>
            public RowComboBoxCell()
                : this(null, null)
            {
            }

            /// <summary>
            /// 부모 컨트롤을 지정해 이 클래스의 인스턴스를 초기화합니다.
            /// </summary>
            /// <param name="parent">부모 행 컨트롤</param>
            /// <param name="hc">부모에 할당할 헤더 셀 컨트롤</param>
            public RowComboBoxCell(Row parent, HeaderCell hc)
                : base(parent, hc)
            {
                // This reapplies Enabled now that the cell has a parent. During
                // CreateContentControl, ReadOnly read as false.
                ComboBox.Enabled = !ReadOnly;
            }

            /// <summary>
            /// <see cref="Text" /> 속성을 설정하는 값을 갱신합니다.
            /// </summary>
            /// <param name="value">"Text" 속성을 설정할 값입니다.</param>
            protected override void SetText(string value)
            {
                base.SetText(value);

                if (this.ComboBox != null)
                {
                    // The text is pushed into the editable selection of the combo box rather than
                    // used to choose a list item.
                    this.ComboBox.SelectedText = this.Text;
                }
            }

            /// <summary>
            /// 컨텐츠 컨트롤을 생성합니다.
            /// </summary>
            /// <returns>컨텐츠 컨트롤</returns>
            protected override Control CreateContentControl()
            {
                ComboBox ret = new ComboBox();
                ret.AutoSize = false;
                ret.DropDownStyle = ComboBoxStyle.DropDownList;
                ret.Height = this.Height;
                ret.Width = this.Width;
                ret.Enabled = !ReadOnly;
                ret.SelectedIndexChanged += new EventHandler(MyComboBox_SelectedIndexChanged);

                InitContentControlLocation(ret);

                return ret;
            }

            internal protected override void TellReadOnlyChanged()
            {
                // A combo box is disabled, not made read-only, so its selection cannot change
                // while the grid is read-only.
                ComboBox.Enabled = !this.ReadOnly;
            }

            #region 이벤트 처리기

            private void MyComboBox_SelectedIndexChanged(object sender, EventArgs e)
            {
                // The cached text is updated for any selected item. "No selection" leaves the
                // previous value in place.
                if (ComboBox.SelectedIndex >= 0)
                {
                    _text = ComboBox.Text;
                }
            }
            #endregion
        }

        /// <summary>
        /// 표준 라벨 컨트롤을 표시하는 행 셀을 나타냅니다.
        /// </summary>
        public class RowLabelCell : RowCell
        {
            /// <summary>
            /// 표시하는 텍스트의 정렬 방식을 가져오거나 설정합니다.
            /// </summary>
            public ContentAlignment TextAlign
            {
                get { return this.Label.TextAlign; }
                set { this.Label.TextAlign = value; }
            }

            /// <summary>
            /// 표시하는 <see cref="Label" /> 컨트롤을 반환합니다.
            /// </summary>
            public Label Label
            {
                get { return _contentControl as Label; }
            }

            /// <summary>
            /// 기본 생성자입니다.
            /// </summary>
            public RowLabelCell()
                : this(null, null)
            {
            }

            /// <summary>
            /// 부모 컨트롤을 지정해 이 클래스의 인스턴스를 초기화합니다.
            /// </summary>
            /// <param name="parent">부모 행 컨트롤</param>
            /// <param name="hc">부모에 할당할 헤더 셀 컨트롤</param>
            public RowLabelCell(Row parent, HeaderCell hc)
                : base(parent, hc)
            {
            }

            /// <summary>
            /// <see cref="Text" /> 속성을 설정하는 값을 갱신합니다.
            /// </summary>
            /// <param name="value">"Text" 속성을 설정할 값입니다.</param>
            protected override void SetText(string value)
            {
                base.SetText(value);

                if (Label != null)
                {
                    Label.Text = Text;
                }
            }

            /// <summary>
            /// 이 메서드로 만들어진 컨트롤이 표시할 객체를 가져옵니다.
            /// </summary>
            /// <returns>표시할 객체</returns>
            protected override Control CreateContentControl()
            {
                Label ret =new Label();
                ret.AutoEllipsis = true;
                ret.AutoSize = false;
                ret.Height = this.Height;
                ret.Width = this.Width;
                ret.TextAlign = ContentAlignment.MiddleCenter;

                // The cell and label start on the window colour, matching the unselected state
                // that SetSelected restores.
                this.BackColor = ret.BackColor = SystemColors.Window;

                InitContentControlLocation(ret);

                return ret;
            }

            internal protected override void TellReadOnlyChanged()
            {
                // do nothing
            }
        }

        /// <summary>
        /// 표준 텍스트 상자 컨트롤을 표시하는 행 셀을 나타냅니다.
        /// </summary>
        public class RowTextBoxCell : RowCell
        {
            /// <summary>
            /// 이 컨트롤의 배경 색상을 나타냅니다.
            /// </summary>
            /// <remarks>
            /// 자식 컨트롤에도 배경 색상이 설정됩니다.
            /// </remarks>
            public override Color BackColor
            {
                get
                {
                    return base.BackColor;
                }
                set
                {
                    base.BackColor = value;

                    if (_contentControl != null)
                    {
                        _contentControl.BackColor = value;
                    }
                }
            }

            /// <summary>
            /// 표시하는 텍스트의 정렬 방식을 나타냅니다.
            /// </summary>
            public HorizontalAlignment TextAlign
            {
                get { return TextBox.TextAlign; }
                set { TextBox.TextAlign = value; }
            }

            /// <summary>
            /// 표시하는 <see cref="TextBox" /> 컨트롤을 반환합니다.
            /// </summary>
            public TextBox TextBox
            {
                get { return _contentControl as TextBox; }
            }

            /// <summary>
            /// 기본 생성자입니다.
            /// </summary>
            public RowTextBoxCell()
                : this(null, null)
            {
            }

            /// <summary>
            /// 지정한 <see cref="T:DataGridView.Row" /> 컨트롤에 컨트롤을 추가하는 방식으로
            /// 이 클래스의 인스턴스를 초기화합니다.
            /// </summary>
            /// <param name="parent">이 셀을 담을 부모 행 컨트롤</param>
            /// <param name="hc">부모에 할당할 헤더 셀 컨트롤</param>
            public RowTextBoxCell(Row parent, HeaderCell hc)
                : base(parent, hc)
            {
                // Once the base constructor has attached the cell to its row, the text box takes
                // the grid's read-only state.
                TextBox.ReadOnly = this.ReadOnly;
            }

            /// <summary>
            /// <see cref="Text" /> 속성을 설정하는 값을 갱신합니다.
            /// </summary>
            /// <param name="value">"Text" 속성을 설정할 값입니다.</param>
            protected override void SetText(string value)
            {
                base.SetText(value);
                TextBox.Text = this.Text;
            }

            /// <summary>
            /// 컨텐츠 컨트롤을 생성합니다.
            /// </summary>
            /// <returns>컨텐츠 컨트롤</returns>
            protected override Control CreateContentControl()
            {
                TextBox ret = new TextBox();
                ret.BorderStyle = BorderStyle.None;
                ret.Height = this.Height;
                ret.Width = this.Width;
                ret.ReadOnly = this.ReadOnly;
                // The cell takes the text box's default background, so both match before any
                // selection colour is applied.
                this.BackColor = ret.BackColor;

                InitContentControlLocation(ret);

                return ret;
            }

            internal protected override void TellReadOnlyChanged()
            {
                TextBox.ReadOnly = this.ReadOnly;
            }

            internal ContextMenuStrip ContextMenuStripCreator()
            {
                ContextMenuStrip newContextMenuStrip = new ContextMenuStrip();
                newContextMenuStrip.Opening += new System.ComponentModel.CancelEventHandler(myContextMenuStrip_Opening);

                // Items are added in menu order: Undo, then editing commands, then Select All,
                // with separators between the groups.
                newContextMenuStrip.Items.Add("Undo", null, new EventHandler(myUndoToolStripMenuItem_Click)).Name = "Undo";
                newContextMenuStrip.Items.Add(new ToolStripSeparator());
                newContextMenuStrip.Items.Add("Cut", null, new EventHandler(myCutToolStripMenuItem_Click)).Name = "Cut";
                newContextMenuStrip.Items.Add("Copy", null, new EventHandler(myCopyToolStripMenuItem_Click)).Name = "Copy";
                newContextMenuStrip.Items.Add("Paste", null, new EventHandler(myPasteToolStripMenuItem_Click)).Name = "Paste";
                newContextMenuStrip.Items.Add("Delete", null, new EventHandler(myDeleteToolStripMenuItem_Click)).Name = "Delete";
                newContextMenuStrip.Items.Add(new ToolStripSeparator());
                newContextMenuStrip.Items.Add("Select All", null, new EventHandler(mySelectAllToolStripMenuItem_Click)).Name = "Select All";

                return newContextMenuStrip;
            }

            /// <summary>
            /// The enabled state of each item is recomputed every time the menu opens. It is based
            /// on the TextBox stored in the menu's Tag; a menu with no TextBox Tag is left as it
            /// is.
            /// </summary>
            private void myContextMenuStrip_Opening(object sender, System.ComponentModel.CancelEventArgs e)
            {
                if (sender is ContextMenuStrip)
                {
                    ContextMenuStrip tempContextMenu = sender as ContextMenuStrip;
                    if (tempContextMenu.Tag is TextBox)
                    {
                        TextBox tempTextBox = tempContextMenu.Tag as TextBox;
                        if (tempTextBox.CanUndo)
                        {
                            tempContextMenu.Items["Undo"].Enabled = true;
                        }
                        else
                        {
                            tempContextMenu.Items["Undo"].Enabled = false;
                        }

                        // Cut, Copy and Delete are offered only while some text is selected.
                        if (tempTextBox.SelectedText.Length == 0)
                        {
                            tempContextMenu.Items["Cut"].Enabled = false;
                            tempContextMenu.Items["Copy"].Enabled = false;
                            tempContextMenu.Items["Delete"].Enabled = false;
                        }
                        else
                        {
                            tempContextMenu.Items["Cut"].Enabled = true;
                            tempContextMenu.Items["Copy"].Enabled = true;
                            tempContextMenu.Items["Delete"].Enabled = true;
                        }

                        // Paste is offered only while the clipboard holds text.
                        if (Clipboard.ContainsText())
                        {
                            tempContextMenu.Items["Paste"].Enabled = true;
                        }
                        else
                        {
                            tempContextMenu.Items["Paste"].Enabled = false;
                        }

                        if (tempTextBox.Text.Length == 0)
                        {
                            tempContextMenu.Items["Select All"].Enabled = false;
                        }
                        else
                        {
                            tempContextMenu.Items["Select All"].Enabled = true;
                        }
                    }
                }
            }

            private void myUndoToolStripMenuItem_Click(object sender, EventArgs e)
            {
                TextBox.Undo();
            }

            private void myCutToolStripMenuItem_Click(object sender, EventArgs e)
            {
                TextBox.Cut();
            }

            private void myCopyToolStripMenuItem_Click(object sender, EventArgs e)
            {
                TextBox.Copy();
            }

            private void myPasteToolStripMenuItem_Click(object sender, EventArgs e)
            {
                TextBox.Paste();
            }

            private void myDeleteToolStripMenuItem_Click(object sender, EventArgs e)
            {
                int prevSelectionStart = TextBox.SelectionStart;
                int prevSelectionLength = TextBox.SelectionLength;

                // Only the selected range is removed. With nothing selected the length is zero and
                // the text stays the same.
                TextBox.Text = TextBox.Text.Remove(prevSelectionStart, prevSelectionLength);

                // Assigning Text resets the caret, so it is put back where the removed range
                // began.
                TextBox.SelectionStart = prevSelectionStart;
            }

            private void mySelectAllToolStripMenuItem_Click(object sender, EventArgs e)
            {
                TextBox.SelectAll();
            }
        }

        #endregion
    }
}
