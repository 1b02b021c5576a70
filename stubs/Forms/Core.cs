// Stand-in for Xamarin.Forms: bindable objects, bindings, elements, resources, styles and name scopes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    public enum BindingMode { Default, TwoWay, OneWay, OneWayToSource, OneTime }

    public sealed class BindableProperty
    {
        public delegate void BindingPropertyChangedDelegate(BindableObject bindable, object oldValue, object newValue);
        public delegate void BindingPropertyChangedDelegate<in TPropertyType>(BindableObject bindable, TPropertyType oldValue, TPropertyType newValue);
        public delegate bool ValidateValueDelegate(BindableObject bindable, object value);
        public delegate bool ValidateValueDelegate<in TPropertyType>(BindableObject bindable, TPropertyType value);
        public delegate object CoerceValueDelegate(BindableObject bindable, object value);

        public string PropertyName { get; private set; }
        public Type ReturnType { get; private set; }
        public Type DeclaringType { get; private set; }
        public object DefaultValue { get; private set; }
        public BindingMode DefaultBindingMode { get; private set; }
        internal BindingPropertyChangedDelegate Changed;
        internal ValidateValueDelegate Validate;
        internal CoerceValueDelegate Coerce;
        internal bool IsReadOnly;

        public static BindableProperty Create(string propertyName, Type returnType, Type declaringType, object defaultValue = null,
            BindingMode defaultBindingMode = BindingMode.OneWay, ValidateValueDelegate validateValue = null,
            BindingPropertyChangedDelegate propertyChanged = null, BindingPropertyChangedDelegate propertyChanging = null,
            CoerceValueDelegate coerceValue = null)
        {
            defaultValue = Conv.To(defaultValue, returnType);
            return new BindableProperty
            {
                PropertyName = propertyName, ReturnType = returnType, DeclaringType = declaringType, DefaultValue = defaultValue,
                DefaultBindingMode = defaultBindingMode == BindingMode.Default ? BindingMode.OneWay : defaultBindingMode,
                Changed = propertyChanged, Validate = validateValue, Coerce = coerceValue,
            };
        }

        public static BindableProperty CreateAttached(string propertyName, Type returnType, Type declaringType, object defaultValue = null,
            BindingMode defaultBindingMode = BindingMode.OneWay, ValidateValueDelegate validateValue = null,
            BindingPropertyChangedDelegate propertyChanged = null, BindingPropertyChangedDelegate propertyChanging = null,
            CoerceValueDelegate coerceValue = null)
            => Create(propertyName, returnType, declaringType, defaultValue, defaultBindingMode, validateValue, propertyChanged, propertyChanging, coerceValue);

        [Obsolete]
        public static BindableProperty Create<TDeclarer, TPropertyType>(Expression<Func<TDeclarer, TPropertyType>> getter, TPropertyType defaultValue,
            BindingMode defaultBindingMode = BindingMode.OneWay, ValidateValueDelegate<TPropertyType> validateValue = null,
            BindingPropertyChangedDelegate<TPropertyType> propertyChanged = null) where TDeclarer : BindableObject
            => Create(((MemberExpression)getter.Body).Member.Name, typeof(TPropertyType), typeof(TDeclarer), defaultValue, defaultBindingMode,
                validateValue == null ? null : (b, v) => validateValue(b, (TPropertyType)v),
                propertyChanged == null ? null : (b, o, n) => propertyChanged(b, (TPropertyType)o, (TPropertyType)n));

        internal static BindableProperty Make<TDecl, T>(string name, object defaultValue = null, BindingMode mode = BindingMode.OneWay, BindingPropertyChangedDelegate changed = null)
            => Create(name, typeof(T), typeof(TDecl), defaultValue, mode, null, changed);

        internal static BindableProperty Attached<TDecl, T>(string name, object defaultValue = null)
            => Create(name, typeof(T), typeof(TDecl), defaultValue);

        public override string ToString() => DeclaringType?.Name + "." + PropertyName;
    }

    public class BindableObject : INotifyPropertyChanged
    {
        internal class Slot
        {
            public object Local, StyleValue, Inherited;
            public bool HasLocal, HasStyle, HasInherited;
            public BindingBase Binding;
            public BindingExpression Expression;
            public string DynamicKey;
        }

        internal readonly Dictionary<BindableProperty, Slot> slots = new Dictionary<BindableProperty, Slot>();

        public static readonly BindableProperty BindingContextProperty = BindableProperty.Make<BindableObject, object>("BindingContext",
            changed: (b, o, n) => b.BindingContextChangedCore());

        public event PropertyChangedEventHandler PropertyChanged;
        public event EventHandler BindingContextChanged;

        public object BindingContext
        {
            get => GetValue(BindingContextProperty);
            set => SetValue(BindingContextProperty, value);
        }

        internal Slot GetSlot(BindableProperty p, bool create)
        {
            lock (slots)
            {
                if (!slots.TryGetValue(p, out var s) && create) slots[p] = s = new Slot();
                return s;
            }
        }

        public object GetValue(BindableProperty property)
        {
            var s = GetSlot(property, false);
            if (s == null) return property.DefaultValue;
            return s.HasLocal ? s.Local : s.HasStyle ? s.StyleValue : s.HasInherited ? s.Inherited : property.DefaultValue;
        }

        public bool IsSet(BindableProperty property) => GetSlot(property, false)?.HasLocal == true;

        public void SetValue(BindableProperty property, object value) => SetValueCore(property, value, false);

        internal void SetValueCore(BindableProperty property, object value, bool fromBinding)
        {
            value = Conv.To(value, property.ReturnType);
            var s = GetSlot(property, true);
            if (!fromBinding && s.Binding != null)
            {
                var mode = s.Binding.Mode == BindingMode.Default ? property.DefaultBindingMode : s.Binding.Mode;
                if (mode == BindingMode.OneWay || mode == BindingMode.OneTime) RemoveBinding(property);
            }
            if (!fromBinding && s.DynamicKey != null) s.DynamicKey = null;
            Change(property, s, () => { s.Local = value; s.HasLocal = true; });
            if (!fromBinding) s.Expression?.PushBack(value);
        }

        internal void SetStyleValue(BindableProperty property, object value, bool set)
        {
            var s = GetSlot(property, true);
            Change(property, s, () => { s.StyleValue = set ? Conv.To(value, property.ReturnType) : null; s.HasStyle = set; });
        }

        internal void SetInherited(BindableProperty property, object value)
        {
            var s = GetSlot(property, true);
            Change(property, s, () => { s.Inherited = value; s.HasInherited = true; });
        }

        void Change(BindableProperty property, Slot s, Action update)
        {
            var old = GetValue(property);
            update();
            var now = GetValue(property);
            if (property.Coerce != null && s.HasLocal) { s.Local = now = property.Coerce(this, now); }
            if (property.Validate != null && !property.Validate(this, now)) throw new ArgumentException("Value is not valid", property.PropertyName);
            if (Equals(old, now)) return;
            property.Changed?.Invoke(this, old, now);
            OnPropertyChanged(property.PropertyName);
        }

        public void ClearValue(BindableProperty property)
        {
            var s = GetSlot(property, false);
            if (s == null) return;
            Change(property, s, () => { s.Local = null; s.HasLocal = false; });
        }

        public void SetBinding(BindableProperty targetProperty, BindingBase binding)
        {
            RemoveBinding(targetProperty);
            var s = GetSlot(targetProperty, true);
            s.Binding = binding;
            s.Expression = new BindingExpression(binding, this, targetProperty);
            s.Expression.Apply();
        }

        public void RemoveBinding(BindableProperty property)
        {
            var s = GetSlot(property, false);
            if (s?.Binding == null) return;
            s.Expression.Detach();
            s.Binding = null; s.Expression = null;
        }

        internal void ReapplyBindings(bool contextOnly)
        {
            List<Slot> bound;
            lock (slots) bound = slots.Values.Where(x => x.Expression != null).ToList();
            foreach (var s in bound) if (!contextOnly || s.Expression.UsesContext) s.Expression?.Apply();
        }

        void BindingContextChangedCore()
        {
            ReapplyBindings(true);
            OnBindingContextChanged();
        }

        protected virtual void OnBindingContextChanged()
        {
            BindingContextChanged?.Invoke(this, EventArgs.Empty);
            if (this is Element e)
                foreach (var c in e.ContextChildren.ToList()) e.PassContextTo(c);
        }

        public static void SetInheritedBindingContext(BindableObject bindable, object value) => bindable.SetInherited(BindingContextProperty, value);

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
            => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

        internal virtual void ApplyDynamic(BindableProperty p, Slot s) { }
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

    public abstract class BindingBase
    {
        public BindingMode Mode { get; set; }
        public string StringFormat { get; set; }
    }

    public sealed class Binding : BindingBase
    {
        public const string SelfPath = ".";
        public Binding() { }
        public Binding(string path, BindingMode mode = BindingMode.Default, IValueConverter converter = null, object converterParameter = null,
            string stringFormat = null, object source = null)
        {
            Path = path; Mode = mode; Converter = converter; ConverterParameter = converterParameter; StringFormat = stringFormat; Source = source;
        }
        public string Path { get; set; }
        public IValueConverter Converter { get; set; }
        public object ConverterParameter { get; set; }
        public object Source { get; set; }
    }

    public sealed class TemplateBinding : BindingBase
    {
        public TemplateBinding() { }
        public TemplateBinding(string path) { Path = path; }
        public string Path { get; set; }
        public IValueConverter Converter { get; set; }
        public object ConverterParameter { get; set; }
    }

    /// <summary>One applied binding: follows the path on its source, updates the target, and pushes back for two-way.</summary>
    internal class BindingExpression
    {
        readonly BindingBase binding;
        readonly BindableObject target;
        readonly BindableProperty property;
        readonly List<(INotifyPropertyChanged, PropertyChangedEventHandler)> subscriptions = new List<(INotifyPropertyChanged, PropertyChangedEventHandler)>();
        object leafOwner;
        string leafPart;
        bool pushing;

        public BindingExpression(BindingBase binding, BindableObject target, BindableProperty property)
        {
            this.binding = binding; this.target = target; this.property = property;
        }

        public bool UsesContext => binding is Binding b && b.Source == null;
        string Path => binding is Binding b ? b.Path : ((TemplateBinding)binding).Path;
        IValueConverter Converter => binding is Binding b ? b.Converter : ((TemplateBinding)binding).Converter;
        object Parameter => binding is Binding b ? b.ConverterParameter : ((TemplateBinding)binding).ConverterParameter;
        BindingMode Mode => binding.Mode == BindingMode.Default ? property.DefaultBindingMode : binding.Mode;

        object Source()
        {
            if (binding is TemplateBinding)
            {
                for (var e = target as Element; e != null; e = e.Parent)
                    if (e.TemplatedParent != null) return e.TemplatedParent;
                return null;
            }
            var b = (Binding)binding;
            if (b.Source != null) return b.Source;
            if (property == BindableObject.BindingContextProperty) return (target as Element)?.Parent?.BindingContext;
            return target.BindingContext;
        }

        public void Detach()
        {
            foreach (var (o, h) in subscriptions) o.PropertyChanged -= h;
            subscriptions.Clear();
        }

        public void Apply()
        {
            Detach();
            var source = Source();
            var parts = (Path ?? ".").Split('.').Where(p => p.Length > 0).ToArray();
            object cur = source;
            leafOwner = null; leafPart = null;
            bool ok = cur != null;
            for (int i = 0; i < parts.Length && ok; i++)
            {
                if (cur is INotifyPropertyChanged npc)
                {
                    var part = parts[i];
                    PropertyChangedEventHandler h = (s, e) =>
                    {
                        if (pushing) return;
                        if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == Name(part) || e.PropertyName == "Item[]" && part.Contains("[")) Apply();
                    };
                    npc.PropertyChanged += h;
                    subscriptions.Add((npc, h));
                }
                leafOwner = cur; leafPart = parts[i];
                ok = TryGet(cur, parts[i], out cur);
            }
            if (Mode == BindingMode.OneWayToSource) return;
            if (Mode == BindingMode.OneTime && applied) return;
            applied = true;
            object value;
            if (source == null && binding is TemplateBinding) return;
            if (!ok) value = property.DefaultValue;
            else
            {
                value = cur;
                if (Converter != null) value = Converter.Convert(value, property.ReturnType, Parameter, CultureInfo.CurrentCulture);
                if (binding.StringFormat != null && value != null) value = string.Format(binding.StringFormat, value);
            }
            target.SetValueCore(property, value, true);
        }
        bool applied;

        static string Name(string part) { var i = part.IndexOf('['); return i < 0 ? part : i == 0 ? "Item" : part.Substring(0, i); }

        static bool TryGet(object o, string part, out object value)
        {
            value = null;
            if (o == null) return false;
            var name = Name(part);
            if (part.IndexOf('[') != 0)
            {
                var p = o.GetType().GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.FlattenHierarchy);
                if (p == null)
                {
                    var f = o.GetType().GetField(name);
                    if (f == null) return false;
                    value = f.GetValue(o);
                }
                else value = p.GetValue(o);
            }
            else value = o;
            var b = part.IndexOf('[');
            if (b < 0) return true;
            if (value == null) return false;
            var key = part.Substring(b + 1, part.IndexOf(']') - b - 1);
            if (value is IList list && int.TryParse(key, out var idx)) { if (idx >= list.Count) return false; value = list[idx]; return true; }
            if (value is IDictionary dict) { value = dict.Contains(key) ? dict[key] : null; return value != null; }
            var ix = value.GetType().GetProperty("Item");
            if (ix == null) return false;
            value = ix.GetValue(value, new[] { Conv.To(key, ix.GetIndexParameters()[0].ParameterType) });
            return true;
        }

        public void PushBack(object value)
        {
            if (Mode != BindingMode.TwoWay && Mode != BindingMode.OneWayToSource || leafOwner == null) return;
            var p = leafOwner.GetType().GetProperty(Name(leafPart));
            if (p == null || !p.CanWrite || leafPart.Contains("[")) return;
            if (Converter != null) value = Converter.ConvertBack(value, p.PropertyType, Parameter, CultureInfo.CurrentCulture);
            pushing = true;
            try { p.SetValue(leafOwner, Conv.To(value, p.PropertyType)); }
            finally { pushing = false; }
        }
    }

    public sealed class Command<T> : Command
    {
        public Command(Action<T> execute) : base(o => execute((T)Conv.To(o, typeof(T)))) { }
        public Command(Action<T> execute, Func<T, bool> canExecute) : base(o => execute((T)Conv.To(o, typeof(T))), o => canExecute((T)Conv.To(o, typeof(T)))) { }
    }

    public class Command : ICommand
    {
        readonly Action<object> execute;
        readonly Func<object, bool> canExecute;
        public Command(Action<object> execute) { this.execute = execute; }
        public Command(Action execute) : this(o => execute()) { }
        public Command(Action<object> execute, Func<object, bool> canExecute) : this(execute) { this.canExecute = canExecute; }
        public Command(Action execute, Func<bool> canExecute) : this(o => execute(), o => canExecute()) { }
        public bool CanExecute(object parameter) => canExecute == null || canExecute(parameter);
        public void Execute(object parameter) => execute(parameter);
        public event EventHandler CanExecuteChanged;
        public void ChangeCanExecute() => CanExecuteChanged?.Invoke(this, EventArgs.Empty);
    }

    public class Element : BindableObject
    {
        Element parent;
        internal NameScope Scope;
        internal BindableObject TemplatedParent;
        internal Style implicitStyle;

        public Element Parent
        {
            get => parent;
            set
            {
                if (parent == value) return;
                parent = value;
                if (value != null) value.PassContextTo(this);
                OnParentSet();
                OnPropertyChanged(nameof(Parent));
            }
        }

        public string StyleId { get; set; }
        public string ClassId { get; set; }
        public Guid Id { get; } = Guid.NewGuid();

        /// <summary>The children as shown (for the device walk): content, layout children, templated content, list items.</summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public virtual IEnumerable<Element> LogicalChildren => Enumerable.Empty<Element>();

        internal virtual IEnumerable<Element> ContextChildren => LogicalChildren;

        internal void PassContextTo(Element child)
        {
            if (child == null) return;
            if (child.GetSlot(BindingContextProperty, false)?.HasLocal != true) child.SetInherited(BindingContextProperty, BindingContext);
            else child.ReapplyBindings(true);
        }

        protected virtual void OnParentSet() => RefreshResources();

        protected virtual void OnChildAdded(Element child) { }

        internal void Adopt(Element child)
        {
            if (child == null) return;
            child.Parent = this;
            OnChildAdded(child);
            (this as VisualElement)?.ArrangeChild(child);
        }

        internal void Disown(Element child)
        {
            if (child != null && child.parent == this) child.Parent = null;
        }

        internal virtual ResourceDictionary OwnResources => null;

        internal bool TryFindResource(string key, out object value)
        {
            for (Element e = this; e != null; e = e.Parent)
                if (e.OwnResources != null && e.OwnResources.TryGetValue(key, out value)) return true;
            var app = Application.Current;
            if (app != null && app.OwnResources.TryGetValue(key, out value)) return true;
            value = null;
            return false;
        }

        public void SetDynamicResource(BindableProperty property, string key)
        {
            var s = GetSlot(property, true);
            s.DynamicKey = key;
            ApplyDynamic(property, s);
        }

        internal override void ApplyDynamic(BindableProperty p, Slot s)
        {
            if (s.DynamicKey != null && TryFindResource(s.DynamicKey, out var v))
            {
                var key = s.DynamicKey;
                SetValueCore(p, v, true);
                s.DynamicKey = key;
            }
        }

        /// <summary>Re-resolves dynamic resources and implicit styles of this element and its children.</summary>
        internal void RefreshResources()
        {
            List<KeyValuePair<BindableProperty, Slot>> dyn;
            lock (slots) dyn = slots.Where(kv => kv.Value.DynamicKey != null).ToList();
            foreach (var kv in dyn) ApplyDynamic(kv.Key, kv.Value);
            if (this is VisualElement ve && ve.Style == null)
            {
                Style st = null;
                if (TryFindResource(GetType().FullName, out var o)) st = o as Style;
                if (st != implicitStyle)
                {
                    implicitStyle?.Unapply(this);
                    implicitStyle = st;
                    st?.Apply(this);
                }
            }
            foreach (var c in ContextChildren.ToList()) c.RefreshResources();
        }

        public object FindByName(string name)
        {
            for (Element e = this; e != null; e = e.Parent)
                if (e.Scope != null) return e.Scope.FindByName(name);
            throw new InvalidOperationException("This element is not in a namescope");
        }
    }

    public static class NameScopeExtensions
    {
        public static T FindByName<T>(this Element element, string name) => (T)element.FindByName(name);
    }

    public sealed class ResourceDictionary : IDictionary<string, object>
    {
        readonly Dictionary<string, object> inner = new Dictionary<string, object>();
        internal Element Owner;

        public object this[string key]
        {
            get
            {
                if (TryGetValue(key, out var v)) return v;
                throw new KeyNotFoundException($"The resource '{key}' is not present in the dictionary.");
            }
            set { inner[key] = value; Changed(); }
        }

        void Changed()
        {
            if (Owner is Application app) app.MainPage?.RefreshResources();
            else Owner?.RefreshResources();
        }

        public void Add(string key, object value) { inner.Add(key, value); Changed(); }
        public void Add(Style style) => Add(style.TargetType.FullName, style);
        public bool TryGetValue(string key, out object value) => inner.TryGetValue(key, out value);
        public bool ContainsKey(string key) => TryGetValue(key, out _);
        public bool Remove(string key) { var r = inner.Remove(key); Changed(); return r; }
        public void Clear() { inner.Clear(); Changed(); }
        public int Count => inner.Count;
        public ICollection<string> Keys => inner.Keys;
        public ICollection<object> Values => inner.Values;
        public bool IsReadOnly => false;
        public void Add(KeyValuePair<string, object> item) => Add(item.Key, item.Value);
        public bool Contains(KeyValuePair<string, object> item) => ((ICollection<KeyValuePair<string, object>>)inner).Contains(item);
        public void CopyTo(KeyValuePair<string, object>[] array, int arrayIndex) => ((ICollection<KeyValuePair<string, object>>)inner).CopyTo(array, arrayIndex);
        public bool Remove(KeyValuePair<string, object> item) => Remove(item.Key);
        public IEnumerator<KeyValuePair<string, object>> GetEnumerator() => inner.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => inner.GetEnumerator();
    }

    [ContentProperty("Setters")]
    public sealed class Style
    {
        public Style(Type targetType) { TargetType = targetType; }
        public Type TargetType { get; }
        public IList<Setter> Setters { get; } = new List<Setter>();

        internal void Apply(BindableObject target)
        {
            foreach (var s in Setters)
            {
                if (s.Value is BindingBase b) target.SetBinding(s.Property, b);
                else target.SetStyleValue(s.Property, s.Value, true);
            }
        }

        internal void Unapply(BindableObject target)
        {
            foreach (var s in Setters) target.SetStyleValue(s.Property, null, false);
        }
    }

    public sealed class Setter
    {
        public BindableProperty Property { get; set; }
        public object Value { get; set; }
        public string TargetName { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public sealed class ContentPropertyAttribute : Attribute
    {
        public ContentPropertyAttribute(string name) { Name = name; }
        public string Name { get; }
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property | AttributeTargets.Struct | AttributeTargets.Enum | AttributeTargets.Interface)]
    public sealed class TypeConverterAttribute : Attribute
    {
        public TypeConverterAttribute(Type type) { ConverterTypeName = type.AssemblyQualifiedName; }
        public TypeConverterAttribute(string typeName) { ConverterTypeName = typeName; }
        public string ConverterTypeName { get; }
    }

    public abstract class TypeConverter
    {
        public virtual bool CanConvertFrom(Type sourceType) => sourceType == typeof(string);
        public virtual object ConvertFromInvariantString(string value) => throw new NotSupportedException();
    }
}

namespace Xamarin.Forms.Internals
{
    public interface INameScope
    {
        object FindByName(string name);
        void RegisterName(string name, object scopedElement);
    }

    public class NameScope : INameScope
    {
        readonly Dictionary<string, object> names = new Dictionary<string, object>();
        public object FindByName(string name) => names.TryGetValue(name, out var o) ? o : null;
        public void RegisterName(string name, object scopedElement)
        {
            if (names.ContainsKey(name)) throw new ArgumentException($"An element with the name \"{name}\" already exists in this NameScope");
            names[name] = scopedElement;
        }
    }
}
