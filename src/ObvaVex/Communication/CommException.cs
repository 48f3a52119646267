using System;

namespace ObvaVex.Communication
{
	/// <summary>
	/// Class with methods to handle exceptions
	/// </summary>
	public static class CommException
	{
		/// <summary>
		/// Delegate to change the on exception callback method
		/// </summary>
		/// <param name="sender">Exception origin</param>
		/// <param name="exception">Exception info</param>
		/// <param name="customMessage">Custom message</param>
		public delegate void OnExceptionDelegate(object sender, Exception exception, string customMessage);

		/// <summary>
		/// Private communication exception manager to provide a notification mechanism
		/// to the upper level to know if an exception occurred. This could be useful
		/// to free and release resources from the upper level while still managing exceptions
		/// at a lower level
		/// </summary>
		private class CommExceptionManager
		{
			/// <summary>
			/// On exception callback
			/// </summary>
			private OnExceptionDelegate OnExceptionCallback = null;

			/// <summary>
			/// Enables unhandled exception handler
			/// </summary>
			private bool enable = false;

			/// <summary>
			/// Default constructor
			/// </summary>
			public CommExceptionManager()
			{
				// Unhandled exceptions are disabled by default
				// This could cause a "Fatal Error" when un handled 
				// exceptions are throw from managed threads outside
				// of this assembly context
				this.EnableUnhandledExceptions(false);
			}

			/// <summary>
			/// Unhandled exception handler for communication assembly threads
			/// </summary>
			/// <param name="sender"></param>
			/// <param name="e"></param>
			private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
			{
				Exception exception = (Exception)e.ExceptionObject;

				if (exception.Source.StartsWith("ObvaVex.Communication"))
				{
					// Manage the exception (default won't rethrow it forever)
					this.Manage(sender, exception, false, string.Format("Fatal Error on {0}", "ObvaVex.Communication"));
				}
			}

			/// <summary>
			/// Exception manager
			/// </summary>
			/// <param name="sender">Exception origin</param>
			/// <param name="exception">Exception info</param>
			/// <param name="reThrow">If should throw the exception again</param>
			/// <param name="customMessage">Custom message</param>
			/// <returns>True</returns>
			public bool Manage(object sender, Exception exception, bool reThrow, string customMessage)
			{
				if (this.OnExceptionCallback != null)
				{
					this.OnExceptionCallback(sender, exception, customMessage);
				}

				if (reThrow)
				{
					// Throws exception up the stack
					throw exception;
				}

				// Exception managed, should be safely continued on callee method
				return true;
			}

			/// <summary>
			/// Changes the exception callback
			/// </summary>
			/// <param name="callback">New callback delegate</param>
			public void SetExceptionCallback(OnExceptionDelegate callback)
			{
				this.OnExceptionCallback = callback;
			}

			/// <summary>
			/// Enables unhandled exceptions
			/// </summary>
			/// <param name="enable">True to enable, false to disable</param>
			public void EnableUnhandledExceptions(bool enable)
			{
				if ((!this.enable) && enable)
				{
					// Enable unhandled exception callbak declaration
					AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
				}
				else if (this.enable && (!enable))
				{
					// Disable unhandled exception callbak declaration
					AppDomain.CurrentDomain.UnhandledException -= CurrentDomain_UnhandledException;
				}
				this.enable = enable;
			}
		}

		/// <summary>
		/// Communication exception manager
		/// </summary>
		private static CommExceptionManager manager = new CommExceptionManager();

		/// <summary>
		/// Manage the exception
		/// </summary>
		/// <param name="sender">Exception origin</param>
		/// <param name="exception">Exception info</param>
		/// <param name="reThrow">If should throw the exception again</param>
		/// <param name="customMessage">Custom message</param>
		/// <returns>True</returns>
		public static bool Manage(object sender, Exception exception, bool reThrow = true, string customMessage = "")
		{
			return manager.Manage(sender, exception, reThrow, customMessage);
		}

		/// <summary>
		/// Sets the exception callback from the default one
		/// </summary>
		/// <param name="callback">Callback delegate</param>
		public static void SetExceptionCallback(OnExceptionDelegate callback)
		{
			manager.SetExceptionCallback(callback);
		}

		/// <summary>
		/// Enables unhandled exceptions. This could cause a "Fatal Error" when un handled 
		/// exceptions are throw from managed threads outside of this assembly context.
		/// </summary>
		/// <param name="enable">Enables unhandled exceptions</param>
		public static void EnableUnhandledExceptions(bool enable)
		{
			manager.EnableUnhandledExceptions(enable);
		}
	}
}
