/*
 * Checks that the settings wrapper finds entities saved under the Setting definition by their
 * Category and Name values, and lists the settings of a category.
 */
using System.Linq;
using Dortenex.M.Sdk.Fluent.Wrappers;
using Xunit;

namespace Dortenex.M.Sdk.Fluent.Tests
{
    public class SettingTests
    {
        private readonly Fixture _given = new Fixture();

        private FluentSettings Settings => new FluentSettings(_given.Server, _given.Server, _given.Configuration);

        [Fact]
        public void SettingsAreFoundByCategoryAndName()
        {
            SaveSetting("Portal", "Theme", "dark");
            SaveSetting("Portal", "Language", "en-US");
            SaveSetting("Mail", "Sender", "noreply");

            Assert.Equal("dark", Settings.GetSetting("Portal", "Theme")["Value"]);
            // Only the Portal settings come back, in the order they were saved.
            Assert.Equal(new object[] { "Theme", "Language" }, Settings.GetSettingsForCategory("Portal").Select(s => s["Name"]));
        }

        [Fact]
        public void AMissingSettingIsNullAndAnUnknownCategoryIsEmpty()
        {
            SaveSetting("Portal", "Theme", "dark");

            // An unknown name in a known category gives null, while an unknown category gives an
            // empty list rather than null.
            Assert.Null(Settings.GetSetting("Portal", "Missing"));
            Assert.Empty(Settings.GetSettingsForCategory("Unknown"));
        }

        private void SaveSetting(string category, string name, string value)
        {
            // Settings are plain entities of the Setting definition, saved through the fixture
            // with their category, name and value as properties.
            _given.Save("Setting", ("Category", category), ("Name", name), ("Value", value));
        }
    }
}
