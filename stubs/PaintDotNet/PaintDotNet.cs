// Stand-in for the host's plug-in API, not the host: only the members the plug-in and the example call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace PaintDotNet
{
    public interface IPluginSupportInfo
    {
        string Author { get; }
        string Copyright { get; }
        string DisplayName { get; }
        Version Version { get; }
        Uri WebsiteUri { get; }
    }

    public sealed class PluginSupportInfoAttribute : Attribute
    {
        public PluginSupportInfoAttribute(Type pluginSupportInfoType) => PluginSupportInfoType = pluginSupportInfoType;

        public Type PluginSupportInfoType { get; }
        public string DisplayName { get; set; }
    }

    public struct ColorBgra
    {
        public byte B, G, R, A;
    }

    public sealed class Surface
    {
        private readonly ColorBgra[] pixels;

        public Surface(int width, int height)
        {
            Width = width;
            Height = height;
            pixels = new ColorBgra[width * height];
        }

        public int Width { get; }
        public int Height { get; }

        /// <summary>
        /// This stub has no bounds check. An x past the row end reads the next row, and only a
        /// point outside the whole array throws IndexOutOfRangeException; the host's Surface throws
        /// ArgumentOutOfRangeException for any point outside its width and height.
        /// </summary>
        public ColorBgra this[int x, int y]
        {
            get => pixels[y * Width + x];
            set => pixels[y * Width + x] = value;
        }
    }

    public sealed class RenderArgs
    {
        public RenderArgs(Surface surface) => Surface = surface;

        public Surface Surface { get; }
    }
}

namespace PaintDotNet.PropertySystem
{
    public class Property
    {
        private object value;

        public Property(object name, object defaultValue)
        {
            Name = name.ToString();
            value = defaultValue;
        }

        public string Name { get; }

        public object Value
        {
            get => value;
            set => this.value = Validate(value);
        }

        protected virtual object Validate(object newValue) => newValue;
    }

    public sealed class Int32Property : Property
    {
        public Int32Property(object name, int defaultValue, int minValue, int maxValue)
            : base(name, defaultValue)
        {
            MinValue = minValue;
            MaxValue = maxValue;
        }

        public int MinValue { get; }
        public int MaxValue { get; }
        public new int Value => (int)base.Value;

        protected override object Validate(object newValue)
        {
            int v = (int)newValue;
            if (v < MinValue || v > MaxValue)
            {
                throw new ArgumentOutOfRangeException(Name, v, $"{Name} must be from {MinValue} to {MaxValue}.");
            }
            return v;
        }
    }

    public sealed class PropertyCollection : IEnumerable<Property>
    {
        private readonly List<Property> props;

        public PropertyCollection(IEnumerable<Property> props) => this.props = props.ToList();

        public Property this[object name] => props.Single(p => p.Name == name.ToString());

        public IEnumerator<Property> GetEnumerator() => props.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}

namespace PaintDotNet.IndirectUI
{
    public enum ControlInfoPropertyNames
    {
        DisplayName,
        ShowUpDownControl,
        WindowHelpContent,
        WindowHelpContentType,
        Description
    }

    public enum WindowHelpContentType
    {
        PlainText
    }

    public sealed class ControlInfo
    {
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public void SetPropertyControlValue(object propertyName, ControlInfoPropertyNames controlValueName, object value)
            => values[$"{propertyName}.{controlValueName}"] = value;

        public object GetPropertyControlValue(object propertyName, ControlInfoPropertyNames controlValueName)
            => values.TryGetValue($"{propertyName}.{controlValueName}", out object value) ? value : null;
    }
}
