// Part of the Android host stand-in: Java.Lang, Java.Lang.Reflect, Java.IO, Java.Util and Java.Interop types that the Android part uses.
using System;
using System.Globalization;
using System.IO;
using System.Runtime.CompilerServices;

namespace Java.Interop
{
    public struct JniObjectReference
    {
    }

    public class JniPeerMembers
    {
    }

    [Flags]
    public enum JniManagedPeerStates
    {
        None = 0,
        Activatable = 1,
        Replaceable = 2
    }

    public interface IJavaPeerable : IDisposable
    {
        int JniIdentityHashCode { get; }
        JniObjectReference PeerReference { get; }
        JniPeerMembers JniPeerMembers { get; }
        JniManagedPeerStates JniManagedPeerState { get; }
        void SetJniIdentityHashCode(int value);
        void SetPeerReference(JniObjectReference reference);
        void SetJniManagedPeerState(JniManagedPeerStates value);
        void UnregisterFromRuntime();
        void DisposeUnlessReferenced();
        void Disposed();
        void Finalized();
    }
}

namespace Java.Lang
{
    using Android.Runtime;
    using Java.Interop;

    /// <summary>
    /// Base of every Java-side object; there is no Java VM here, so the peer members hold nothing
    /// </summary>
    public class Object : IJavaObject
    {
        public IntPtr Handle => IntPtr.Zero;

        public int JniIdentityHashCode => RuntimeHelpers.GetHashCode(this);

        public JniObjectReference PeerReference => default;

        public JniPeerMembers JniPeerMembers => null;

        public JniManagedPeerStates JniManagedPeerState => JniManagedPeerStates.None;

        public void SetJniIdentityHashCode(int value)
        {
        }

        public void SetPeerReference(JniObjectReference reference)
        {
        }

        public void SetJniManagedPeerState(JniManagedPeerStates value)
        {
        }

        public void UnregisterFromRuntime()
        {
        }

        public void DisposeUnlessReferenced()
        {
        }

        public void Disposed()
        {
        }

        public void Finalized()
        {
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
        }

        public static implicit operator Object(int value) => new Boxed(value);

        private class Boxed : Object
        {
            private readonly object value;

            public Boxed(object value)
            {
                this.value = value;
            }

            public override string ToString() => value.ToString();
        }
    }

    public interface ICharSequence : IJavaObject
    {
        string ToString();
    }

    /// <summary>
    /// A Java class: here the .NET type it stands for
    /// </summary>
    public class Class : Object
    {
        private Class(string name, System.Type type)
        {
            Name = name;
            Type = type;
        }

        public string Name { get; }

        /// <summary>
        /// The .NET type, null for a Java class that has no .NET counterpart here
        /// </summary>
        public System.Type Type { get; }

        public static Class FromType(System.Type type) => new Class(type.FullName, type);

        public static Class ForName(string className) => new Class(className, System.Type.GetType(className));

        public Reflect.Field GetDeclaredField(string name) => new Reflect.Field(Type?.GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic));

        public Reflect.Method GetMethod(string name, params Class[] parameterTypes) => new Reflect.Method(Type?.GetMethod(name, Array.ConvertAll(parameterTypes ?? new Class[0], c => c.Type)));
    }
}

namespace Java.Lang.Reflect
{
    /// <summary>
    /// A field of a .NET type; one that does not exist here is set to nothing
    /// </summary>
    public class Field : Object
    {
        private readonly System.Reflection.FieldInfo field;

        internal Field(System.Reflection.FieldInfo field)
        {
            this.field = field;
        }

        public bool Accessible { get; set; }

        public void Set(Object obj, Object value)
        {
            if (field != null && field.FieldType.IsInstanceOfType(value))
                field.SetValue(field.IsStatic ? null : obj, value);
        }
    }

    /// <summary>
    /// A method of a .NET type; one that does not exist here returns null
    /// </summary>
    public class Method : Object
    {
        private readonly System.Reflection.MethodInfo method;

        internal Method(System.Reflection.MethodInfo method)
        {
            this.method = method;
        }

        public Object Invoke(Object obj, params Object[] args) => method?.Invoke(method.IsStatic ? null : obj, args) as Object;
    }
}

namespace Java.IO
{
    public class File : Java.Lang.Object
    {
        private readonly string path;

        public File(string path)
        {
            this.path = path;
        }

        public string AbsolutePath => Path.GetFullPath(path);

        public bool Exists() => System.IO.File.Exists(path) || Directory.Exists(path);

        public bool Delete()
        {
            if (!System.IO.File.Exists(path))
            {
                return false;
            }
            System.IO.File.Delete(path);
            return true;
        }

        /// <summary>
        /// Every file here is readable by its owner; other users are not the app's concern
        /// </summary>
        public bool SetReadable(bool readable, bool ownerOnly) => System.IO.File.Exists(path) || Directory.Exists(path);

        public override string ToString() => path;
    }

    public class FileOutputStream : Java.Lang.Object
    {
        private readonly FileStream stream;

        public FileOutputStream(File file)
        {
            stream = new FileStream(file.AbsolutePath, FileMode.Create, FileAccess.Write);
        }

        public void Write(byte[] buffer, int offset, int count)
        {
            stream.Write(buffer, offset, count);
        }

        protected override void Dispose(bool disposing)
        {
            stream.Dispose();
        }
    }
}

namespace Java.Util
{
    /// <summary>
    /// The locale of this machine's language as it was when the program started (LANG), as a phone's is the system's
    /// whatever culture the app sets
    /// </summary>
    public class Locale : Java.Lang.Object
    {
        private Locale(CultureInfo culture)
        {
            Language = culture.TwoLetterISOLanguageName;
            Country = culture.Name.Contains('-') ? new RegionInfo(culture.Name).TwoLetterISORegionName : string.Empty;
        }

        public static Locale Default => new Locale(CultureInfo.InstalledUICulture);

        public string Language { get; }

        public string Country { get; }
    }
}
