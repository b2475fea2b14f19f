/*
 * A picture box that can take keyboard focus. When SelectAble is on, a mouse press focuses it, and
 * gaining or losing focus triggers a repaint. Painting then draws a focus rectangle inset by two
 * pixels while it is focused. Turning SelectAble off removes both the Selectable style and the tab
 * stop.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace Telremex.Data.VSPEditor.Controls
{
    public class SelectablePictureBox : PictureBox
    {
        #region Поля

        bool _selectAble;

        #endregion Поля

        #region Свойства

        public bool SelectAble
        {
            get { return _selectAble; }
            set
            {
                // The style and TabStop are touched only on an actual change.
                if (_selectAble != value)
                {
                    _selectAble = value;
                    if (_selectAble)
                    {
                        SetStyle(ControlStyles.Selectable, true);
                        TabStop = true;
                    }
                    else
                    {
                        SetStyle(ControlStyles.Selectable, false);
                        TabStop = false;
                    }
                }
            }
        }

        #endregion Свойства

        #region Конструктор

        public SelectablePictureBox()
        {
            // The field starts false, so this assignment passes the change check and applies the
            // Selectable style and TabStop.
            SelectAble = true;
        }

        #endregion Конструктор

        #region Методы

        protected override void OnMouseDown(MouseEventArgs e)
        {
            if (_selectAble)
            {
                // Focus is taken before the base handler runs, so MouseDown subscribers see the
                // control already focused.
                Focus();
            }
            base.OnMouseDown(e);
        }

        /// <summary>
        /// Enter and Leave repaint so the focus rectangle drawn in OnPaint appears and disappears.
        /// </summary>
        protected override void OnEnter(EventArgs e)
        {
            if (_selectAble)
            {
                Invalidate();
            }
            base.OnEnter(e);
        }

        protected override void OnLeave(EventArgs e)
        {
            if (_selectAble)
            {
                Invalidate();
            }
            base.OnLeave(e);
        }

        protected override void OnPaint(PaintEventArgs pe)
        {
            base.OnPaint(pe);
            if (_selectAble && Focused)
            {
                Rectangle rect = ClientRectangle;
                // For a 100×50 client area, the rectangle becomes (2,2) with size 96×46.
                rect.Inflate(-2, -2);
                ControlPaint.DrawFocusRectangle(pe.Graphics, rect);
            }
        }

        #endregion Методы
    }
}
