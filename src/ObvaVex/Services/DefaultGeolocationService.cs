/*
 * Reports an unknown position. The timeout overload turns milliseconds into a cancelling token and
 * routes through the virtual token overload, which subclasses override.
 */
namespace ObvaVex.Services
{
    using System.Threading;
    using System.Threading.Tasks;

    public class DefaultGeolocationService : IGeolocationService
    {
        public async Task<GeolocationPosition> TryGetPositionAsync(int timeout)
        {
            // The source is disposed only after the awaited lookup finishes.
            using (var cts = new CancellationTokenSource(timeout))
            {
                return await TryGetPositionAsync(cts.Token);
            }
        }

        public virtual async Task<GeolocationPosition> TryGetPositionAsync(CancellationToken? token)
        {
            return await Task.FromResult(GeolocationPosition.Unknown);
        }
    }
}
