using System;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Security;
using System.Threading;

/// <summary>
/// Handlers are kept on a Stack, so on unload they run in reverse order of registration.
/// </summary>
internal class ModuleUninitializer : System.Collections.Stack
{
	[SecuritySafeCritical]
	internal void AddHandler(System.EventHandler handler)
	{
		bool lockTaken = false;
		// Disable warning about unreachable code. "if(true)" used to introduce try block.
		#pragma warning disable 0162
		if (true)
		{
			RuntimeHelpers.PrepareConstrainedRegions();
			try
			{
				RuntimeHelpers.PrepareConstrainedRegions();
				//Enter a monitor, so that races causing duplicated callbacks are avoided
				Monitor.Enter(ModuleUninitializer.@lock, ref lockTaken);
				// The handler is prepared ahead so it can run inside the constrained region during
				// unload.
				RuntimeHelpers.PrepareDelegate((Delegate)handler);
				this.Push(handler);
			}
			finally
			{
				// The lock is released only if Monitor.Enter actually took it, even when entering
				// threw.
				if (lockTaken)
				{
					Monitor.Exit(ModuleUninitializer.@lock);
				}
			}
		}
		#pragma warning restore 0162
	}

	// Use a private static to avoid external access
	[SecurityCritical]
	static ModuleUninitializer()
	{
		@lock = new object();
		ModuleUninitializer._ModuleUninitializer = new ModuleUninitializer();
	}

	private static object @lock;

	// Singleton _ModuleUninitializer Object, accessible only within this class
	internal static ModuleUninitializer _ModuleUninitializer;

	[SecuritySafeCritical]
	private ModuleUninitializer()
	{
		System.EventHandler handler = new System.EventHandler(SingletonDomainUnload);

		// The same handler is subscribed to both events, so one handler pass can follow each
		// event.
		AppDomain.CurrentDomain.DomainUnload += handler;
		AppDomain.CurrentDomain.ProcessExit += handler;
	}

	[PrePrepareMethod]
	[SecurityCritical]
	private void SingletonDomainUnload(object source, System.EventArgs arguments)
	{
		// Disable warning about unreachable code. "if(true)" used to introduce try block.
		#pragma warning disable 0162
		if (true)
		{
			// Declare the lockTaken flag
			bool lockTaken = false;

			RuntimeHelpers.PrepareConstrainedRegions();
			try
			{
				RuntimeHelpers.PrepareConstrainedRegions();
				//Enter a monitor, so that races causing duplicated callbacks are avoided
				Monitor.Enter(ModuleUninitializer.@lock, ref lockTaken);

				// The lock is held for the whole pass, so AddHandler cannot change the stack while
				// it is enumerated.
				foreach (System.EventHandler handler in this)
				{
					handler(source, arguments);
				}
			}
			finally
			{
				if (lockTaken)
				{
					Monitor.Exit(ModuleUninitializer.@lock);
				}
			}
		}
		#pragma warning restore 0162
	}
}
