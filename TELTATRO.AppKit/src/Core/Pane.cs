using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace TELTATRO.AppKit
{
	public enum PaneStyle
	{
		Normal,
		Standard,
		Browser,
		AutoVScroll,
		FixedButMovable,
		None
	}

	// A control that can be shown in a pane: editors and pane views.
	public interface IPaneView
	{
	}

	// The docking area of an editor.
	public interface IPaneDock
	{
		Pane InstallPane(Pane pane);
		Pane FindPane(string name);
	}

	// Makes the view of a pane by its name (controllers that add panes to an editor).
	public interface IPaneLoader
	{
		IPaneView NewPaneView(Pane pane);
	}

	// A docked, titled frame around one view. Name identifies it; Dock says on which side of the
	// editor it sits (Fill: the middle).
	public class Pane : Panel
	{
		private Label mHeader;
		private Button mCloseButton;
		private IPaneView mView;
		private PaneStyle mPaneStyle = PaneStyle.Normal;
		private string mTitle;
		private Image mImage;
		private bool mAutoFocusView;
		private string mHelpSystemCSHID;
		internal PaneDockPanel mDock;

		public Pane()
		{
			mHeader = new Label();
			mHeader.Dock = DockStyle.Top;
			mHeader.Height = 20;
			mHeader.TextAlign = ContentAlignment.MiddleLeft;
			mHeader.ImageAlign = ContentAlignment.MiddleLeft;
			mHeader.BackColor = SystemColors.ActiveCaption;
			mHeader.ForeColor = SystemColors.ActiveCaptionText;
			mCloseButton = new Button();
			mCloseButton.Text = "x";
			mCloseButton.FlatStyle = FlatStyle.Flat;
			mCloseButton.Dock = DockStyle.Right;
			mCloseButton.Width = 20;
			mCloseButton.Click += delegate { ClosePane(); };
			mHeader.Controls.Add(mCloseButton);
			Controls.Add(mHeader);
		}

		public string Title
		{
			get { return mTitle; }
			set
			{
				mTitle = value;
				mHeader.Text = mImage != null ? "     " + value : value;
				if (Parent is TabPage)
				{
					Parent.Text = value;
				}
			}
		}

		public Image Image
		{
			get { return mImage; }
			set
			{
				mImage = value;
				mHeader.Image = value;
				Title = mTitle;
			}
		}

		public PaneStyle PaneStyle
		{
			get { return mPaneStyle; }
			set
			{
				mPaneStyle = value;
				mHeader.Visible = value != PaneStyle.None;
				mCloseButton.Visible = value != PaneStyle.FixedButMovable;
				AutoScroll = value == PaneStyle.AutoVScroll;
			}
		}

		public bool AutoFocusView
		{
			get { return mAutoFocusView; }
			set { mAutoFocusView = value; }
		}

		public string HelpSystemCSHID
		{
			get { return mHelpSystemCSHID; }
			set { mHelpSystemCSHID = value; }
		}

		public IPaneView View
		{
			get { return mView; }
		}

		internal void SetView(IPaneView view)
		{
			mView = view;
			Control c = (Control)view;
			Form form = c as Form;
			if (form != null)
			{
				form.TopLevel = false;
				form.FormBorderStyle = FormBorderStyle.None;
			}
			c.Dock = DockStyle.Fill;
			Controls.Add(c);
			c.BringToFront();
			c.Visible = true;
		}

		// Title and image of the command that opens the pane.
		public void InitFromCommand(Command command)
		{
			Title = Command.StripTitle(command.MenuTitle);
			Image = command.Image;
		}

		public void BringPaneToFrontAndFocus()
		{
			TabPage page = Parent as TabPage;
			if (page != null && page.Parent is TabControl)
			{
				((TabControl)page.Parent).SelectedTab = page;
			}
			Control c = mView as Control;
			if (c != null && (mAutoFocusView || !ContainsFocus))
			{
				Editor editor = c as Editor;
				if (editor != null)
				{
					editor.SelectPrimary();
				}
				else
				{
					c.Focus();
				}
			}
		}

		// Closes the view and takes the pane out of its dock.
		public void ClosePane()
		{
			PaneView pv = mView as PaneView;
			if (pv != null && !pv.PerformClose())
			{
				return;
			}
			Editor editor = mView as Editor;
			if (editor != null)
			{
				if (!editor.TryClose())
				{
					return;
				}
			}
			if (mDock != null)
			{
				mDock.RemovePane(this);
			}
		}
	}

	// The docking area: panes docked to a side share a tab control beside a splitter; Fill panes
	// share the middle.
	internal class PaneDockPanel : Panel, IPaneDock
	{
		private List<Pane> mPanes = new List<Pane>();
		private Dictionary<DockStyle, TabControl> mSides = new Dictionary<DockStyle, TabControl>();
		private Dictionary<DockStyle, Splitter> mSplitters = new Dictionary<DockStyle, Splitter>();

		public PaneDockPanel()
		{
			Dock = DockStyle.Fill;
		}

		public IEnumerable<Pane> Panes
		{
			get { return mPanes; }
		}

		public Pane InstallPane(Pane pane)
		{
			DockStyle side = pane.Dock == DockStyle.None ? DockStyle.Left : pane.Dock;
			Size size = pane.Size;
			TabControl tabs;
			if (!mSides.TryGetValue(side, out tabs))
			{
				tabs = new TabControl();
				tabs.Dock = side;
				tabs.Alignment = side == DockStyle.Fill ? TabAlignment.Top : TabAlignment.Bottom;
				if (side == DockStyle.Left || side == DockStyle.Right)
				{
					tabs.Width = Math.Max(size.Width, 100);
				}
				else if (side != DockStyle.Fill)
				{
					tabs.Height = Math.Max(size.Height, 100);
				}
				mSides[side] = tabs;
				if (side == DockStyle.Fill)
				{
					Controls.Add(tabs);
					tabs.BringToFront();
				}
				else
				{
					Splitter splitter = new Splitter();
					splitter.Dock = side;
					mSplitters[side] = splitter;
					// Later controls dock first: the splitter lies inside of its tab control.
					Controls.Add(splitter);
					Controls.Add(tabs);
					splitter.BringToFront();
					if (mSides.ContainsKey(DockStyle.Fill))
					{
						mSides[DockStyle.Fill].BringToFront();
					}
				}
			}
			TabPage page = new TabPage(pane.Title ?? pane.Name);
			pane.Dock = DockStyle.Fill;
			page.Controls.Add(pane);
			tabs.TabPages.Add(page);
			pane.mDock = this;
			mPanes.Add(pane);
			return pane;
		}

		public Pane FindPane(string name)
		{
			foreach (Pane pane in mPanes)
			{
				if (pane.Name == name)
				{
					return pane;
				}
			}
			return null;
		}

		// The pane in the front tab of a side.
		internal Pane SelectedPane(DockStyle side)
		{
			TabControl tabs;
			if (!mSides.TryGetValue(side, out tabs) || tabs.SelectedTab == null)
			{
				return null;
			}
			foreach (Control c in tabs.SelectedTab.Controls)
			{
				if (c is Pane)
				{
					return (Pane)c;
				}
			}
			return null;
		}

		internal int CountPanes(DockStyle side)
		{
			TabControl tabs;
			return mSides.TryGetValue(side, out tabs) ? tabs.TabPages.Count : 0;
		}

		// Shows or hides the tab headers of the middle.
		internal void SetFillTabsVisible(bool visible)
		{
			TabControl tabs;
			if (!mSides.TryGetValue(DockStyle.Fill, out tabs))
			{
				return;
			}
			tabs.Appearance = visible ? TabAppearance.Normal : TabAppearance.FlatButtons;
			tabs.SizeMode = visible ? TabSizeMode.Normal : TabSizeMode.Fixed;
			tabs.ItemSize = visible ? new Size(60, 18) : new Size(0, 1);
		}

		internal void RemovePane(Pane pane)
		{
			mPanes.Remove(pane);
			TabPage page = pane.Parent as TabPage;
			if (page == null)
			{
				return;
			}
			TabControl tabs = (TabControl)page.Parent;
			// The last page leaves with its tab control: Mono's tab control fails when it takes the
			// focus of a removed page with no page left.
			if (tabs.TabPages.Count > 1)
			{
				tabs.TabPages.Remove(page);
				page.Dispose();
			}
			else
			{
				foreach (KeyValuePair<DockStyle, TabControl> side in mSides)
				{
					if (side.Value == tabs)
					{
						mSides.Remove(side.Key);
						Splitter splitter;
						if (mSplitters.TryGetValue(side.Key, out splitter))
						{
							mSplitters.Remove(side.Key);
							Controls.Remove(splitter);
							splitter.Dispose();
						}
						break;
					}
				}
				Controls.Remove(tabs);
				tabs.Dispose();
			}
		}
	}
}
