// Stand-in hook (not part of MAUI): what the phone services were asked to do, and the answers set for them.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.Maui.StandIn
{
    public static class PhoneLog
    {
        static readonly List<string> _asked = new();

        public static readonly Dictionary<string, string> Answers = new(StringComparer.OrdinalIgnoreCase);

        public static IReadOnlyList<string> Asked { get { lock (_asked) return _asked.ToList(); } }

        public static event Action<string> Requested;

        public static void Ask(string what)
        {
            lock (_asked) _asked.Add(what);
            Requested?.Invoke(what);
        }

        public static void Clear() { lock (_asked) _asked.Clear(); }

        public static string Answer(string key, string fallback)
        {
            lock (Answers) if (Answers.TryGetValue(key, out var v)) return v;
            return Environment.GetEnvironmentVariable("CUSTOMERAPP_" + key.ToUpperInvariant()) ?? fallback;
        }
    }
}

namespace Microsoft.Maui.StandIn
{
    public static class Handlers
    {
        public static Func<Microsoft.Maui.Controls.Element, IElementHandler> Create { get; set; }
    }
}
