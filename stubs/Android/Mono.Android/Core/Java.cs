// Stand-in for Mono.Android: Java.Lang, Java.IO, Java.Util, Java.Interop (Object, Exception, Thread, Class, File, Locale...) - members the app calls, plain.
using System;
using System.Collections.Generic;
using Android.Runtime;

namespace Java.Lang
{
    public class Object : IJavaObject, IDisposable
    {
        public Object() { }
        public void Dispose() { Dispose(true); GC.SuppressFinalize(this); }
        protected virtual void Dispose(bool disposing) { }

        public static implicit operator Object(float value) { return new Float(value); }
        public static explicit operator int(Object value) { return value is Number n ? n.IntValue() : throw new InvalidCastException(); }
        public static explicit operator float(Object value) { return value is Number n ? n.FloatValue() : throw new InvalidCastException(); }
        public static explicit operator double(Object value) { return value is Number n ? n.DoubleValue() : throw new InvalidCastException(); }
    }

    public sealed class String : Object, Java.IO.ISerializable
    {
        private readonly string value;
        public String(string value) { this.value = value; }
        public override string ToString() { return value; }
    }

    public sealed class Boolean : Object, Java.IO.ISerializable
    {
        private readonly bool value;
        public Boolean(bool value) { this.value = value; }
        public override string ToString() { return value ? "true" : "false"; }
    }

    public abstract class Number : Object, Java.IO.ISerializable
    {
        public abstract int IntValue();
        public abstract float FloatValue();
        public abstract double DoubleValue();
    }

    public sealed class Integer : Number
    {
        private readonly int value;
        public Integer(int value) { this.value = value; }
        public override int IntValue() { return (int)value; }
        public override float FloatValue() { return (float)value; }
        public override double DoubleValue() { return value; }
        public override string ToString() { return value.ToString(System.Globalization.CultureInfo.InvariantCulture); }
    }

    /// <summary>
    /// Float does not override ToString, so it prints its .NET type name, unlike Java's Float,
    /// which prints its value.
    /// </summary>
    public sealed class Float : Number
    {
        private readonly float value;
        public Float(float value) { this.value = value; }
        public override int IntValue() { return (int)value; }
        public override float FloatValue() { return (float)value; }
        public override double DoubleValue() { return value; }
    }

    public sealed class Class : Object
    {
        private static readonly Dictionary<Type, Class> classes = new Dictionary<Type, Class>();
        private Class(Type type) { Type = type; }
        internal Type Type { get; }
        public string Name { get { return JavaName(Type); } }
        public static Class FromType(Type type)
        {
            lock (classes)
            {
                if (!classes.TryGetValue(type, out Class c))
                {
                    c = new Class(type);
                    classes[type] = c;
                }
                return c;
            }
        }
        /// <summary>
        /// Without a named Register, Activity, Service or BroadcastReceiver attribute, the .NET
        /// full name is used unchanged. Xamarin.Android generates a hashed lowercase Java package
        /// name instead.
        /// </summary>
        internal static string JavaName(Type type)
        {
            foreach (object a in type.GetCustomAttributes(false))
            {
                if (a is RegisterAttribute r && !string.IsNullOrEmpty(r.Name)) return r.Name.Replace('/', '.');
                if (a is Android.App.ActivityAttribute act && !string.IsNullOrEmpty(act.Name)) return act.Name;
                if (a is Android.App.ServiceAttribute svc && !string.IsNullOrEmpty(svc.Name)) return svc.Name;
                if (a is Android.Content.BroadcastReceiverAttribute br && !string.IsNullOrEmpty(br.Name)) return br.Name;
            }
            return type.FullName;
        }
    }

    public class Throwable : System.Exception, IJavaObject
    {
        public Throwable(string message) : base(message) { }
        public void Dispose() { }
    }

    public class Exception : Throwable
    {
        public Exception(string message) : base(message) { }
    }

    public class RuntimeException : Exception
    {
        public RuntimeException(string message) : base(message) { }
    }

    public class IllegalStateException : RuntimeException
    {
        public IllegalStateException(string message) : base(message) { }
    }

    public class IllegalArgumentException : RuntimeException
    {
        public IllegalArgumentException(string message) : base(message) { }
    }

    public class Thread : Object
    {
    }

    public static class Math
    {
        public static double Ceil(double a) { return System.Math.Ceiling(a); }
    }
}

namespace Java.IO
{
    public interface ISerializable : IJavaObject
    {
    }

    public class File : Java.Lang.Object
    {
        private readonly string path;
        /// <summary>
        /// A null path becomes an empty path here, whereas Java's File throws NullPointerException.
        /// </summary>
        public File(string pathname) { path = pathname ?? ""; }
        public string Path { get { return path; } }
        /// <summary>
        /// GetFullPath also collapses ".." segments, which Java's getAbsolutePath leaves in place.
        /// </summary>
        public string AbsolutePath { get { return System.IO.Path.GetFullPath(path); } }
    }
}

namespace Java.Util
{
    public sealed class Locale : Java.Lang.Object
    {
        private readonly System.Globalization.CultureInfo culture;
        private Locale(System.Globalization.CultureInfo culture) { this.culture = culture; }
        public static Locale Default { get { return new Locale(System.Globalization.CultureInfo.CurrentCulture); } }
        public string Language
        {
            get
            {
                string s = culture.TwoLetterISOLanguageName;
                return s == "iv" ? "en" : s;
            }
        }
        public string Country
        {
            get
            {
                string name = culture.Name;
                int dash = name.IndexOf('-');
                if (dash >= 0) return name.Substring(dash + 1);
                return culture.Name.Length == 0 ? "US" : "";
            }
        }
        /// <summary>
        /// The locale argument is ignored. The name is given in the language itself, for example
        /// "français", not in the language of the locale passed in as Java does.
        /// </summary>
        public string GetDisplayLanguage(Locale locale)
        {
            System.Globalization.CultureInfo c = culture.Name.Length == 0 ? new System.Globalization.CultureInfo("en") : culture;
            string name = c.IsNeutralCulture ? c.NativeName : c.Parent.NativeName;
            return name;
        }
    }
}

namespace Java.Util.Concurrent
{
    public sealed class TimeUnit : Java.Lang.Object
    {
        private readonly long nanos;
        private TimeUnit(long nanos) { this.nanos = nanos; }
        public static TimeUnit Milliseconds { get; } = new TimeUnit(1000000L);
        public static TimeUnit Hours { get; } = new TimeUnit(3600000000000L);
        public long Convert(long sourceDuration, TimeUnit sourceUnit)
        {
            // Convert multiplies or divides by the ratio of the two units, so 2 hours to
            // milliseconds gives 2 × 3600000 = 7200000. Overflow wraps around here, where Java
            // saturates at Long.MAX_VALUE.
            if (sourceUnit.nanos >= nanos) return sourceDuration * (sourceUnit.nanos / nanos);
            return sourceDuration / (nanos / sourceUnit.nanos);
        }
        public long ToMillis(long duration) { return Milliseconds.Convert(duration, this); }
    }
}

namespace Java.Interop
{
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false)]
    public sealed class ExportAttribute : Attribute
    {
    }
}
