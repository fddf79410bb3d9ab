/*
 * Declares marker attributes that tag a command class with its menu group, and the kinds of
 * tool-strip item Command.CreateToolStripItem builds for a command.
 */
using System;

namespace TELTATRO.AppKit
{
	// Marks the menu group a command class belongs to.
	[AttributeUsage(AttributeTargets.Class)] public class FileCommandGroupAttribute : Attribute { }
	[AttributeUsage(AttributeTargets.Class)] public class EditCommandGroupAttribute : Attribute { }
	[AttributeUsage(AttributeTargets.Class)] public class ViewCommandGroupAttribute : Attribute { }
	[AttributeUsage(AttributeTargets.Class)] public class ProjectCommandGroupAttribute : Attribute { }
	[AttributeUsage(AttributeTargets.Class)] public class FormatCommandGroupAttribute : Attribute { }
	[AttributeUsage(AttributeTargets.Class)] public class ToolsCommandGroupAttribute : Attribute { }
	[AttributeUsage(AttributeTargets.Class)] public class MiscCommandGroupAttribute : Attribute { }
	[AttributeUsage(AttributeTargets.Class)] public class MenuCommandGroupAttribute : Attribute { }

	/// <summary>
	/// The kind of tool-strip item a command shows as.
	/// </summary>
	public enum CommandControlType
	{
		/// <summary>
		/// Also the choice for any value without its own case in CreateToolStripItem, CheckBox
		/// included.
		/// </summary>
		Button,
		CheckBox,
		ComboBox,
		DropDownButton,
		Label,
		NumericUpDown,
		/// <summary>
		/// Also a combo box, but CommandRouter.Attach makes it a DropDownList, so only listed
		/// entries can be picked.
		/// </summary>
		StringValue,
		/// <summary>
		/// Shown as a sunken, bordered status label.
		/// </summary>
		Text,
		TrackBar
	}
}
