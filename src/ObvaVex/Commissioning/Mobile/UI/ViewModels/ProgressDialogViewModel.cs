/*
 * Presents a LoadingOperation as dialog text and progress values, each derived from the current
 * Operation on read. Update swaps in a new operation and raises notifications for all derived
 * properties on a background task. While one such pass runs, further calls only remember the
 * newest operation, which is applied when the pass ends, so rapid reports collapse into at most
 * one pending refresh.
 */
using ObvaVex.Components.Entities;
using ObvaVex.Components.Services;
using System;
using System.Threading.Tasks;

namespace ObvaVex.Commissioning.Mobile.UI.ViewModels
{
    public class ProgressDialogViewModel : NotificableEntity
    {
        private LoadingOperation operation;

        public LoadingOperation Operation
        {
            get => operation;
            set => SetProperty(ref operation, value);
        }

        /// <summary>
        /// Title shows only when a message exists; otherwise the title text moves into Description.
        /// With Title "Export" and Message "Step 2", Title is "Export" and Description "Step 2";
        /// with no Message, Title is empty and Description is "Export".
        /// </summary>
        public string Title => !string.IsNullOrWhiteSpace(Operation?.Message) ? Operation?.Title ?? string.Empty : string.Empty;
        public bool HasTitle => !string.IsNullOrWhiteSpace(Title);

        public string Description => Operation?.Message ?? Operation?.Title ?? string.Empty;
        public bool HasDescription => !string.IsNullOrWhiteSpace(Description);

        public string ProgressText => Operation?.FormattedProgress ?? string.Empty;
        public bool HasProgressText => !string.IsNullOrWhiteSpace(Operation?.FormattedProgress);

        private double progress;

        public double Progress
        {
            get
            {
                // With no operation or an indeterminate one, the value last given to the setter is
                // returned; otherwise the operation's Progress divided by its Total.
                return (Operation?.Indeterminate ?? true) ? progress : (Operation?.Progress ?? 0) / (Operation?.Total ?? 1);
            }
            set => SetProperty(ref progress, value);
        }

        public string PercentageText => $"{(int)((Operation?.Progress ?? 0) / (Operation?.Total ?? 1) * 100)}%";
        public bool HasPercentageText => !Indeterminate;

        public bool Indeterminate => Operation?.Indeterminate ?? true;

        /// <summary>
        /// needRefresh and lastOperation record a call that arrived while a pass was running, and
        /// canUpdate is false during a pass; all three are read and written only under updateLock.
        /// </summary>
        bool needRefresh = false;
        LoadingOperation lastOperation;
        bool canUpdate = true;
        readonly object updateLock = new object();

        public ProgressDialogViewModel(LoadingOperation operaion)
        {
            Operation = operaion;
        }

        public void Update(LoadingOperation operation)
        {
            lock (updateLock)
            {
                if (!canUpdate)
                {
                    lastOperation = operation;
                    needRefresh = true;
                    return;
                }
                canUpdate = false;
            }
            Task.Run(() => {
                try
                {
                    Operation = operation;
                    OnPropertyChanged(nameof(Title));
                    OnPropertyChanged(nameof(HasTitle));

                    OnPropertyChanged(nameof(Description));
                    OnPropertyChanged(nameof(HasDescription));

                    OnPropertyChanged(nameof(ProgressText));
                    OnPropertyChanged(nameof(HasProgressText));

                    OnPropertyChanged(nameof(Progress));
                    OnPropertyChanged(nameof(PercentageText));
                    OnPropertyChanged(nameof(HasPercentageText));
                    OnPropertyChanged(nameof(Indeterminate));
                }
                finally
                {
                    lock (updateLock)
                    {
                        canUpdate = true;
                        if (needRefresh)
                        {
                            needRefresh = false;
                            // Monitor locks are re-entrant, so this nested Update can take
                            // updateLock again; it starts a new pass with only the latest pending
                            // operation.
                            Update(lastOperation);
                        }
                    }
                }
            });
        }
    }
}
