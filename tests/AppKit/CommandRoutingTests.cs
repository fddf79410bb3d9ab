using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using TELTATRO.AppKit;
using TELTATRO.RibbonKit;
using Xunit;

namespace Tests
{
	// Commands without a LargeImage override load under Mono, so the routing and the items that
	// Command.AddTo makes can run here (with a display: xvfb-run).
	public class CommandRoutingTests
	{
		class SaveCommand : Command
		{
			public override string MenuTitle => "&Save...";
			public override string CheckedMenuTitle => "Saved";
		}

		class ZoomCommand : Command
		{
			public override CommandControlType PrimaryControlType => CommandControlType.ComboBox;
		}

		class OtherCommand : Command
		{
		}

		// Handles SaveCommand and ZoomCommand by the state set on it; logs every question.
		class Responder : IResponder
		{
			public string Name;
			public IResponder First, Next;
			public List<string> Log = new List<string>();
			public bool Handles = true, Enabled = true, Checked;
			public List<object> Ran = new List<object>();

			public IResponder GetFirstResponder() => First;
			public IResponder GetNextResponder() => Next;
			public void UpdateUI() { }

			public bool OnCommand(CommandContext cc)
			{
				Log.Add(Name + (cc.InUpdate ? "?" : "!"));
				if (!Handles || cc.Command is OtherCommand)
					return false;
				if (cc.InUpdate)
				{
					cc.Enabled = Enabled;
					cc.Checked = Checked;
					if (cc.LoadNewItems)
						cc.Items = new[] { "50%", "100%", "200%" };
					cc.Value = "100%";
					return true;
				}
				Ran.Add(cc.Argument);
				cc.Aborted = cc.Argument as string == "abort";
				return true;
			}
		}

		[Fact]
		public void RouteWalksTheChainFromTheFirstResponderAndStopsAtTheHandler()
		{
			Responder c = new Responder { Name = "c" };
			Responder b = new Responder { Name = "b", Next = c };
			Responder view = new Responder { Name = "view", Handles = false, Next = b };
			Responder editor = new Responder { Name = "editor", Handles = false, First = view, Next = b };
			CommandContext cc = new CommandContext(new SaveCommand(), null, null, true);

			Assert.True(CommandRouter.Route(editor, cc));
			Assert.Equal(new[] { "view?" }, view.Log);
			Assert.Equal(new[] { "b?" }, b.Log);
			Assert.Empty(c.Log);
			Assert.Empty(editor.Log);
			Assert.Same(b, cc.Handler);
		}

		[Fact]
		public void RouteFallsBackToTheStartWhenTheFirstRespondersChainMissesIt()
		{
			Responder orphan = new Responder { Name = "orphan", Handles = false };
			Responder editor = new Responder { Name = "editor", First = orphan };

			Assert.True(CommandRouter.Route(editor, new CommandContext(new SaveCommand(), null, null, true)));
			Assert.Equal(new[] { "orphan?" }, orphan.Log);
			Assert.Equal(new[] { "editor?" }, editor.Log);
		}

		[Fact]
		public void TryInvokeRunsTheCommandAndReportsAnAbort()
		{
			Responder r = new Responder { Name = "r" };
			bool handled;

			Assert.True(CommandRouter.TryInvoke(r, this, new SaveCommand { DefaultArgument = "x" }));
			Assert.False(CommandRouter.TryInvoke(r, this, new SaveCommand(), "abort", out handled));
			Assert.True(handled);
			Assert.False(CommandRouter.TryInvoke(r, this, new OtherCommand(), null, out handled));
			Assert.False(handled);
			Assert.Equal(new object[] { "x", "abort" }, r.Ran);
		}

		[Fact]
		public void ToolStripButtonShowsTheStateTheChainReportsAndRunsOnlyWhenEnabled()
		{
			Responder r = new Responder { Name = "r", Enabled = false };
			CustomToolStrip strip = new CustomToolStrip();
			ToolStripButton button = (ToolStripButton)new SaveCommand { DefaultArgument = 7 }.AddTo(r, strip);
			ToolStripItem other = new OtherCommand().AddTo(r, strip);

			strip.UpdateUI();
			Assert.False(button.Enabled);
			Assert.False(other.Enabled);
			button.PerformClick();
			Assert.Empty(r.Ran);

			r.Enabled = true;
			r.Checked = true;
			strip.UpdateUI();
			Assert.True(button.Enabled);
			Assert.True(button.Checked);
			Assert.Equal("Saved", button.Text);
			button.PerformClick();
			Assert.Equal(new object[] { 7 }, r.Ran);
		}

		[Fact]
		public void UnhandledMenuStaysEnabledWhileItHoldsItemsButAnUnhandledItemIsDisabled()
		{
			Responder r = new Responder { Name = "r" };
			MenuStrip bar = new MenuStrip();
			ToolStripMenuItem menu = new OtherCommand().AddTo(r, bar);
			ToolStripItem save = new SaveCommand().AddTo(r, menu);
			ToolStripItem other = new OtherCommand().AddTo(r, menu);
			Command.AddSeparatorTo(menu);

			CommandRouter.UpdateUI(bar);
			CommandRouter.UpdateUI(menu.DropDown);
			Assert.IsType<CustomToolStripMenuItem>(save);
			Assert.True(menu.Enabled);
			Assert.True(save.Enabled);
			Assert.Equal("&Save...", save.Text);
			Assert.False(other.Enabled);
		}

		[Fact]
		public void MenuItemThatListsEntriesShowsOneEntryPerItemInItsPlace()
		{
			Responder r = new Responder { Name = "r" };
			MenuStrip bar = new MenuStrip();
			ToolStripMenuItem menu = new OtherCommand().AddTo(r, bar);
			new OtherCommand().AddTo(r, menu);
			ToolStripItem recent = new ZoomCommand().AddTo(r, menu);

			CommandRouter.UpdateUI(menu.DropDown);
			CommandRouter.UpdateUI(menu.DropDown);
			ToolStripItem[] items = menu.DropDownItems.Cast<ToolStripItem>().ToArray();
			Assert.Equal(5, items.Length);
			Assert.False(recent.Available);
			Assert.Equal(new[] { "50%", "100%", "200%" }, items.Skip(2).Select(i => i.Text).ToArray());
			Assert.True(((ToolStripMenuItem)items[3]).Checked);

			items[4].PerformClick();
			Assert.Equal(new object[] { "200%" }, r.Ran);
		}

		[Fact]
		public void ComboBoxLoadsItsEntriesShowsTheValueAndRunsWithTheChosenEntry()
		{
			Responder r = new Responder { Name = "r" };
			CustomToolStrip strip = new CustomToolStrip();
			ToolStripComboBox combo = (ToolStripComboBox)new ZoomCommand().AddTo(r, strip);

			strip.UpdateUI();
			Assert.Equal(new object[] { "50%", "100%", "200%" }, combo.Items.Cast<object>().ToArray());
			Assert.Equal("100%", combo.SelectedItem);
			Assert.Empty(r.Ran);

			combo.SelectedIndex = 2;
			Assert.Equal(new object[] { "200%" }, r.Ran);
		}

		[Fact]
		public void PatchSeparatorsDropsLeadingTrailingAndDoubledSeparators()
		{
			ToolStripItemCollection items = new ToolStrip().Items;
			items.Add(new ToolStripSeparator());
			items.Add("a");
			items.Add(new ToolStripSeparator());
			items.Add(new ToolStripSeparator());
			items.Add("b");
			items.Add(new ToolStripSeparator());

			Command.PatchSeparators(items);
			Assert.Equal(new[] { "a", "", "b" }, items.Cast<ToolStripItem>().Select(i => i is ToolStripSeparator ? "" : i.Text).ToArray());
		}

		[Fact]
		public void TryCreateMakesTheCommandNamedByTypeName()
		{
			Assert.IsType<SaveCommand>(Command.TryCreate(new SaveCommand().TypeName));
			Assert.Null(Command.TryCreate("No.Such.Command"));
			Assert.Null(Command.TryCreate(null));
			Assert.Equal("Save", new SaveCommand().OperationName);
		}

		[Fact]
		public void RibbonListGetsOneEntryPerCommand()
		{
			MenuButtonData build = new SplitButtonData();
			build.ControlDataCollection.Add(new MenuItemData { Label = "old" });

			CommonViewModel.UpdateControlDataCollection(build.ControlDataCollection,
				new List<Command> { new SaveCommand { Caption = "Build \"HTML5\"" }, new SaveCommand { Caption = "Build \"PDF\"" } }, "Build");
			Assert.Equal(new[] { "Build \"HTML5\"", "Build \"PDF\"" }, build.ControlDataCollection.Select(d => d.Label).ToArray());
			Assert.All(build.ControlDataCollection, d => Assert.IsType<MenuItemData>(d));
			Assert.NotNull(build.ControlDataCollection[0].Command);
		}

		class NamedHandlers : ResponderController
		{
			public List<string> Ran = new List<string>();
			public NamedHandlers() : base(null) { }

			protected bool OnSaveCommand(CommandContext cc)
			{
				if (!cc.InUpdate)
					Ran.Add("save");
				return true;
			}
		}

		class OwnOnCommand : ResponderController
		{
			public OwnOnCommand() : base(null) { }
			public new bool OnCommand(CommandContext cc) { throw new OperationAppKitException("Nothing to paste"); }
		}

		[Fact]
		public void ControllerRunsItsNamedHandlerOrItsOwnOnCommand()
		{
			NamedHandlers named = new NamedHandlers();
			IResponderController controller = named;
			Assert.True(controller.OnCommand(new CommandContext(new SaveCommand(), null, null, false)));
			Assert.False(controller.OnCommand(new CommandContext(new OtherCommand(), null, null, false)));
			Assert.Equal(new[] { "save" }, named.Ran);

			// A subclass's own OnCommand runs; what it throws reaches the caller as it was thrown.
			IResponderController own = new OwnOnCommand();
			Assert.Throws<OperationAppKitException>(() => own.OnCommand(new CommandContext(new SaveCommand(), null, null, false)));
		}
	}
}
