namespace ObvaVex.Commissioning.Mobile
{
    /// <summary>
    /// The device family an app is built for (<see cref="ApplicationConstants.FactoryType"/>).
    /// </summary>
    public enum ApplicationType
    {
        /// <summary>
        /// No particular family.
        /// </summary>
        None,

        /// <summary>
        /// Rextroller: a device that gives no Report Slave ID answer is taken for a HEOS.
        /// </summary>
        Rextroller
    }
}
