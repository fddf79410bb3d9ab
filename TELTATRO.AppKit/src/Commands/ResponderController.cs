using System.Reflection;
using TELTATRO.CoreKit;

namespace TELTATRO.AppKit
{
	/// <summary>
	/// Handles a group of commands on behalf of an editor, which asks its ResponderControllers
	/// for the commands its own chain leaves.
	/// </summary>
	public class ResponderController : IResponderController
	{
		public ResponderController(IResponder owner)
		{
			Responder = owner;
			Editor = CommandRouter.FindEditor(owner);
			if (Editor != null)
				ExecContext = Editor.ExecContext;
		}

		// The owner given at construction (e.g. the window a dialog is shown over).
		public IResponder Responder { get; private set; }
		public Editor Editor { get; private set; }
		public ExecContext ExecContext { get; set; }
		public UserAssistent UA => Editor != null ? Editor.UA : null;

		/// <summary>
		/// Runs the OnCommand a subclass declares (also when it does not list
		/// IResponderController again), else the subclass's handler On&lt;CommandClass&gt;.
		/// </summary>
		public bool OnCommand(CommandContext cc)
		{
			MethodInfo own = GetType().GetMethod("OnCommand", BindingFlags.Instance | BindingFlags.Public, null, new[] { typeof(CommandContext) }, null);
			if (own == null || own.DeclaringType == typeof(ResponderController))
				return CommandHandlers.TryInvoke(this, cc);
			try
			{
				return (bool)own.Invoke(this, new object[] { cc });
			}
			catch (TargetInvocationException e)
			{
				// The handler's own exception goes on, as from a direct call.
				System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
				throw;
			}
		}
	}
}
