// Example host: does the host's part for the Sharpen Classic plug-in and no more.
using PaintDotNet;
using PaintDotNet.Effects;
using PaintDotNet.IndirectUI;
using PaintDotNet.PropertySystem;
using SharpenClassicEffect;
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Reflection;

internal static class Program
{
    private static int Main(string[] args)
    {
        using SharpenClassicEffectPlugin effect = new SharpenClassicEffectPlugin();
        // GetCustomAttribute gives null when the class has no PluginSupportInfoAttribute, so the
        // chained PluginSupportInfoType would throw. The named type needs a public parameterless
        // constructor for Activator.CreateInstance, and it must implement IPluginSupportInfo for
        // the cast.
        Type infoType = typeof(SharpenClassicEffectPlugin).GetCustomAttribute<PluginSupportInfoAttribute>().PluginSupportInfoType;
        IPluginSupportInfo info = (IPluginSupportInfo)Activator.CreateInstance(infoType);
        Console.WriteLine($"About: {info.DisplayName} {info.Version}, author: {info.Author}, copyright: {info.Copyright}, website: {info.WebsiteUri}");
        Console.WriteLine($"Menu: {effect.Name} in {effect.SubMenuName}, icon {effect.Image.Width}x{effect.Image.Height}, flags: {effect.Options.Flags}");

        PropertyCollection props = effect.CreatePropertyCollection();
        ControlInfo configUI = effect.CreateConfigUI(props);
        // The foreach casts each property to Int32Property, so this loop expects only integer
        // properties. A control value the plug-in never set comes back as null, and the up/down
        // flag then prints as true.
        foreach (Int32Property p in props)
        {
            Console.WriteLine($"Property {p.Name} = {p.Value} (range {p.MinValue} to {p.MaxValue}), display name: {configUI.GetPropertyControlValue(p.Name, ControlInfoPropertyNames.DisplayName)}, up/down shown: {configUI.GetPropertyControlValue(p.Name, ControlInfoPropertyNames.ShowUpDownControl) ?? true}");
        }
        foreach (Property p in effect.CreateWindowProperties())
        {
            Console.WriteLine($"Window {p.Name}: {p.Value}");
        }
        // Metadata, properties and window text are printed before the arguments are checked, so a
        // run with no arguments still lists them.
        if (args.Length < 2)
        {
            Console.WriteLine("Usage: SharpenHost.exe IN.png OUT.png [AMOUNT]");
            return 0;
        }

        // The token wraps the same collection as props, so the amount set below is what
        // SetRenderInfo later reads.
        PropertyBasedEffectConfigToken token = new PropertyBasedEffectConfigToken(props);
        try
        {
            if (args.Length > 2)
            {
                // A value outside the property's range makes Int32Property.Validate throw
                // ArgumentOutOfRangeException, which is reported below with exit code 1.
                token.SetPropertyValue(SharpenClassicEffectPlugin.PropertyNames.Amount1, int.Parse(args[2]));
            }
        }
        catch (ArgumentOutOfRangeException e)
        {
            Console.Error.WriteLine(e.Message);
            return 1;
        }

        using Bitmap image = new Bitmap(args[0]);
        Surface src = new Surface(image.Width, image.Height), dst = new Surface(image.Width, image.Height);
        // Pixel i sits at column i % width and row i / width; for a width of 10, i = 23 gives (3,
        // 2).
        for (int i = 0; i < image.Width * image.Height; ++i)
        {
            Color c = image.GetPixel(i % image.Width, i / image.Width);
            src[i % image.Width, i / image.Width] = new ColorBgra { B = c.B, G = c.G, R = c.R, A = c.A };
        }
        effect.EnvironmentParameters = new EffectEnvironmentParameters();
        // This must run before Render. It stores the destination and source surfaces that OnRender
        // reads, and it hands over the token so the effect picks up its settings.
        effect.SetRenderInfo(token, new RenderArgs(dst), new RenderArgs(src));
        // The image is split into bands of 8 rows, handed out in batches of 3 bands.
        Rectangle[] rois = Enumerable.Range(0, (image.Height + 7) / 8).Select(b => new Rectangle(0, 8 * b, image.Width, Math.Min(8, image.Height - 8 * b))).ToArray();
        // For a height of 50 there are 7 bands, the last of 2 rows (50 - 48); batches start at 0,
        // 3 and 6 with lengths 3, 3 and 1.
        for (int start = 0; start < rois.Length; start += 3)
        {
            effect.Render(rois, start, Math.Min(3, rois.Length - start));
        }
        using Bitmap output = new Bitmap(image.Width, image.Height);
        for (int i = 0; i < image.Width * image.Height; ++i)
        {
            ColorBgra c = dst[i % image.Width, i / image.Width];
            output.SetPixel(i % image.Width, i / image.Width, Color.FromArgb(c.A, c.R, c.G, c.B));
        }
        output.Save(args[1], ImageFormat.Png);
        return 0;
    }
}
