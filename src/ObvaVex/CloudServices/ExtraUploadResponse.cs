using Newtonsoft.Json;

namespace ObvaVex.CloudServices
{
    /// <summary>
    /// Answer of the content manager to <see cref="ContentManagerApi.ExtraUpload"/>
    /// </summary>
    public class ExtraUploadResponse
    {
        /// <summary>
        /// Where the file was stored; empty when the upload was refused
        /// </summary>
        [JsonProperty("success", PropertyName = "success")]
        public string Success { get; }

        [JsonConstructor]
        public ExtraUploadResponse(string success)
        {
            this.Success = success;
        }
    }
}
