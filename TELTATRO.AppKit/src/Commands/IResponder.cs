namespace TELTATRO.AppKit
{
	/// <summary>
	/// An object that takes part in command routing. The router starts at GetFirstResponder() of
	/// the responder an item is bound to and walks GetNextResponder() until one handles the command.
	/// </summary>
	public interface IResponder
	{
		IResponder GetFirstResponder();
		IResponder GetNextResponder();
		void UpdateUI();
		bool OnCommand(CommandContext cc);
	}

	/// <summary>
	/// A helper object that an editor asks for the commands it does not handle itself.
	/// </summary>
	public interface IResponderController
	{
		bool OnCommand(CommandContext cc);
	}

	/// <summary>
	/// A view or editor that refreshes its content when it is shown or asked to.
	/// </summary>
	public interface IUIUpdateConsumer
	{
		void InitiateUpdate();
	}
}
