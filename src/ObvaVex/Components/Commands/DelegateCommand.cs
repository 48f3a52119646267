using GalaSoft.MvvmLight.Command;
using System;

namespace ObvaVex.Components.Commands
{
    /// <summary>
    /// Symbol that can be executed and is customisable through delegate definitions.
    /// </summary>
    public class DelegateCommand : RelayCommand
    {
        /// <summary>
        /// Gets the empty <see cref="DelegateCommand" />.
        /// </summary>
        /// <value>The empty <see cref="DelegateCommand" />.</value>
        public static DelegateCommand Empty => empty;

        /// <summary>
        /// Initializes a new instance of the <see cref="DelegateCommand" /> class.
        /// </summary>
        /// <param name="execute">The execute.</param>
        /// <param name="canExecute">The can execute.</param>
        public DelegateCommand(Action execute, Func<bool> canExecute = null)
            : base(execute, canExecute)
        {
        }

        /// <summary>
        /// <see cref="static"/> empty <see cref="DelegateCommand" />.
        /// </summary>
        private static readonly DelegateCommand empty = new DelegateCommand(() => { }, () => false);
    }

    /// <summary>
    /// Symbol that can be executed and is customisable through delegate definitions.
    /// </summary>
    /// <typeparam name="T">Type of command execution parameter.</typeparam>
    public class DelegateCommand<T> : RelayCommand<T>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DelegateCommand{T}" /> class.
        /// </summary>
        /// <param name="execute">The execute.</param>
        /// <param name="canExecute">The can execute.</param>
        public DelegateCommand(Action<T> execute, Func<T, bool> canExecute = null)
            : base(execute, canExecute)
        {
        }
    }
}
