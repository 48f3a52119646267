namespace ObvaVex.InternalErrors
{
    /// <summary>
    /// Extension methods of <see cref="Errs"/>
    /// </summary>
    public static class ErrsExtensions
    {
        /// <summary>
        /// Gets if the result is <see cref="Errs.Ok"/>
        /// </summary>
        public static bool IsOk(this Errs err)
        {
            return err == Errs.Ok;
        }

        /// <summary>
        /// Gets if the result is not <see cref="Errs.Ok"/>
        /// </summary>
        public static bool NotOk(this Errs err)
        {
            return err != Errs.Ok;
        }

        /// <summary>
        /// Gets the description of the result: its name
        /// </summary>
        public static string GetDescr(this Errs err)
        {
            return err.ToString();
        }
    }
}
