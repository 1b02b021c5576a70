// Stand-in for the Java bindings of Mono.Android (Java.Lang, Java.Interop).
using System;

namespace Java.Lang
{
    public class Object : IDisposable
    {
        public Object() { }
        public Object(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) { }
        public IntPtr Handle => IntPtr.Zero;
        public virtual void Dispose() { }
    }

    public sealed class String : Object
    {
        readonly string _value;
        public String(string value) => _value = value;
        public override string ToString() => _value;
    }
}

namespace Java.Interop
{
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Constructor)]
    public sealed class ExportAttribute : Attribute
    {
        public ExportAttribute() { }
        public ExportAttribute(string name) => Name = name;
        public string Name { get; }
    }
}
