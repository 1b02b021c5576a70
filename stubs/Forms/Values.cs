// Stand-in for Xamarin.Forms: value types, enums and the type converters that read them from text.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Stubs.Xaml;

namespace Xamarin.Forms
{
    [TypeConverter(typeof(ColorTypeConverter))]
    public struct Color
    {
        readonly bool isSet;
        public Color(double r, double g, double b, double a) { R = r; G = g; B = b; A = a; isSet = true; }
        public Color(double r, double g, double b) : this(r, g, b, 1) { }
        public double R { get; }
        public double G { get; }
        public double B { get; }
        public double A { get; }
        public bool IsDefault => !isSet;
        public static Color Default => default;

        public static Color FromRgb(int r, int g, int b) => new Color(r / 255.0, g / 255.0, b / 255.0);
        public static Color FromRgb(double r, double g, double b) => new Color(r, g, b);
        public static Color FromRgba(int r, int g, int b, int a) => new Color(r / 255.0, g / 255.0, b / 255.0, a / 255.0);

        public static Color FromHex(string hex)
        {
            var h = hex.Trim().TrimStart('#');
            if (h.Length == 3 || h.Length == 4) h = string.Concat(h.Select(c => new string(c, 2)));
            var v = uint.Parse(h, NumberStyles.HexNumber);
            if (h.Length == 6) v |= 0xFF000000;
            return FromRgba((int)(v >> 16) & 255, (int)(v >> 8) & 255, (int)v & 255, (int)(v >> 24) & 255);
        }

        public static bool operator ==(Color a, Color b) => a.Equals(b);
        public static bool operator !=(Color a, Color b) => !a.Equals(b);
        public override bool Equals(object obj) => obj is Color c && c.isSet == isSet && c.R == R && c.G == G && c.B == B && c.A == A;
        public override int GetHashCode() => (R, G, B, A).GetHashCode();
        public override string ToString() => IsDefault ? "Default" : $"#{(int)(A * 255):X2}{(int)(R * 255):X2}{(int)(G * 255):X2}{(int)(B * 255):X2}";

        public static readonly Color AliceBlue = FromHex("#F0F8FF");
        public static readonly Color Black = FromHex("#000000");
        public static readonly Color Blue = FromHex("#0000FF");
        public static readonly Color DarkGray = FromHex("#A9A9A9");
        public static readonly Color GhostWhite = FromHex("#F8F8FF");
        public static readonly Color Gold = FromHex("#FFD700");
        public static readonly Color Gray = FromHex("#808080");
        public static readonly Color Green = FromHex("#008000");
        public static readonly Color LightGray = FromHex("#D3D3D3");
        public static readonly Color OrangeRed = FromHex("#FF4500");
        public static readonly Color Red = FromHex("#FF0000");
        public static readonly Color Transparent = FromRgba(255, 255, 255, 0);
        public static readonly Color White = FromHex("#FFFFFF");
        public static readonly Color WhiteSmoke = FromHex("#F5F5F5");
    }

    public sealed class ColorTypeConverter : TypeConverter
    {
        public override object ConvertFromInvariantString(string value)
        {
            var v = value.Trim();
            if (v.StartsWith("#")) return Color.FromHex(v);
            var f = typeof(Color).GetField(v.StartsWith("Color.") ? v.Substring(6) : v, BindingFlags.Public | BindingFlags.Static | BindingFlags.IgnoreCase);
            if (f != null) return f.GetValue(null);
            if (v == "Default") return Color.Default;
            throw new InvalidOperationException($"Cannot convert \"{value}\" into Color");
        }
    }

    [TypeConverter(typeof(ThicknessTypeConverter))]
    public struct Thickness
    {
        public Thickness(double uniformSize) : this(uniformSize, uniformSize, uniformSize, uniformSize) { }
        public Thickness(double horizontalSize, double verticalSize) : this(horizontalSize, verticalSize, horizontalSize, verticalSize) { }
        public Thickness(double left, double top, double right, double bottom) { Left = left; Top = top; Right = right; Bottom = bottom; }
        public double Left { get; set; }
        public double Top { get; set; }
        public double Right { get; set; }
        public double Bottom { get; set; }
        public double HorizontalThickness => Left + Right;
        public double VerticalThickness => Top + Bottom;
        public static implicit operator Thickness(double uniformSize) => new Thickness(uniformSize);
        public override string ToString() => $"{Left},{Top},{Right},{Bottom}";
    }

    public sealed class ThicknessTypeConverter : TypeConverter
    {
        public override object ConvertFromInvariantString(string value)
        {
            var p = value.Split(',').Select(x => double.Parse(x, CultureInfo.InvariantCulture)).ToArray();
            switch (p.Length)
            {
                case 1: return new Thickness(p[0]);
                case 2: return new Thickness(p[0], p[1]);
                case 4: return new Thickness(p[0], p[1], p[2], p[3]);
            }
            throw new InvalidOperationException($"Cannot convert \"{value}\" into Thickness");
        }
    }

    public enum GridUnitType { Absolute, Star, Auto }

    [TypeConverter(typeof(GridLengthTypeConverter))]
    public struct GridLength
    {
        public GridLength(double value) : this(value, GridUnitType.Absolute) { }
        public GridLength(double value, GridUnitType type) { Value = value; GridUnitType = type; }
        public double Value { get; }
        public GridUnitType GridUnitType { get; }
        public bool IsAbsolute => GridUnitType == GridUnitType.Absolute;
        public bool IsAuto => GridUnitType == GridUnitType.Auto;
        public bool IsStar => GridUnitType == GridUnitType.Star;
        public static readonly GridLength Auto = new GridLength(1, GridUnitType.Auto);
        public static readonly GridLength Star = new GridLength(1, GridUnitType.Star);
        public static implicit operator GridLength(double absoluteValue) => new GridLength(absoluteValue);
        public override string ToString() => IsAuto ? "Auto" : IsStar ? Value + "*" : Value.ToString(CultureInfo.InvariantCulture);
    }

    public class GridLengthTypeConverter : TypeConverter
    {
        public override object ConvertFromInvariantString(string value)
        {
            var v = value.Trim();
            if (v.Equals("auto", StringComparison.OrdinalIgnoreCase)) return GridLength.Auto;
            if (v == "*") return GridLength.Star;
            if (v.EndsWith("*")) return new GridLength(double.Parse(v.TrimEnd('*'), CultureInfo.InvariantCulture), GridUnitType.Star);
            return new GridLength(double.Parse(v, CultureInfo.InvariantCulture));
        }
    }

    public enum LayoutAlignment { Start, Center, End, Fill }

    [TypeConverter(typeof(LayoutOptionsConverter))]
    public struct LayoutOptions
    {
        public LayoutOptions(LayoutAlignment alignment, bool expands) { Alignment = alignment; Expands = expands; }
        public LayoutAlignment Alignment { get; set; }
        public bool Expands { get; set; }
        public static readonly LayoutOptions Start = new LayoutOptions(LayoutAlignment.Start, false);
        public static readonly LayoutOptions Center = new LayoutOptions(LayoutAlignment.Center, false);
        public static readonly LayoutOptions End = new LayoutOptions(LayoutAlignment.End, false);
        public static readonly LayoutOptions Fill = new LayoutOptions(LayoutAlignment.Fill, false);
        public static readonly LayoutOptions StartAndExpand = new LayoutOptions(LayoutAlignment.Start, true);
        public static readonly LayoutOptions CenterAndExpand = new LayoutOptions(LayoutAlignment.Center, true);
        public static readonly LayoutOptions EndAndExpand = new LayoutOptions(LayoutAlignment.End, true);
        public static readonly LayoutOptions FillAndExpand = new LayoutOptions(LayoutAlignment.Fill, true);
    }

    public sealed class LayoutOptionsConverter : TypeConverter
    {
        public override object ConvertFromInvariantString(string value)
        {
            var v = value.Trim();
            if (v.StartsWith("LayoutOptions.")) v = v.Substring(14);
            var f = typeof(LayoutOptions).GetField(v, BindingFlags.Public | BindingFlags.Static | BindingFlags.IgnoreCase);
            return f != null ? f.GetValue(null) : throw new InvalidOperationException($"Cannot convert \"{value}\" into LayoutOptions");
        }
    }

    public struct Size
    {
        public Size(double width, double height) { Width = width; Height = height; }
        public double Width { get; set; }
        public double Height { get; set; }
    }

    public struct Point
    {
        public Point(double x, double y) { X = x; Y = y; }
        public double X { get; set; }
        public double Y { get; set; }
        public static bool operator ==(Point a, Point b) => a.X == b.X && a.Y == b.Y;
        public static bool operator !=(Point a, Point b) => !(a == b);
        public override bool Equals(object o) => o is Point p && p == this;
        public override int GetHashCode() => (X, Y).GetHashCode();
    }

    public struct Rectangle
    {
        public Rectangle(double x, double y, double width, double height) { X = x; Y = y; Width = width; Height = height; }
        public double X { get; set; }
        public double Y { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }
    }

    public enum NamedSize { Default, Micro, Small, Medium, Large, Body, Header, Title, Subtitle, Caption }

    public sealed class FontSizeConverter : TypeConverter
    {
        public override object ConvertFromInvariantString(string value)
        {
            if (double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out var d)) return d;
            if (Enum.TryParse<NamedSize>(value.Trim(), true, out var n)) return Device.GetNamedSize(n, typeof(Label));
            throw new InvalidOperationException($"Cannot convert \"{value}\" into font size");
        }
    }

    [Flags] public enum FontAttributes { None = 0, Bold = 1, Italic = 2 }
    [Flags] public enum TextDecorations { None = 0, Underline = 1, Strikethrough = 2 }
    public enum TextAlignment { Start, Center, End }
    public enum LineBreakMode { NoWrap, WordWrap, CharacterWrap, HeadTruncation, TailTruncation, MiddleTruncation }
    public enum StackOrientation { Vertical, Horizontal }
    public enum ScrollOrientation { Vertical, Horizontal, Both, Neither }
    public enum ScrollToPosition { MakeVisible, Start, Center, End }
    public enum ScrollBarVisibility { Default, Always, Never }
    public enum Aspect { AspectFit, AspectFill, Fill }
    public enum FlowDirection { MatchParent, LeftToRight, RightToLeft }
    public enum TargetIdiom { Unsupported, Phone, Tablet, Desktop, TV, Watch }
    public enum DependencyFetchTarget { GlobalInstance, NewInstance }

    [TypeConverter(typeof(KeyboardTypeConverter))]
    public class Keyboard
    {
        public string Name { get; private set; }
        static Keyboard K(string n) => new Keyboard { Name = n };
        public static Keyboard Default { get; } = K("Default");
        public static Keyboard Chat { get; } = K("Chat");
        public static Keyboard Email { get; } = K("Email");
        public static Keyboard Numeric { get; } = K("Numeric");
        public static Keyboard Plain { get; } = K("Plain");
        public static Keyboard Telephone { get; } = K("Telephone");
        public static Keyboard Text { get; } = K("Text");
        public static Keyboard Url { get; } = K("Url");
        public override string ToString() => Name;
    }

    public sealed class KeyboardTypeConverter : TypeConverter
    {
        public override object ConvertFromInvariantString(string value)
        {
            var v = value.Trim();
            if (v.StartsWith("Keyboard.")) v = v.Substring(9);
            var p = typeof(Keyboard).GetProperty(v, BindingFlags.Public | BindingFlags.Static | BindingFlags.IgnoreCase);
            return p != null ? p.GetValue(null) : throw new InvalidOperationException($"Cannot convert \"{value}\" into Keyboard");
        }
    }

    /// <summary>Conversion of values to a property's type: text through the type converters, numbers, implicit operators.</summary>
    internal static class Conv
    {
        public static object To(object value, Type t, TypeConverter converter = null)
        {
            if (t == null || t == typeof(object)) return value;
            if (value == null) return t.IsValueType && Nullable.GetUnderlyingType(t) == null ? Activator.CreateInstance(t) : null;
            if (t.IsInstanceOfType(value)) return value;
            if (value is string s)
            {
                if (converter != null) return converter.ConvertFromInvariantString(s);
                var c = ConverterFor(t);
                if (c != null) return c.ConvertFromInvariantString(s);
                if (t == typeof(double) && !double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out _)) return new FontSizeConverter().ConvertFromInvariantString(s);
                if (Plain.TryConvert(s, t, out var v)) return v;
            }
            if (Plain.TryImplicit(value, t, out var iv)) return iv;
            if (t == typeof(string)) return value.ToString();
            var u = Nullable.GetUnderlyingType(t) ?? t;
            if (value is IConvertible && (u.IsPrimitive || u == typeof(decimal)))
                return System.Convert.ChangeType(value, u, CultureInfo.InvariantCulture);
            if (u.IsEnum && value is IConvertible) return Enum.ToObject(u, value);
            throw new ArgumentException($"Value {value} ({value.GetType().Name}) is not a valid {t.Name}");
        }

        public static TypeConverter ConverterFor(Type t) => ConverterFrom(t.GetCustomAttribute<TypeConverterAttribute>());

        public static TypeConverter ConverterFrom(TypeConverterAttribute a)
            => a == null ? null : (TypeConverter)Activator.CreateInstance(Type.GetType(a.ConverterTypeName, true));
    }
}
