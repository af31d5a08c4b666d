/*
 * Data contract for one downloadable release file, binding the JSON keys name and
 * browser_download_url.
 */
using System.Runtime.Serialization;

namespace JalreVex
{
    [DataContract]
    public class Asset
    {
        [DataMember(Name = "name")]
        public string Name { get; set; }

        [DataMember(Name = "browser_download_url")]
        public string BrowserDownloadUrl { get; set; }
    }
}
