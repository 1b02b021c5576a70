/*
 * Carries a file's bytes together with its name and content type.
 */
using Newtonsoft.Json;

namespace CustomerApp.Model.ElectronicDocument
{
    public class ElectronicDocumentFile
    {
        /// <summary>
        /// Newtonsoft reads and writes a byte array as a base64 string.
        /// </summary>
        [JsonProperty("FileByte")]
        public byte[] FileByte { get; set; }
        [JsonProperty("FileName")]
        public string FileName { get; set; }
        [JsonProperty("ContentType")]
        public string ContentType { get; set; }
    }
}
