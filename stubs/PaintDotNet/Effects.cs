// Stand-in for the host's effect API, not the host: only the members the plug-in and the example call.
using PaintDotNet.IndirectUI;
using PaintDotNet.PropertySystem;
using System;
using System.Drawing;
using System.Linq;

namespace PaintDotNet.Effects
{
    public enum EffectFlags
    {
        Configurable = 1
    }

    public sealed class EffectOptions
    {
        public EffectFlags Flags { get; set; }
    }

    public static class SubmenuNames
    {
        public const string Photo = "Photo";
    }

    /// <summary>
    /// This class is empty in this stub; the host's class carries the user's primary and secondary
    /// colours and the selection, which an effect may read.
    /// </summary>
    public sealed class EffectEnvironmentParameters
    {
    }

    public class PropertyBasedEffectConfigToken
    {
        private readonly PropertyCollection props;

        public PropertyBasedEffectConfigToken(PropertyCollection props) => this.props = props;

        public T GetProperty<T>(object propertyName) where T : Property => (T)props[propertyName];

        public void SetPropertyValue(object propertyName, object newValue) => props[propertyName].Value = newValue;
    }

    public abstract class PropertyBasedEffect : IDisposable
    {
        protected PropertyBasedEffect(string name, Image image, string subMenuName, EffectOptions options)
        {
            Name = name;
            Image = image;
            SubMenuName = subMenuName;
            Options = options;
        }

        public string Name { get; }
        public Image Image { get; }
        public string SubMenuName { get; }
        public EffectOptions Options { get; }
        public EffectEnvironmentParameters EnvironmentParameters { get; set; }
        protected RenderArgs DstArgs { get; private set; }
        protected RenderArgs SrcArgs { get; private set; }

        public PropertyCollection CreatePropertyCollection() => OnCreatePropertyCollection();

        protected abstract PropertyCollection OnCreatePropertyCollection();

        public ControlInfo CreateConfigUI(PropertyCollection props) => OnCreateConfigUI(props);

        protected virtual ControlInfo OnCreateConfigUI(PropertyCollection props) => CreateDefaultConfigUI(props);

        /// <summary>
        /// In this stub this returns a ControlInfo with no entries, so GetPropertyControlValue
        /// gives null for anything the plug-in does not set itself; the host's version builds a
        /// default control for each property.
        /// </summary>
        protected static ControlInfo CreateDefaultConfigUI(PropertyCollection props) => new ControlInfo();

        // The host builds the dialog window's properties and lets the effect fill them in.
        public PropertyCollection CreateWindowProperties()
        {
            ControlInfoPropertyNames[] names = { ControlInfoPropertyNames.WindowHelpContent, ControlInfoPropertyNames.WindowHelpContentType, ControlInfoPropertyNames.Description };
            PropertyCollection props = new PropertyCollection(names.Select(n => new Property(n, null)));
            OnCustomizeConfigUIWindowProperties(props);
            return props;
        }

        protected virtual void OnCustomizeConfigUIWindowProperties(PropertyCollection props)
        {
        }

        public void SetRenderInfo(PropertyBasedEffectConfigToken token, RenderArgs dstArgs, RenderArgs srcArgs)
        {
            DstArgs = dstArgs;
            SrcArgs = srcArgs;
            OnSetRenderInfo(token, dstArgs, srcArgs);
        }

        protected virtual void OnSetRenderInfo(PropertyBasedEffectConfigToken token, RenderArgs dstArgs, RenderArgs srcArgs)
        {
        }

        public void Render(Rectangle[] rois, int startIndex, int length) => OnRender(rois, startIndex, length);

        protected abstract void OnRender(Rectangle[] rois, int startIndex, int length);

        public void Dispose() => OnDispose(true);

        protected virtual void OnDispose(bool disposing)
        {
        }
    }

    public sealed class SharpenEffect : PropertyBasedEffect
    {
        private int amount;

        public SharpenEffect()
            : base("Sharpen", null, null, null)
        {
        }

        public enum PropertyNames
        {
            Amount
        }

        protected override PropertyCollection OnCreatePropertyCollection()
            => new PropertyCollection(new[] { new Int32Property(PropertyNames.Amount, 2, 1, 20) });

        protected override void OnSetRenderInfo(PropertyBasedEffectConfigToken token, RenderArgs dstArgs, RenderArgs srcArgs)
            => amount = token.GetProperty<Int32Property>(PropertyNames.Amount).Value;

        // Each of B, G, R becomes 2 * value - mean, the mean taken over the square of radius amount
        // around the pixel, clipped to the source; alpha is kept.
        protected override void OnRender(Rectangle[] rois, int startIndex, int length)
        {
            Surface src = SrcArgs.Surface;
            for (int i = startIndex; i < startIndex + length; ++i)
            {
                Rectangle rect = rois[i];
                for (int y = rect.Top; y < rect.Bottom; ++y)
                {
                    for (int x = rect.Left; x < rect.Right; ++x)
                    {
                        int b = 0, g = 0, r = 0, n = 0;
                        for (int v = Math.Max(0, y - amount); v <= Math.Min(src.Height - 1, y + amount); ++v)
                        {
                            for (int u = Math.Max(0, x - amount); u <= Math.Min(src.Width - 1, x + amount); ++u, ++n)
                            {
                                ColorBgra c = src[u, v];
                                b += c.B;
                                g += c.G;
                                r += c.R;
                            }
                        }
                        ColorBgra p = src[x, y];
                        DstArgs.Surface[x, y] = new ColorBgra { B = Sharpen(p.B, b, n), G = Sharpen(p.G, g, n), R = Sharpen(p.R, r, n), A = p.A };
                    }
                }
            }
        }

        private static byte Sharpen(byte value, int sum, int count) => (byte)Math.Max(0, Math.Min(255, 2 * value - sum / count));
    }
}
