// Stand-in for the phone: what custom views show (the texts their OnDraw draws) and where a finger
// lands on a view that is partly scrolled away.
using System;
using System.Linq;
using Android.Views;

namespace Android.Host
{
    public partial class Device
    {
        /// <summary>The part of a view on the screen: its frame cut by each parent's, as Android clips children.</summary>
        public static (int x, int y, int w, int h) VisibleFrame(View v)
        {
            var f = Frame(v);
            int l = f.x, t = f.y, r = f.x + f.w, b = f.y + f.h;
            for (View p = v.Parent as View; p != null; p = p.Parent as View)
            {
                var pf = Frame(p);
                l = Math.Max(l, pf.x); t = Math.Max(t, pf.y); r = Math.Min(r, pf.x + pf.w); b = Math.Min(b, pf.y + pf.h);
            }
            return (l, t, Math.Max(0, r - l), Math.Max(0, b - t));
        }

        /// <summary>The texts a view's last OnDraw drew where they can be seen, top to bottom and left
        /// to right, quoted; null when none.</summary>
        public static string DrawnText(View v)
        {
            if (v.DrawnTexts == null) return null;
            var f = Frame(v);
            var c = VisibleFrame(v);
            var shown = v.DrawnTexts.Where(t => !string.IsNullOrEmpty(t.text) && f.x + t.x >= c.x && f.x + t.x < c.x + c.w && f.y + t.y >= c.y && f.y + t.y <= c.y + c.h)
                .OrderBy(t => t.y).ThenBy(t => t.x).Select(t => "\"" + t.text + "\"").ToList();
            return shown.Count == 0 ? null : string.Join(" ", shown);
        }
    }
}
