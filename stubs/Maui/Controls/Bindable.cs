// Stand-in for Microsoft.Maui.Controls: bindable properties, bindings (both ways), converters.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Microsoft.Maui.Dispatching;

namespace Microsoft.Maui.Controls
{
    public enum BindingMode { Default, TwoWay, OneWay, OneWayToSource, OneTime }

    public sealed class BindableProperty
    {
        public delegate void BindingPropertyChangedDelegate(BindableObject bindable, object oldValue, object newValue);
        public delegate bool ValidateValueDelegate(BindableObject bindable, object value);
        public delegate object CoerceValueDelegate(BindableObject bindable, object value);
        public delegate object CreateDefaultValueDelegate(BindableObject bindable);

        public static readonly object UnsetValue = new object();
        public string PropertyName { get; }
        public Type ReturnType { get; }
        public Type DeclaringType { get; }
        public object DefaultValue { get; }
        public BindingMode DefaultBindingMode { get; }
        internal BindingPropertyChangedDelegate Changed;
        internal ValidateValueDelegate Validate;
        internal CoerceValueDelegate Coerce;
        internal CreateDefaultValueDelegate Creator;

        BindableProperty(string name, Type type, Type declaring, object def, BindingMode mode)
        {
            PropertyName = name; ReturnType = type; DeclaringType = declaring;
            DefaultValue = def ?? (type.IsValueType && Nullable.GetUnderlyingType(type) == null ? Activator.CreateInstance(type) : null);
            DefaultBindingMode = mode == BindingMode.Default ? BindingMode.OneWay : mode;
        }

        public static BindableProperty Create(string propertyName, Type returnType, Type declaringType, object defaultValue = null,
            BindingMode defaultBindingMode = BindingMode.OneWay, ValidateValueDelegate validateValue = null,
            BindingPropertyChangedDelegate propertyChanged = null, BindingPropertyChangedDelegate propertyChanging = null,
            CoerceValueDelegate coerceValue = null, CreateDefaultValueDelegate defaultValueCreator = null)
            => new BindableProperty(propertyName, returnType, declaringType, defaultValue, defaultBindingMode)
            { Changed = propertyChanged, Validate = validateValue, Coerce = coerceValue, Creator = defaultValueCreator };

        public static BindableProperty CreateAttached(string propertyName, Type returnType, Type declaringType, object defaultValue = null,
            BindingMode defaultBindingMode = BindingMode.OneWay, ValidateValueDelegate validateValue = null,
            BindingPropertyChangedDelegate propertyChanged = null)
            => Create(propertyName, returnType, declaringType, defaultValue, defaultBindingMode, validateValue, propertyChanged);

        public override string ToString() => PropertyName;
    }

    public class BindableObject : INotifyPropertyChanged
    {
        readonly Dictionary<BindableProperty, object> _values = new();
        readonly Dictionary<BindableProperty, BindingBase> _bindings = new();
        bool _contextSet;
        object _inherited;

        public static readonly BindableProperty BindingContextProperty =
            BindableProperty.Create(nameof(BindingContext), typeof(object), typeof(BindableObject), propertyChanged: (b, o, n) => b.ContextChanged());

        public event PropertyChangedEventHandler PropertyChanged;
        public event PropertyChangingEventHandler PropertyChanging;
        public event EventHandler BindingContextChanged;

        public IDispatcher Dispatcher => Microsoft.Maui.Dispatching.Dispatcher.Main;

        public object BindingContext
        {
            get => GetValue(BindingContextProperty);
            set { _contextSet = value != null; SetValue(BindingContextProperty, value); }
        }

        internal void InheritContext(object context)
        {
            var same = ReferenceEquals(context, _inherited);
            _inherited = context;
            if (_contextSet) return;
            if (_bindings.TryGetValue(BindingContextProperty, out var b)) { if (!same) b.Apply(context); }
            else if (!ReferenceEquals(context, GetValue(BindingContextProperty)))
                SetValueCore(BindingContextProperty, context, false);
        }

        internal object ContextFor(BindableProperty property) => property == BindingContextProperty ? _inherited : BindingContext;

        void ContextChanged()
        {
            foreach (var (p, b) in _bindings.ToList()) if (p != BindingContextProperty) b.Apply(BindingContext);
            OnBindingContextChanged();
        }

        protected virtual void OnBindingContextChanged()
        {
            BindingContextChanged?.Invoke(this, EventArgs.Empty);
            foreach (var child in ContextChildren()) child.InheritContext(BindingContext);
        }

        internal virtual IEnumerable<BindableObject> ContextChildren() => Enumerable.Empty<BindableObject>();

        public object GetValue(BindableProperty property)
        {
            if (_values.TryGetValue(property, out var v)) return v;
            if (property.Creator != null) return _values[property] = property.Creator(this);
            return property.DefaultValue;
        }

        public bool IsSet(BindableProperty property) => _values.ContainsKey(property);

        public void SetValue(BindableProperty property, object value) => SetValueCore(property, value, true);

        public void ClearValue(BindableProperty property) => SetValueCore(property, property.DefaultValue, true);

        internal void SetValueCore(BindableProperty property, object value, bool fromUser)
        {
            value = ConvertTo(value, property.ReturnType);
            if (property.Validate != null && !property.Validate(this, value))
                throw new ArgumentException($"Value is an invalid value for {property.PropertyName}", nameof(value));
            if (property.Coerce != null) value = property.Coerce(this, value);
            var old = GetValue(property);
            if (Equals(old, value) && _values.ContainsKey(property)) return;
            OnPropertyChanging(property.PropertyName);
            _values[property] = value;
            if (!Equals(old, value)) property.Changed?.Invoke(this, old, value);
            OnPropertyChanged(property.PropertyName);
            if (fromUser && _bindings.TryGetValue(property, out var b)) b.PushBack(value);
        }

        internal static object ConvertTo(object value, Type type)
        {
            if (value == null || type.IsInstanceOfType(value) || value == BindableProperty.UnsetValue) return value;
            var t = Nullable.GetUnderlyingType(type) ?? type;
            try
            {
                if (t.IsEnum) return value is string s ? Enum.Parse(t, s, true) : Enum.ToObject(t, value);
                if (t == typeof(string)) return Convert.ToString(value, CultureInfo.CurrentCulture);
                if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(t)) return Convert.ChangeType(value, t, CultureInfo.InvariantCulture);
                var conv = TypeDescriptor.GetConverter(t);
                if (conv.CanConvertFrom(value.GetType())) return conv.ConvertFrom(null, CultureInfo.InvariantCulture, value);
                var op = t.GetMethod("op_Implicit", new[] { value.GetType() });
                if (op != null) return op.Invoke(null, new[] { value });
            }
            catch (Exception) { }
            return value;
        }

        public void SetBinding(BindableProperty targetProperty, BindingBase binding)
        {
            RemoveBinding(targetProperty);
            _bindings[targetProperty] = binding;
            binding.Attach(this, targetProperty);
        }

        internal void ReapplyRelative()
        {
            foreach (var (p, b) in _bindings.ToList())
                if (b is Binding { Source: RelativeBindingSource }) b.Apply(ContextFor(p));
        }

        internal BindingBase BindingOf(BindableProperty property) => _bindings.GetValueOrDefault(property);

        public void RemoveBinding(BindableProperty property)
        {
            if (_bindings.Remove(property, out var b)) b.Detach();
        }

        protected void OnPropertyChanging([CallerMemberName] string propertyName = null) => PropertyChanging?.Invoke(this, new PropertyChangingEventArgs(propertyName));

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

        public static void SetInheritedBindingContext(BindableObject bindable, object value) => bindable.InheritContext(value);
    }

    public static class BindableObjectExtensions
    {
        public static void SetBinding(this BindableObject self, BindableProperty targetProperty, string path, BindingMode mode = BindingMode.Default,
            IValueConverter converter = null, string stringFormat = null)
            => self.SetBinding(targetProperty, new Binding(path, mode, converter, stringFormat: stringFormat));
    }

    public interface IValueConverter
    {
        object Convert(object value, Type targetType, object parameter, CultureInfo culture);
        object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture);
    }

    public interface IMultiValueConverter
    {
        object Convert(object[] values, Type targetType, object parameter, CultureInfo culture);
        object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture);
    }

    public abstract class BindingBase
    {
        public BindingMode Mode { get; set; }
        public string StringFormat { get; set; }
        public object FallbackValue { get; set; }
        public object TargetNullValue { get; set; }
        protected internal BindableObject Target { get; internal set; }
        protected internal BindableProperty Property { get; internal set; }
        internal bool Updating;

        internal BindingMode EffectiveMode => Mode == BindingMode.Default ? Property.DefaultBindingMode : Mode;

        internal virtual void Attach(BindableObject target, BindableProperty property)
        {
            Target = target; Property = property;
            Apply(target.ContextFor(property));
        }

        internal abstract void Apply(object context);
        internal virtual void PushBack(object value) { }
        internal virtual void Detach() { }

        protected void SetTarget(object value)
        {
            if (value == null && TargetNullValue != null) value = TargetNullValue;
            if (value == BindableProperty.UnsetValue) value = FallbackValue ?? Property.DefaultValue;
            if (StringFormat != null && value != null) value = value is object[] a ? string.Format(CultureInfo.CurrentCulture, StringFormat, a) : string.Format(CultureInfo.CurrentCulture, StringFormat, value);
            if (value == null && Property.ReturnType.IsValueType && Nullable.GetUnderlyingType(Property.ReturnType) == null) return; // as MAUI: null doesn't convert, the target keeps its value
            Updating = true;
            try { Target.SetValueCore(Property, value, false); }
            finally { Updating = false; }
        }
    }

    public sealed class Binding : BindingBase
    {
        public const string SelfPath = ".";
        readonly List<(INotifyPropertyChanged, PropertyChangedEventHandler)> _subs = new();
        object _context, _given;
        internal Action Refreshed;

        public Binding() { }

        public Binding(string path, BindingMode mode = BindingMode.Default, IValueConverter converter = null, object converterParameter = null,
            string stringFormat = null, object source = null)
        {
            Path = path; Mode = mode; Converter = converter; ConverterParameter = converterParameter; StringFormat = stringFormat; Source = source;
        }

        public string Path { get; set; } = SelfPath;
        public IValueConverter Converter { get; set; }
        public object ConverterParameter { get; set; }
        public object Source { get; set; }

        object Relative(RelativeBindingSource rs)
        {
            if (rs.Mode == RelativeBindingSourceMode.Self) return Target;
            for (var e = (Target as Element)?.Parent; e != null; e = e.Parent)
                if (rs.Mode == RelativeBindingSourceMode.FindAncestor ? rs.AncestorType.IsInstanceOfType(e) : rs.AncestorType.IsInstanceOfType(e.BindingContext))
                    return rs.Mode == RelativeBindingSourceMode.FindAncestor ? e : e.BindingContext;
            return null;
        }

        string[] Parts => string.IsNullOrEmpty(Path) || Path == SelfPath ? Array.Empty<string>() : Path.Split('.');

        internal override void Apply(object context)
        {
            Unsubscribe();
            _given = context;
            _context = Source is RelativeBindingSource rs ? Relative(rs) : Source ?? context;
            if (EffectiveMode == BindingMode.OneWayToSource) { PushBack(Target.GetValue(Property)); return; }
            SetTarget(Read(_context, Property.ReturnType));
        }

        internal object Read(object context, Type targetType)
        {
            var obj = context;
            foreach (var part in Parts)
            {
                if (obj == null) return BindableProperty.UnsetValue;
                var (name, key) = part.EndsWith(']') && part.IndexOf('[') is var k and >= 0 ? (part[..k], part[(k + 1)..^1]) : (part, null);
                if (obj is INotifyPropertyChanged npc && EffectiveMode != BindingMode.OneTime && Target != null)
                {
                    PropertyChangedEventHandler h = (s, e) => { if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == name) Refresh(); };
                    npc.PropertyChanged += h;
                    _subs.Add((npc, h));
                }
                var p = name == "" ? null : obj.GetType().GetProperty(name, BindingFlags.Public | BindingFlags.Instance);
                if (p == null && name != "") return BindableProperty.UnsetValue;
                obj = p == null ? obj : p.GetValue(obj);
                if (key != null) obj = obj is System.Collections.IDictionary d ? (d.Contains(key) ? d[key] : null) : obj is System.Collections.IList l && int.TryParse(key, out var i) && i < l.Count ? l[i] : null;
            }
            return Converter != null ? Converter.Convert(obj, targetType, ConverterParameter, CultureInfo.CurrentCulture) : obj;
        }

        void Refresh()
        {
            if (Target == null || Updating) return;
            if (MainThreadRequired) { Target.Dispatcher.Dispatch(Refresh); return; }
            if (Refreshed != null) Refreshed(); else Apply(_given);
        }

        internal object ReadFor(BindableObject target, BindableProperty property, object context)
        {
            Target = target; Property = property;
            _context = Source is RelativeBindingSource rs ? Relative(rs) : Source ?? context;
            return Read(_context, typeof(object));
        }

        static bool MainThreadRequired => Microsoft.Maui.Dispatching.Dispatcher.Main.IsDispatchRequired;

        internal override void PushBack(object value)
        {
            if (Updating || (EffectiveMode != BindingMode.TwoWay && EffectiveMode != BindingMode.OneWayToSource)) return;
            var parts = Parts;
            if (parts.Length == 0) return;
            var obj = _context;
            for (int i = 0; i < parts.Length - 1 && obj != null; i++)
                obj = obj.GetType().GetProperty(parts[i])?.GetValue(obj);
            var p = obj?.GetType().GetProperty(parts[^1]);
            if (p == null || !p.CanWrite) return;
            if (Converter != null) value = Converter.ConvertBack(value, p.PropertyType, ConverterParameter, CultureInfo.CurrentCulture);
            // As MAUI does: an empty text sets a nullable source to null, a value that doesn't convert leaves the source as it was.
            value = value is "" && Nullable.GetUnderlyingType(p.PropertyType) != null ? null : BindableObject.ConvertTo(value, p.PropertyType);
            if (value != null && !p.PropertyType.IsInstanceOfType(value)) return;
            Updating = true;
            try { p.SetValue(obj, value); }
            finally { Updating = false; }
        }

        internal override void Detach() { Unsubscribe(); }

        void Unsubscribe()
        {
            foreach (var (npc, h) in _subs) npc.PropertyChanged -= h;
            _subs.Clear();
        }
    }

    [ContentProperty(nameof(Bindings))]
    public sealed class MultiBinding : BindingBase
    {
        public IList<BindingBase> Bindings { get; set; } = new List<BindingBase>();
        public IMultiValueConverter Converter { get; set; }
        public object ConverterParameter { get; set; }
        object _context;

        internal override void Attach(BindableObject target, BindableProperty property)
        {
            foreach (var b in Bindings.OfType<Binding>()) b.Refreshed = () => Apply(_context);
            base.Attach(target, property);
        }

        internal override void Apply(object context)
        {
            _context = context;
            var values = Bindings.OfType<Binding>().Select(b => { b.Detach(); return b.ReadFor(Target, Property, context); }).ToArray();
            SetTarget(Converter != null ? Converter.Convert(values, Property.ReturnType, ConverterParameter, CultureInfo.CurrentCulture)
                : StringFormat != null ? values : values.FirstOrDefault());
        }

        internal override void Detach() { foreach (var b in Bindings) b.Detach(); }
    }
}
