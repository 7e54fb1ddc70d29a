using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DevExpress.Xpf.Docking;
using DevExpress.Xpf.Docking.Base;
using DevExpress.Xpf.Grid;
using DevExpress.Xpf.Scheduler;
using Fenvonix.BaseClasses;
using Fenvonix.Modules;
using ZalneVia;
using MjWpfControls;
using MjWpfForms.ZipCode;

// ReSharper disable InconsistentNaming

namespace Fenvonix
{
	/// <summary>
	/// Appends items to a ListBox from any thread by marshalling the add onto the list's
	/// Dispatcher; a null sender or one that is not a ListBox is ignored without error.
	/// </summary>
	internal static class UpdateListboxUtil
	{
		private delegate void UpdateListboxDelegate(ListBox sender, object obj);

		/// <summary>
		/// Dispatcher.Invoke needs a delegate instance, so this field holds the one that performs
		/// the add on the UI thread.
		/// </summary>
		private static UpdateListboxDelegate UpdateListbox = UpdateListboxSafe;

		private static void UpdateListboxSafe(ListBox list, object obj)
		{
			list.Items.Add(obj);
		}

		public static void AddListboxItem(object sender, object obj)
		{
			if (sender == null)
			{
				return;
			}

			ListBox listbox = sender as ListBox;
			if (listbox == null)
			{
				return;
			}

			// Invoke is synchronous, so the caller waits until the UI thread has run the add at
			// Background priority, and then pauses a further 10 ms per item.
			listbox.Dispatcher.Invoke(
				UpdateListbox, // delegate to method
				System.Windows.Threading.DispatcherPriority.Background,
				new object[] { listbox, obj }
			);

			System.Threading.Thread.Sleep(10);
		}
	}

	[System.ComponentModel.DesignTimeVisible(false)]
	public class MdiChildCommon : UserControl
	{
		#region Members...

		/// <summary>
		/// Set by SetPanel and null before that, in which case Close does nothing and no dock
		/// events are handled.
		/// </summary>
		private DocumentPanel m_panel;
		/// <summary>
		/// Captured only on the first BugFixGridFocus call that finds a focused element; later
		/// arguments for it are ignored.
		/// </summary>
		private IInputElement m_firstTabStopControl;

		#endregion //Members...

		#region Properties
		public string Title {
			get;
			set;
		}

		public Window Owner {
			get;
			set;
		}

		#endregion //Properties

		#region Handles...

		public event ClosingEventHandler Closing;
		public delegate void ClosingEventHandler(object sender, ItemCancelEventArgs e);

		public event ContentRenderedEventHandler ContentRendered;
		public delegate void ContentRenderedEventHandler(object sender, EventArgs e);

		public event DockItemActivatedEventHandler MdiTabActivated;
		public event DockItemActivatedEventHandler MdiTabDeActivated;

		#endregion //Handles...

		public MdiChildCommon()
		{
			// Making the control a focus scope lets FocusManager.GetFocusedElement(this) in
			// BugFixGridFocus report the element focused inside this control.
			SetValue(FocusManager.IsFocusScopeProperty, true);
			
			SizeChanged += this.OnSizeOrLocationChanged;
			LayoutUpdated += OnLayoutUpdated;
		}

		private Point _previousLocation;

		/// <summary>
		/// LayoutUpdated fires on every layout pass, so the control's top-left point in root
		/// coordinates is compared with the last one, and LayoutChanged is raised only when it
		/// moved. For example, a move from (0,0) to (12,40) raises it once. A first layout at (0,0)
		/// raises nothing, because the stored point starts at (0,0).
		/// </summary>
		private void OnLayoutUpdated(object sender, EventArgs e)
		{
			var p = TranslatePoint(new Point(0, 0), null);
			if (_previousLocation != p)
			{
				_previousLocation = p;
				OnLayoutChanged();
			}
		}

		protected virtual void OnLayoutChanged()
		{
			LayoutChanged?.Invoke(this, EventArgs.Empty);
		}

		public event EventHandler LayoutChanged;

		/// <summary>
		/// Despite its name, this handler is wired only to SizeChanged, so LocationChanged follows
		/// size changes.
		/// </summary>
		private void OnSizeOrLocationChanged(object sender, EventArgs e)
		{
			OnLocationChanged();
		}

		protected virtual void OnLocationChanged()
		{
			LocationChanged?.Invoke(this, EventArgs.Empty);
		}

		public event EventHandler LocationChanged;

		/// <summary>
		/// Handlers for Closing, MdiTabActivated and MdiTabDeActivated must be attached before this
		/// call, because it reads them once to decide which dock-manager events to subscribe to.
		/// </summary>
		public void SetPanel(DocumentPanel _panel, Window _owner)
		{
			m_panel = _panel;
			Owner = _owner;

			// The closing subscription is also made when only activation handlers exist, because
			// closing is where the activation subscription gets detached.
			if (Closing != null || MdiTabActivated != null || MdiTabDeActivated != null)
            {
				if(m_panel != null)
				{
					dockItemCancelEventHandler = MdiChildCommon_DockItemClosing;
					m_panel.GetDockLayoutManager().DockItemClosing += dockItemCancelEventHandler;
				}
            }
			if (MdiTabActivated != null || MdiTabDeActivated != null)
			{
				if (m_panel != null)
				{
					dockItemActivated = MdiChildCommon_DockItemActivated;
					m_panel.GetDockLayoutManager().DockItemActivated += dockItemActivated;
				}
			}

			Loaded += MdiChildCommon_Loaded;
		}

		private void MdiChildCommon_Loaded(object sender, RoutedEventArgs e)
		{
			ControlsUtil.RemoveRoutedEventHandlers(this, LoadedEvent);
			if (ContentRendered != null)
			{
				// ContextIdle defers the callback until pending layout, render and input work has
				// been processed.
				Dispatcher.BeginInvoke(new System.Action(() =>
				{
					StartContentRendered();
				}),System.Windows.Threading.DispatcherPriority.ContextIdle);
			}
		}

		private void StartContentRendered()
		{
			if (MainWindow.LoadingDialog != null)
			{
				MainWindow.LoadingDialog.Close();
			}
			ContentRendered(this, new EventArgs());
		}

		DockItemCancelEventHandler dockItemCancelEventHandler;
		/// <summary>
		/// The layout manager raises this event for every dock item, so the e.Item check limits it
		/// to this panel. If a Closing handler sets e.Cancel, both subscriptions stay in place so
		/// that a later close attempt is handled again.
		/// </summary>
		private void MdiChildCommon_DockItemClosing(object sender, ItemCancelEventArgs e)
		{
			if (m_panel == e.Item && (Closing != null || MdiTabActivated != null || MdiTabDeActivated != null)) // 화면
			{
				if (Closing != null)
				{
					Closing(sender, e);
					if (e.Cancel)
					{
						return;
					}
				}
				// The closing subscription is released whether or not a Closing handler remains.
				if (dockItemCancelEventHandler != null)
				{
					if (m_panel != null)
					{
						if (dockItemCancelEventHandler != null)
						{
							m_panel.GetDockLayoutManager().DockItemClosing -= dockItemCancelEventHandler;
						}
					}
				}

				if (MdiTabActivated != null || MdiTabDeActivated != null)
				{
					if (m_panel != null)
					{
						if (dockItemActivated != null)
						{
							m_panel.GetDockLayoutManager().DockItemActivated -= dockItemActivated;
						}
					}
				}
			}
		}

		DockItemActivatedEventHandler dockItemActivated;
		/// <summary>
		/// Raises MdiTabActivated when this panel becomes the active item; otherwise raises
		/// MdiTabDeActivated when this panel is the item losing activation.
		/// </summary>
		private void MdiChildCommon_DockItemActivated(object sender, DockItemActivatedEventArgs e)
		{
			if (m_panel == e.Item && MdiTabActivated != null)
			{
				MdiTabActivated(sender, e);
			}
			else if(e.OldItem != null && m_panel == e.OldItem && MdiTabDeActivated != null)
			{
				MdiTabDeActivated(sender, e);
			}
		}

		public void Close()
		{
			if (m_panel == null || m_panel.GetDockLayoutManager().DockController == null)
			{
				return;
			}

			m_panel.GetDockLayoutManager().DockController.Close(m_panel);
		}

		public bool LoadedCommon(IConfigManager _cfgFile = null)
		{
			// After Shutdown is requested the method keeps running, so the load is still logged
			// and true is returned; the method returns true in every case.
			if (GVar.License.IsUsbKeyLogin)
			{
				if (!ModDBKey.CheckUsbLockYn(20))
				{
					MessageBox.Show("USB KEY 인증으로 로그인한 경우에는 USB KEY 장치가 항상 연결되어 있어야 합니다.\n\nUSB KEY 장치를 연결 한 후 다시 로그인 하시길 바랍니다.", "확인");
					Application.Current.Shutdown();
				}
			}

			GVar.Db.MsgLogWrite("#[LOAD] " + GetType().Name + "(" + Title + ")");
			GMod.WriteUserLog(Title);

			return true;
		}

		public void ClosingCommon(IConfigManager _cfgFile = null)
		{
			GVar.Db.MsgLogWrite("#[CLOSE] " + GetType().Name + "(" + Title + ")");
		}
		

		/// <summary>
		/// When focus inside this control rests on the first tab stop and the grid has visible
		/// rows, focus moves into the grid, and the editor is opened if none is active.
		/// </summary>
		public void BugFixGridFocus(MjDataGrid _datagrid, IInputElement _firstTabStopControl)
		{
			IInputElement focused = FocusManager.GetFocusedElement(this);
			if (focused == null)
			{
				return;
			}
			if (m_firstTabStopControl == null)
			{
				m_firstTabStopControl = _firstTabStopControl;
			}

			if (focused == m_firstTabStopControl && _datagrid.VisibleRowCount > 0)
			{
				_datagrid.Focus();
				var grid = _datagrid.View as TableView;
				if (grid.ActiveEditor == null)
				{
					grid.ShowEditor();
				}
			}
		}
	}
}
