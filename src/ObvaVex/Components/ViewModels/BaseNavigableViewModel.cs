/*
 * View model shown through the Navigator, which finds the view of the same name and binds the two
 * under BindId. Keyboard shortcuts registered with AddKeyboardAction run when the view passes the
 * matching key and modifiers to OnKeyboardInput.
 */
using System;
using System.Collections.Generic;

using ObvaVex.Components.Input;
using ObvaVex.Components.Services;

namespace ObvaVex.Components.ViewModels
{
    /// <summary>
    /// Represents a view model that is shown in its own view.
    /// </summary>
    public abstract class BaseNavigableViewModel : BaseServicesViewModel, INavigableViewModel, IKeyboardInputHandler
    {
        #region Attributes

        /// <summary>
        /// Actions keyed by key and modifiers; a later action for the same input replaces the
        /// earlier one.
        /// </summary>
        private readonly Dictionary<KeyboardInput, Action> keyboardActions = new Dictionary<KeyboardInput, Action>();

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the name of the view instance that this view model is bound to.
        /// </summary>
        public string BindId { get; set; }

        /// <summary>
        /// Gets or sets if this view model should be shown as a dialog.
        /// </summary>
        public bool IsModal { get; set; }

        #endregion

        #region Publics

        /// <summary>
        /// Appears the view bound to this view model.
        /// </summary>
        public virtual void Appear()
        {
            Navigator.Instance.Appear(this);
        }

        /// <summary>
        /// Disappears the view bound to this view model.
        /// </summary>
        public virtual void Disappear()
        {
            Navigator.Instance.Disappear(this);
        }

        /// <summary>
        /// Handles the keyboard input by running the action added for its key and modifiers.
        /// </summary>
        /// <param name="inputInfo">The keyboard input information.</param>
        /// <returns>True if an action was found and run, otherwise false.</returns>
        public virtual bool OnKeyboardInput(KeyboardInputInfo inputInfo)
        {
            if (!keyboardActions.TryGetValue(inputInfo, out var action))
                return false;

            action();
            return true;
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Adds an action to run when the given key is pressed without modifiers.
        /// </summary>
        protected void AddKeyboardAction(InputKey key, Action action)
        {
            AddKeyboardAction(key, ModifierKey.None, action);
        }

        /// <summary>
        /// Adds an action to run when the given key is pressed with the given modifiers.
        /// </summary>
        protected void AddKeyboardAction(InputKey key, ModifierKey modifiers, Action action)
        {
            keyboardActions[new KeyboardInput(key, modifiers)] = action;
        }

        #endregion
    }
}
