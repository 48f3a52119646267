using System;

namespace ObvaVex.Components.Services
{
	/// <summary>
	/// Provides data for the <see cref="IPlatformService.ConnectionStatusChanged"/> event
	/// </summary>
	public partial class ConnectionStatusEventArgs : EventArgs
	{
		/// <summary>
		/// Gets a value indicating whether the service is connected to a network
		/// </summary>
		public bool IsConnected
		{
			get;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ConnectionStatusEventArgs"/> class
		/// </summary>
		/// <param name="isConnected">The value indicating if the service is connected to a network</param>
		public ConnectionStatusEventArgs(bool isConnected)
		{
			this.IsConnected = isConnected;
		}
	}
}
