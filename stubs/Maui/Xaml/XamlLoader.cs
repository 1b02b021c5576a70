// Stand-in for Microsoft.Maui.Controls.Xaml: the run-time loader that builds a view's element tree from its embedded .xaml.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Xml;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Graphics;
using Stubs.Xaml;

namespace Microsoft.Maui.Controls
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ContentPropertyAttribute : Attribute
    {
        public ContentPropertyAttribute(string name) => Name = name;
        public string Name { get; }
    }

    public static class NameScopeExtensions
    {
        public static T FindByName<T>(this Element element, string name) => (T)element.FindByName(name);
    }

    public sealed class RelativeBindingSource
    {
        public Type AncestorType { get; set; }
        public RelativeBindingSourceMode Mode { get; set; } = RelativeBindingSourceMode.FindAncestorBindingContext;
    }

    public enum RelativeBindingSourceMode { Self, FindAncestor, FindAncestorBindingContext }
}

namespace Microsoft.Maui.Controls.Xaml
{
    public class XamlParseException : Exception
    {
        public XamlParseException(string message, Exception inner = null) : base(message, inner) { }
    }

    public static class Extensions
    {
        public static TXaml LoadFromXaml<TXaml>(this TXaml view, Type callingType)
        {
            var xaml = XamlResources.Find(callingType) ?? throw new XamlParseException($"No embedded .xaml has x:Class=\"{callingType.FullName}\"");
            var doc = new XmlDocument();
            doc.LoadXml(xaml);
            var loader = new XamlLoader(view);
            loader.Run(() => { loader.Populate(view, doc.DocumentElement); return view; });
            return view;
        }
    }

    sealed class XamlLoader
    {
        const string MauiNs = "http://schemas.microsoft.com/dotnet/2021/maui";
        static readonly TypeResolver Types = new(MauiNs, "Microsoft.Maui.Controls", "Microsoft.Maui.Controls.Shapes", "Microsoft.Maui.Controls.Maps", "Microsoft.Maui", "Microsoft.Maui.Graphics");
        readonly object _root;
        readonly List<object> _stack = new();
        readonly List<Action> _deferred = new();
        Element _scope;

        public XamlLoader(object root) { _root = root; _scope = root as Element; }

        public object Run(Func<object> build)
        {
            var o = build();
            foreach (var d in _deferred) d();
            return o;
        }

        Type TypeOf(XmlElement el)
        {
            var t = Types.Resolve(el.NamespaceURI, el.LocalName) ?? throw new XamlParseException($"Type {el.Name} not found in xmlns {el.NamespaceURI}");
            var args = el.GetAttribute("TypeArguments", X2009.Ns);
            return args.Length == 0 ? t : t.MakeGenericType(args.Split(',').Select(a => Types.ResolvePrefixed(el, a.Trim())).ToArray());
        }

        object Create(XmlElement el)
        {
            if (X2009.Is(el.NamespaceURI))
                return el.LocalName == "Null" ? null : To(el.InnerText, Types.Resolve(el.NamespaceURI, el.LocalName) ?? throw new XamlParseException("Unknown " + el.Name));
            var type = TypeOf(el);
            if (typeof(ElementTemplate).IsAssignableFrom(type) && !typeof(DataTemplateSelector).IsAssignableFrom(type))
            {
                var content = el.ChildNodes.OfType<XmlElement>().FirstOrDefault(c => !c.LocalName.Contains('.'));
                var stack = _stack.ToList();
                Func<object> load = () =>
                {
                    var sub = new XamlLoader(_root) { _scope = null };
                    sub._stack.AddRange(stack);
                    return sub.Run(() => sub.Create(content));
                };
                return content == null ? Activator.CreateInstance(type) : Activator.CreateInstance(type, load);
            }
            if (!el.ChildNodes.OfType<XmlElement>().Any() && el.InnerText.Trim().Length > 0 && !typeof(Element).IsAssignableFrom(type))
                return To(el.InnerText.Trim(), type);
            object obj;
            if (type == typeof(Style)) obj = new Style(Types.ResolvePrefixed(el, el.GetAttribute("TargetType")));
            else
            {
                var argsEl = el.ChildNodes.OfType<XmlElement>().FirstOrDefault(c => X2009.Is(c.NamespaceURI) && c.LocalName == "Arguments");
                var args = argsEl?.ChildNodes.OfType<XmlElement>().Select(Create).ToArray() ?? Array.Empty<object>();
                try { obj = Activator.CreateInstance(type, args); }
                catch (TargetInvocationException e) { throw new XamlParseException($"Creating {el.Name} failed: {e.InnerException.Message}", e.InnerException); }
            }
            Populate(obj, el);
            return obj;
        }

        public void Populate(object obj, XmlElement el)
        {
            _scope ??= obj as Element;
            var name = el.GetAttribute("Name", X2009.Ns);
            if (name.Length > 0)
            {
                _scope?.RegisterName(name, obj);
                if (obj is Element ne) ne.StyleId ??= name;
            }
            _stack.Add(obj);
            try
            {
                foreach (XmlAttribute a in el.Attributes)
                {
                    var attached = a.NamespaceURI != "" && a.LocalName.Contains('.') && !X2009.Is(a.NamespaceURI);
                    if ((a.NamespaceURI == "" || attached) && !(obj is Style && a.LocalName == "TargetType"))
                    {
                        if (obj is Setter s && a.LocalName == "Property") s.Property = SetterProperty(el, a.Value);
                        else SetAttribute(obj, el, attached ? a.Name : a.LocalName, a.Value);
                    }
                }
                if (obj is Setter { Property: not null, Value: string sv } st) st.Value = To(sv, st.Property.ReturnType);
                var content = new List<(object, XmlElement)>();
                foreach (XmlNode child in el.ChildNodes)
                {
                    if (child is XmlText or XmlCDataSection) { if (child.Value.Trim().Length > 0) content.Add((child.Value.Trim(), null)); continue; }
                    if (child is not XmlElement c || c.NamespaceURI.Contains("markup-compatibility") || X2009.Is(c.NamespaceURI) && c.LocalName == "Arguments") continue;
                    if (c.LocalName.Contains('.')) PropertyElement(obj, c);
                    else content.Add((Create(c), c));
                }
                if (content.Count == 0) return;
                var cp = obj.GetType().GetCustomAttribute<ContentPropertyAttribute>(true);
                if (cp != null) SetValues(obj, cp.Name, content);
                else foreach (var item in content) AddTo(obj, item);
            }
            finally { _stack.RemoveAt(_stack.Count - 1); }
        }

        BindableProperty SetterProperty(XmlElement el, string value)
        {
            var dot = value.LastIndexOf('.');
            var owner = dot < 0 ? _stack.OfType<Style>().LastOrDefault()?.TargetType ?? _root.GetType() : Types.ResolvePrefixed(el, value[..dot]);
            return Bindable(owner, value[(dot + 1)..]) ?? throw new XamlParseException($"No bindable property {value} on {owner}");
        }

        void PropertyElement(object obj, XmlElement c)
        {
            var dot = c.LocalName.IndexOf('.');
            var owner = Types.Resolve(c.NamespaceURI, c.LocalName[..dot]) ?? throw new XamlParseException("Type not found for " + c.Name);
            var prop = c.LocalName[(dot + 1)..];
            var kids = c.ChildNodes.OfType<XmlElement>().ToList();
            var pi = Property(obj.GetType(), prop);
            if (pi?.GetValue(obj) is ResourceDictionary rd && !(kids.Count == 1 && kids[0].LocalName == nameof(ResourceDictionary)))
            {
                _stack.Add(rd);
                try { foreach (var k in kids) AddTo(rd, (Create(k), k)); }
                finally { _stack.RemoveAt(_stack.Count - 1); }
                return;
            }
            var values = kids.Select(x => (Create(x), x)).ToList();
            if (values.Count == 0 && c.InnerText.Trim().Length > 0) values.Add((c.InnerText.Trim(), null));
            if (owner.IsInstanceOfType(obj) || pi != null) SetValues(obj, prop, values);
            else
            {
                var abp = Bindable(owner, prop) ?? throw new XamlParseException($"No attached property {c.Name}");
                if (((BindableObject)obj).GetValue(abp) is IList list && !(values.Count == 1 && abp.ReturnType.IsInstanceOfType(values[0].Item1)))
                    foreach (var v in values) list.Add(v.Item1);
                else Assign(obj, null, abp, values.Single().Item1);
            }
        }

        void SetValues(object obj, string prop, List<(object Value, XmlElement)> values)
        {
            var pi = Property(obj.GetType(), prop);
            var bp = Bindable(obj.GetType(), prop);
            var type = pi?.PropertyType ?? bp?.ReturnType ?? throw new XamlParseException($"No property {prop} on {obj.GetType().Name}");
            var current = pi != null ? pi.GetValue(obj) : ((BindableObject)obj).GetValue(bp);
            if (current is IEnumerable and not string && (values.Count > 1 || !type.IsInstanceOfType(values[0].Value)) && (current is IList || current.GetType().GetMethod("Add") != null))
                foreach (var v in values) AddTo(current, v);
            else Assign(obj, pi, bp, values.Single().Value);
        }

        static void AddTo(object coll, (object Item, XmlElement Source) entry)
        {
            if (coll is ResourceDictionary rd)
            {
                var key = entry.Source?.GetAttribute("Key", X2009.Ns);
                if (!string.IsNullOrEmpty(key)) rd[key] = entry.Item;
                else if (entry.Item is Style s) rd.Add(s);
                else if (entry.Item is ResourceDictionary merged) rd.MergedDictionaries.Add(merged);
                else throw new XamlParseException("Resources need an x:Key");
                return;
            }
            if (coll is IList list) { list.Add(entry.Item); return; }
            var add = coll.GetType().GetMethods().FirstOrDefault(m => m.Name == "Add" && m.GetParameters().Length == 1 && m.GetParameters()[0].ParameterType.IsInstanceOfType(entry.Item))
                ?? throw new XamlParseException($"{coll.GetType().Name} does not take {entry.Item?.GetType().Name}");
            add.Invoke(coll, new[] { entry.Item });
        }

        void SetAttribute(object obj, XmlElement el, string name, string raw)
        {
            var dot = name.IndexOf('.');
            if (dot > 0)
            {
                var owner = Types.ResolvePrefixed(el, name[..dot]) ?? throw new XamlParseException("Type not found for attribute " + name);
                Assign(obj, null, Bindable(owner, name[(dot + 1)..]) ?? throw new XamlParseException("No attached property " + name), Value(raw, el));
                return;
            }
            var type = obj.GetType();
            var ev = type.GetEvent(name);
            if (ev != null) { ev.AddEventHandler(obj, Handlers.Create(ev.EventHandlerType, _root, raw)); return; }
            var pi = Property(type, name);
            var bp = Bindable(type, name);
            if (pi == null && bp == null) throw new XamlParseException($"No property, bindable property, or event found for '{name}' on {type.Name}");
            Assign(obj, pi, bp, Value(raw, el));
        }

        sealed class Reference { public string Name; }

        void Assign(object obj, PropertyInfo pi, BindableProperty bp, object value)
        {
            if (value is Reference r)
            {
                _deferred.Add(() => Assign(obj, pi, bp, (_scope ?? _root as Element)?.FindByName(r.Name) ?? throw new XamlParseException("x:Reference not found: " + r.Name)));
                return;
            }
            if (value is BindingBase b && bp != null && obj is BindableObject bo && !(pi != null && typeof(BindingBase).IsAssignableFrom(pi.PropertyType)))
            {
                bo.SetBinding(bp, b);
                return;
            }
            var converted = To(value, pi?.PropertyType ?? bp.ReturnType);
            if (pi != null && pi.CanWrite) pi.SetValue(obj, converted);
            else if (bp != null && obj is BindableObject bo2) bo2.SetValue(bp, converted);
            else throw new XamlParseException($"Property {pi?.Name} is read-only");
        }

        static PropertyInfo Property(Type t, string name)
        {
            for (; t != null; t = t.BaseType)
                if (t.GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly) is { } p) return p;
            return null;
        }

        static BindableProperty Bindable(Type t, string name)
            => t?.GetField(name + "Property", BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy)?.GetValue(null) as BindableProperty;

        object Value(string raw, XmlElement el)
            => raw.StartsWith("{}") ? raw[2..] : MarkupNode.IsMarkup(raw) ? Markup(MarkupNode.Parse(raw), el) : raw;

        static string Arg(MarkupNode n, string name, int position = -1)
        {
            var kv = n.Named.FirstOrDefault(p => p.Key == name);
            return kv.Key != null ? kv.Value : position >= 0 && n.Positional.Count > position ? n.Positional[position] : null;
        }

        object Markup(MarkupNode n, XmlElement el)
        {
            object Nested(string name, int pos = -1) => Arg(n, name, pos) is { } v ? Value(v, el) : null;
            var isX = X2009.Is(el.GetNamespaceOfPrefix(n.Prefix));
            switch (n.Name)
            {
                case "Binding":
                    return new Binding(Arg(n, "Path", 0) ?? ".", (BindingMode)To(Arg(n, "Mode") ?? "Default", typeof(BindingMode)),
                        (IValueConverter)Nested("Converter"), Nested("ConverterParameter"), Arg(n, "StringFormat"), Nested("Source"))
                    { FallbackValue = Nested("FallbackValue"), TargetNullValue = Nested("TargetNullValue") };
                case "RelativeSource":
                    return new RelativeBindingSource { AncestorType = (Type)Nested("AncestorType"), Mode = (RelativeBindingSourceMode)To(Arg(n, "Mode", 0) ?? "FindAncestorBindingContext", typeof(RelativeBindingSourceMode)) };
                case "StaticResource":
                case "DynamicResource": return FindResource(Arg(n, "Key", 0));
                case "AppThemeBinding": return Nested("Light") ?? Nested("Default");
                case "OnPlatform": return Nested("Android") ?? Nested("Default");
                case "OnIdiom": return Nested("Phone") ?? Nested("Default");
                case "Null" when isX: return null;
                case "Type" when isX: return Types.ResolvePrefixed(el, Arg(n, "TypeName", 0));
                case "Reference" when isX:
                    var rn = Arg(n, "Name", 0);
                    return _scope?.FindByName(rn) ?? new Reference { Name = rn };
                case "Static" when isX:
                    var member = Arg(n, "Member", 0);
                    var dot = member.LastIndexOf('.');
                    var owner = Types.ResolvePrefixed(el, member[..dot]) ?? throw new XamlParseException("x:Static type not found: " + member);
                    var m = owner.GetMember(member[(dot + 1)..], BindingFlags.Public | BindingFlags.Static).FirstOrDefault();
                    return m is FieldInfo f ? f.GetValue(null) : m is PropertyInfo p ? p.GetValue(null) : throw new XamlParseException("x:Static member not found: " + member);
            }
            throw new XamlParseException($"Markup extension {n.Prefix}:{n.Name} is not supported");
        }

        object FindResource(string key)
        {
            for (int i = _stack.Count - 1; i >= 0; i--)
            {
                var rd = _stack[i] as ResourceDictionary ?? (_stack[i] is VisualElement { HasResources: true } v ? v.Resources : null);
                if (rd != null && rd.TryGetValue(key, out var value)) return value;
            }
            if (_root is Element e && e.TryFindResource(key, out var ev)) return ev;
            if (Application.Current?.Resources.TryGetValue(key, out var av) == true) return av;
            throw new XamlParseException($"StaticResource not found for key {key}");
        }

        static readonly Dictionary<string, double> NamedSizes = new(StringComparer.OrdinalIgnoreCase)
        { ["Micro"] = 10, ["Small"] = 12, ["Caption"] = 12, ["Body"] = 14, ["Default"] = 14, ["Medium"] = 16, ["Subtitle"] = 16, ["Large"] = 20, ["Title"] = 24, ["Header"] = 32 };

        static object To(object value, Type t)
        {
            if (t == null || t == typeof(object) || t.IsInstanceOfType(value)) return value;
            if (value == null) return t.IsValueType && Nullable.GetUnderlyingType(t) == null ? Activator.CreateInstance(t) : null;
            if (value is string s)
            {
                var inv = CultureInfo.InvariantCulture;
                double D(string x) => double.Parse(x.Trim(), inv);
                GridLength G(string x) => x.Trim() switch
                {
                    "Auto" or "auto" => GridLength.Auto,
                    var v when v.EndsWith('*') => new GridLength(v.Length == 1 ? 1 : D(v[..^1]), GridUnitType.Star),
                    var v => new GridLength(D(v)),
                };
                if (t == typeof(Color)) return Color.Parse(s.Trim());
                if (t == typeof(Brush)) return new SolidColorBrush(Color.Parse(s.Trim()));
                if (t == typeof(GridLength)) return G(s);
                if (t == typeof(RowDefinitionCollection)) return new RowDefinitionCollection(s.Split(',').Select(x => new RowDefinition(G(x))).ToArray());
                if (t == typeof(ColumnDefinitionCollection)) return new ColumnDefinitionCollection(s.Split(',').Select(x => new ColumnDefinition(G(x))).ToArray());
                if (t == typeof(LayoutOptions)) return typeof(LayoutOptions).GetField(s.Trim()).GetValue(null);
                if (t == typeof(Keyboard)) return typeof(Keyboard).GetProperty(s.Trim()).GetValue(null);
                if (t == typeof(double) && NamedSizes.TryGetValue(s.Trim(), out var size)) return size;
                if (t == typeof(Thickness) || t == typeof(CornerRadius) || t == typeof(Point))
                {
                    var p = s.Split(',').Select(D).ToArray();
                    if (t == typeof(Point)) return new Point(p[0], p[1]);
                    if (t == typeof(CornerRadius)) return p.Length == 1 ? new CornerRadius(p[0]) : new CornerRadius(p[0], p[1], p[2], p[3]);
                    return p.Length switch { 1 => new Thickness(p[0]), 2 => new Thickness(p[0], p[1]), _ => new Thickness(p[0], p[1], p[2], p[3]) };
                }
                if (t == typeof(Shape))
                {
                    var parts = s.Trim().Split(' ', 2);
                    return parts[0] == "RoundRectangle" ? new RoundRectangle { CornerRadius = (CornerRadius)To(parts.ElementAtOrDefault(1) ?? "0", typeof(CornerRadius)) }
                        : parts[0] == "Ellipse" ? new Ellipse() : new Shapes.Rectangle();
                }
                if (Plain.TryConvert(s, t, out var plain)) return plain;
                var conv = TypeDescriptor.GetConverter(t);
                if (conv.CanConvertFrom(typeof(string))) return conv.ConvertFromInvariantString(s);
            }
            if (Plain.TryImplicit(value, t, out var iv)) return iv;
            if (t == typeof(string)) return value.ToString();
            return BindableObject.ConvertTo(value, t);
        }
    }
}
