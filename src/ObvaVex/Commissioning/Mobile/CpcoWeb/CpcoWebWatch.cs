/*
 * Stands in for the missing cpCO web server watch: one variable read and written by name through
 * the CpcoWebManager. The web server answers values as text, parsed as the pGDx watch does.
 */
using ObvaVex.Commissioning.Mobile.Http;
using ObvaVex.Commissioning.Mobile.Pgdx;
using ObvaVex.Targeting;

namespace ObvaVex.Commissioning.Mobile.CpcoWeb
{
    /// <summary>
    /// Watch of one cpCO web server variable
    /// </summary>
    public class CpcoWebWatch : PgdxWatch
    {
        public CpcoWebWatch(BaseHttpManager baseHttpManager, ParameterInfo parameterInfo)
            : base(baseHttpManager, parameterInfo)
        {
        }
    }
}
