using System;
using System.Reflection;
using ObvaVex.Utils;
using ObvaVex.Components.ViewModels;

namespace ObvaVex.Components.Services
{
	/// <summary>
	/// Default implementation of the <see cref="IPlatformService"/>
	/// </summary>
	public class DefaultPlatformService : IPlatformService
	{
		/// <summary>
		/// Fires when the connection status is changed
		/// </summary>
		public event EventHandler<ConnectionStatusEventArgs> ConnectionStatusChanged;

		/// <summary>
		/// The current value of the connection state
		/// </summary>
		private bool? currentConnectionState = new bool?();

		/// <summary>
		/// Raises the <see cref="ConnectionStatusChanged"/> event
		/// </summary>
		/// <param name="isConnected">The value indicating if the service is connected to a network</param>
		protected void OnConnectionStatusChanged(bool isConnected)
		{
			if (!this.currentConnectionState.HasValue || (this.currentConnectionState.Value != isConnected))
			{
				this.currentConnectionState = isConnected;
				this.ConnectionStatusChanged?.Invoke(this, new ConnectionStatusEventArgs(isConnected));
			}
		}

		/// <summary>
		/// Pribero Data Directory
		/// </summary>
		public virtual string ApplicationDataDirectory
		{
			get
			{
				// Gets the Pribero Data directory path
				var path = PathUtils.Combine(
					Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
					"Pribero",
					this.AssemblyName);

				// Creates the Pribero Data directory if it does not exist
				DirectoryUtils.CreateSafe(path);
				return path;
			}
		}
		/// <summary>
		/// Application reserved directory
		/// </summary>
		public virtual string ApplicationReservedDirectory => ApplicationDataDirectory;
		/// <summary>
		/// Gets the assembly name of the running assembly
		/// </summary>
		public virtual string AssemblyName => (Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly()).GetName().Name;
		/// <summary>
		/// Gets the assembly version of the running assembly
		/// </summary>
		public virtual string AssemblyVersion => Assembly.GetEntryAssembly()?.GetName().Version.ToString() ?? "0.0.0.0";
		/// <summary>
		/// Documents directory
		/// </summary>
		public virtual string DocumentsDirectory => string.Empty;
		/// <summary>
		/// Gets the current platform OS
		/// </summary>
		public virtual PlatformOS CurrentPlatformOS => PlatformOS.Windows;
		/// <summary>
		/// Activates the main view
		/// </summary>
		public virtual void ActivateMainWiew()
		{
		}

		/// <summary>
		/// Changes the current theme
		/// </summary>
		/// <param name="themeName">The name of the theme</param>
		public virtual void ChangeTheme(string themeName)
		{
		}

		/// <summary>
		/// Disables the controls of the main view
		/// </summary>
		/// <param name="overrideCursor">True to override the cursor; otherwise, False</param>
		public virtual void DisableMainView(bool overrideCursor = true)
		{
		}

		/// <summary>
		/// Enables the controls of the main view
		/// </summary>
		public virtual void EnableMainView()
		{
		}

		/// <summary>
		/// Checks if the network connection is available
		/// </summary>
		/// <param name="timeout">The timeout</param>
		/// <returns>True if if the network connection is available; otherwise, False</returns>
		public virtual bool IsConnected(int timeout = 5000)
		{
			return true;
		}

		/// <summary>
		/// Loads the layout of the specified view model elements
		/// </summary>
		/// <param name="viewModel">The view model</param>
		public virtual void LoadViewsLayout(INavigableViewModel viewModel)
		{
			
		}

		/// <summary>
		/// Opens the specified file
		/// </summary>
		/// <param name="filePath">The path to the file</param>
		/// <returns>True if the file was opened; otherwise False</returns>
		public virtual bool OpenFilePath(string filePath)
		{
			return true; 
		}

		/// <summary>
		/// Resets the layout of the specified view model elements
		/// </summary>
		/// <param name="viewModel">The view model</param>
		/// <returns>True if the layout was reset; otherwise False</returns>
		public virtual bool ResetViewsLayout(INavigableViewModel viewModel)
		{
			return false;
		}

		/// <summary>
		/// Saves the layout of the specified view model elements
		/// </summary>
		/// <param name="viewModel">The view model</param>
		public virtual void SaveViewsLayout(INavigableViewModel viewModel)
		{
			
		}

		/// <summary>
		/// Starts the current application
		/// </summary>
		/// <param name="fileName">The file name</param>
		public virtual void StartApplication(string fileName = null)
		{
		}
	}
}
