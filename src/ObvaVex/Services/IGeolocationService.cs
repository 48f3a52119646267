/*
 * Declares asynchronous position lookup, bounded by a timeout or an optional cancellation token.
 */
using System.Threading;
using System.Threading.Tasks;

namespace ObvaVex.Services
{
    public interface IGeolocationService
    {
        Task<GeolocationPosition> TryGetPositionAsync(int timeout);

        Task<GeolocationPosition> TryGetPositionAsync(CancellationToken? token = null);
    }
}
