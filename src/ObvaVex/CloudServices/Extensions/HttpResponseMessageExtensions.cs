using ObvaVex.Components.Services;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace ObvaVex.CloudServices.Extensions
{
    /// <summary>
    /// Extensions of the responses of the cloud services
    /// </summary>
    public static class HttpResponseMessageExtensions
    {
        private const int BufferSize = 81920;

        /// <summary>
        /// Copies the content of the response to a stream, showing the progress in the operation
        /// </summary>
        /// <param name="response">Response, read with its headers only</param>
        /// <param name="destination">Stream to write the content to</param>
        /// <param name="operation">Operation that shows the bytes received out of the Content-Length, or null</param>
        public static async Task DownloadAsync(this HttpResponseMessage response, Stream destination, LoadingOperation operation)
        {
            long? total = response.Content.Headers.ContentLength;
            long received = 0;
            var buffer = new byte[BufferSize];

            using (var source = await response.Content.ReadAsStreamAsync())
            {
                int read;
                while ((read = await source.ReadAsync(buffer, 0, buffer.Length)) > 0)
                {
                    await destination.WriteAsync(buffer, 0, read);
                    received += read;
                    if (total > 0)
                    {
                        operation?.UpdateProgress(received, total.Value);
                    }
                }
            }
        }
    }
}
