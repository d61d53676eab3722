/*
 * Uses xUnit to check how Transformer reads the keys from a list response and one named field from
 * a secret response, and how FileUtil.ReadFromFile handles a missing file and repeated names.
 */
using System.IO;
using Xunit;

namespace CertDaemon.Tests
{
    public class RuleTests
    {
        [Fact]
        public void ConvertResponseToList_ReadsKeysAndGivesEmptyOnUnreadableBody()
        {
            Assert.Equal(new[] { "geo1", "geo2" }, Transformer.ConvertResponseToList("{\"data\":{\"keys\":[\"geo1\",\"geo2\"]}}"));
            Assert.Empty(Transformer.ConvertResponseToList("{\"errors\":[]}"));
        }

        /// <summary>
        /// The three cases separate a field that is present, which gives its value, a secret
        /// without that field, which gives null, and an error body, which gives an empty string.
        /// </summary>
        [Theory]
        [InlineData("{\"data\":{\"data\":{\"geo1\":\"CERT\"}}}", "CERT")]
        [InlineData("{\"data\":{\"data\":{\"other\":\"CERT\"}}}", null)]
        [InlineData("{\"errors\":[]}", "")]
        public void ConvertResponseToValue_ReadsTheNamedField(string response, string expected)
        {
            Assert.Equal(expected, Transformer.ConvertResponseToValue(response, "geo1"));
        }

        [Fact]
        public void ReadFromFile_CreatesAMissingFileAndCollapsesDuplicates()
        {
            string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Assert.Empty(FileUtil.ReadFromFile(path));
            Assert.True(File.Exists(path));
            // geo1 appears twice, and the expected result keeps one copy in first-seen order.
            File.WriteAllLines(path, new[] { "geo1", "geo2", "geo1" });
            Assert.Equal(new[] { "geo1", "geo2" }, FileUtil.ReadFromFile(path));
            File.Delete(path);
        }
    }
}
