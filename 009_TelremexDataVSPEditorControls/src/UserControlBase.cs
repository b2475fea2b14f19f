/*
 * Lets a WinForms control batch repaints: after SuspendInvalidate, Invalidate only records a
 * pending request, and ResumeInvalidate(true) repaints once if any arrived.
 */
using System.Windows.Forms;

namespace Telremex.Data.VSPEditor.Controls
{
    public abstract class UserControlBase : UserControl
    {
        private bool m_suspendInvalidate;
        protected bool InvalidateQueryDelayed;
        public bool IsSuspendInvalidate => m_suspendInvalidate;

        public int X => Location.X;

        public int Y => Location.Y;

        public UserControlBase()
        {
        }

        public UserControlBase(Control parent)
        {
            // With a null parent the control is created unattached.
            parent?.Controls.Add(this);
        }

        /// <summary>
        /// Hides rather than overrides Control.Invalidate, so only calls made through this type are
        /// deferred.
        /// </summary>
        public virtual void Invalidate()
        {
            if (!m_suspendInvalidate)
            {
                base.Invalidate();
            }
            else
            {
                InvalidateQueryDelayed = true;
            }
        }

        public virtual void ResumeInvalidate(bool invalidatePrevQuery)
        {
            m_suspendInvalidate = false;
            if (invalidatePrevQuery && InvalidateQueryDelayed)
            {
                base.Invalidate();
                InvalidateQueryDelayed = false;
            }
            else
            {
                // Requests made while suspended are dropped when resuming with false.
                InvalidateQueryDelayed = false;
            }
        }

        public virtual void SuspendInvalidate()
        {
            m_suspendInvalidate = true;
            // Starts each suspension with no pending request, so earlier calls cannot cause a
            // repaint on resume.
            InvalidateQueryDelayed = false;
        }
    }
}
