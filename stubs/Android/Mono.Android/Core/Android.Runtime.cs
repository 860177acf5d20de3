// Stand-in for Mono.Android: Android.Runtime (IJavaObject, RegisterAttribute, GeneratedEnumAttribute, JavaCast) - members the app calls, plain.
using System;

namespace Android.Runtime
{
    public interface IJavaObject : IDisposable
    {
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface | AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Constructor, AllowMultiple = false)]
    public sealed class RegisterAttribute : Attribute
    {
        public RegisterAttribute(string name) { Name = name; }
        public string Name { get; }
        public bool DoNotGenerateAcw { get; set; }
    }

    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue, AllowMultiple = false)]
    public sealed class GeneratedEnumAttribute : Attribute
    {
    }

    public static class Extensions
    {
        /// <summary>
        /// This is only a managed cast: the object must already be a TResult in .NET.
        /// Mono.Android's JavaCast checks the Java-side type and can return a new wrapper.
        /// </summary>
        public static TResult JavaCast<TResult>(this IJavaObject instance) where TResult : class, IJavaObject
        {
            if (instance == null) return null;
            TResult result = instance as TResult;
            if (result == null) throw new InvalidCastException("Cannot cast " + instance.GetType().FullName + " to " + typeof(TResult).FullName);
            return result;
        }
    }
}
