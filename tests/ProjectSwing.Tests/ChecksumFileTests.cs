/*
 * Writes text through ChecksumFile to a random temp path and reads it back with a newline
 * appended. It then replaces every 5 in the raw file and expects ReadAllText to throw
 * ChecksumFailedException.
 */
using System.IO;
using Beldaria.Files;
using Xunit;

namespace ProjectSwing.Tests
{
    public class ChecksumFileTests
    {
        [Fact]
        public void WrittenFileReadsBackAndAChangedByteFailsTheChecksum()
        {
            var path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            var file = new ChecksumFile(path, "secret");
            file.WriteAllText("{\"coins\":5}");
            Assert.Equal("{\"coins\":5}\n", file.ReadAllText());

            File.WriteAllText(path, File.ReadAllText(path).Replace("5", "6"));
            Assert.Throws<ChecksumFailedException>(() => file.ReadAllText());
        }
    }
}
