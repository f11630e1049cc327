using System;
using System.IO;
using System.Linq;
using XAMLStudioControls.Enums;
using XAMLStudioControls.Items;
using Xunit;

namespace XAMLIconStudio.Tests
{
    public class FilterItemTests
    {
        private static readonly string FilterDirectory;

        /// <summary>
        /// Points the local application data at a folder of its own and seeds it with presets
        /// copied from the template beside the program, before FilterItem first reads it.
        /// </summary>
        static FilterItemTests()
        {
            string data = Path.Combine(Path.GetTempPath(), "FilterItemTests", Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", data);
            FilterDirectory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "XAMLStudioFilters");
            Directory.CreateDirectory(FilterDirectory);
            string template = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "XAMLIconStudio.xmlc");
            foreach (var name in new[] { "Default", "Mine" })
            {
                File.Copy(template, Path.Combine(FilterDirectory, name + ".xml"));
            }
        }

        [Fact]
        public void Filters_ListsThePresetsWithTheirStoredTypes()
        {
            FilterItem.Create(FilterType.System, "Default");
            FilterItem.Create(FilterType.User, "Mine");

            var filters = FilterItem.Filters;

            Assert.Equal(new[] { "Default", "Mine" }, filters.Select(f => f.Name).OrderBy(n => n));
            Assert.Equal(FilterType.System, filters.Single(f => f.Name == "Default").FilterType);
            Assert.Equal(FilterType.User, filters.Single(f => f.Name == "Mine").FilterType);
            Assert.Equal(FilterType.User, FilterItem.Create("Mine").FilterType);
        }

        [Fact]
        public void Remove_DeletesThePresetFile()
        {
            File.Copy(Path.Combine(FilterDirectory, "Mine.xml"), Path.Combine(FilterDirectory, "Gone.xml"));

            FilterItem.Create("Gone").Remove();

            Assert.False(File.Exists(Path.Combine(FilterDirectory, "Gone.xml")));
            Assert.ThrowsAny<IOException>(() => FilterItem.Create("Gone"));
        }
    }
}
