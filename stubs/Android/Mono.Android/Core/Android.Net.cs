// Stand-in for Mono.Android: Android.Net (Uri), Android.Provider, Android.Preferences (PreferenceManager) - members the app calls, plain.
using System;
using Android.Content;
using Android.OS;

namespace Android.Net
{
    public abstract class Uri : Java.Lang.Object, IParcelable
    {
        private sealed class StringUri : Uri
        {
            private readonly string text;
            public StringUri(string text) { this.text = text; }
            public override string ToString() { return text; }
        }

        /// <summary>
        /// The string is stored exactly as given and is never split or checked. A null argument
        /// throws ArgumentNullException here, where Android throws NullPointerException.
        /// </summary>
        public static Uri Parse(string uriString)
        {
            if (uriString == null) throw new ArgumentNullException(nameof(uriString));
            return new StringUri(uriString);
        }

        public static string Encode(string s)
        {
            if (s == null) return null;
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            foreach (byte b in System.Text.Encoding.UTF8.GetBytes(s))
            {
                char c = (char)b;
                bool allowed = (c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9') || "_-!.~'()*".IndexOf(c) >= 0;
                if (allowed) sb.Append(c);
                else sb.Append('%').Append(b.ToString("X2"));
            }
            return sb.ToString();
        }

        public override bool Equals(object obj) { return obj is Uri u && u.ToString() == ToString(); }
        public override int GetHashCode() { return ToString().GetHashCode(); }
    }
}

namespace Android.Provider
{
    public sealed class Settings : Java.Lang.Object
    {
    }
}

namespace Android.Preferences
{
    public class PreferenceManager : Java.Lang.Object
    {
        public static ISharedPreferences GetDefaultSharedPreferences(Context context)
        {
            return context.GetSharedPreferences(context.PackageName + "_preferences", FileCreationMode.Private);
        }
    }
}
