using PaintDotNet;
using PaintDotNet.Effects;
using PaintDotNet.IndirectUI;
using PaintDotNet.PropertySystem;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;

namespace SharpenClassicEffect
{
    /// <summary>
    /// The PluginSupportInfo class is required to supply version controlling data to
    /// Paint.NET, specifically the downloading of plugin updates and the "About" box.
    /// It is also required to specify the plugin author, display name, and website.
    /// Note that this class is NOT related to plugin loading in any way.
    /// </summary>
    public class PluginSupportInfo : IPluginSupportInfo
    {
        public string Author
        {
            get
            {
                return GetType().Assembly.GetCustomAttribute<AssemblyCopyrightAttribute>().Copyright;
            }
        }

        public string Copyright
        {
            get
            {
                return GetType().Assembly.GetCustomAttribute<AssemblyDescriptionAttribute>().Description;
            }
        }

        public string DisplayName
        {
            get
            {
                return GetType().Assembly.GetCustomAttribute<AssemblyProductAttribute>().Product;
            }
        }

        public Version Version
        {
            get
            {
                return GetType().Assembly.GetName().Version;
            }
        }

        public Uri WebsiteUri
        {
            get
            {
                return new Uri("https://plugins.example/pdn");
            }
        }

    }

    /// <summary>
    /// Paint.NET supports a variety of different types of special effect plugins. The
    /// most common of these are automatically discovered classes that extend
    /// PaintDotNet.Effects.Effect. The recommended base class to extend is 
    /// PaintDotNet.Effects.PropertyBasedEffect.
    /// </summary>
    // This line is what associates the effect (which you can name anything you want)
    // with a specified type of info class. This is the entry point for Paint.NET.
    [PluginSupportInfo(typeof(PluginSupportInfo), DisplayName = "Sharpen Classic")]
    public class SharpenClassicEffectPlugin : PropertyBasedEffect
    {
        /// <summary>
        /// This is the internal name of the effect.
        /// </summary>
        public static string StaticName
        {
            get
            {
                return "Sharpen Classic";
            }
        }

        /// <summary>
        /// The effect's icon, loaded from the embedded resource "SharpenClassic.png".
        /// </summary>
        public static Image StaticIcon
        {
            get
            {
                // A new bitmap is loaded from the embedded resource on every access; the resource
                // name must match the embedded file name.
                return new Bitmap(typeof(SharpenClassicEffectPlugin), "SharpenClassic.png");
            }
        }

        /// <summary>
        /// The submenu where the effect lives. Suggested values are contained in
        /// PaintDotNet.Effects.SubmenuNames.
        /// </summary>
        public static string SubmenuName
        {
            get
            {
                return SubmenuNames.Photo;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SharpenClassicEffectPlugin"/> class.
        /// This is the constructor for your plugin object that will give Paint.NET the
        /// various pieces of information about your effect that it needs.
        /// </summary>
        public SharpenClassicEffectPlugin()
            : base(StaticName, StaticIcon, SubmenuName, new EffectOptions { Flags = EffectFlags.Configurable })
        {
        }

        /// <summary>
        /// Creates the property items that can be configured by the user.
        /// </summary>
        protected override PropertyCollection OnCreatePropertyCollection()
        {
            List<Property> props = new List<Property>
            {
                new Int32Property(PropertyNames.Amount1, 2, 1, 20)
            };
            return new PropertyCollection(props);
        }

        /// <summary>
        /// This configures the controls shown for the properties.
        /// </summary>
        protected override ControlInfo OnCreateConfigUI(PropertyCollection props)
        {
            ControlInfo configUI = CreateDefaultConfigUI(props);
            configUI.SetPropertyControlValue(PropertyNames.Amount1, ControlInfoPropertyNames.DisplayName, "Sharpen Amount");
            // The up/down control is hidden, so the value is set with the slider only.
            configUI.SetPropertyControlValue(PropertyNames.Amount1, ControlInfoPropertyNames.ShowUpDownControl, false);
            return configUI;
        }

        protected override void OnCustomizeConfigUIWindowProperties(PropertyCollection props)
        {
            // Add help button to effect UI
            props[ControlInfoPropertyNames.WindowHelpContent].Value = "Example Author's Sharpen Classic v1.0";
            props[ControlInfoPropertyNames.WindowHelpContentType].Value = WindowHelpContentType.PlainText;
            props[ControlInfoPropertyNames.Description].Value = "Sharpen Classic v1.0\n" +
                    "UI Copyright ©2023 by Example Author\n" +
                    "Sharpen algorithm Copyright ©2013 by Sample Developer\n" +
                    "All rights reserved.";

            // The base call comes last so its own window settings are applied after the help and
            // description values set here.
            base.OnCustomizeConfigUIWindowProperties(props);
        }

        /// <summary>
        /// Reads the user's settings and prepares the inner sharpen effect for rendering.
        /// </summary>
        /// <param name="dstArgs">An instance of RenderArgs that points to the destination (output) bitmap.</param>
        /// <param name="srcArgs">An instance of RenderArgs that points to the source (input) bitmap.</param>
        protected override void OnSetRenderInfo(PropertyBasedEffectConfigToken token, RenderArgs dstArgs, RenderArgs srcArgs)
        {
            // The token is read once per render setup; the value is copied into Amount1 so
            // PreRender can pass it to the inner effect, whose range must accept 1 to 20.
            Amount1 = token.GetProperty<Int32Property>(PropertyNames.Amount1).Value;
            // The inner effect must be configured before base.OnSetRenderInfo runs, because
            // rendering of the selection can start once the base call has set up the render
            // arguments.
            PreRender(dstArgs.Surface, srcArgs.Surface);
            base.OnSetRenderInfo(token, dstArgs, srcArgs);
        }

        protected override void OnRender(Rectangle[] rois, int startIndex, int length)
        {
            // An empty batch returns early; the loop below would also do nothing in that case.
            if (length == 0)
            {
                return;
            }

            // Only the slice from startIndex through startIndex + length - 1 belongs to this call;
            // other rectangles in the array may be handled by other calls.
            for (int i = startIndex; i < (startIndex + length); ++i)
            {
               Render(DstArgs.Surface, SrcArgs.Surface, rois[i]); 
            }
        }

        #region Rendering Helper Methods

        /// <summary>
        /// This handles cleanup of any temporary resources that the plugin retains across
        /// renders.
        /// </summary>
        /// <param name="disposing"></param>
        protected override void OnDispose(bool disposing)
        {
            if (disposing)
            {
                // The inner effect is kept for the life of this instance and reused across
                // renders, so it is released here rather than after each render.
                sharpenEffect?.Dispose();
                sharpenEffect = null;
            }

            base.OnDispose(disposing);
        }

        /// <summary>
        /// This enum is for internally referring to your plugin's token properties.
        /// </summary>
        public enum PropertyNames
        {
            Amount1,

        }
        #endregion

        /// <summary>
        /// The field starts at 2 to match the property default, and is overwritten in
        /// OnSetRenderInfo before any rendering.
        /// </summary>
        private int Amount1 = 2;

        /// <summary>
        /// One inner sharpen effect is created per plugin instance and reconfigured in PreRender
        /// before each render pass.
        /// </summary>
        private SharpenEffect sharpenEffect = new();
        private PropertyCollection sharpenProps = null;

        private void PreRender(Surface dst, Surface src)
        {
            sharpenEffect.EnvironmentParameters = EnvironmentParameters; // Properties are offscreen, so environment settings (like palette) are needed to draw them correctly
            // A fresh property collection is created on every setup, so the token starts from the
            // inner effect's defaults and only Amount is overridden; any other sharpen setting
            // keeps its default value.
            sharpenProps = sharpenEffect.CreatePropertyCollection();       // Set sharpenProps to the default values
            PropertyBasedEffectConfigToken sharpenToken = new(sharpenProps); // Create a token for SharpenEffect
            sharpenToken.SetPropertyValue(SharpenEffect.PropertyNames.Amount, Amount1);  // Set its amount
            // The inner effect writes straight into the same destination surface and reads the
            // same source surface as this effect, so its output becomes this effect's output
            // without copying.
            sharpenEffect.SetRenderInfo(sharpenToken, new RenderArgs(dst), new RenderArgs(src)); // Set destination and source
        }

        private void Render(Surface dst, Surface src, Rectangle rect)
        {
            // Each call renders exactly one rectangle, so OnRender's loop decides which rectangles
            // are drawn and in what order.
            sharpenEffect.Render(new Rectangle[1] { rect }, 0, 1);
        }
    }
}
