// Stand-in for Mono.Android: Android.OS (Bundle, Build, IBinder, Binder, Environment, IParcelable) - members the app calls, plain.
using System;
using System.Collections.Generic;
using Android.Runtime;

namespace Android.OS
{
    public interface IParcelable : IJavaObject
    {
    }

    public sealed class Bundle : Java.Lang.Object, IParcelable
    {
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public Bundle() { }
        public Bundle(Bundle b) { if (b != null) PutAll(b); }

        public bool ContainsKey(string key) { return values.ContainsKey(key); }
        public ICollection<string> KeySet() { return new List<string>(values.Keys); }
        internal object Raw(string key) { return values.TryGetValue(key, out object v) ? v : null; }
        public void PutAll(Bundle bundle) { foreach (KeyValuePair<string, object> kv in bundle.values) values[kv.Key] = kv.Value; }
        internal void Put(string key, object value) { values[key] = value; }

        private T Get<T>(string key, T defaultValue) { return values.TryGetValue(key, out object v) && v is T t ? t : defaultValue; }

        public void PutBoolean(string key, bool value) { values[key] = value; }
        public void PutInt(string key, int value) { values[key] = value; }
        public void PutString(string key, string value) { values[key] = value; }

        public bool GetBoolean(string key) { return Get(key, false); }
        public bool GetBoolean(string key, bool defaultValue) { return Get(key, defaultValue); }
        public int GetInt(string key) { return Get(key, 0); }
        public int GetInt(string key, int defaultValue) { return Get(key, defaultValue); }
        public string GetString(string key) { return Get<string>(key, null); }
        public int[] GetIntArray(string key) { return Get<int[]>(key, null); }
        public Java.Lang.Object GetParcelable(string key) { return Get<IParcelable>(key, null) as Java.Lang.Object; }

        public Java.IO.ISerializable GetSerializable(string key)
        {
            if (!values.TryGetValue(key, out object v) || v == null) return null;
            switch (v)
            {
                case Java.IO.ISerializable s: return s;
                case string s: return new Java.Lang.String(s);
                case int i: return new Java.Lang.Integer(i);
                case bool b: return new Java.Lang.Boolean(b);
                default: return null;
            }
        }
    }

    public interface IBinder : IJavaObject
    {
    }

    public class Binder : Java.Lang.Object, IBinder
    {
    }

    public enum BuildVersionCodes
    {
        Kitkat = 19,
        M = 23,
        N = 24,
        O = 26,
        P = 28,
    }

    /// <summary>
    /// These values are fixed and never read from the host, so SdkInt is always P (28) and Release
    /// is always "9".
    /// </summary>
    public static class Build
    {
        public static string Brand { get { return "standin"; } }
        public static string Model { get { return "Device stand-in"; } }
        public static string Fingerprint { get { return "standin/device/device:9/PQ3A.190801.002/1:user/release-keys"; } }

        public static class VERSION
        {
            public static BuildVersionCodes SdkInt { get { return BuildVersionCodes.P; } }
            public static string Release { get { return "9"; } }
        }
    }

    public static class Environment
    {
        public static Java.IO.File ExternalStorageDirectory { get { return new Java.IO.File(Android.Host.Device.Current.ExternalDir); } }
    }
}
