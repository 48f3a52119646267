using System;

namespace ObvaVex
{
    /// <summary>
    /// Base of the entities that release resources: <see cref="Dispose"/> runs
    /// <see cref="OnDispose"/> once.
    /// </summary>
    public abstract class DisposableEntity : IDisposable
    {
        /// <summary>
        /// Lock object of the entity
        /// </summary>
        protected object SyncRoot { get; } = new object();

        /// <summary>
        /// Whether the entity has been disposed
        /// </summary>
        public bool IsDisposed { get; private set; }

        /// <summary>
        /// Releases the resources of the entity
        /// </summary>
        public void Dispose()
        {
            if (this.IsDisposed)
                return;
            this.IsDisposed = true;
            this.OnDispose();
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Called once when the entity is disposed
        /// </summary>
        protected virtual void OnDispose()
        {
        }
    }
}
