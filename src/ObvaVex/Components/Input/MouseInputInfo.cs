/*
 * Pairs a mouse key with the object it acted on. Both values are set only by the constructor.
 */
namespace ObvaVex.Components.Input
{
    public class MouseInputInfo
    {
        #region Properties

        /// <summary>
        /// Gets or sets the key.
        /// </summary>
        public MouseKey Key { get; private set; }

        /// <summary>
        /// Gets or sets the target.
        /// </summary>
        /// <value>The target.</value>
        public object Target { get; private set; }

        #endregion

        #region Construction

        public MouseInputInfo(MouseKey key, object target)
        {
            this.Key = key;
            this.Target = target;
        }

        #endregion
    }
}
