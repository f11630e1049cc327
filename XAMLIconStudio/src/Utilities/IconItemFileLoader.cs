/*
 * Loads icon XAML from disk. It unpacks a password-protected zip of bundled items into a
 * destination folder, encrypting .xaml entries with AES as it writes them. It reads files back as
 * text, decrypting those whose first byte is '[' with the same key and IV. The listing methods
 * walk the destination's subdirectories to build IconItem objects, either one per folder or every
 * .xaml whose name matches a wildcard filter. The two lazy listing methods first extract the
 * bundled archive when the default items folder is missing, so that work happens only once their
 * results are enumerated.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using log4net;
using XAMLIconStudio.Properties;
using XAMLIconStudio.ViewModel;

namespace XAMLIconStudio.Utilities
{
    static class IconItemFileLoader
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(IconItemFileLoader));

        #region CryptoStream keys
        /// <summary>
        /// Key and IV are the ASCII bytes of the configured constants. AES needs a 16, 24 or 32
        /// byte key and a 16 byte IV, or CreateEncryptor and CreateDecryptor throw.
        /// </summary>
        private static readonly byte[] KeyArray = Encoding.ASCII.GetBytes(Constants.SaltKey);
        private static readonly byte[] Iv = Encoding.ASCII.GetBytes(Constants.GlobalIV);
        private const string SafeTypeExtension = ".xaml";
        #endregion CryptoStream keys

        private const string DecryptionExtension = ".xxM0l";
        public static readonly string DefaultApplicationFilesDir = "DefaultApplicationItems";

        /// <summary>
        /// The trailing backslash form is what IsNotApplicationDirectory matches, so a path ending
        /// in the bare folder name does not count.
        /// </summary>
        public static readonly string DefaultApplicationFilesDirPath = DefaultApplicationFilesDir + @"\";

        public static readonly string CustomApplicationDir = "ApplicationFiles";
        private const string ZippedExtensionFileName = "ExtensionFiles.zip";

        public static void HandleExtensionsFromFile(string extensionFilePath, string destinationFilePath)
        {
            // Always extracts with the preshared password from Constants, writing entries relative
            // to the destination path.
            UnzipExtensionFiles(extensionFilePath, Constants.PreShared, destinationFilePath);
        }

        /// <summary>
        /// Returns null both for a missing file, logged here, and for any read or decryption
        /// failure, logged in ReadFile, so callers cannot tell the two apart.
        /// </summary>
        public static string LoadAndDecode(string absoluteDecodeFilePath)
        {
            if (!File.Exists(absoluteDecodeFilePath))
            {
                Log.ErrorFormat("The file at <{0}>, does not exist", absoluteDecodeFilePath);
                return null;
            }

            return ReadFile(absoluteDecodeFilePath);
        }

        public static IEnumerable<IconItem> GetIconItemFiles(string destinationFiles, bool huntSubDirectories)
        {
            // Delegates to the pattern overload with "*", which after normalisation matches every
            // .xaml name.
            return GetIconItemFiles(destinationFiles, "*");
        }

        /// <summary>
        /// Lazy iterator: the archive extraction and the directory checks run only when the caller
        /// first enumerates the result.
        /// </summary>
        internal static IEnumerable<IconItem> GetIconItemFiles(string destinationFiles)
        {
            SaveIfDefaultApplicationFilesDoesNotExist(destinationFiles);
            if (!Directory.Exists(destinationFiles))
            {
                Log.ErrorFormat("The files at the directory <{0}>, does not exist", destinationFiles);
                yield break;
            }

            // Subdirectories are searched recursively. The root is scanned only when it has none,
            // so files placed directly in the root are skipped once any subfolder exists.
            var directories = Directory.GetDirectories(destinationFiles, "*", SearchOption.AllDirectories);
            if (directories.Length == 0)
            {
                directories = new[] { destinationFiles };
            }

            foreach (var directory in directories)
            {
                var files = Directory.GetFiles(directory, "*.xaml");

                if (files.Length > 0)
                {
                    // Only the first .xaml in each folder becomes an item, in whatever order
                    // GetFiles returns, so a folder holding five icons yields one.
                    yield return new IconItem(files[0]);
                }
            }
        }
        /// <summary>
        /// Looks for SVGs only in the first directory found. If it has none, the input path is
        /// returned unchanged and nothing is converted, even when deeper folders hold SVGs.
        /// </summary>
        internal static string MutateSvgDirectory(string destinationFiles)
        {
            var directories = Directory.GetDirectories(destinationFiles, "*", SearchOption.AllDirectories);
            if (directories.Length == 0)
            {
                directories = new[] { destinationFiles };
            }

            var directory = directories[0];
            var files = Directory.GetFiles(directory, "*.svg");

            if (files.Length == 0)
            {
                return destinationFiles;
            }

            // Every SVG from every folder goes under destination\MutatedXAML\, and that path is
            // returned for the caller to list.
            var outputDirectory = string.Format(@"{0}\MutatedXAML\", destinationFiles);

            foreach (var d in directories)
            {
                var svgs = Directory.GetFiles(d, "*.svg");
                foreach (var svg in svgs)
                {
                    MutateFileToOutput(outputDirectory, destinationFiles, svg);
                }
            }
            return outputDirectory;
        }
        private static void MutateFileToOutput(string outputDirectory, string destinationFilesDirectory, string svgFile)
        {
            try
            {
                // Converts one SVG to WPF XAML with the Ab2d reader. Any failure is logged and
                // swallowed, so one bad file does not stop the rest of the loop.
                var reader = new Ab2d.ReaderSvg();
                var viewBox = reader.Read(svgFile);
                var xaml = reader.GetXaml();
                // The default presentation xmlns attribute is swapped for the literal token
                // ${nameSpace}.
                xaml = xaml.Replace("xmlns=\"http://schemas.microsoft.com/netfx/2007/xaml/presentation\"", "${nameSpace}");
                // Mirrors the source layout: the destination path is replaced by the output
                // directory in the file's path, then the extension becomes .xaml, and missing
                // folders are created before writing.
                var outPath = svgFile.Replace(destinationFilesDirectory, outputDirectory);
                outPath = Path.ChangeExtension(outPath, SafeTypeExtension);
                var dir = Path.GetDirectoryName(outPath);
                if (!Directory.Exists(dir))
                {
                    Directory.CreateDirectory(dir);
                }
                File.WriteAllText(outPath, xaml);
            }
            catch (Exception ex)
            {
                Log.Error("Can't convert svg's", ex);
            }
        }
        /// <summary>
        /// Lazy like the other listing method. It yields every nested subdirectory but never the
        /// root itself, and nothing when there are none.
        /// </summary>
        internal static IEnumerable<string> GetIconItemDirectories(string destinationFiles)
        {
            SaveIfDefaultApplicationFilesDoesNotExist(destinationFiles);
            if (!Directory.Exists(destinationFiles))
            {
                Log.ErrorFormat("The files at the directory <{0}>, does not exist", destinationFiles);
                yield break;
            }

            var directories = Directory.GetDirectories(destinationFiles, "*", SearchOption.AllDirectories);
            foreach (var d in directories)
            {
                yield return d;
            }
        }

        public static List<IconItem> GetIconItemFiles(string destinationFiles, string fileSearchPattern)
        {

            var iconItems = new List<IconItem>();
            if (!Directory.Exists(destinationFiles))
            {
                Log.ErrorFormat("The files at the directory <{0}>, does not exist", destinationFiles);
                return iconItems;
            }
            // Only top-level folders are taken here, but each is then searched with
            // AllDirectories. The root stands in when it has no folders.
            var directories = Directory.GetDirectories(destinationFiles, "*").ToList();
            if (directories.Count == 0)
            {
                directories.Add(destinationFiles);
            }
            // Strips characters not allowed in file names except '?'. On Windows '*' is among
            // them, so "ho*e" becomes "hoe" before the stars are added at both ends.
            var invalidFileChars = new string(Path.GetInvalidFileNameChars().Where(c => c != '?').ToArray());
            fileSearchPattern = Enumerable.Aggregate(invalidFileChars, fileSearchPattern,
                (current, c) => current.Replace(c.ToString(), string.Empty));

            if (string.IsNullOrEmpty(fileSearchPattern))
            {
                fileSearchPattern = @"*";
            }
            else
            {
                // Wraps the filter in stars so it acts as a contains-search, e.g. "home" becomes
                // "*home*".
                if (fileSearchPattern[0] != '*')
                {
                    fileSearchPattern = @"*" + fileSearchPattern;
                }
                if (fileSearchPattern[fileSearchPattern.Length - 1] != '*')
                {
                    fileSearchPattern += @"*";
                }
            }
            // Each '*' becomes any run of [\w\s] and each '?' becomes one \w, so "*ho?e*" turns
            // into "[\w\s]*ho\we[\w\s]*". The regex is not anchored and may match anywhere in the
            // name without its extension.
            var regex = fileSearchPattern.Replace("*", @"[\w\s]*").Replace("?", @"\w");
            foreach (var directory in directories)
            {
                var files = Directory.GetFiles(directory, fileSearchPattern, SearchOption.AllDirectories);
                // The .xaml suffix test is case-sensitive, while the regex on the bare name
                // ignores case.
                var filteredFiles =
                    files.Where(f => f.EndsWith(SafeTypeExtension) && Regex.IsMatch(Path.GetFileNameWithoutExtension(f), regex, RegexOptions.IgnoreCase)).ToList();
                iconItems.AddRange(filteredFiles.Select(filteredFile => new IconItem(filteredFile)));
            }

            return iconItems;
        }

        public static IconItem ParseIconItemFile(string absoluteSafeTypeFilePath)
        {
            return new IconItem(absoluteSafeTypeFilePath);
        }

        /// <summary>
        /// Extraction is skipped once destination\DefaultApplicationItems exists. While it is
        /// missing and ExtensionFiles.zip is present, each call extracts again and overwrites
        /// files.
        /// </summary>
        private static void SaveIfDefaultApplicationFilesDoesNotExist(string destinationFiles)
        {
            var defaultApplicationFilesDirPath = Path.Combine(destinationFiles, DefaultApplicationFilesDir);
            var extensionFilePath = Path.Combine(destinationFiles, ZippedExtensionFileName);
            if (Directory.Exists(defaultApplicationFilesDirPath)) return;
            if (File.Exists(extensionFilePath))
            {
                HandleExtensionsFromFile(extensionFilePath, destinationFiles);
            }
        }
        private static string GetExtractionPath(string destinationFilePath, string entryFileName)
        {
            // Resolves the entry against the full destination path, with the current directory
            // when none is given, and returns null when the result escapes it. For example, base
            // C:\data with entry ..\x.xaml resolves to C:\x.xaml, which does not start with
            // C:\data\, so the entry is rejected.
            var basePath = Path.GetFullPath(string.IsNullOrEmpty(destinationFilePath) ? "." : destinationFilePath);
            var fullPath = Path.GetFullPath(Path.Combine(basePath, entryFileName));
            var separator = Path.DirectorySeparatorChar.ToString();
            var baseWithSeparator = basePath.EndsWith(separator) ? basePath : basePath + separator;
            return fullPath.StartsWith(baseWithSeparator, StringComparison.OrdinalIgnoreCase) ? fullPath : null;
        }
        private static void CryptoStreamExtensionFiles(string destinationFilePath, string fileName, byte[] outPutBytes)
        {
            // Checks the entry path again, since this method resolves the path on its own.
            var absolutePath = GetExtractionPath(destinationFilePath, fileName);
            if (absolutePath == null)
            {
                Log.ErrorFormat("The archive entry <{0}> lies outside of <{1}> and is skipped", fileName, destinationFilePath);
                return;
            }

            using (var aesProvider = new AesCryptoServiceProvider())
            {
                using (var aesStream = new FileStream(absolutePath, FileMode.Create))
                using (var cryptoStream = new CryptoStream(aesStream, aesProvider.CreateEncryptor(KeyArray, Iv), CryptoStreamMode.Write))
                {
                    // FlushFinalBlock writes the last padded AES block, so the file holds the full
                    // ciphertext before the streams close.
                    cryptoStream.Write(outPutBytes, 0, outPutBytes.Length);
                    cryptoStream.FlushFinalBlock();
                }
            }
        }
        private static void UnzipExtensionFiles(string extensionFilePath, string extractPassword, string destinationFilePath)
        {
            using (var zipFile = new Ionic.Zip.ZipFile(extensionFilePath))
            {
                // A null password leaves the archive's password unset.
                if (extractPassword != null)
                {
                    zipFile.Password = extractPassword;
                }
                foreach (var entry in zipFile.Entries)
                {
                    // Directories and entries without an extension are skipped. Entries with other
                    // extensions still get their folder created but are not written.
                    if (entry.IsDirectory) continue;
                    try
                    {
                        var extension = Path.GetExtension(entry.FileName);
                        if (string.IsNullOrEmpty(extension)) continue;
                        var entryPath = GetExtractionPath(destinationFilePath, entry.FileName);
                        if (entryPath == null)
                        {
                            Log.ErrorFormat("The archive entry <{0}> lies outside of <{1}> and is skipped", entry.FileName, destinationFilePath);
                            continue;
                        }
                        Directory.CreateDirectory(Path.GetDirectoryName(entryPath));
                        // Both sides are lower-cased, so ".XAML" entries take the encrypted
                        // branch.
                        switch (extension.ToLower())
                        {
                            case SafeTypeExtension:
                                using (var byteStream = new MemoryStream())
                                {
                                    entry.Extract(byteStream);
                                    // .xaml entries are extracted into memory and stored
                                    // encrypted, while the other extension branch writes the raw
                                    // extracted bytes.
                                    CryptoStreamExtensionFiles(destinationFilePath, entry.FileName, byteStream.ToArray());
                                }
                                break;

                            // The extension is compared lower-cased, like the switch value.
                            case string lowered when lowered == DecryptionExtension.ToLower():
                                using (var byteStream = new MemoryStream())
                                {
                                    entry.Extract(byteStream);

                                    using (var outputStream = new FileStream(entryPath, FileMode.Create))
                                    {
                                        byteStream.WriteTo(outputStream);
                                    }
                                }
                                break;
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any failure in an entry ends the whole extraction and propagates to the
                        // caller. The using block still disposes the zip.
                        throw ex;
                    }
                }
            }
        }



        static string ReadFile(string absoluteDecodeFilePath)
        {

            try
            {
                var fileBytes = File.ReadAllBytes(absoluteDecodeFilePath);
                // A leading '[' selects the AES branch, and every other file is read as UTF-8
                // text. An empty file throws here, which is logged, and null is returned.
                var safeBoolean = fileBytes[0] == '[';
                if (safeBoolean)
                {
                    using (var aesProvider = new AesCryptoServiceProvider())
                    {
                        using (var outputStream = new MemoryStream())
                        {
                            // Decrypts by writing the ciphertext through a decrypting CryptoStream
                            // into memory. A wrong key or non-ciphertext input raises an exception
                            // that ends in the catch below.
                            using (var cryptoStream = new CryptoStream(outputStream, aesProvider.CreateDecryptor(KeyArray, Iv), CryptoStreamMode.Write))
                            {
                                cryptoStream.Write(fileBytes, 0, fileBytes.Length);
                                cryptoStream.FlushFinalBlock();
                                // The buffer is read after FlushFinalBlock, which strips the
                                // padding, and before the streams are disposed.
                                var result = Encoding.UTF8.GetString(outputStream.ToArray());
                                return result;
                            }
                        }
                    }
                }
                else
                {
                    var offset = 0;
                    // BOM header, skip offset when calling GetString()
                    if (fileBytes.Length > 3 && fileBytes[0] == 0xEF && fileBytes[1] == 0xBB && fileBytes[2] == 0xBF)
                    {
                        offset = 3;
                    }
                    var result = Encoding.UTF8.GetString(fileBytes, offset, fileBytes.Length - offset);
                    return result;
                }

            }
            catch (Exception ex)
            {
                Log.Error("", ex);
            }

            return null;
        }

        private static bool IsNotApplicationDirectory(string directoryPath)
        {
            // True only when the path ends with neither ApplicationFiles nor
            // DefaultApplicationItems followed by a backslash.
            return !directoryPath.EndsWith(CustomApplicationDir) && !directoryPath.EndsWith(DefaultApplicationFilesDirPath);
        }
    }
}
