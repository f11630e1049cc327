using System;
using System.IO;
using System.Linq;
using System.Text;
using Ionic.Zip;
using XAMLIconStudio.Properties;
using XAMLIconStudio.Utilities;
using Xunit;

namespace XAMLIconStudio.Tests
{
    public class IconItemFileLoaderTests : IDisposable
    {
        private const string IconXaml = "<Viewbox xmlns=\"http://schemas.microsoft.com/winfx/2006/xaml/presentation\"><Canvas Width=\"16\" Height=\"16\" /></Viewbox>";
        private readonly string root = Path.Combine(Path.GetTempPath(), "IconItemFileLoaderTests", Guid.NewGuid().ToString("N"));

        public IconItemFileLoaderTests()
        {
            Directory.CreateDirectory(root);
        }

        public void Dispose()
        {
            Directory.Delete(Path.GetDirectoryName(root), true);
        }

        [Fact]
        public void HandleExtensionsFromFile_StoresEntriesInTheirFolders()
        {
            string archive = CreateArchive(Path.Combine(root, "ExtensionFiles.zip"),
                "DefaultApplicationItems/Style/Theme/a.xaml", "DefaultApplicationItems/Style/Theme/b.xxM0l", "../outside.xxM0l", "readme.txt");
            string destination = Path.Combine(root, "store");
            Directory.CreateDirectory(destination);

            IconItemFileLoader.HandleExtensionsFromFile(archive, destination);

            string theme = Path.Combine(destination, "DefaultApplicationItems", "Style", "Theme");
            byte[] stored = File.ReadAllBytes(Path.Combine(theme, "a.xaml"));
            Assert.NotEqual(Encoding.UTF8.GetBytes(IconXaml), stored);
            Assert.Equal(0, stored.Length % 16);
            Assert.Equal(IconXaml, File.ReadAllText(Path.Combine(theme, "b.xxM0l")));
            Assert.False(File.Exists(Path.Combine(root, "outside.xxM0l")));
            Assert.False(File.Exists(Path.Combine(destination, "readme.txt")));
        }

        [Fact]
        public void GetIconItemDirectories_UnpacksTheArchiveFirst()
        {
            CreateArchive(Path.Combine(root, "ExtensionFiles.zip"), "DefaultApplicationItems/Style/Theme/a.xxM0l", "DefaultApplicationItems/Style/Other/b.xxM0l");

            var directories = IconItemFileLoader.GetIconItemDirectories(root).Select(d => d.Substring(root.Length + 1)).OrderBy(d => d).ToList();

            string style = Path.Combine("DefaultApplicationItems", "Style");
            Assert.Equal(new[] { "DefaultApplicationItems", style, Path.Combine(style, "Other"), Path.Combine(style, "Theme") }, directories);
        }

        [Fact]
        public void GetIconItemDirectories_MissingFolder_YieldsNothing()
        {
            Assert.Empty(IconItemFileLoader.GetIconItemDirectories(Path.Combine(root, "missing")));
        }

        [Fact]
        public void LoadAndDecode_ReadsUtf8TextWithOrWithoutBom()
        {
            string withBom = Path.Combine(root, "bom.xaml");
            string withoutBom = Path.Combine(root, "plain.xaml");
            File.WriteAllText(withBom, IconXaml + "ä", new UTF8Encoding(true));
            File.WriteAllText(withoutBom, IconXaml + "ä", new UTF8Encoding(false));

            Assert.Equal(IconXaml + "ä", IconItemFileLoader.LoadAndDecode(withBom));
            Assert.Equal(IconXaml + "ä", IconItemFileLoader.LoadAndDecode(withoutBom));
        }

        [Fact]
        public void LoadAndDecode_MissingOrEmptyFile_GivesNull()
        {
            string empty = Path.Combine(root, "empty.xaml");
            File.WriteAllBytes(empty, new byte[0]);

            Assert.Null(IconItemFileLoader.LoadAndDecode(Path.Combine(root, "missing.xaml")));
            Assert.Null(IconItemFileLoader.LoadAndDecode(empty));
        }

        /// <summary>
        /// Writes an archive, encrypted with the program's password, whose entries hold the icon
        /// XAML.
        /// </summary>
        private static string CreateArchive(string path, params string[] entries)
        {
            using (var zip = new ZipFile())
            {
                zip.Password = Constants.PreShared;
                foreach (var entry in entries)
                {
                    zip.AddEntry(entry, Encoding.UTF8.GetBytes(IconXaml));
                }
                zip.Save(path);
            }
            return path;
        }
    }
}
