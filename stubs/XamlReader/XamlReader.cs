// Stand-in for the framework-neutral part of the XAML loaders of Xamarin.Forms and .NET MAUI.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Xml;

namespace Stubs.Xaml
{
    public static class X2009
    {
        public const string Ns = "http://schemas.microsoft.com/winfx/2009/xaml";
        public const string Ns2006 = "http://schemas.microsoft.com/winfx/2006/xaml";
        public static bool Is(string ns) => ns == Ns || ns == Ns2006;
    }

    /// <summary>A parsed markup extension: {Name pos, Key=Value}. Values stay raw (may be nested "{...}").</summary>
    public class MarkupNode
    {
        public string Prefix, Name;
        public List<string> Positional = new List<string>();
        public List<KeyValuePair<string, string>> Named = new List<KeyValuePair<string, string>>();

        public static bool IsMarkup(string s) => s != null && s.StartsWith("{") && !s.StartsWith("{}") && s.TrimEnd().EndsWith("}");

        public static MarkupNode Parse(string s)
        {
            s = s.Trim();
            var body = s.Substring(1, s.Length - 2).Trim();
            int i = 0;
            while (i < body.Length && !char.IsWhiteSpace(body[i]) && body[i] != ',') i++;
            var n = new MarkupNode();
            var full = body.Substring(0, i);
            var c = full.IndexOf(':');
            n.Prefix = c < 0 ? "" : full.Substring(0, c);
            n.Name = c < 0 ? full : full.Substring(c + 1);
            foreach (var part in Split(body.Substring(i)))
            {
                var eq = TopLevelIndexOf(part, '=');
                if (eq < 0) n.Positional.Add(Unquote(part));
                else n.Named.Add(new KeyValuePair<string, string>(part.Substring(0, eq).Trim(), Unquote(part.Substring(eq + 1))));
            }
            return n;
        }

        static int TopLevelIndexOf(string s, char ch)
        {
            int depth = 0; bool q = false;
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] == '\'') q = !q;
                else if (q) continue;
                else if (s[i] == '{') depth++;
                else if (s[i] == '}') depth--;
                else if (s[i] == ch && depth == 0) return i;
            }
            return -1;
        }

        static IEnumerable<string> Split(string s)
        {
            int depth = 0, start = 0; bool q = false;
            for (int i = 0; i <= s.Length; i++)
            {
                if (i < s.Length)
                {
                    var ch = s[i];
                    if (ch == '\\' && i + 1 < s.Length) { i++; continue; }
                    if (ch == '\'') q = !q;
                    if (q) continue;
                    if (ch == '{') depth++;
                    else if (ch == '}') depth--;
                    if (!(ch == ',' && depth == 0)) continue;
                }
                var part = s.Substring(start, i - start).Trim();
                if (part.Length > 0) yield return part;
                start = i + 1;
            }
        }

        static string Unquote(string v)
        {
            v = v.Trim();
            if (v.Length >= 2 && v[0] == '\'' && v[v.Length - 1] == '\'') v = v.Substring(1, v.Length - 2);
            return v.Replace("\\,", ",").Replace("\\{", "{").Replace("\\}", "}");
        }
    }

    /// <summary>Maps an xml namespace and a tag to a CLR type over the loaded assemblies.</summary>
    public class TypeResolver
    {
        readonly string defaultXmlns;
        readonly string[] defaultNamespaces;
        public TypeResolver(string defaultXmlns, params string[] defaultNamespaces) { this.defaultXmlns = defaultXmlns; this.defaultNamespaces = defaultNamespaces; }

        static readonly ConcurrentDictionary<string, Type> cache = new ConcurrentDictionary<string, Type>();
        static readonly Dictionary<string, Type> xTypes = new Dictionary<string, Type>
        {
            ["String"] = typeof(string), ["Double"] = typeof(double), ["Int32"] = typeof(int), ["Boolean"] = typeof(bool),
            ["Single"] = typeof(float), ["Int64"] = typeof(long), ["Object"] = typeof(object), ["Char"] = typeof(char),
            ["Decimal"] = typeof(decimal), ["Byte"] = typeof(byte), ["TimeSpan"] = typeof(TimeSpan), ["Uri"] = typeof(Uri),
            ["DateTime"] = typeof(DateTime), ["Int16"] = typeof(short),
        };

        public bool IsDefault(string xmlns) => xmlns == defaultXmlns;

        public Type Resolve(string xmlns, string name)
        {
            if (X2009.Is(xmlns)) return xTypes.TryGetValue(name, out var t) ? t : null;
            return cache.GetOrAdd(xmlns + "|" + name, _ => Find(xmlns, name));
        }

        Type Find(string xmlns, string name)
        {
            string asmName = null;
            string[] namespaces;
            if (xmlns == defaultXmlns) namespaces = defaultNamespaces;
            else if (xmlns.StartsWith("clr-namespace:") || xmlns.StartsWith("using:"))
            {
                var parts = xmlns.Substring(xmlns.IndexOf(':') + 1).Split(';');
                namespaces = new[] { parts[0].Trim() };
                foreach (var p in parts.Skip(1))
                    if (p.Trim().StartsWith("assembly=")) asmName = p.Trim().Substring(9);
                if (asmName != null) try { Assembly.Load(asmName); } catch { }
            }
            else return null;
            for (int pass = 0; pass < 2; pass++)
            {
                foreach (var ns in namespaces)
                    foreach (var cand in new[] { name, name + "Extension", name + "`1" })
                        foreach (var a in AppDomain.CurrentDomain.GetAssemblies())
                        {
                            if (a.IsDynamic) continue;
                            var t = a.GetType(ns + "." + cand, false);
                            if (t != null) return t;
                        }
                // Not found among the loaded assemblies: load the ones they reference (a plug-in may not be loaded yet).
                foreach (var a in AppDomain.CurrentDomain.GetAssemblies().Where(x => !x.IsDynamic).ToList())
                    foreach (var r in a.GetReferencedAssemblies())
                        try { Assembly.Load(r); } catch { }
            }
            return null;
        }

        /// <summary>Resolves "prefix:Name" (or "Name") with the prefixes in scope at an xml node.</summary>
        public Type ResolvePrefixed(XmlNode scope, string qname)
        {
            var c = qname.IndexOf(':');
            var prefix = c < 0 ? "" : qname.Substring(0, c);
            var local = c < 0 ? qname : qname.Substring(c + 1);
            var ns = scope.GetNamespaceOfPrefix(prefix);
            if (string.IsNullOrEmpty(ns) && prefix == "") ns = defaultXmlns;
            return Resolve(ns, local);
        }
    }

    /// <summary>Conversion of attribute text to plain CLR values.</summary>
    public static class Plain
    {
        public static bool TryConvert(string s, Type t, out object value)
        {
            value = null;
            var u = Nullable.GetUnderlyingType(t);
            if (u != null) { if (string.IsNullOrEmpty(s)) return true; t = u; }
            var inv = CultureInfo.InvariantCulture;
            var st = s?.Trim();
            if (t == typeof(string) || t == typeof(object)) { value = s; return true; }
            if (t.IsEnum)
            {
                try { value = Enum.Parse(t, st.Replace("|", ","), true); return true; } catch { return false; }
            }
            if (t == typeof(bool)) { if (bool.TryParse(st, out var b)) { value = b; return true; } return false; }
            if (t == typeof(Uri)) { value = new Uri(st, UriKind.RelativeOrAbsolute); return true; }
            if (t == typeof(TimeSpan)) { if (TimeSpan.TryParse(st, inv, out var ts)) { value = ts; return true; } return false; }
            if (t == typeof(char)) { value = st.Length > 0 ? st[0] : '\0'; return true; }
            if (t.IsPrimitive || t == typeof(decimal) || t == typeof(DateTime))
            {
                try { value = Convert.ChangeType(st, t, inv); return true; } catch { return false; }
            }
            return false;
        }

        /// <summary>Applies a user-defined implicit conversion (op_Implicit) if the value's or target type has one.</summary>
        public static bool TryImplicit(object v, Type t, out object value)
        {
            value = null;
            if (v == null) return false;
            foreach (var owner in new[] { v.GetType(), t })
                foreach (var m in owner.GetMethods(BindingFlags.Public | BindingFlags.Static))
                    if ((m.Name == "op_Implicit" || m.Name == "op_Explicit") && t.IsAssignableFrom(m.ReturnType)
                        && m.GetParameters().Length == 1 && m.GetParameters()[0].ParameterType.IsInstanceOfType(v))
                    { value = m.Invoke(null, new[] { v }); return true; }
            return false;
        }
    }

    /// <summary>Finds the .xaml embedded in an assembly by its x:Class.</summary>
    public static class XamlResources
    {
        static readonly ConcurrentDictionary<Assembly, Dictionary<string, string>> byAssembly = new ConcurrentDictionary<Assembly, Dictionary<string, string>>();
        static readonly Regex xClass = new Regex("x:Class\\s*=\\s*\"([^\"]+)\"");

        public static string Find(Type type)
        {
            var map = byAssembly.GetOrAdd(type.Assembly, a =>
            {
                var d = new Dictionary<string, string>();
                foreach (var name in a.GetManifestResourceNames().Where(n => n.EndsWith(".xaml", StringComparison.OrdinalIgnoreCase)))
                    using (var s = a.GetManifestResourceStream(name))
                    using (var r = new StreamReader(s))
                    {
                        var text = r.ReadToEnd();
                        var m = xClass.Match(text);
                        if (m.Success && !d.ContainsKey(m.Groups[1].Value)) d[m.Groups[1].Value] = text;
                    }
                return d;
            });
            return map.TryGetValue(type.FullName, out var x) ? x : null;
        }
    }

    public static class Handlers
    {
        /// <summary>A delegate of the event's type that calls the named method of the target, casting the arguments.</summary>
        public static Delegate Create(Type delegateType, object target, string methodName)
        {
            var invoke = delegateType.GetMethod("Invoke");
            var ps = invoke.GetParameters().Select(p => Expression.Parameter(p.ParameterType, p.Name)).ToArray();
            MethodInfo m = null;
            for (var t = target.GetType(); t != null && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                     .FirstOrDefault(x => x.Name == methodName && x.GetParameters().Length == ps.Length);
            if (m == null) throw new MissingMethodException(target.GetType().FullName, methodName);
            var args = m.GetParameters().Select((p, i) => (Expression)Expression.Convert(ps[i], p.ParameterType)).ToArray();
            Expression call = m.IsStatic ? Expression.Call(m, args) : Expression.Call(Expression.Constant(target), m, args);
            if (invoke.ReturnType == typeof(void) && m.ReturnType != typeof(void)) call = Expression.Block(typeof(void), call);
            return Expression.Lambda(delegateType, call, ps).Compile();
        }
    }
}
