// Stand-in for Mono.Android: Android.Graphics.Drawables (Drawable, BitmapDrawable, ColorDrawable, LayerDrawable, ShapeDrawable, GradientDrawable) and .Shapes (Shape, RectShape, RoundRectShape) - members the app calls, plain; nothing is drawn.
using System;
using Android.Graphics.Drawables.Shapes;

namespace Android.Graphics.Drawables
{
    public abstract class Drawable : Java.Lang.Object
    {
        private readonly Rect bounds = new Rect();
        private ColorFilter colorFilter;

        public ColorFilter ColorFilter { get { return colorFilter; } }

        public void SetBounds(int left, int top, int right, int bottom) { bounds.Set(left, top, right, bottom); }

        public abstract void Draw(Canvas canvas);

        public virtual Drawable Mutate() { return this; }

        public virtual void SetColorFilter(ColorFilter colorFilter) { this.colorFilter = colorFilter; }
        public virtual void SetColorFilter(Color color, PorterDuff.Mode mode) { SetColorFilter(new PorterDuffColorFilter(color, mode)); }

        public virtual void SetTint(int tintColor) { }

        // As android.graphics.drawable.Drawable.getPadding: no padding unless the drawable has some.
        public virtual bool GetPadding(Rect padding)
        {
            padding.Set(0, 0, 0, 0);
            return false;
        }
    }

    public class BitmapDrawable : Drawable
    {
        private readonly Bitmap bitmap;
        public BitmapDrawable(Android.Content.Res.Resources res, Bitmap bitmap) { this.bitmap = bitmap; }
        public Bitmap Bitmap { get { return bitmap; } }
        public override void Draw(Canvas canvas) { }
    }

    public class ColorDrawable : Drawable
    {
        public ColorDrawable() { }
        public ColorDrawable(Color color) { Color = color; }
        public Color Color { get; set; }
        public override void Draw(Canvas canvas) { }
    }

    public class GradientDrawable : Drawable
    {
        public sealed class Orientation : Java.Lang.Object
        {
            public static readonly Orientation TopBottom = new Orientation("TOP_BOTTOM");
            private readonly string name;
            private Orientation(string name) { this.name = name; }
            public string Name() { return name; }
            public override string ToString() { return name; }
        }

        private readonly Orientation orientation;
        private readonly int[] colors;
        private float cornerRadius;

        public GradientDrawable() { }
        public GradientDrawable(Orientation orientation, int[] colors) { this.orientation = orientation; this.colors = colors; }

        public void SetCornerRadius(float radius) { cornerRadius = radius; }
        public override void Draw(Canvas canvas) { }
    }

    public class LayerDrawable : Drawable
    {
        private readonly Drawable[] layers;

        public LayerDrawable(Drawable[] layers)
        {
            if (layers == null)
            {
                throw new Java.Lang.IllegalArgumentException("No layers given");
            }
            this.layers = (Drawable[])layers.Clone();
        }


        // Nested padding mode (Android's default): the layers' paddings add up.
        public override bool GetPadding(Rect padding)
        {
            int left = 0, top = 0, right = 0, bottom = 0;
            Rect layerPadding = new Rect();
            foreach (Drawable layer in layers)
            {
                if (layer == null)
                {
                    continue;
                }
                layer.GetPadding(layerPadding);
                left += layerPadding.Left; top += layerPadding.Top; right += layerPadding.Right; bottom += layerPadding.Bottom;
            }
            padding.Set(left, top, right, bottom);
            return left != 0 || top != 0 || right != 0 || bottom != 0;
        }

        public override void Draw(Canvas canvas) { }
    }

    public class ShapeDrawable : Drawable
    {
        private readonly Paint paint = new Paint();
        private Rect padding;

        public ShapeDrawable() { }
        public ShapeDrawable(Shape s) { Shape = s; }

        public Paint Paint { get { return paint; } }
        public Shape Shape { get; set; }

        public void SetPadding(int left, int top, int right, int bottom)
        {
            if ((left | top | right | bottom) == 0)
            {
                padding = null;
            }
            else
            {
                padding = new Rect(left, top, right, bottom);
            }
        }

        public override bool GetPadding(Rect padding)
        {
            if (this.padding == null)
            {
                return base.GetPadding(padding);
            }
            padding.Set(this.padding.Left, this.padding.Top, this.padding.Right, this.padding.Bottom);
            return true;
        }

        public override void Draw(Canvas canvas) { }
    }
}

namespace Android.Graphics.Drawables.Shapes
{
    public abstract class Shape : Java.Lang.Object
    {
        public abstract void Draw(Canvas canvas, Paint paint);
    }

    public class RectShape : Shape
    {
        public RectShape() { }
        public override void Draw(Canvas canvas, Paint paint) { }
    }

    public class RoundRectShape : RectShape
    {
        public RoundRectShape(float[] outerRadii, RectF inset, float[] innerRadii) { }
    }
}
