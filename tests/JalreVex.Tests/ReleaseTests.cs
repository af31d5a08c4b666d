/*
 * Checks that a release JSON payload deserializes into Release with its downloadable files kept in
 * order. The test builds the JSON in memory, reads it with DataContractJsonSerializer, and asserts
 * the file count, both names and the second download URL.
 */
using System.IO;
using System.Runtime.Serialization.Json;
using System.Text;
using Xunit;

namespace JalreVex.Tests
{
    public class ReleaseTests
    {
        /// <summary>
        /// La respuesta de la API de Github se lee como en MainWindow.DeserializeJson
        /// </summary>
        [Fact]
        public void LeeLosAssetsDeLaUltimaRelease()
        {
            // Asset has no mapping for id, size or uploader, and the serializer skips such keys,
            // so the read still succeeds.
            string json = @"{""tag_name"": ""1.4.0"", ""assets"": [
                {""id"": 1, ""name"": ""rustdesk-1.4.0-aarch64.dmg"", ""size"": 10, ""uploader"": {""login"": ""x""},
                 ""browser_download_url"": ""https://github.com/rustdesk/rustdesk/releases/download/1.4.0/rustdesk-1.4.0-aarch64.dmg""},
                {""id"": 2, ""name"": ""rustdesk-1.4.0-x86_64.exe"", ""size"": 20,
                 ""browser_download_url"": ""https://github.com/rustdesk/rustdesk/releases/download/1.4.0/rustdesk-1.4.0-x86_64.exe""}]}";

            Release release;
            using (var ms = new MemoryStream(Encoding.UTF8.GetBytes(json)))
            {
                // The serializer is built for typeof(Release), so ReadObject returns that type and
                // the cast holds.
                release = (Release)new DataContractJsonSerializer(typeof(Release)).ReadObject(ms);
            }

            Assert.Equal(2, release.Assets.Length);
            Assert.Equal("rustdesk-1.4.0-aarch64.dmg", release.Assets[0].Name);
            Assert.Equal("rustdesk-1.4.0-x86_64.exe", release.Assets[1].Name);
            Assert.Equal("https://github.com/rustdesk/rustdesk/releases/download/1.4.0/rustdesk-1.4.0-x86_64.exe", release.Assets[1].BrowserDownloadUrl);
        }
    }
}
