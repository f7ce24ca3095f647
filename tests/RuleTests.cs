/*
 * Checks pure conversion rules with fixed numbers: unit conversions through inches, building of
 * GFF filter strings and ICC parameters, and the adaptive black and white point taken from a
 * histogram. No engine or files are involved, so these tests need no TestFiles base.
 */
using System;
using System.Linq;
using De.Lantavo.Common.Model;
using De.Lantavo.GraphicsEngine;
using De.Lantavo.GraphicsEngine.Fca;
using De.Lantavo.GraphicsEngine.Fca.Data;
using De.Lantavo.Stubs;
using Xunit;

namespace De.Lantavo.Tests
{
    public class RuleTests
    {
        [Fact]
        public void PixelAndMillimeterConversionsGoThroughInches()
        {
            // 25.4 mm is one inch, so the result equals the 300 passed in.
            Assert.Equal(300, 25.4.FromMillimeterToDpi(300), 9);
            // The two axes use their own resolutions. Width 10 mm at 72 dpi is 28.35 pixels and
            // ends as 28, while height 50.8 mm is 2 inches, so 200 pixels at 100 dpi.
            var pixels = new LantavoMillimeterSize(10, 50.8).ToPixelSize(new LantavoResolution(72, 100));
            Assert.Equal(new long[] { 28, 200 }, new[] { pixels.Width, pixels.Height });
            // 72 pixels at 72 dpi and 100 pixels at 100 dpi are each 25.4 mm; 36 and 50 pixels are
            // half of that, 12.7 mm.
            var millimeters = new LantavoPixelRectangle(72, 100, 36, 50).ToMillimeterRectangle(new LantavoResolution(72, 100));
            Assert.Equal(new[] { 25.4, 25.4, 12.7, 12.7 }, new[] { millimeters.Left, millimeters.Top, millimeters.Width, millimeters.Height }.Select(x => Math.Round(x, 9)));
        }

        [Fact]
        public void GffStringAddsStampAndPresetOnlyForASetStampAndRasterIccWhenGiven()
        {
            var providers = new LantavoProvidersStandIn();
            providers.StampPresets["corner"] = "stampposition=corner";
            // A stamp with only a preset name, and no text or image, adds nothing, not even its
            // preset.
            var filter = new LantavoTilePreviewFilterContainer { StampSetting = new LantavoStampSetting { StampPresetName = "corner" } };
            Assert.Equal("scale=0.5;resolution=300x150;alignment=-0.5,0.25",
                LantavoGffCommandParameterPreviewTiles.CreateGffString(filter, 0.5, providers, new LantavoResolution(300, 150), new LantavoRelativeSize(-0.5, 0.25), ""));

            // With an image, the stamp image, then the preset, then the ICC text are appended in
            // that order. A one-value resolution gives 72x72.
            filter.StampSetting.ImagePath = "logo.png";
            Assert.Equal("scale=1;resolution=72x72;alignment=0,0;stampimage=logo.png;stampposition=corner;icc=a.icc;colorspace=Standard",
                LantavoGffCommandParameterPreviewTiles.CreateGffString(filter, 1, providers, new LantavoResolution(72), new LantavoRelativeSize(0, 0), "icc=a.icc;colorspace=Standard"));
        }

        [Fact]
        public void IccParameterIsEmptyWithoutProfileAndRichOnlyWhenBothFlagsHold()
        {
            var profiles = new LantavoColorProfileProviderStandIn("/profiles");
            // An empty profile name gives an empty parameter.
            Assert.Equal(string.Empty, LantavoGraphicsEngineParameterConverter.GetIccParameterForRaster(LantavoColorManagementColorSpace.Standard, "", true, true, profiles));
            // With both flags set, the profile is in the RichPaper subfolder; with the second flag
            // false, it sits directly under /profiles.
            Assert.Equal("icc=/profiles/RichPaper/paper.icc;colorspace=InoHDR",
                LantavoGraphicsEngineParameterConverter.GetIccParameterForRaster(LantavoColorManagementColorSpace.InoHDR, "paper.icc", true, true, profiles));
            Assert.Equal("icc=/profiles/paper.icc;colorspace=Standard",
                LantavoGraphicsEngineParameterConverter.GetIccParameterForRaster(LantavoColorManagementColorSpace.Standard, "paper.icc", true, false, profiles));
            // The PostScript form puts the source profile and color space first, and a null
            // profile makes it empty.
            Assert.Equal("sourceicc=srgb.icc;sourcecolorspace=Standard;destinationicc=/profiles/RichPaper/paper.icc;colorspace=InoHDR",
                LantavoGraphicsEngineParameterConverter.GetIccParameterForPostscript(LantavoColorManagementColorSpace.InoHDR, "paper.icc", true, true, "srgb.icc", LantavoColorManagementColorSpace.Standard, profiles));
            Assert.Equal(string.Empty, LantavoGraphicsEngineParameterConverter.GetIccParameterForPostscript(LantavoColorManagementColorSpace.InoHDR, null, true, true, "srgb.icc", LantavoColorManagementColorSpace.Standard, profiles));
        }

        [Fact]
        public void AdaptiveBlackWhitePointCutsAtMostHalfAPercentOnEachSide()
        {
            // There are 1000 pixels in all, so half a percent is 5 on each side.
            var histogram = new long[256];
            histogram[0] = 5;
            histogram[10] = 495;
            histogram[200] = 495;
            histogram[255] = 5;
            var setting = new LantavoQualitySetting { AdaptiveBlackWhitePoint = true };
            // Cutting the 5 at 0 and the 5 at 255 moves the points to the next filled levels, 10
            // and 200.
            LantavoFilterChainManager.ApplyAdaptiveBlackWhitePoint(histogram, setting, LantavoColorMode.Grayscale);
            Assert.Equal(new[] { 10, 200 }, new[] { setting.BlackPoint, setting.WhitePoint });

            // Six pixels at 0 are more than half a percent of 1001, so black stays 0. The 5 at 255
            // still fit, so white stays 200, and color mode follows the same rule.
            histogram[0] = 6;
            LantavoFilterChainManager.ApplyAdaptiveBlackWhitePoint(histogram, setting, LantavoColorMode.Color);
            Assert.Equal(new[] { 0, 200 }, new[] { setting.BlackPoint, setting.WhitePoint });

            var blackWhite = new LantavoQualitySetting { AdaptiveBlackWhitePoint = true, BlackPoint = 1, WhitePoint = 2 };
            // Black-and-white mode leaves the given points 1 and 2 untouched.
            LantavoFilterChainManager.ApplyAdaptiveBlackWhitePoint(histogram, blackWhite, LantavoColorMode.BlackWhite);
            Assert.Equal(new[] { 1, 2 }, new[] { blackWhite.BlackPoint, blackWhite.WhitePoint });
        }
    }
}
