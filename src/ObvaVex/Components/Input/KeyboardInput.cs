/*
 * Describes a keyboard input as a key plus modifier flags. Equality and hashing use only those two
 * values, so inputs can serve as dictionary keys or be compared against shortcuts. ToString builds
 * a label from the modifier names and KeyText or the key name. KeyboardInputInfo adds the target
 * and context the input came with, and these take no part in equality.
 */
using System;
using System.Text;

// ReSharper disable InconsistentNaming

namespace ObvaVex.Components.Input
{
    public class KeyboardInput : IEquatable<KeyboardInput>
    {
        #region Public properties

        /// <summary>
        /// Determines if the input key is a letter or a digit.
        /// </summary>
        public bool IsDigitOrLetter
        {
            // The range checks need InputKey to declare D0 through Z and NumPad0 through NumPad9
            // as unbroken runs. Modifiers are ignored here, so Control+A counts as true.
            get
            {
                // Check alphanumeric keys
                if ((Key >= InputKey.D0 && Key <= InputKey.Z) ||
                    (Key >= InputKey.NumPad0 && Key <= InputKey.NumPad9))
                    return true;

                // Check control keys
                if (this.Key == InputKey.Back || this.Key == InputKey.Space || 
                    this.Key == InputKey.Cancel || this.Key == InputKey.Delete)
                    return true;

                // Shift + Minus
                if (this.Modifiers == ModifierKey.Shift && this.Key == InputKey.OemMinus)
                    return true;

                // Shift+OemMinus needs Modifiers to equal Shift exactly, so Control+Shift+OemMinus
                // falls through to false.
                return false;
            }
        }

        /// <summary>
        /// Gets the key.
        /// </summary>
        /// <value>The key.</value>
        public InputKey Key { get; private set; }

        /// <summary>
        /// The key label.
        /// </summary>
        public string KeyText { get; set; }

        /// <summary>
        /// Gets the modifiers.
        /// </summary>
        /// <value>The modifiers.</value>
        public ModifierKey Modifiers { get; private set; }

        #endregion

        #region Construction

        /// <summary>
        /// Default constructor.
        /// </summary>
        /// <param name="key">The <see cref="Key"/> property value.</param>
        /// <param name="modifiers">The <see cref="Modifiers"/> property value.</param>
        public KeyboardInput(InputKey key, ModifierKey modifiers = ModifierKey.None)
        {
            // KeyText starts null, which makes ToString fall back to the key's enum name.
            this.Key = key;
            this.Modifiers = modifiers;
        }

        #endregion

        #region Public methods

        public override bool Equals(object obj)
        {
            // A KeyboardInputInfo equals a plain KeyboardInput with the same key and modifiers,
            // because Target and Context are not compared.
            if (!(obj is KeyboardInput input))
                return false;

            return this.Equals(input);
        }

        public bool Equals(KeyboardInput other)
        {
            return other != null && this.Key == other.Key && this.Modifiers == other.Modifiers;
        }

        public override int GetHashCode()
        {
            // XOR of the two hashes: inputs that are equal always hash alike, as dictionary keys
            // require.
            return this.Key.GetHashCode() ^ this.Modifiers.GetHashCode();
        }

        #region Overrides of Object

        /// <summary>
        /// Returns a string that represents the current object.
        /// </summary>
        /// <returns>A string that represents the current object.</returns>
        public override string ToString()
        {
            var sb = new StringBuilder();
            // Modifiers are always written in the order Alt, Control, Shift, Windows, each
            // followed by '+'. For example, Control|Shift with no KeyText gives "Control+Shift+"
            // followed by the key name.
            if (this.Modifiers.HasFlag(ModifierKey.Alt))
                sb.Append(ModifierKey.Alt).Append('+');

            if (this.Modifiers.HasFlag(ModifierKey.Control))
                sb.Append(ModifierKey.Control).Append('+');

            if (this.Modifiers.HasFlag(ModifierKey.Shift))
                sb.Append(ModifierKey.Shift).Append('+');

            if (this.Modifiers.HasFlag(ModifierKey.Windows))
                sb.Append(ModifierKey.Windows).Append('+');

            // With InputKey.None the label ends in '+', such as "Alt+". With no modifiers either,
            // it is empty.
            if (this.Key != InputKey.None)
                sb.Append(this.KeyText ?? this.Key.ToString());

            return sb.ToString();
        }

        #endregion

        #endregion
    }

    public sealed class KeyboardInputInfo : KeyboardInput
    {
        #region Properties

        /// <summary>
        /// Gets the context.
        /// </summary>
        /// <value>The context.</value>
        public object Context { get; private set; }

        /// <summary>
        /// Gets the target.
        /// </summary>
        /// <value>The target.</value>
        public object Target { get; private set; }

        #endregion

        #region Construction

        /// <summary>
        /// Target and Context are stored as given, null included, and cannot change afterwards.
        /// </summary>
        public KeyboardInputInfo(InputKey key, ModifierKey modifiers, object target, object context)
            : base(key, modifiers)
        {
            this.Target = target;
            this.Context = context;
        }

        #endregion
    }
}
