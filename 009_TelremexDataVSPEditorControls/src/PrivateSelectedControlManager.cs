/*
 * Tracks a single selected ISelectedControl belonging to one root object. Assigning
 * SelectedControl checks that the new control reports the same root. It raises
 * SelectedControlChanging for the outgoing control and clears that control's Selected flag. It
 * then stores the new control and raises SelectedControlChanged. Assigning the instance that is
 * already selected does nothing.
 */
using System;

namespace Telremex.Data.VSPEditor.Controls
{
    public class PrivateSelectedControlManager
    {
        #region Член

        public event EventHandler<SelectedControlChangingArgs> SelectedControlChanging;
        public event EventHandler<SelectedControlChangedArgs> SelectedControlChanged;

        private readonly object _rootControl;
        ISelectedControl _selectedControl;

        /// <summary>
        /// Only set here, so a control from another root always causes an exception.
        /// </summary>
        bool _throwOnForeignRoot = true;

        #endregion

        #region Свойства

        public object RootControl { get { return _rootControl; } }

        public ISelectedControl SelectedControl
        {
            set { SetSelectedControl(value); }
            get { return _selectedControl; }
        }

        public bool IsSelectedControlAvailable
        {
            get { return SelectedControl != null; }
        }
        #endregion

        #region Конструктор

        public PrivateSelectedControlManager(object rootControl)
        {
            // A root is required because every assigned control's RootControl is compared against
            // it by reference.
            if (rootControl == null) throw new ArgumentNullException("rootControl");

            _rootControl = rootControl;
        }

        #endregion Конструктор

        #region Приватные методы

        void SetSelectedControl(ISelectedControl control)
        {
            if (_selectedControl != control)
            {
                // A null control passes this check, which is how the selection is cleared.
                if (control != null &&
                    control.RootControl != _rootControl)
                {
                    if (_throwOnForeignRoot)
                    {
                        throw new ArgumentException("RootControl is different !", "c");
                    }
                }
                else
                {
                    // With no previous selection, Changing is still raised, with a null control
                    // and false.
                    if (_selectedControl == null)
                    {
                        OnSelectedControlChanging(null, false);
                    }
                    else
                    {
                        // A disposed previous control is dropped silently, with no Changing event
                        // and no write to its Selected flag.
                        if (_selectedControl is System.Windows.Forms.Control)
                        {
                            if (((System.Windows.Forms.Control)_selectedControl).IsDisposed)
                            {
                                _selectedControl = null;
                            }
                        }
                        else
                        {
                            if (_selectedControl is VirtualControlBase && ((VirtualControlBase)_selectedControl).IsDisposed)
                            {
                                _selectedControl = null;
                            }
                        }
                        if (_selectedControl != null)
                        {
                            // The event carries the old control's Selected value before it is
                            // reset below.
                            OnSelectedControlChanging(_selectedControl, _selectedControl.Selected);
                            if (_selectedControl.Selected)
                            {
                                _selectedControl.Selected = false;
                            }
                        }
                    }

                    // Changed is raised after the field is updated, including when the new
                    // selection is null.
                    _selectedControl = control;
                    OnSelectedControlChanged(_selectedControl);
                }
            }
        }

        void OnSelectedControlChanging(ISelectedControl control, bool selected)
        {
            if (SelectedControlChanging != null)
            {
                SelectedControlChanging(this, new SelectedControlChangingArgs(control, selected));
            }
        }

        void OnSelectedControlChanged(ISelectedControl control)
        {
            if (SelectedControlChanged != null)
            {
                SelectedControlChanged(this, new SelectedControlChangedArgs(control));
            }
        }

        #endregion Приватные методы
    }
}
