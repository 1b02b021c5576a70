// Stand-in for Xamarin.Forms.Xaml: the run-time loader that builds an element tree from a page's embedded .xaml.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml;
using Stubs.Xaml;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Xaml
{
    [Flags]
    public enum XamlCompilationOptions { Skip = 1, Compile = 2 }

    [AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Module | AttributeTargets.Class, Inherited = false)]
    public sealed class XamlCompilationAttribute : Attribute
    {
        public XamlCompilationAttribute(XamlCompilationOptions xamlCompilationOptions) { XamlCompilationOptions = xamlCompilationOptions; }
        public XamlCompilationOptions XamlCompilationOptions { get; set; }
    }

    public class XamlParseException : Exception
    {
        public XamlParseException(string message, Exception innerException = null) : base(message, innerException) { }
    }

    public static class Extensions
    {
        public static TXaml LoadFromXaml<TXaml>(this TXaml view, Type callingType)
        {
            var xaml = XamlResources.Find(callingType) ?? throw new XamlParseException($"No embedded .xaml has x:Class=\"{callingType.FullName}\"");
            try { return view.LoadFromXaml(xaml); }
            catch (XamlParseException e) { throw new XamlParseException(callingType.FullName + ".xaml: " + e.Message, e); }
        }

        public static TXaml LoadFromXaml<TXaml>(this TXaml view, string xaml)
        {
            var doc = new XmlDocument();
            doc.LoadXml(xaml);
            new XamlLoader(view, new NameScope(), new List<object>()).Fill(view, doc.DocumentElement);
            return view;
        }
    }

    /// <summary>Builds objects from xaml elements: types by xmlns, attributes through converters, markup extensions, templates.</summary>
    internal class XamlLoader
    {
        const string FormsNs = "http://xamarin.com/schemas/2014/forms";
        static readonly TypeResolver types = new TypeResolver(FormsNs, "Xamarin.Forms", "Xamarin.Forms.Xaml");

        readonly object root;
        readonly NameScope scope;
        readonly List<object> stack;
        readonly List<Action> deferred = new List<Action>();
        XamlLoader outer;

        public XamlLoader(object root, NameScope scope, List<object> stack) { this.root = root; this.scope = scope; this.stack = stack; }

        /// <summary>A name in this xaml's scope, else in the scope of the xaml around a template.</summary>
        object Named(string name) => scope.FindByName(name) ?? outer?.Named(name);

        sealed class Dynamic { public string Key; }
        sealed class Reference { public string Name; public Func<object, object> Wrap = o => o; }

        public void Fill(object target, XmlElement el)
        {
            if (target is Element e) e.Scope = scope;
            Populate(target, el);
            foreach (var d in deferred) d();
        }

        static bool IsIgnorable(string ns) => ns.Contains("/design") || ns.Contains("markup-compatibility");

        Type TypeOf(XmlElement el)
        {
            var t = types.Resolve(el.NamespaceURI, el.LocalName);
            if (t == null) throw new XamlParseException($"Type {el.Name} not found in xmlns {el.NamespaceURI}");
            var args = el.GetAttribute("TypeArguments", X2009.Ns);
            if (args.Length > 0)
                t = t.MakeGenericType(args.Split(',').Select(a => types.ResolvePrefixed(el, a.Trim()) ?? throw new XamlParseException("Type " + a + " not found")).ToArray());
            return t;
        }

        object Create(XmlElement el)
        {
            if (X2009.Is(el.NamespaceURI))
            {
                if (el.LocalName == "Null") return null;
                var xt = types.Resolve(el.NamespaceURI, el.LocalName) ?? throw new XamlParseException("Unknown " + el.Name);
                var v = Conv.To(el.InnerText, xt);
                var xn = el.GetAttribute("Name", X2009.Ns);
                if (xn.Length > 0) scope.RegisterName(xn, v);
                return v;
            }
            var type = TypeOf(el);
            if (type == typeof(StaticResourceExtension)) return FindResource(el.GetAttribute("Key"));
            if (typeof(ElementTemplate).IsAssignableFrom(type) && !typeof(DataTemplateSelector).IsAssignableFrom(type))
            {
                var template = (ElementTemplate)Activator.CreateInstance(type);
                var snapshot = stack.ToList();
                var content = el.ChildNodes.OfType<XmlElement>().FirstOrDefault(c => !c.LocalName.Contains("."));
                if (content != null)
                    template.LoadTemplate = () =>
                    {
                        var sub = new XamlLoader(root, new NameScope(), snapshot.ToList()) { outer = this };
                        var o = sub.Create(content);
                        if (o is Element e) e.Scope = sub.scope;
                        foreach (var d in sub.deferred) d();
                        return o;
                    };
                return template;
            }
            object obj;
            if (!el.ChildNodes.OfType<XmlElement>().Any() && el.InnerText.Trim().Length > 0 && Conv.ConverterFor(type) != null)
                return Conv.To(el.InnerText.Trim(), type);
            if (type == typeof(Style))
            {
                var tt = el.GetAttribute("TargetType");
                obj = new Style(MarkupNode.IsMarkup(tt) ? (Type)Value(tt, el, null) : types.ResolvePrefixed(el, tt));
            }
            else
            {
                var argsEl = el.ChildNodes.OfType<XmlElement>().FirstOrDefault(c => X2009.Is(c.NamespaceURI) && c.LocalName == "Arguments");
                var args = argsEl?.ChildNodes.OfType<XmlElement>().Select(Create).ToArray() ?? new object[0];
                try { obj = args.Length == 0 ? Activator.CreateInstance(type) : Activator.CreateInstance(type, args); }
                catch (TargetInvocationException e) { throw new XamlParseException($"Creating {el.Name} failed: {e.InnerException.Message}", e.InnerException); }
            }
            Populate(obj, el);
            return obj;
        }

        void Populate(object obj, XmlElement el)
        {
            if (obj is Element se && se.Scope == null) se.Scope = scope;
            var name = el.GetAttribute("Name", X2009.Ns);
            if (name.Length > 0)
            {
                scope.RegisterName(name, obj);
                if (obj is Element ne && ne.StyleId == null) ne.StyleId = name;
            }
            stack.Add(obj);
            try
            {
                foreach (XmlAttribute a in el.Attributes)
                {
                    try
                    {
                        if (a.NamespaceURI == "")
                        {
                            if (obj is Style && a.LocalName == "TargetType") continue;
                            if (obj is Setter && a.LocalName == "Property") { ((Setter)obj).Property = SetterProperty(el, a.Value); continue; }
                            SetAttribute(obj, el, a.LocalName, a.Value, null);
                        }
                        else if (a.NamespaceURI.StartsWith("clr-namespace:") || a.NamespaceURI.StartsWith("using:")) SetAttribute(obj, el, a.LocalName, a.Value, a.NamespaceURI);
                    }
                    catch (Exception e) when (!(e is XamlParseException))
                    {
                        throw new XamlParseException($"<{el.Name} {a.Name}=\"{a.Value}\">: {e.Message}", e);
                    }
                }
                var content = new List<(object, XmlElement)>();
                foreach (XmlNode child in el.ChildNodes)
                {
                    if (child is XmlText || child is XmlCDataSection) { if (child.Value.Trim().Length > 0) content.Add((child.Value.Trim(), null)); continue; }
                    if (!(child is XmlElement c) || IsIgnorable(c.NamespaceURI)) continue;
                    if (X2009.Is(c.NamespaceURI) && c.LocalName == "Arguments") continue;
                    if (c.LocalName.Contains(".")) PropertyElement(obj, c);
                    else if (obj is ResourceDictionary) AddTo(obj, (Create(c), c));
                    else content.Add((Create(c), c));
                }
                if (content.Count > 0) SetContent(obj, el, content);
            }
            finally { stack.RemoveAt(stack.Count - 1); }
        }

        BindableProperty SetterProperty(XmlElement el, string value)
        {
            var style = stack.OfType<Style>().LastOrDefault();
            var dot = value.LastIndexOf('.');
            var owner = dot < 0 ? style?.TargetType : types.ResolvePrefixed(el, value.Substring(0, dot));
            return FindBindable(owner, value.Substring(dot + 1)) ?? throw new XamlParseException($"No bindable property {value} on {owner}");
        }

        void SetContent(object obj, XmlElement el, List<(object, XmlElement)> content)
        {
            var cp = obj.GetType().GetCustomAttribute<ContentPropertyAttribute>(true);
            if (cp == null)
            {
                if (IsCollection(obj)) { foreach (var c in content) AddTo(obj, c); return; }
                throw new XamlParseException($"{el.Name} has no content property");
            }
            SetValues(obj, cp.Name, content, el);
        }

        void PropertyElement(object obj, XmlElement c)
        {
            var dot = c.LocalName.IndexOf('.');
            var owner = types.Resolve(c.NamespaceURI, c.LocalName.Substring(0, dot)) ?? throw new XamlParseException("Type not found for " + c.Name);
            var prop = c.LocalName.Substring(dot + 1);
            var kids = c.ChildNodes.OfType<XmlElement>().Where(x => !IsIgnorable(x.NamespaceURI)).ToList();
            if (FindProperty(obj.GetType(), prop)?.GetValue(obj) is ResourceDictionary rd && !(kids.Count == 1 && kids[0].LocalName == nameof(ResourceDictionary)))
            {
                stack.Add(rd);
                try { foreach (var k in kids) AddTo(rd, (Create(k), k)); }
                finally { stack.RemoveAt(stack.Count - 1); }
                return;
            }
            var values = kids.Select(x => (Create(x), x)).ToList();
            if (values.Count == 0 && c.InnerText.Trim().Length > 0) values.Add((c.InnerText.Trim(), null));
            if (owner.IsInstanceOfType(obj) || FindProperty(obj.GetType(), prop) != null) SetValues(obj, prop, values, c);
            else Assign(obj, null, FindBindable(owner, prop) ?? throw new XamlParseException($"No attached property {c.Name}"), values.Single().Item1);
        }

        void SetValues(object obj, string prop, List<(object, XmlElement)> values, XmlElement el)
        {
            var pi = FindProperty(obj.GetType(), prop);
            var bp = FindBindable(obj.GetType(), prop);
            var type = pi?.PropertyType ?? bp?.ReturnType;
            if (type == null) throw new XamlParseException($"No property {prop} on {obj.GetType().Name}");
            if (values.Count == 1 && (values[0].Item1 == null || type.IsInstanceOfType(values[0].Item1)))
            {
                Assign(obj, pi, bp, values[0].Item1);
                return;
            }
            var current = pi != null && pi.CanRead ? pi.GetValue(obj) : bp != null ? ((BindableObject)obj).GetValue(bp) : null;
            if (current != null && IsCollection(current)) { foreach (var v in values) AddTo(current, v); return; }
            if (values.Count > 1) throw new XamlParseException($"{prop} of {el.Name} takes one value");
            Assign(obj, pi, bp, values[0].Item1);
        }

        static bool IsCollection(object o) => o is IList || o is ResourceDictionary || !(o is string) && o is IEnumerable && o.GetType().GetMethod("Add", new[] { typeof(View) }) != null;

        void AddTo(object coll, (object, XmlElement) entry)
        {
            var (item, source) = entry;
            if (coll is ResourceDictionary rd)
            {
                var key = source?.GetAttribute("Key", X2009.Ns);
                if (!string.IsNullOrEmpty(key)) rd.Add(key, item);
                else if (item is Style s) rd.Add(s);
                else throw new XamlParseException("Resources need an x:Key");
                return;
            }
            if (coll is IList list) { list.Add(item); return; }
            coll.GetType().GetMethods().First(m => m.Name == "Add" && m.GetParameters().Length == 1 && m.GetParameters()[0].ParameterType.IsInstanceOfType(item)).Invoke(coll, new[] { item });
        }

        void SetAttribute(object obj, XmlElement el, string name, string raw, string ns)
        {
            var dot = name.IndexOf('.');
            if (dot > 0)
            {
                var owner = ns != null ? types.Resolve(ns, name.Substring(0, dot)) : types.ResolvePrefixed(el, name.Substring(0, dot));
                if (owner == null) throw new XamlParseException("Type not found for attribute " + name);
                var abp = FindBindable(owner, name.Substring(dot + 1)) ?? throw new XamlParseException("No attached property " + name);
                Assign(obj, null, abp, Value(raw, el, obj));
                return;
            }
            var type = obj.GetType();
            var ev = type.GetEvent(name);
            if (ev != null)
            {
                ev.AddEventHandler(obj, Handlers.Create(ev.EventHandlerType, root, raw));
                return;
            }
            var pi = FindProperty(type, name);
            var bp = FindBindable(type, name);
            if (pi == null && bp == null) throw new XamlParseException($"No property, bindable property, or event found for '{name}' on {type.Name}");
            Assign(obj, pi, bp, Value(raw, el, obj), pi?.GetCustomAttribute<TypeConverterAttribute>());
        }

        void Assign(object obj, PropertyInfo pi, BindableProperty bp, object value, TypeConverterAttribute conv = null)
        {
            if (value is Reference r)
            {
                deferred.Add(() => Assign(obj, pi, bp, r.Wrap(Named(r.Name) ?? throw new XamlParseException("x:Reference not found: " + r.Name))));
                return;
            }
            var bo = obj as BindableObject;
            if (value is BindingBase b && bp != null && bo != null && !(pi != null && typeof(BindingBase).IsAssignableFrom(pi.PropertyType)))
            {
                bo.SetBinding(bp, b);
                return;
            }
            if (value is Dynamic d && bp != null && obj is Element de)
            {
                de.SetDynamicResource(bp, d.Key);
                return;
            }
            var type = pi?.PropertyType ?? bp.ReturnType;
            var converted = Conv.To(value, type, value is string ? Conv.ConverterFrom(conv) : null);
            if (pi != null && pi.CanWrite) pi.SetValue(obj, converted);
            else if (bp != null && bo != null) bo.SetValue(bp, converted);
            else if (pi != null && converted is IEnumerable items && IsCollection(pi.GetValue(obj)))
                foreach (var i in items) AddTo(pi.GetValue(obj), (i, null));
            else throw new XamlParseException($"Property {pi?.Name} is read-only");
        }

        static PropertyInfo FindProperty(Type t, string name)
        {
            for (; t != null; t = t.BaseType)
            {
                var p = t.GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                if (p != null) return p;
            }
            return null;
        }

        static BindableProperty FindBindable(Type t, string name)
            => t?.GetField(name + "Property", BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy)?.GetValue(null) as BindableProperty;

        object Value(string raw, XmlElement el, object target)
        {
            if (raw.StartsWith("{}")) return raw.Substring(2);
            return MarkupNode.IsMarkup(raw) ? Markup(MarkupNode.Parse(raw), el, target) : raw;
        }

        string Arg(MarkupNode n, string name, int position = -1)
        {
            var kv = n.Named.FirstOrDefault(p => p.Key == name);
            if (kv.Key != null) return kv.Value;
            return position >= 0 && n.Positional.Count > position ? n.Positional[position] : null;
        }

        object Markup(MarkupNode n, XmlElement el, object target)
        {
            object Nested(string name, int pos = -1) { var v = Arg(n, name, pos); return v == null ? null : Value(v, el, target); }
            var isX = X2009.Is(el.GetNamespaceOfPrefix(n.Prefix));
            switch (n.Name)
            {
                case "Binding":
                    Binding Make(object source) => new Binding(Arg(n, "Path", 0) ?? ".", (BindingMode)Conv.To(Arg(n, "Mode") ?? "Default", typeof(BindingMode)),
                        (IValueConverter)Nested("Converter"), Nested("ConverterParameter"), Arg(n, "StringFormat"), source);
                    var src = Nested("Source");
                    return src is Reference fr ? new Reference { Name = fr.Name, Wrap = o => Make(o) } : (object)Make(src);
                case "TemplateBinding":
                    return new TemplateBinding(Arg(n, "Path", 0) ?? ".") { Converter = (IValueConverter)Nested("Converter"), ConverterParameter = Nested("ConverterParameter") };
                case "StaticResource": return FindResource(Arg(n, "Key", 0));
                case "DynamicResource": return new Dynamic { Key = Arg(n, "Key", 0) };
                case "Null" when isX: return null;
                case "Type" when isX: return types.ResolvePrefixed(el, Arg(n, "TypeName", 0));
                case "Reference" when isX:
                    var rn = Arg(n, "Name", 0);
                    return Named(rn) ?? (object)new Reference { Name = rn };
                case "Static" when isX:
                    var member = Arg(n, "Member", 0);
                    var dot = member.LastIndexOf('.');
                    var owner = types.ResolvePrefixed(el, member.Substring(0, dot)) ?? throw new XamlParseException("x:Static type not found: " + member);
                    var m = owner.GetMember(member.Substring(dot + 1), BindingFlags.Public | BindingFlags.Static).FirstOrDefault();
                    return m is FieldInfo f ? f.GetValue(null) : m is PropertyInfo p ? p.GetValue(null) : throw new XamlParseException("x:Static member not found: " + member);
                case "OnPlatform":
                    return Nested(Device.RuntimePlatform) ?? Nested("Default");
                case "OnIdiom":
                    return Nested(Device.Idiom.ToString()) ?? Nested("Default");
                case "ConstraintExpression":
                    var factor = Conv.To(Arg(n, "Factor") ?? "0", typeof(double));
                    var constant = (double)Conv.To(Arg(n, "Constant") ?? "0", typeof(double));
                    var prop = Arg(n, "Property");
                    var kind = (ConstraintType)Conv.To(Arg(n, "Type") ?? "Constant", typeof(ConstraintType));
                    double Measure(VisualElement v) => v == null ? 0 : (double)Conv.To(v.GetType().GetProperty(prop).GetValue(v), typeof(double)) * (double)factor + constant;
                    if (kind == ConstraintType.Constant) return Constraint.Constant(constant);
                    if (kind == ConstraintType.RelativeToParent) return Constraint.RelativeToParent(Measure);
                    var elementName = Arg(n, "ElementName");
                    return Constraint.RelativeToParent(l => Measure(l.FindByName(elementName) as VisualElement));
            }
            throw new XamlParseException($"Markup extension {n.Prefix}:{n.Name} is not supported");
        }

        object FindResource(string key)
        {
            for (int i = stack.Count - 1; i >= 0; i--)
            {
                var o = stack[i];
                var rd = o as ResourceDictionary ?? (o as Element)?.OwnResources;
                if (rd != null && rd.TryGetValue(key, out var v)) return v;
            }
            foreach (var o in stack.OfType<Element>().Reverse())
                if (o.TryFindResource(key, out var v)) return v;
            if (Application.Current?.Resources.TryGetValue(key, out var av) == true) return av;
            throw new XamlParseException($"StaticResource not found for key {key}");
        }
    }

    public sealed class StaticResourceExtension
    {
        public string Key { get; set; }
    }
}

namespace Xamarin.Forms.Xaml.Diagnostics
{
    public static class VisualDiagnostics { }
}
