using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Forms;
using System.Windows.Input;
using TELTATRO.RibbonKit;

namespace TELTATRO.AppKit
{
	/// <summary>
	/// The ribbon's control data, made once per key from a command's titles and images; the
	/// ribbon control runs the command through the responder chain of the focused window.
	/// </summary>
	public static class CommonViewModel
	{
		private static readonly Dictionary<string, ControlData> sData = new Dictionary<string, ControlData>();

		public static TData GetControlData<TCommand, TData>(string key)
			where TCommand : Command, new()
			where TData : ControlData, new()
		{
			return (TData)Cached(typeof(TCommand).FullName + "|" + typeof(TData).Name + "|" + key, () => NewButtonData<TData>(new TCommand(), null));
		}

		/// <summary>The data of a group labelled with key whose launcher runs the command.</summary>
		public static ControlData GetControlData<TCommand>(string key) where TCommand : Command, new()
		{
			return Cached(typeof(TCommand).FullName + "|" + key, () => NewButtonData<ControlData>(new TCommand(), key));
		}

		/// <summary>The data of a group, labelled with its key.</summary>
		public static ControlData GetControlData(string key)
		{
			return Cached("|" + key, () => new ControlData { Label = key });
		}

		private static ControlData Cached(string key, Func<ControlData> create)
		{
			lock (sData)
			{
				ControlData data;
				if (!sData.TryGetValue(key, out data))
				{
					data = create();
					sData[key] = data;
				}
				return data;
			}
		}

		private static TData NewButtonData<TData>(Command command, string label) where TData : ControlData, new()
		{
			TData data = NewControlData<TData>(command);
			if (label != null)
				data.Label = label;
			data.LargeImage = command.LargeImage;
			return data;
		}

		/// <summary>
		/// Replaces the entries of a ribbon list with one entry per command (title from its
		/// Caption; list entries show small images only); key names the list.
		/// </summary>
		public static void UpdateControlDataCollection(ObservableCollection<ControlData> collection, List<Command> commands, string key)
		{
			collection.Clear();
			foreach (Command command in commands)
				collection.Add(NewControlData<MenuItemData>(command));
		}

		private static TData NewControlData<TData>(Command command) where TData : ControlData, new()
		{
			TData data = new TData();
			data.Label = command.Caption ?? command.RibbonTitle;
			data.ToolTipTitle = Command.StripTitle(command.Caption ?? command.MenuTitle);
			data.ToolTipDescription = command.ToolTipText;
			data.SmallImage = command.Image;
			data.Command = new RibbonCommand(command);
			return data;
		}

		/// <summary>Runs a command from the ribbon through the focused window's responders.</summary>
		private class RibbonCommand : ICommand
		{
			private readonly Command mCommand;

			public RibbonCommand(Command command)
			{
				mCommand = command;
			}

			public event EventHandler CanExecuteChanged
			{
				add { CommandManager.RequerySuggested += value; }
				remove { CommandManager.RequerySuggested -= value; }
			}

			private static IResponder Responder => CommandRouter.FindResponder(CommandRouter.GetFocusedControl()) ?? Form.ActiveForm as IResponder;

			public bool CanExecute(object parameter)
			{
				CommandContext cc = new CommandContext(mCommand, this, parameter ?? mCommand.DefaultArgument, true);
				return CommandRouter.Route(Responder, cc) && cc.Enabled;
			}

			public void Execute(object parameter)
			{
				CommandRouter.TryInvoke(Responder, this, mCommand, parameter ?? mCommand.DefaultArgument, out bool handled);
			}
		}
	}
}
