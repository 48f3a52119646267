/*
 * Sends a GET request for a URL or file path using a new HttpClient and returns the response with
 * its content fully buffered. Any exception while sending is turned into an empty response with
 * status Conflict, so callers check the status instead of catching.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace ObvaVex.Commissioning.Mobile.Utils
{
    public static class UtilityApi
    {
        /// <summary>
        /// Downloads a file as a <see cref="HttpResponseMessage"/> from a given path (file:// or of an URL).
        /// </summary>
        /// <param name="path">The path to the file.</param>       
        /// <returns>The HttpResponseMessage.</returns>
        public async static Task<HttpResponseMessage> DownloadFile( string path )
        {
            using ( HttpClient client = new HttpClient() )
            using ( HttpRequestMessage httpRequest = new HttpRequestMessage() )
            {
                httpRequest.Method = new HttpMethod( "GET" );
                // new Uri runs outside the try, so a malformed or relative path throws to the caller
                // instead of producing Conflict.
                httpRequest.RequestUri = new Uri( path );

                try
                {
                    return await client.SendAsync( httpRequest, HttpCompletionOption.ResponseContentRead );
                }
                catch
                {
                    return new HttpResponseMessage( HttpStatusCode.Conflict );
                }
            }
        }
    }
}
