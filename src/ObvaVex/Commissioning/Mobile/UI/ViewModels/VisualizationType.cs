/*
 * Visualization modes, numbered implicitly from GRAPH as 0 to SHARE as 4.
 */
namespace ObvaVex.Commissioning.Mobile.UI.ViewModels
{
    public enum VisualizationType
    {
        GRAPH,
        EVENT,
        LIVE,
        AUTO_SEND,
        SHARE
    }
}
