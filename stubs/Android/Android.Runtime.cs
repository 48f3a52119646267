// Part of the Android host stand-in: Android.Runtime types that the Android part uses.
using System;
using Java.Interop;

namespace Android.Runtime
{
    /// <summary>
    /// An object with a Java peer (here: none)
    /// </summary>
    public interface IJavaObject : IDisposable, IJavaPeerable
    {
        IntPtr Handle { get; }
    }

    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public class GeneratedEnumAttribute : Attribute
    {
    }
}
