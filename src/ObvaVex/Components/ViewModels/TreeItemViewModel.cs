/*
 * Base class for tree nodes. It holds the name, checked state and expanded state with change
 * notification. Children, checkability, selectability and the key are left for subclasses to
 * override. The parent passed in is fixed for the node's lifetime.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using ObvaVex.Components.Contracts;
using ObvaVex.Components.Entities;

namespace ObvaVex.Components.ViewModels
{
    public abstract class TreeItemViewModel : NotificableEntity, ITreeItem, IHierarchyElement
    {
        #region Attributes

        private bool isChecked;
        /// <summary>
        /// Nodes start expanded.
        /// </summary>
        private bool isExpanded = true;
        private string key;
        private string name;

        #endregion

        #region Properties

        public virtual IEnumerable Children
        {
            // No children by default; subclasses override this to return their own collection.
            get => null;
        }

        public virtual bool IsCheckable
        {
            get => false;
        }

        public bool IsChecked
        {
            get => isChecked;
            set => SetProperty(ref isChecked, value);
        }

        public bool IsExpanded
        {
            get => isExpanded;
            set => SetProperty(ref isExpanded, value);
        }

        public virtual string Key
        {
            // Builds a GUID on the first read and keeps it, so every read of the same node gives
            // the same key unless a subclass overrides this. For example, it returns the type
            // name, an underscore, then a GUID.
            get => key ?? (key = $"{GetType().Name}_{Guid.NewGuid().ToString()}");
        }

        public string Name
        {
            get => name;
            set
            {
                // OnNameChanged runs only when the value actually changes.
                if (SetProperty(ref name, value))
                    OnNameChanged();
            }
        }

        public IHierarchyElement ParentElement { get; }

        public virtual bool Selectable
        {
            get => true;
        }

        #endregion

        #region Constructors

        public TreeItemViewModel(string name, ITreeItem parent = null)
        {
            // Sets the field directly, so for the initial name OnNameChanged is not called and no
            // notification is raised.
            this.name = name;
            ParentElement = parent;
        }

        #endregion

        #region Helpers

        protected virtual void OnNameChanged()
        {
        }

        #endregion
    }
}
