// Stand-in for Mono.Android: Android.Text (TextPaint) and Android.Text.Method (ITransformationMethod) - members the app calls, plain.
using Android.Graphics;
using Android.Runtime;

namespace Android.Text
{
    public class TextPaint : Paint
    {
        public TextPaint() { }
    }
}

namespace Android.Text.Method
{
    public interface ITransformationMethod : IJavaObject
    {
    }
}

// The app imports these namespaces but uses none of their types.
namespace Android.Text.Style
{
    internal class NamespaceMarker { }
}

namespace Android.Views.InputMethods
{
    internal class NamespaceMarker { }
}
