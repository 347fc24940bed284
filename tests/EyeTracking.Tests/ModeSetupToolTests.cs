/*
 * Checks that GetModeType turns every ModeType name back into its mode and gives None for any
 * other string.
 */
using System;
using Xunit;

namespace EyeTracking.Tests
{
    // The server sends modes by name; GetModeType turns them back into modes.
    public class ModeSetupToolTests
    {
        [Fact]
        public void EveryModeNameMapsBackToItsMode()
        {
            // Enum.GetValues includes None and any mode added later.
            foreach (ModeSetupTool.ModeType mode in Enum.GetValues(typeof(ModeSetupTool.ModeType)))
                Assert.Equal(mode, ModeSetupTool.GetModeType(mode.ToString()));
        }

        /// <summary>
        /// Strings that are not exact enum names, including a number, empty and null, must all give
        /// None.
        /// </summary>
        [Theory]
        [InlineData("assessment_horizontal")]
        [InlineData("Horizontal")]
        [InlineData("3")]
        [InlineData("")]
        [InlineData(null)]
        public void AnyOtherNameGivesNone(string name)
        {
            Assert.Equal(ModeSetupTool.ModeType.None, ModeSetupTool.GetModeType(name));
        }
    }
}
