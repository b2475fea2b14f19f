/*
 * Tracks one selected control and one focused root container, and keeps a cache that maps each
 * root container to the last control selected inside it. Setting SelectedControl raises
 * SelectedControlChanging for the outgoing control and clears its Selected flag. It then records
 * the new control under its RootControl, moves focus to that root through ControlInFocus, and
 * raises SelectedControlChanged. Setting ControlInFocus turns RootContainerInFocus off for the old
 * root's cached control and on for the new root's. WinForms or VirtualControlBase entries found
 * disposed are dropped or ignored along the way. Index-change event arguments are also defined
 * here.
 */
using System;
using Telremex;
using System.Windows.Forms;
using System.Collections.Generic;


namespace Telremex.Data.VSPEditor.Controls
{
	/// <summary>
	/// 选定控件的基本事件处理
	/// </summary>
	public sealed class SelectedControlManager
	{
		/// <summary>
		/// Created on the first read of Instance; the internal constructor still lets code in this
		/// assembly build separate instances.
		/// </summary>
		private static SelectedControlManager mInstance;
		private ISelectedControl mSelectedControlInternal;
		private object mControlInFocusInternal;
		/// <summary>
		/// Key is a root container (a RootControl); value is the control most recently selected
		/// within it, used to restore RootContainerInFocus when focus returns to that root.
		/// </summary>
		private Dictionary<object, ISelectedControl> mSelectedControlCache;

		/// <summary>
		/// 激活一个即将被选中的控件时触发
		/// </summary>
		public event EventHandler<SelectedControlChangingArgs> SelectedControlChanging;
		/// <summary>
		/// 激活一个控件被选中时触发
		/// </summary>
		public event EventHandler<SelectedControlChangedArgs> SelectedControlChanged;

		/// <summary>
		/// 获取<see cref="SelectedControlManager"/> 的唯一实例
		/// </summary>
		public static SelectedControlManager Instance
		{
			get
			{
				if (mInstance == null)
				{
					mInstance = new SelectedControlManager();
				}

				return mInstance;
			}
		}

		/// <summary>
		/// 获取或设置当前焦点所在控件
		/// </summary>
		public object ControlInFocus
		{
			get { return mControlInFocusInternal; }
			// Goes through OnControlInFocusChanging, so assigning the current value changes
			// nothing.
			set { OnControlInFocusChanging(value); }
		}

		/// <summary>
		/// 获取或设置当前选中控件
		/// </summary>
		public ISelectedControl SelectedControl
		{
			get { return mSelectedControlInternal; }
			// Assigning the current value raises no events; any other value raises both Changing
			// and Changed.
			set { OnSelectedControlChanging(value); }
		}

		/// <summary>
		/// 获取一个值，该值指示选定控件管理器是否可用（即 <see cref="SelectedControl"/> 属性不为空）
		/// </summary>
		public bool IsSelectedControlAvailable
		{
			get { return SelectedControl != null; }
		}

		internal SelectedControlManager()
		{
			mSelectedControlCache = new Dictionary<object, ISelectedControl>();
		}

		private void OnControlInFocusChanging(object newValue)
		{
			if (newValue != mControlInFocusInternal)
			{
				//
				// 当前 InFocus 元素被取消
				//
				if (mControlInFocusInternal != null)
				{
					// A disposed old root loses its cache entry and is nulled, so the next block
					// does not try to unfocus it.
					if (mControlInFocusInternal is Control)
					{
						if (((Control)mControlInFocusInternal).IsDisposed)
						{
							mSelectedControlCache.Remove(mControlInFocusInternal);
							mControlInFocusInternal = null;
						}
					}
					if (mControlInFocusInternal is VirtualControlBase)
					{
						if (((VirtualControlBase)mControlInFocusInternal).IsDisposed)
						{
							mSelectedControlCache.Remove(mControlInFocusInternal);
							mControlInFocusInternal = null;
						}
					}
				}

				if (mControlInFocusInternal != null
					&& mSelectedControlCache.ContainsKey(mControlInFocusInternal))
				{
					// The old root's cached control is told its root lost focus, unless that
					// control is itself disposed, in which case the entry is removed.
					ISelectedControl tSelectedControl = mSelectedControlCache[mControlInFocusInternal];
					if (tSelectedControl is Control)
					{
						if (((Control)tSelectedControl).IsDisposed)
						{
							mSelectedControlCache.Remove(mControlInFocusInternal);
							tSelectedControl = null;
						}
					}
					else if (tSelectedControl is VirtualControlBase)
					{
						if (((VirtualControlBase)tSelectedControl).IsDisposed)
						{
							mSelectedControlCache.Remove(mControlInFocusInternal);
							tSelectedControl = null;
						}
					}

					if (tSelectedControl != null)
					{
						tSelectedControl.RootContainerInFocus = false;
					}
				}

				//
				// 设置当前 InFocus 元素
				//
				mControlInFocusInternal = newValue;

				// A root with nothing selected in it before gets no flag set.
				if (newValue != null && mSelectedControlCache.ContainsKey(newValue))
				{
					mSelectedControlCache[newValue].RootContainerInFocus = true;
				}
			}
		}

		private void OnSelectedControlChanging(ISelectedControl value)
		{
			if (mSelectedControlInternal != value)
			{
				if (mSelectedControlInternal == null)
				{
					// Even with no previous selection, Changing fires with a null control and
					// false.
					OnSelectedControlChanging(null, false);
				}
				else
				{
					if (mSelectedControlInternal is Control)
					{
						if (((Control)mSelectedControlInternal).IsDisposed)
						{
							mSelectedControlInternal = null;
						}
					}
					else if (mSelectedControlInternal is VirtualControlBase)
					{
						if (((VirtualControlBase)mSelectedControlInternal).IsDisposed)
						{
							mSelectedControlInternal = null;
						}
					}

					if (mSelectedControlInternal != null)
					{
						// The second argument carries the outgoing control's current Selected
						// value.
						OnSelectedControlChanging(mSelectedControlInternal, mSelectedControlInternal.Selected);

						if (mSelectedControlInternal.Selected)
						{
							// Deselection happens after the event, so handlers still see the
							// outgoing control as selected.
							mSelectedControlInternal.Selected = false;
						}
					}
				}

				mSelectedControlInternal = value;

				// A control without a RootControl is selected without touching the cache or focus.
				if (value != null && value.RootControl != null)
				{
					if (mSelectedControlCache.ContainsKey(value.RootControl))
					{
						ISelectedControl tPrevious = mSelectedControlCache[value.RootControl];
						bool tPreviousDisposed = (tPrevious is Control && ((Control)tPrevious).IsDisposed)
							|| (tPrevious is VirtualControlBase && ((VirtualControlBase)tPrevious).IsDisposed);
						// Example: root R is focused and holds cached control A; selecting B in R
						// sets A.RootContainerInFocus false, then B replaces A in the cache.
						if (tPrevious != null && tPrevious != value && !tPreviousDisposed
							&& mControlInFocusInternal == value.RootControl)
						{
							tPrevious.RootContainerInFocus = false;
						}
						mSelectedControlCache[value.RootControl] = value;
					}
					else
					{
						mSelectedControlCache.Add(value.RootControl, value);
					}

					// If R differs from the current focus, the focus setter unflags the old root's
					// control and flags the cached value; when R is already focused it returns
					// early, which is why the next line sets the flag directly.
					ControlInFocus = value.RootControl;
					value.RootContainerInFocus = true;
				}

				// Passes the field, which now equals value.
				OnSelectedControlChanged(mSelectedControlInternal);
			}
		}

		private void OnSelectedControlChanging(ISelectedControl ISelectedControl, bool Cancel)
		{
			if (SelectedControlChanging != null)
			{
				SelectedControlChanging(this, new SelectedControlChangingArgs(ISelectedControl, Cancel));
			}
		}

		private void OnSelectedControlChanged(ISelectedControl ISelectedControl)
		{
			if (SelectedControlChanged != null)
			{
				SelectedControlChanged(this, new SelectedControlChangedArgs(ISelectedControl));
			}
		}
	}

	/// <summary>
	/// 选定元素索引即将发生变化时的事件参数
	/// </summary>
	public class SelectedIndexChangingArgs : EventArgs
	{
		#region Private Field

		/// <summary>
		/// Both stay -1 when only the control is given.
		/// </summary>
		private int mOldValue = -1;
		private int mNewValue = -1;
		private Control mControl;

		#endregion

		#region Public Property

		/// <summary>
		/// 获取选定元素发生前的索引
		/// </summary>
		public int OldValue
		{
			get { return mOldValue; }
		}

		/// <summary>
		/// 获取选定元素将要发生变化的索引
		/// </summary>
		public int NewValue
		{
			get { return mNewValue; }
		}

		/// <summary>
		/// 获取发生选定元素变化的控件
		/// </summary>
		public Control Control
		{
			get { return mControl; }
		}

		#endregion

		#region Constructors

		/// <summary>
		/// 初始化 <see cref="SelectedIndexChangingArgs"/> 类的新实例
		/// </summary>
		/// <param name="control">发生选定元素变化的控件</param>
		public SelectedIndexChangingArgs(Control control)
			: this(control, -1, -1)
		{ }

		/// <summary>
		/// 初始化 <see cref="SelectedIndexChangingArgs"/> 类的新实例
		/// </summary>
		/// <param name="control">发生选定元素变化的控件</param>
		/// <param name="oldValue">选定元素发生前的索引</param>
		/// <param name="newValue">选定元素将要发生变化的索引</param>
		public SelectedIndexChangingArgs(Control control, int oldValue, int newValue)
		{
			mControl = control;
			mOldValue = oldValue;
			mNewValue = newValue;
		}

		#endregion
	}
}
