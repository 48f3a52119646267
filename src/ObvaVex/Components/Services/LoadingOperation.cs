using System;
using System.Collections.Generic;
using System.Threading;
using ObvaVex.Components.Entities;

namespace ObvaVex.Components.Services
{
	/// <summary>
	/// Provides settings for the loading for a long operation
	/// </summary>
	public class LoadingOperation : NotificableEntity
	{
		/// <summary>
		/// The default value for delay
		/// </summary>
		private const int DefaultDelay = 1000;

		/// <summary>
		/// The internal token source to cancel the operation
		/// </summary>
		private readonly CancellationTokenSource tokenSource;

		/// <summary>
		/// The stack of states
		/// </summary>
		private readonly Stack<LoadingOperationState> states = new Stack<LoadingOperationState>();

		/// <summary>
		/// The property indicating if the operation can be canceled
		/// </summary>
		private bool cancelable;

		/// <summary>
		/// The message to show by the loading
		/// </summary>
		private string message;

		/// <summary>
		/// The property indicating if the operation is indeterminate
		/// </summary>
		private bool indeterminate = true;

		/// <summary>
		/// The property indicating if the operation was canceled
		/// </summary>
		private bool isCanceled;

		/// <summary>
		/// The property indicating if the operation was completed
		/// </summary>
		private bool isCompleted;

		/// <summary>
		/// The progress of the operation
		/// </summary>
		private double progress;

		/// <summary>
		/// The format to display the progress.
		/// Shows a string.Format with arg0 the progress and arg1 the total.
		/// </summary>
		private string progressFormat;

		/// <summary>
		/// The title of the operation
		/// </summary>
		private string title;

		/// <summary>
		/// The total progress of the operation
		/// </summary>
		private double total = 1;

		/// <summary>
		/// Gets or sets a value indicating whether the operation can be canceled by the user
		/// </summary>
		public bool Cancelable
		{
			get { return this.cancelable; }
			set { this.SetProperty(ref this.cancelable, value); }
		}

		/// <summary>
		/// Gets the cancellation token
		/// </summary>
		public CancellationToken CancellationToken => this.tokenSource.Token;

		/// <summary>
		/// Gets or sets the date time when start the operation
		/// </summary>
		public DateTime? StartTime
		{
			get;
			set;
		}

		/// <summary>
		/// Gets the time to wait until showing the busy indicator
		/// </summary>
		public int Delay
		{
			get;
			private set;
		}

		/// <summary>
		/// Gets or sets the message to show by the loading indicator
		/// </summary>
		public string Message
		{
			get { return this.message; }
			set { this.SetProperty(ref this.message, value); }
		}

		/// <summary>
		/// Gets or sets a value indicating whether the operation progress is indeterminate
		/// </summary>
		public bool Indeterminate
		{
			get
			{
				return this.indeterminate;
			}
			set
			{

				this.SetProperty(ref this.indeterminate, value);
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether the operation was canceled
		/// </summary>
		public bool IsCanceled
		{
			get { return this.isCanceled; }
			set
			{
				if (this.SetProperty(ref this.isCanceled, value) && value)
				{
					this.IsCompleted = true;
				}
			}
		}

		/// <summary>
		/// Gets a value indicating whether the operation is completed
		/// </summary>
		public bool IsCompleted
		{
			get { return this.isCompleted; }
			set
			{
				if (this.SetProperty(ref this.isCompleted, value) && value)
				{
					this.tokenSource.Cancel();
				}
			}
		}

		/// <summary>
		/// Gets the progress of the operation
		/// </summary>
		public double Progress
		{
			get { return this.progress; }
			private set
			{
				if (this.SetProperty(ref this.progress, value))
				{
					this.OnPropertyChanged(nameof(ProgressPercentage));
					this.OnPropertyChanged(nameof(FormattedProgress));
				}
			}
		}

		/// <summary>
		/// Gets or sets the format to show the progress.
		/// Example: ProgressFormat = "{0} of {1}"
		/// This will display the Progress property and the Total property in the format
		/// </summary>
		public string ProgressFormat
		{
			get { return this.progressFormat; }
			set
			{
				if (this.SetProperty(ref this.progressFormat, value))
				{
					this.OnPropertyChanged(nameof(FormattedProgress));
				}
			}
		}

		/// <summary>
		/// Gets the formatted progress
		/// </summary>
		public string FormattedProgress => this.ProgressFormat != null
			? string.Format(this.ProgressFormat, this.Progress, this.Total)
			: null;

		/// <summary>
		/// Gets the progress in percentage
		/// </summary>
		public double ProgressPercentage => (this.Total == default(double)) ? 0 : (this.Progress / this.Total);

		/// <summary>
		/// Gets the total of the operation
		/// </summary>
		public double Total
		{
			get { return this.total; }
			private set
			{
				if (this.SetProperty(ref this.total, value))
				{
					this.OnPropertyChanged(nameof(ProgressPercentage));
					this.OnPropertyChanged(nameof(FormattedProgress));
				}
			}
		}

		/// <summary>
		/// Gets or sets the title of the window to show by the loading indicator
		/// </summary>
		public string Title
		{
			get { return this.title; }
			set { this.SetProperty(ref this.title, value); }
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="LoadingOperation"/> class.
		/// </summary>
		public LoadingOperation(string message, string title, int delay = DefaultDelay, int timeout = -1)
		{
			this.Message = message;
			this.Title = title;
			this.Delay = delay;
			this.tokenSource = new CancellationTokenSource(timeout);
		}

		/// <summary>
		/// Updates current progress
		/// </summary>
		/// <param name="progress">Progress</param>
		/// <param name="total">Progress total</param>
		public void UpdateProgress(double progress, double total = 1.0)
		{
			this.Total = total;
			this.Progress = progress;
			this.Indeterminate = false;
		}

		/// <summary>
		/// Pushes all of the specified settings to store and change
		/// </summary>
		/// <param name="message">The message to show</param>
		/// <param name="progress">The progress</param>
		/// <param name="total">The total</param>
		/// <param name="cancelable">The value indicating whether the operation is cancelable</param>
		public void PushState(string message = default(string), double? progress = default(double?), double? total = default(double?), bool cancelable = false, string progressFormat = default(string))
		{
			// Stores the state
			this.states.Push(new LoadingOperationState(
				this.Message,
				this.Indeterminate,
				this.Progress,
				this.Total,
				this.Cancelable,
				this.ProgressFormat));

			// Changes the state
			this.Message = message ?? this.Message;
			this.ProgressFormat = progressFormat;
			this.Total = total ?? 1;
			this.Progress = progress ?? 0;
			this.Cancelable = cancelable;
			this.Indeterminate = (progress == null || total == null);
		}

		/// <summary>
		/// Pops the last inserted setting
		/// </summary>
		public void PopState()
		{
			if (this.states.Count == 0)
			{
				return;
			}

			// Gets the state to restore
			var state = this.states.Pop();

			// Restore state values
			this.Cancelable = state.Cancelable;
			this.Message = state.Message;
			this.ProgressFormat = state.ProgressFormat;
			this.Progress = state.Progress;
			this.Total = state.Total;
			this.Indeterminate = state.Indeterminate;
		}

		/// <summary>
		/// Provides a way to store the state of the operation
		/// </summary>
		private class LoadingOperationState
		{
			/// <summary>
			/// Gets the value indicating whether the operation is cancelable
			/// </summary>
			public bool Cancelable
			{
				get;
				private set;
			}

			/// <summary>
			/// Gets the value indicating whether the operation is indeterminate
			/// </summary>
			public bool Indeterminate
			{
				get;
				private set;
			}

			/// <summary>
			/// Gets the message to show
			/// </summary>
			public string Message
			{
				get;
				private set;
			}

			/// <summary>
			/// Gets the progress of the operation
			/// </summary>
			public double Progress
			{
				get;
				private set;
			}

			/// <summary>
			/// Gets the format to show the progress.
			/// </summary>
			public string ProgressFormat
			{
				get;
				private set;
			}

			/// <summary>
			/// Gets the progress in percentage
			/// </summary>
			public double ProgressPercentage
			{
				get;
				private set;
			}

			/// <summary>
			/// Gets the total of the operation
			/// </summary>
			public double Total
			{
				get;
				private set;
			}

			/// <summary>
			/// Initializes a new instance of the <see cref="LoadingOperationState"/> class
			/// </summary>
			/// <param name="message">The message of the state</param>
			/// <param name="indeterminate">The value indicating whether the operation is indeterminate</param>
			/// <param name="progress">The progress of the operation</param>
			/// <param name="total">The total of the operation</param>
			/// <param name="cancelable">The value indicating whether the operation is cancelable</param>
			public LoadingOperationState(string message, bool indeterminate, double progress, double total, bool cancelable, string progressFormat = null)
			{
				this.Message = message;
				this.Indeterminate = indeterminate;
				this.Progress = progress;
				this.Total = total;
				this.ProgressPercentage = this.Progress / this.Total;
				this.Cancelable = cancelable;
				this.ProgressFormat = progressFormat;
			}
		}
	}
}
