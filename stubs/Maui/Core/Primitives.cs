// Stand-in for Microsoft.Maui (Core): value types, enums and the view/handler interfaces.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Microsoft.Maui.Graphics;

namespace Microsoft.Maui
{
    [TypeConverter(typeof(ThicknessConverter))]
    public struct Thickness : IEquatable<Thickness>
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
        public static Thickness Zero => default;
        public static implicit operator Thickness(double uniformSize) => new(uniformSize);
        public bool Equals(Thickness o) => Left == o.Left && Top == o.Top && Right == o.Right && Bottom == o.Bottom;
        public override bool Equals(object obj) => obj is Thickness t && Equals(t);
        public override int GetHashCode() => HashCode.Combine(Left, Top, Right, Bottom);
        public static bool operator ==(Thickness a, Thickness b) => a.Equals(b);
        public static bool operator !=(Thickness a, Thickness b) => !a.Equals(b);
        public override string ToString() => FormattableString.Invariant($"{Left},{Top},{Right},{Bottom}");
    }

    public class ThicknessConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType) => sourceType == typeof(string);
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            var p = ((string)value).Split(',').Select(s => double.Parse(s, CultureInfo.InvariantCulture)).ToArray();
            return p.Length switch { 1 => new Thickness(p[0]), 2 => new Thickness(p[0], p[1]), _ => new Thickness(p[0], p[1], p[2], p[3]) };
        }
    }

    public enum GridUnitType { Absolute, Star, Auto }

    public struct GridLength
    {
        public GridLength(double value) : this(value, GridUnitType.Absolute) { }
        public GridLength(double value, GridUnitType type) { Value = value; GridUnitType = type; }
        public double Value { get; }
        public GridUnitType GridUnitType { get; }
        public bool IsAbsolute => GridUnitType == GridUnitType.Absolute;
        public bool IsAuto => GridUnitType == GridUnitType.Auto;
        public bool IsStar => GridUnitType == GridUnitType.Star;
        public static readonly GridLength Auto = new(1, GridUnitType.Auto);
        public static readonly GridLength Star = new(1, GridUnitType.Star);
        public static implicit operator GridLength(double absoluteValue) => new(absoluteValue);
    }

    public struct CornerRadius
    {
        public CornerRadius(double uniformRadius) : this(uniformRadius, uniformRadius, uniformRadius, uniformRadius) { }
        public CornerRadius(double topLeft, double topRight, double bottomLeft, double bottomRight) { TopLeft = topLeft; TopRight = topRight; BottomLeft = bottomLeft; BottomRight = bottomRight; }
        public double TopLeft { get; }
        public double TopRight { get; }
        public double BottomLeft { get; }
        public double BottomRight { get; }
        public static implicit operator CornerRadius(double uniformRadius) => new(uniformRadius);
    }

    public enum TextAlignment { Start, Center, End, Justify }
    public enum TextTransform { Default, None, Lowercase, Uppercase }
    [Flags] public enum TextDecorations { None = 0, Underline = 1, Strikethrough = 2 }
    [Flags] public enum FontAttributes { None = 0, Bold = 1, Italic = 2 }
    public enum LineBreakMode { NoWrap, WordWrap, CharacterWrap, HeadTruncation, TailTruncation, MiddleTruncation }
    public enum FlowDirection { MatchParent, LeftToRight, RightToLeft }
    public enum ReturnType { Default, Done, Go, Next, Search, Send }
    public enum ClearButtonVisibility { Never, WhileEditing }
    public enum Aspect { AspectFit, AspectFill, Fill, Center }
    [Flags] public enum KeyboardFlags { None = 0, CapitalizeSentence = 1, Spellcheck = 2, Suggestions = 4, CapitalizeWord = 8, CapitalizeCharacter = 16, CapitalizeNone = 32, All = -1 }

    public class Keyboard
    {
        Keyboard(string name, KeyboardFlags flags = KeyboardFlags.None) { Name = name; Flags = flags; }
        public string Name { get; }
        public KeyboardFlags Flags { get; }
        public static Keyboard Default { get; } = new("Default");
        public static Keyboard Plain { get; } = new("Plain");
        public static Keyboard Chat { get; } = new("Chat");
        public static Keyboard Email { get; } = new("Email");
        public static Keyboard Numeric { get; } = new("Numeric");
        public static Keyboard Telephone { get; } = new("Telephone");
        public static Keyboard Text { get; } = new("Text");
        public static Keyboard Url { get; } = new("Url");
        public static Keyboard Create(KeyboardFlags flags) => new("Custom", flags);
        public override string ToString() => Name;
    }

    public interface IElement { }
    public interface IView : IElement { }
    public interface ITextInput : IView { }
    public interface IImage : IView { }
    public interface IEntry : ITextInput { }
    public interface IEditor : ITextInput { }
    public interface IBorderView : IView { }
    public interface IWebView : IView { }
    public interface IApplication { }
    public interface IWindow { }

    public interface IImageSource
    {
        bool IsEmpty { get; }
    }

    public interface IElementHandler
    {
        object PlatformView { get; }
        IElement VirtualView { get; }
        void SetVirtualView(IElement view);
        void DisconnectHandler();
    }

    public interface IViewHandler : IElementHandler { }

    public interface IPlatformApplication
    {
        static IPlatformApplication Current { get; set; }
        IServiceProvider Services { get; }
        IApplication Application { get; }
    }

    public class WeakEventManager
    {
        readonly Dictionary<string, List<(WeakReference Target, MethodInfo Method)>> _handlers = new();

        public void AddEventHandler(Delegate handler, [System.Runtime.CompilerServices.CallerMemberName] string eventName = "")
        {
            lock (_handlers)
            {
                if (!_handlers.TryGetValue(eventName, out var list)) _handlers[eventName] = list = new();
                list.Add((handler.Target == null ? null : new WeakReference(handler.Target), handler.Method));
            }
        }

        public void RemoveEventHandler(Delegate handler, [System.Runtime.CompilerServices.CallerMemberName] string eventName = "")
        {
            lock (_handlers)
                if (_handlers.TryGetValue(eventName, out var list))
                {
                    var i = list.FindIndex(h => h.Method == handler.Method && (h.Target?.Target ?? null) == handler.Target);
                    if (i >= 0) list.RemoveAt(i);
                }
        }

        public void HandleEvent(object sender, object args, string eventName)
        {
            List<(WeakReference Target, MethodInfo Method)> list;
            lock (_handlers)
            {
                if (!_handlers.TryGetValue(eventName, out list)) return;
                list.RemoveAll(h => h.Target != null && !h.Target.IsAlive);
                list = list.ToList();
            }
            foreach (var (target, method) in list)
            {
                var t = target?.Target;
                if (target != null && t == null) continue;
                method.Invoke(t, new[] { sender, args });
            }
        }
    }
}

namespace Microsoft.Maui.Media { internal static class MediaNamespace { } }
namespace Microsoft.Maui.Accessibility { internal static class AccessibilityNamespace { } }
namespace Microsoft.Maui.Authentication { internal static class AuthenticationNamespace { } }
