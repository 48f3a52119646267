using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using ObvaVex.Services;
using ObvaVex.Components.Entities;
using ObvaVex.Components.ViewModels;
using ObvaVex.Utils;

namespace ObvaVex.Components.Services
{
	/// <summary>
	/// Default service that uses a specified platform service to show the loading icon
	/// </summary>
	public class DefaultLoadingService : DisposableEntity, ILoadingService
	{
		/// <summary>
		/// The loading view model
		/// </summary>
		private readonly LoadingViewModel loadingViewModel = new LoadingViewModel();

		/// <summary>
		/// The internal operations list
		/// </summary>
		private readonly IList<LoadingOperation> operations = new List<LoadingOperation>();

		/// <summary>
		/// The event used wait for operations to complete
		/// </summary>
		private readonly AutoResetEvent waitEvent = new AutoResetEvent(true);
		
		/// <summary>
		/// Gets the current operation
		/// </summary>
		public LoadingOperation CurrentOperation => this.loadingViewModel.CurrentOperation;

		/// <summary>
		/// Gets the dispatcher service used to marshal calls to UI thread
		/// </summary>
		public IDispatcherService DispatcherService
		{
			get;
			private set;
		}

		/// <summary>
		/// Gets if the service is still waiting for operations to finish
		/// </summary>
		public bool HasOperations => this.operations.Count > 0;

		/// <summary>
		/// Gets the platform service
		/// </summary>
		public IPlatformService PlatformService
		{
			get;
			private set;
		}

		/// <summary>
		/// Gets the suspended requests count
		/// </summary>
		public int SuspendedRequests
		{
			get;
			private set;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="DefaultLoadingService"/> class
		/// </summary>
		/// <param name="dispatcherService">The dispatcher service</param>
		/// <param name="platformService">The platform service</param>
		public DefaultLoadingService(IDispatcherService dispatcherService, IPlatformService platformService)
		{
			if (dispatcherService == null)
			{
				throw new ArgumentNullException(nameof(dispatcherService));
			}
			if (platformService == null)
			{
				throw new ArgumentNullException(nameof(platformService));
			}

			this.DispatcherService = dispatcherService;
			this.PlatformService = platformService;
		}

		/// <summary>
		/// Ends an asynchronous operation
		/// </summary>
		/// <param name="operation">The loading operation to end</param>
		public virtual void EndOperation(LoadingOperation operation)
		{
			this.RemoveOperation(operation);
		}

		/// <summary>
		/// Executes a synchronous operation
		/// </summary>
		/// <param name="operation">The loading operation</param>
		/// <param name="action">The operation action</param>
		public virtual void ExecuteOperation(LoadingOperation operation, Action action)
		{
			this.AddOperation(operation);
			this.ExecuteSafeAction(operation, action);
		}

		/// <summary>
		/// Executes an synchronous operation
		/// </summary>
		/// <param name="operation">The loading operation</param>
		/// <param name="action">The operation action</param>
		public virtual Task ExecuteOperationAsync(LoadingOperation operation, Action action)
		{
			this.AddOperation(operation);
			return TaskUtils.DoAction(() => this.ExecuteSafeAction(operation, action), $"{nameof(this.ExecuteOperationAsync)}");
		}

		/// <summary>
		/// Executes an asynchronous operation
		/// </summary>
		/// <param name="operation">The loading operation</param>
		/// <param name="action">The operation action</param>
		public virtual async Task ExecuteOperationAsync(LoadingOperation operation, Func<Task> action)
		{
			this.AddOperation(operation);
			await this.ExecuteSafeActionAsync(operation, action);
		}

		/// <summary>
		/// Executes an asynchronous operation that returns a value
		/// </summary>
		/// <param name="operation">The loading operation</param>
		/// <param name="action">The operation action</param>
		public virtual async Task<T> ExecuteOperationAsync<T>(LoadingOperation operation, Func<Task<T>> action)
		{
			this.AddOperation(operation);
			return await this.ExecuteSafeActionAsync(operation, action);
		}
		
		/// <summary>
		/// Resumes the loading process
		/// </summary>
		public virtual void Resume()
		{
			if (this.SuspendedRequests == 0)
			{
				//show warning for debugging
				IoC.Instance.Resolve<ILoggerService>().Trace($"DefaultLoadingService: Attempt to go to negative value of SuspendedRequests avoided. \nThread Name:{Thread.CurrentThread.Name} \nTraceLog following:\n{Environment.StackTrace}");
			}

			if (this.SuspendedRequests > 0)
			{
				this.SuspendedRequests--;
			}

			if (this.SuspendedRequests > 0)
			{
				return;
			}

			for (int i = 0; i < this.operations.Count; i++)
			{
				var operation = this.operations[i];
				if (!operation.IsCompleted)
				{
					this.AppearIfNotCompletedDelayed(operation);
				}
			}
		}

		/// <summary>
		/// Shows the specified progress
		/// </summary>
		/// <param name="state">The loading state</param>
		/// <param name="progress">The process of the load</param>
		/// <param name="message">The message</param>
		public virtual void ShowProgress(LoadingState state, double progress = 0, string message = null)
		{
		}

		/// <summary>
		/// Suspends the load process
		/// </summary>
		public virtual void Suspend()
		{
			this.SuspendedRequests++;
			if (this.SuspendedRequests > 1)
			{
				return;
			}

			this.PlatformService.EnableMainView();
			this.loadingViewModel.Disappear();
		}

		/// <summary>
		/// Wait for operations to complete
		/// </summary>
		public void WaitForOperations(Action action = null)
		{
			if (this.operations.Count == 0)
			{
				this.waitEvent.Reset();
			}

			action?.Invoke();

			if (this.operations.Count > 0)
			{
				this.waitEvent.WaitOne();
			}
		}

		/// <summary>
		/// Sets the current operation
		/// </summary>
		/// <param name="operation">The current operation</param>
		protected virtual void SetCurrentOperation(LoadingOperation operation)
		{
			this.loadingViewModel.CurrentOperation = operation;
		}

		/// <summary>
		/// Adds a operation
		/// </summary>
		/// <param name="operation">The operation</param>
		private void AddOperation(LoadingOperation operation)
		{
			this.DispatcherService.ExecuteOnUiThread(() =>
			{
				lock (this.SyncRoot)
				{
					if (operation == null || this.operations.Contains(operation))
					{
						return;
					}

					if (this.operations.Count == 0)
					{
						this.waitEvent.Reset();
					}

					// Adds the operation
					this.operations.Add(operation);

					// Sets the operation
					this.SetCurrentOperation(operation);

					// Checks if the service is suspended
					if (this.SuspendedRequests > 0)
					{
						return;
					}

					if (this.operations.Count == 1)
					{
						// Shows that process is busy
						this.PlatformService.DisableMainView();
					}

					// Start the delay
					if (operation.Delay > 0)
					{
						this.AppearIfNotCompletedDelayed(operation);
						return;
					}

					// Adds loading view if not completed
					this.AppearIfNotCompleted(operation);
				}
			});
		}

		/// <summary>
		/// Shows the loading indicator if necessary
		/// </summary>
		/// <param name="operation">The operation</param>
		private void AppearIfNotCompletedDelayed(LoadingOperation operation)
		{
			var delay = operation.Delay;
			if (operation.StartTime.HasValue)
			{
				delay -= (int)DateTime.Now.Subtract(operation.StartTime.Value).TotalMilliseconds;
			}
			if (delay < 0)
			{
				delay = 0;
			}
			TaskUtils.DoActionDelayed(delay, () =>
			{
				// Waits for delay
				this.DispatcherService.ExecuteOnUiThread(() =>
				{
					lock (this.SyncRoot)
					{
						// Adds loading view if not completed
						this.AppearIfNotCompleted(operation);
					}
				});
			}, operation.CancellationToken, $"{nameof(this.AppearIfNotCompletedDelayed)}");
		}

		/// <summary>
		/// Shows the loading view if not completed
		/// </summary>
		/// <param name="operation">The operation</param>
		private void AppearIfNotCompleted(LoadingOperation operation)
		{
			if (this.SuspendedRequests > 0)
			{
				return;
			}

			if (operation.IsCompleted)
			{
				return;
			}

			this.PlatformService.DisableMainView();
			this.loadingViewModel.Appear();
		}

		/// <summary>
		/// Begins a safe operation
		/// </summary>
		/// <param name="operation">The operation to begin</param>
		private void ExecuteSafeActionBegin(LoadingOperation operation)
		{
			// Initializes times
			operation.StartTime = DateTime.Now;
		}

		/// <summary>
		/// Finalizes the operation
		/// </summary>
		/// <param name="operation">The operation to finalize</param>
		private void ExecuteSafeActionFinalize(LoadingOperation operation)
		{
			operation.IsCompleted = true;
			this.RemoveOperation(operation);
		}

		/// <summary>
		/// Executes an synchronous operation
		/// </summary>
		/// <param name="operation">The loading operation</param>
		/// <param name="action">The operation action</param>
		private async Task ExecuteSafeActionAsync(LoadingOperation operation, Func<Task> action)
		{
			try
			{
				this.ExecuteSafeActionBegin(operation);
				await action();
			}
			catch
			{
				operation.IsCanceled = true;
				throw;
			}
			finally
			{
				this.ExecuteSafeActionFinalize(operation);
			}
		}

		/// <summary>
		/// Executes an asynchronous operation that returns a value
		/// </summary>
		/// <param name="operation">The loading operation</param>
		/// <param name="action">The operation action</param>
		private async Task<T> ExecuteSafeActionAsync<T>(LoadingOperation operation, Func<Task<T>> action)
		{
			T result = default(T);
			try
			{
				this.ExecuteSafeActionBegin(operation);
				result = await action();
			}
			catch
			{
				operation.IsCanceled = true;
				throw;
			}
			finally
			{
				this.ExecuteSafeActionFinalize(operation);
			}

			return result;
		}

		/// <summary>
		/// Executes an synchronous operation
		/// </summary>
		/// <param name="operation">The loading operation</param>
		/// <param name="action">The operation action</param>
		private void ExecuteSafeAction(LoadingOperation operation, Action action)
		{
			try
			{
				this.ExecuteSafeActionBegin(operation);
				action();
			}
			catch (Exception)
			{
				operation.IsCanceled = true;
				throw;
			}
			finally
			{
				this.ExecuteSafeActionFinalize(operation);
			}
		}

		/// <summary>
		/// Removes an operation
		/// </summary>
		/// <param name="operation">The operation</param>
		private void RemoveOperation(LoadingOperation operation)
		{
			this.DispatcherService.ExecuteOnUiThread(() =>
			{
				lock (this.SyncRoot)
				{
					if (this.operations.FirstOrDefault(item => !item.IsCompleted) == null && this.SuspendedRequests == 0)
					{
						// Hides loading view
						this.PlatformService.EnableMainView();
						this.loadingViewModel.Disappear();
					}

					if (operation == null || !this.operations.Contains(operation))
					{
						return;
					}
					this.operations.Remove(operation);

					// Sets the current operation
					this.SetCurrentOperation(this.operations.LastOrDefault());
					if (this.operations.Count == 0)
					{
						// Shows busyness to false
						this.PlatformService.EnableMainView();
						this.waitEvent.Set();
					}
				}
			});
		}
	}
}
