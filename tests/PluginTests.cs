/*
 * Checks the Sharpen Classic plug-in against the stub host with xUnit: the about-box info reached
 * through the PluginSupportInfo attribute, the menu name, icon size, submenu and flags, the Amount
 * property with its limits and dialog controls, the dialog window's help text, and rendering
 * limited to the chosen rectangles. Each test builds its own plug-in instance. The rendering test
 * follows the host's order: create the properties, set them through a token, call SetRenderInfo,
 * then call Render.
 */
using PaintDotNet;
using PaintDotNet.Effects;
using PaintDotNet.IndirectUI;
using PaintDotNet.PropertySystem;
using SharpenClassicEffect;
using System;
using System.Drawing;
using System.Reflection;
using Xunit;
using static SharpenClassicEffect.SharpenClassicEffectPlugin;

public class PluginTests
{
    [Fact]
    public void AboutBoxReadsTheInfoClassNamedByTheAttribute()
    {
        Type infoType = typeof(SharpenClassicEffectPlugin).GetCustomAttribute<PluginSupportInfoAttribute>().PluginSupportInfoType;
        IPluginSupportInfo info = (IPluginSupportInfo)Activator.CreateInstance(infoType);
        Assert.Equal("Sharpen Classic", info.DisplayName);
        Assert.Equal(new Version(1, 0, 0, 0), info.Version);
        Assert.Equal("Copyright ©2023 by Example Author", info.Author);
        Assert.Equal("Sharpen Classic v1.0", info.Copyright);
    }

    [Fact]
    public void MenuEntryHasNameIconSubmenuAndConfigurableFlag()
    {
        using SharpenClassicEffectPlugin effect = new SharpenClassicEffectPlugin();
        Assert.Equal("Sharpen Classic", effect.Name);
        Assert.Equal(new Size(16, 16), effect.Image.Size);
        Assert.Equal(SubmenuNames.Photo, effect.SubMenuName);
        Assert.Equal(EffectFlags.Configurable, effect.Options.Flags);
    }

    [Fact]
    public void DialogHasAmountControlAndWindowHelp()
    {
        using SharpenClassicEffectPlugin effect = new SharpenClassicEffectPlugin();
        PropertyCollection props = effect.CreatePropertyCollection();
        PropertyBasedEffectConfigToken token = new PropertyBasedEffectConfigToken(props);
        Assert.Equal(2, token.GetProperty<Int32Property>(PropertyNames.Amount1).Value);
        // The range is 1 to 20 inclusive, so 0 and 21 are the nearest values that must be refused.
        Assert.Throws<ArgumentOutOfRangeException>(() => token.SetPropertyValue(PropertyNames.Amount1, 0));
        Assert.Throws<ArgumentOutOfRangeException>(() => token.SetPropertyValue(PropertyNames.Amount1, 21));

        ControlInfo configUI = effect.CreateConfigUI(props);
        Assert.Equal("Sharpen Amount", configUI.GetPropertyControlValue(PropertyNames.Amount1, ControlInfoPropertyNames.DisplayName));
        Assert.Equal(false, configUI.GetPropertyControlValue(PropertyNames.Amount1, ControlInfoPropertyNames.ShowUpDownControl));

        PropertyCollection window = effect.CreateWindowProperties();
        Assert.Equal("Example Author's Sharpen Classic v1.0", window[ControlInfoPropertyNames.WindowHelpContent].Value);
        Assert.Equal(WindowHelpContentType.PlainText, window[ControlInfoPropertyNames.WindowHelpContentType].Value);
        Assert.StartsWith("Sharpen Classic v1.0\n", (string)window[ControlInfoPropertyNames.Description].Value);
    }

    [Fact]
    public void RenderSharpensOnlyTheRectanglesOfEachBatch()
    {
        // 12 x 4 pixels, dark left half and light right half; one rectangle a row.
        Surface src = new Surface(12, 4), dst = new Surface(12, 4);
        Rectangle[] rois = new Rectangle[4];
        for (int y = 0; y < 4; ++y)
        {
            rois[y] = new Rectangle(0, y, 12, 1);
            for (int x = 0; x < 12; ++x)
            {
                src[x, y] = Gray(x < 6 ? 60 : 180);
            }
        }
        // This is not in a using block, so the end of the test can dispose it twice by hand.
        SharpenClassicEffectPlugin effect = new SharpenClassicEffectPlugin();
        PropertyBasedEffectConfigToken token = new PropertyBasedEffectConfigToken(effect.CreatePropertyCollection());
        token.SetPropertyValue(PropertyNames.Amount1, 1);
        effect.SetRenderInfo(token, new RenderArgs(dst), new RenderArgs(src));

        // A zero length renders nothing. A fresh Surface holds default pixels with alpha 0, while
        // rendered pixels keep the source alpha of 255, so alpha tells untouched pixels apart.
        effect.Render(rois, 1, 0);
        Assert.Equal(0, dst[0, 1].A);
        // Only rectangles 1 and 2 are rendered, that is rows 1 and 2; rows 0 and 3 must stay
        // untouched.
        effect.Render(rois, 1, 2);
        Assert.Equal(0, dst[0, 0].A);
        Assert.Equal(0, dst[0, 3].A);
        for (int y = 1; y < 3; ++y)
        {
            // Amount 1 averages 3 columns: 2 * 60 - 100 beside the edge, 2 * 180 - 140 across it.
            Assert.Equal(Gray(60), dst[0, y]);
            Assert.Equal(Gray(20), dst[5, y]);
            Assert.Equal(Gray(220), dst[6, y]);
            Assert.Equal(Gray(180), dst[11, y]);
        }

        // A second Dispose must not throw.
        effect.Dispose();
        effect.Dispose();
    }

    private static ColorBgra Gray(int v) => new ColorBgra { B = (byte)v, G = (byte)v, R = (byte)v, A = 255 };
}
