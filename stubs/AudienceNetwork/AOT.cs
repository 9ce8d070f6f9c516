// Stand-in for Unity's AOT namespace (Unity engine, IL2CPP support): the Audience Network fragments in src only import
// it; the attribute marks native callbacks and does nothing.
using System;

namespace AOT
{
    [AttributeUsage(AttributeTargets.Method)]
    public class MonoPInvokeCallbackAttribute : Attribute
    {
        public MonoPInvokeCallbackAttribute(Type type) { }
    }
}
