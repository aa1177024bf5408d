/*
 * Builds a small folder tree, packs it with ZipClass.Zip, and checks that both unpackers restore
 * the top file and the file in the subfolder.
 */
using System.IO;
using Xunit;

namespace JsIn.Tests
{
    // The Zip library packs a folder and unpacks it again, subfolders included.
    public class ZipTests
    {
        readonly string folder = Path.Combine(Path.GetTempPath(), "jsin-zip");

        public ZipTests()
        {
            // Each test instance deletes and rebuilds the tree and the zip, so every test starts
            // from a fresh copy.
            if (Directory.Exists(folder)) Directory.Delete(folder, true);
            Directory.CreateDirectory(Path.Combine(folder, "source", "sub"));
            File.WriteAllText(Path.Combine(folder, "source", "top.txt"), "top");
            File.WriteAllText(Path.Combine(folder, "source", "sub", "a.txt"), "a");
            Zip.ZipClass.Zip(Path.Combine(folder, "source"), Path.Combine(folder, "source.zip"), "");
        }

        [Fact]
        public void ZipClassUnpacksWhatItPacked()
        {
            string output = Directory.CreateDirectory(Path.Combine(folder, "out")).FullName;
            // ZipClass.UnZip writes into an existing folder and returns the first entry's name,
            // which is compared here with entry 0 of the zip.
            string first = Zip.ZipClass.UnZip(Path.Combine(folder, "source.zip"), output);
            using (var package = new ICSharpCode.SharpZipLib.Zip.ZipFile(Path.Combine(folder, "source.zip")))
            {
                Assert.Equal(package[0].Name, first);
            }
            Assert.Equal("top", File.ReadAllText(Path.Combine(output, "top.txt")));
            Assert.Equal("a", File.ReadAllText(Path.Combine(output, "sub", "a.txt")));
        }

        [Fact]
        public void UnZipClassMakesTheSubfolders()
        {
            // out2 is not created beforehand, because UnZipClass.UnZip makes the target folder
            // itself.
            string output = Path.Combine(folder, "out2");
            Zip.UnZipClass.UnZip(Path.Combine(folder, "source.zip"), output);
            Assert.Equal("top", File.ReadAllText(Path.Combine(output, "top.txt")));
            Assert.Equal("a", File.ReadAllText(Path.Combine(output, "sub", "a.txt")));
        }
    }
}
