// Stand-in for Mono.Android: Android.Graphics.Drawables (Drawable, BitmapDrawable, ColorDrawable, LayerDrawable, ShapeDrawable, GradientDrawable) and .Shapes (Shape, RectShape, RoundRectShape) - members the app calls, plain; nothing is drawn.
using System;
using Android.Graphics.Drawables.Shapes;

namespace Android.Graphics.Drawables
{
    public abstract class Drawable : Java.Lang.Object
    {
        public void SetBounds(int left, int top, int right, int bottom) { }

        public abstract void Draw(Canvas canvas);

        public virtual Drawable Mutate() { return this; }

        public virtual void SetColorFilter(ColorFilter colorFilter) { }
        public virtual void SetColorFilter(Color color, PorterDuff.Mode mode) { }

        public virtual void SetTint(int tintColor) { }
    }

    public class BitmapDrawable : Drawable
    {
        public BitmapDrawable(Android.Content.Res.Resources res, Bitmap bitmap) { }
        public override void Draw(Canvas canvas) { }
    }

    public class ColorDrawable : Drawable
    {
        public ColorDrawable(Color color) { }
        public override void Draw(Canvas canvas) { }
    }

    public class GradientDrawable : Drawable
    {
        public enum Orientation
        {
            TopBottom,
        }

        public GradientDrawable(Orientation orientation, int[] colors) { }

        public void SetCornerRadius(float radius) { }
        public override void Draw(Canvas canvas) { }
    }

    public class LayerDrawable : Drawable
    {
        public LayerDrawable(Drawable[] layers)
        {
            if (layers == null)
            {
                throw new Java.Lang.IllegalArgumentException("No layers given");
            }
        }

        public override void Draw(Canvas canvas) { }
    }

    public class ShapeDrawable : Drawable
    {
        private readonly Paint paint = new Paint();

        public ShapeDrawable(Shape s) { }

        public Paint Paint { get { return paint; } }

        public void SetPadding(int left, int top, int right, int bottom) { }

        public override void Draw(Canvas canvas) { }
    }
}

namespace Android.Graphics.Drawables.Shapes
{
    public abstract class Shape : Java.Lang.Object
    {
    }

    public class RectShape : Shape
    {
        public RectShape() { }
    }

    public class RoundRectShape : RectShape
    {
        public RoundRectShape(float[] outerRadii, RectF inset, float[] innerRadii) { }
    }
}
