/*
 * Mirrors status messages sent through the messenger into bindable properties for the status bar.
 * The subscription is made once in the constructor, and each incoming message overwrites the
 * message text and, when present, the status and its text.
 */
using ObvaVex.Components.Services;
using ObvaVex.Components.ViewModels;
using ObvaVex.Targeting.Messages;

namespace ObvaVex.Commissioning.ViewModels
{
    public class StatusBarViewModel : BaseViewModel
	{
		#region fields

		TargetStatus status;
		string statusString;
		string statusMessage;

		#endregion

		#region properties

		public TargetStatus Status
		{
			get => status;
			private set => SetProperty(ref status, value);
		}

		public string StatusString
		{
			get => statusString;
			private set => SetProperty(ref statusString, value);
		}

		public string StatusMessage
		{
			get => statusMessage;
			private set => SetProperty(ref statusMessage, value);
		}

		#endregion

		#region ctor

		public StatusBarViewModel()
		{
			InitMessages();
		}

		#endregion

		#region private methods

		void InitMessages()
		{
			Messenger.Instance.Register<StatusMessage>(this,
				message =>
				{
					StatusMessage = message.Message;
					
						// A message without a status blanks StatusString but leaves Status at its
						// previous value, so the two can disagree.
						if (message.Status != null)
						{
							StatusString = message.Status.ToString();
							Status = message.Status.Value;
						}
						else
							StatusString = string.Empty;
				});
		}

		#endregion
	}
}
