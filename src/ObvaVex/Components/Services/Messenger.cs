using System;
using System.Collections.Generic;
using System.Threading;
using GalaSoft.MvvmLight.Messaging;
using ObvaVex.Components.Entities;
using ObvaVex.Services;

namespace ObvaVex.Components.Services
{
	/// <summary>
	/// Wrapper of <see cref="GalaSoft.MvvmLight.Messaging.Messenger"/> class
	/// </summary>
	public class Messenger : DisposableEntity
	{
		/// <summary>
		/// The messenger instance
		/// </summary>
		private readonly GalaSoft.MvvmLight.Messaging.IMessenger messenger;

		/// <summary>
		/// The messenger singleton instance
		/// </summary>
		private static Messenger instance;

		/// <summary>
		/// The event log service
		/// </summary>
		private ILoggerService loggerService;

		/// <summary>
		/// Gets the singleton instance
		/// </summary>
		public static Messenger Instance
		{
			get
			{
				if (instance == null)
				{
					Interlocked.CompareExchange(ref instance, new Messenger(), null);
				}
				return instance;
			}
		}

		/// <summary>
		/// Gets the logger service
		/// </summary>
		public ILoggerService LoggerService => 
			this.loggerService ?? (this.loggerService = IoC.Instance.Resolve<ILoggerService>().Initialize(this));

		/// <summary>
		/// Initializes a new instance of the <see cref="Messenger"/> class
		/// </summary>
		private Messenger()
		{
			this.messenger = GalaSoft.MvvmLight.Messaging.Messenger.Default;
		}

		/// <summary>
		/// Resets the messenger
		/// </summary>
		public static void Reset()
		{
			if (instance != null)
			{
				instance.Dispose();
				instance = null;
			}
		}

		/// <summary>
		/// Registers an action to receive the specified message
		/// </summary>
		public void Register<TMessage>(object recipient, Action<TMessage> action)
		{
			this.messenger.Unregister<TMessage>(recipient, action);
			this.messenger.Register(recipient, true, action);
		}

		/// <summary>
		/// Registers an action to receive the specified message using the token value
		/// </summary>
		public void Register<TMessage>(object recipient, string token, Action<TMessage> action)
		{
			this.messenger.Unregister(recipient, token, action);
			this.messenger.Register(recipient, token, true, action);
		}

		/// <summary>
		/// Sends a message to registered recipients. The message will reach all recipients that are
		/// registered for this message type:
		/// - if one or several actions have been registered for this type of message
		/// - and a parameter type match is found
		/// </summary>
		public void Send<TMessage>(TMessage message)
		{
			try
			{
				this.messenger.Send(message);
			}
			catch (KeyNotFoundException ex) // the exception thrown by the MVVM Light messenger if a message does not have a recipient
			{
				this.LoggerService.Error($"Cannot send message of type '{message.GetType()}'", ex);
			}
		}

		/// <summary>
		/// Sends a message to registered recipients. The message will reach all recipients that are
		/// registered for this message type using the token:
		/// - if one or several actions have been registered for this type of message
		/// - and a parameter type match is found
		/// </summary>
		public void Send<TMessage>(string token, TMessage message)
		{
			try
			{
				this.messenger.Send(message, token);
			}
			catch (KeyNotFoundException ex) // the exception thrown by the MVVM Light messenger if a message does not have a recipient
			{
				this.LoggerService.Error($"Cannot send message of type '{message.GetType()}' with token '{token}'", ex);
			}
		}

		/// <summary>
		/// Unregisters a recipient from receiving any messages
		/// </summary>
		public void Unregister(object recipient)
		{
			this.messenger.Unregister(recipient);
		}

		/// <summary>
		/// Unregisters the specified recipient and message
		/// </summary>
		public void Unregister<TMessage>(object recipient)
		{
			this.messenger.Unregister<TMessage>(recipient);
		}

		/// <summary>
		/// Overrides the virtual OnDispose method
		/// </summary>
		protected override void OnDispose()
		{
			GalaSoft.MvvmLight.Messaging.Messenger.Reset();
			base.OnDispose();
		}
	}
}
