// Stand-in for the phone: layouts inflated from src/Resources/layout, the layout pass, drawing,
// touch and gestures, and what the screen shows.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Support.V4.View;
using Android.Support.V4.Widget;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Android.Host
{
    public partial class Device
    {
        private const string AndroidNs = "http://schemas.android.com/apk/res/android";
        private Dictionary<string, Type> viewTypes;

        public string AssetsDir { get { return System.IO.Path.Combine(System.IO.Path.GetDirectoryName(App.Location), "Assets"); } }

        /// <summary>The file of a drawable or mipmap id in ResourcesDir, or null.</summary>
        public string ResourceFile(int id, string extension)
        {
            foreach (string kind in new[] { "Drawable", "Mipmap" })
            {
                string name = ResourceName(kind, id);
                string path = name == null ? null : System.IO.Path.Combine(ResourcesDir, kind.ToLowerInvariant(), name + extension);
                if (path != null && File.Exists(path)) return path;
            }
            return null;
        }

        // Inflating

        public View Inflate(Context context, int layoutId, ViewGroup root, bool attachToRoot)
        {
            string name = ResourceName("Layout", layoutId);
            string path = name == null ? null : System.IO.Path.Combine(ResourcesDir, "layout", name + ".xml");
            if (path == null || !File.Exists(path)) throw new Resources.NotFoundException("No resource 0x" + layoutId.ToString("x"));
            XElement e = XDocument.Load(path).Root;
            View view = CreateView(context, e);
            if (root == null) return view;
            view.LayoutParameters = root.GenerateLayoutParams(new XmlAttributes(e));
            if (!attachToRoot) return view;
            root.AddView(view);
            return root;
        }

        private View CreateView(Context context, XElement e)
        {
            XmlAttributes attrs = new XmlAttributes(e);
            Type type = ViewType(e.Name.LocalName);
            View view = (View)Activator.CreateInstance(type, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new object[] { context, attrs }, null);
            string id = attrs.GetAttributeValue(AndroidNs, "id");
            if (id != null) view.Id = ResourceId("Id", id.Substring(id.IndexOf('/') + 1));
            string text = attrs.GetAttributeValue(AndroidNs, "text");
            if (text != null && view is TextView textView)
                textView.Text = text.StartsWith("@string/") ? GetString(ResourceId("String", text.Substring(8))) : text;
            if (view is LinearLayout linear && attrs.GetAttributeValue(AndroidNs, "orientation") == "vertical") linear.Orientation = Orientation.Vertical;
            string visibility = attrs.GetAttributeValue(AndroidNs, "visibility");
            if (visibility != null) view.Visibility = visibility == "gone" ? ViewStates.Gone : visibility == "invisible" ? ViewStates.Invisible : ViewStates.Visible;
            foreach (XElement c in e.Elements())
            {
                ViewGroup group = (ViewGroup)view;
                View child = CreateView(context, c);
                child.LayoutParameters = group.GenerateLayoutParams(new XmlAttributes(c));
                group.AddView(child);
            }
            return view;
        }

        // Android widget short names are Android.Widget / Android.Views types; dotted names are a
        // [Register] name or a full type name, in the stand-in or the app.
        private Type ViewType(string name)
        {
            if (viewTypes == null)
            {
                viewTypes = new Dictionary<string, Type>();
                foreach (Type t in typeof(View).Assembly.GetTypes().Concat(App.GetTypes()).Where(t => typeof(View).IsAssignableFrom(t) && !t.IsAbstract))
                {
                    viewTypes[t.FullName] = t;
                    // A short tag name is looked up only among Android.Widget and Android.Views
                    // types here, while Android's inflater also tries android.webkit and
                    // android.app for names without a dot.
                    if (t.Namespace == "Android.Widget" || t.Namespace == "Android.Views") viewTypes[t.Name] = t;
                    Android.Runtime.RegisterAttribute register = t.GetCustomAttribute<Android.Runtime.RegisterAttribute>(false);
                    if (register != null) viewTypes[register.Name.Replace('/', '.')] = t;
                }
            }
            if (viewTypes.TryGetValue(name, out Type type)) return type;
            throw new Java.Lang.RuntimeException("Layout names an unknown view class: " + name);
        }

        /// <summary>layout_width / layout_height of an inflated view: match_parent, wrap_content, NNdp, NNsp or NNpx.</summary>
        public static int Dimension(View parent, IAttributeSet attrs, string name)
        {
            string v = attrs.GetAttributeValue(AndroidNs, name) ?? "wrap_content";
            if (v == "match_parent" || v == "fill_parent") return ViewGroup.LayoutParams.MatchParent;
            if (v == "wrap_content") return ViewGroup.LayoutParams.WrapContent;
            DisplayMetrics m = parent.Resources.DisplayMetrics;
            // Only match_parent, fill_parent, wrap_content and numbers ending in dp, dip, sp or px
            // are read here. Android also accepts pt, in, mm and @dimen references, which this
            // parse does not take.
            float scale = v.EndsWith("dp") || v.EndsWith("dip") ? m.Density : v.EndsWith("sp") ? m.ScaledDensity : 1;
            return (int)(float.Parse(v.TrimEnd('d', 'i', 'p', 's', 'x'), System.Globalization.CultureInfo.InvariantCulture) * scale + 0.5f);
        }

        private class XmlAttributes : Java.Lang.Object, IAttributeSet
        {
            private readonly XAttribute[] attributes;
            public XmlAttributes(XElement e) { attributes = e.Attributes().Where(a => !a.IsNamespaceDeclaration).ToArray(); }
            public string GetAttributeValue(string namespaceUri, string name) { return attributes.FirstOrDefault(a => a.Name == XName.Get(name, namespaceUri ?? ""))?.Value; }
        }

        // The layout pass: after a change, sizes from LayoutParams, then
        // OnSizeChanged / LayoutChange (in View.Layout), global-layout listeners, and OnDraw.

        private const int Exactly = 1 << 30, AtMost = unchecked((int)0x80000000), Unbounded = 1 << 29;
        private bool framesChanged;
        private int drawnChanges = -1;
        private object[] laidOut = new object[0];

        /// <summary>The shown windows, bottom first: the top activity's, then the top dialog's.</summary>
        private IEnumerable<(object owner, View root)> Windows()
        {
            Activity activity = TopActivity;
            if (activity != null) yield return (activity, activity.Window?.DecorView ?? activity.ContentView);
            Dialog dialog = TopDialog;
            if (dialog != null) yield return (dialog, dialog.Window?.DecorView ?? dialog.ContentView);
        }

        partial void AfterPump()
        {
            // Layout, global-layout listeners and drawing run here after each Pump, for up to ten
            // rounds until nothing changes. On Android they run on display frames instead.
            for (int pass = 0; pass < 10; pass++)
            {
                int changes = View.Changes;
                object[] shown = Windows().Select(w => w.owner).ToArray();
                framesChanged = !shown.SequenceEqual(laidOut);
                laidOut = shown;
                foreach ((object owner, View root) in Windows())
                {
                    if (root == null) continue;
                    WindowManagerLayoutParams wa = owner is Dialog d ? d.Window?.Attributes : null;
                    int w = wa != null && wa.Width > 0 ? wa.Width : Metrics.WidthPixels;
                    int h = wa != null && wa.Height > 0 ? wa.Height : wa == null ? Metrics.HeightPixels : Content(root, w, Metrics.HeightPixels, false, true).h;
                    Place(root, (Metrics.WidthPixels - w) / 2, (Metrics.HeightPixels - h) / 2, w, h);
                }
                if (framesChanged || changes != drawnChanges)
                {
                    foreach ((object owner, View root) in Windows().ToList())
                    {
                        if (root == null) continue;
                        foreach (View v in Tree(root).ToList()) v.ObserverIfAny?.DispatchOnGlobalLayout();
                        if (root.Width > 0 && root.Height > 0) root.Draw(new Canvas(Bitmap.CreateBitmap(root.Width, root.Height, Bitmap.Config.Argb8888)));
                    }
                }
                drawnChanges = changes;
                if (!framesChanged && View.Changes == changes) break;
            }
        }

        private static IEnumerable<View> Tree(View v)
        {
            yield return v;
            if (v is ViewGroup g)
                for (int i = 0; i < g.ChildCount; i++)
                    foreach (View c in Tree(g.GetChildAt(i))) yield return c;
        }

        private static IEnumerable<View> Children(ViewGroup g)
        {
            for (int i = 0; i < g.ChildCount; i++)
                if (g.GetChildAt(i).Visibility != ViewStates.Gone) yield return g.GetChildAt(i);
        }

        private static (int l, int t, int r, int b) Margins(View v)
        {
            ViewGroup.MarginLayoutParams m = v.LayoutParameters as ViewGroup.MarginLayoutParams;
            return m == null ? (0, 0, 0, 0) : (m.LeftMargin, m.TopMargin, m.RightMargin, m.BottomMargin);
        }

        // The size of v in the space (w, h) its parent gives it (margins taken off): px as given,
        // match_parent the space when the parent's size is fixed, else (and wrap_content) the content.
        private (int w, int h) Measure(View v, int w, int h, bool exactW, bool exactH)
        {
            var m = Margins(v);
            w = Math.Max(0, w - m.l - m.r);
            h = Math.Max(0, h - m.t - m.b);
            ViewGroup.LayoutParams lp = v.LayoutParameters;
            int lw = lp == null ? ViewGroup.LayoutParams.MatchParent : lp.Width, lh = lp == null ? ViewGroup.LayoutParams.MatchParent : lp.Height;
            bool fixedW = lw >= 0 || (lw == ViewGroup.LayoutParams.MatchParent && exactW), fixedH = lh >= 0 || (lh == ViewGroup.LayoutParams.MatchParent && exactH);
            int cw = lw >= 0 ? lw : w, ch = lh >= 0 ? lh : h;
            // View groups are sized here from their LayoutParams and children, and only leaf views
            // get Measure. So a ViewGroup's own OnMeasure never runs, unlike Android, where every
            // view is measured through its parent's onMeasure.
            if (v is ViewGroup)
            {
                if (fixedW && fixedH) return (cw, ch);
                var c = Content(v, cw, ch, !fixedW, !fixedH);
                return (fixedW ? cw : Math.Min(c.w, w), fixedH ? ch : Math.Min(c.h, h));
            }
            v.Measure(fixedW ? cw | Exactly : w >= Unbounded ? 0 : cw | AtMost, fixedH ? ch | Exactly : h >= Unbounded ? 0 : ch | AtMost);
            return (v.MeasuredWidth, v.MeasuredHeight);
        }

        // The wrap_content size of a view group: its children's extent plus its padding.
        private (int w, int h) Content(View v, int w, int h, bool wrapW, bool wrapH)
        {
            if (!(v is ViewGroup g)) { v.Measure(w | AtMost, h | AtMost); return (v.MeasuredWidth, v.MeasuredHeight); }
            Prepare(g);
            int pw = g.PaddingLeft + g.PaddingRight, ph = g.PaddingTop + g.PaddingBottom, iw = Math.Max(0, w - pw), ih = Math.Max(0, h - ph);
            int rw = 0, rh = 0;
            if (g is RelativeLayout)
            {
                foreach (var (c, x, y, cw, ch) in Arrange(g, iw, ih, !wrapW, !wrapH))
                {
                    var m = Margins(c);
                    rw = Math.Max(rw, x + cw + m.r - g.PaddingLeft);
                    rh = Math.Max(rh, y + ch + m.b - g.PaddingTop);
                }
            }
            else
            {
                bool vertical = g is LinearLayout l && l.Orientation == Orientation.Vertical || g is Android.Support.V7.Widget.RecyclerView, horizontal = g is LinearLayout && !vertical;
                foreach (View c in Children(g))
                {
                    var m = Margins(c);
                    var s = Measure(c, horizontal ? Math.Max(0, iw - rw) : iw, vertical ? Math.Max(0, ih - rh) : ih, !wrapW, !wrapH);
                    rw = horizontal ? rw + s.w + m.l + m.r : Math.Max(rw, s.w + m.l + m.r);
                    rh = vertical ? rh + s.h + m.t + m.b : Math.Max(rh, s.h + m.t + m.b);
                }
            }
            return (rw + pw, rh + ph);
        }

        // Lists make their rows and pagers their pages before they are measured.
        private static void Prepare(ViewGroup g)
        {
            if (g is ListView list) list.FillRows();
            if (g is ViewPager pager) pager.Populate();
        }

        // RelativeLayout: each child placed by its rules, against the parent or the siblings placed before it.
        private IEnumerable<(View c, int x, int y, int w, int h)> Arrange(ViewGroup g, int iw, int ih, bool exactW, bool exactH)
        {
            var placed = new Dictionary<int, (int x, int y, int w, int h, View v)>();
            foreach (View c in Children(g).ToList())
            {
                var (cw, ch) = Measure(c, iw, ih, exactW, exactH);
                var m = Margins(c);
                RelativeLayout.LayoutParams lp = c.LayoutParameters as RelativeLayout.LayoutParams;
                int Rule(LayoutRules r) { return lp == null ? 0 : lp.GetRule(r); }
                // A rule here can anchor only to a sibling placed earlier in child order, while
                // Android's RelativeLayout sorts children by their dependencies. Only RightOf,
                // AlignLeft, LeftOf, AlignParentRight, CenterHorizontal, Below, AlignParentBottom
                // and CenterVertical are read, so rules such as Above, AlignTop or CenterInParent
                // have no effect.
                bool Anchor(LayoutRules r, out (int x, int y, int w, int h, View v) a) { a = default; int id = Rule(r); return id != 0 && id != -1 && placed.TryGetValue(id, out a); }
                int x = g.PaddingLeft + m.l, y = g.PaddingTop + m.t;
                if (Anchor(LayoutRules.RightOf, out var a)) x = a.x + a.w + Margins(a.v).r + m.l;
                else if (Anchor(LayoutRules.AlignLeft, out a)) x = a.x + m.l;
                else if (Anchor(LayoutRules.LeftOf, out a)) x = a.x - Margins(a.v).l - m.r - cw;
                else if (Rule(LayoutRules.AlignParentRight) != 0 && exactW) x = g.PaddingLeft + iw - m.r - cw;
                else if (Rule(LayoutRules.CenterHorizontal) != 0 && exactW) x = g.PaddingLeft + (iw - cw) / 2;
                if (Anchor(LayoutRules.Below, out a)) y = a.y + a.h + Margins(a.v).b + m.t;
                else if (Rule(LayoutRules.AlignParentBottom) != 0 && exactH) y = g.PaddingTop + ih - m.b - ch;
                else if (Rule(LayoutRules.CenterVertical) != 0 && exactH) y = g.PaddingTop + (ih - ch) / 2;
                if (c.Id != View.NoId) placed[c.Id] = (x, y, cw, ch, c);
                yield return (c, x, y, cw, ch);
            }
        }

        // The children are placed first, so that LayoutChange listeners see them laid out, as
        // Android's layout() runs onLayout before them.
        private void Place(View v, int l, int t, int w, int h)
        {
            if (v is ViewGroup g) PlaceChildren(g, w, h);
            if (v.Left != l || v.Top != t || v.Width != w || v.Height != h)
            {
                framesChanged = true;
                v.Layout(l, t, l + w, t + h);
            }
        }

        private void PlaceChildren(ViewGroup g, int w, int h)
        {
            Prepare(g);
            int iw = Math.Max(0, w - g.PaddingLeft - g.PaddingRight), ih = Math.Max(0, h - g.PaddingTop - g.PaddingBottom);
            if (g is RelativeLayout)
            {
                foreach (var (c, x, y, cw, ch) in Arrange(g, iw, ih, true, true).ToList()) Place(c, x, y, cw, ch);
                return;
            }
            int used = 0;
            // A RecyclerView stacks its rows as a vertical LinearLayoutManager does.
            bool vertical = g is LinearLayout ll && ll.Orientation == Orientation.Vertical || g is Android.Support.V7.Widget.RecyclerView, horizontal = g is LinearLayout && !vertical;
            bool scrollH = g is HorizontalScrollView, scrollV = g is ScrollView;
            foreach (View c in Children(g).ToList())
            {
                var m = Margins(c);
                // A scroll view's child is as big as its content in the scrolling direction.
                var (cw, ch) = Measure(c, scrollH ? Unbounded : horizontal ? Math.Max(0, iw - used) : iw, scrollV ? Unbounded : vertical ? Math.Max(0, ih - used) : ih, !scrollH, !scrollV);
                int x = g.PaddingLeft + m.l + (horizontal ? used : 0), y = g.PaddingTop + m.t + (vertical ? used : 0);
                // Every closed drawer is put off the left edge here, whatever its gravity. Android
                // puts an end-gravity drawer past the right edge.
                if (g is DrawerLayout drawer && c != g.GetChildAt(0) && !drawer.Open) x = -cw;
                if (g is ViewPager pager) x = (pager.PositionOf(c) - pager.CurrentItem) * w;
                Place(c, x, y, cw, ch);
                used += horizontal ? cw + m.l + m.r : vertical ? ch + m.t + m.b : 0;
            }
        }

        // Touch: MotionEvents with times, dispatched as Android does from the
        // window's root; what no view takes goes to Activity.OnTouchEvent.

        private long clock = Environment.TickCount64;

        /// <summary>Sends one touch event at (x, y) in the top window; true when a view or the activity took it.</summary>
        public bool Touch(MotionEventActions action, float x, float y, long downTime, long eventTime)
        {
            var (owner, root) = Windows().LastOrDefault();
            if (root == null) return false;
            MotionEvent e = MotionEvent.Obtain(downTime, eventTime, action, x, y, MetaKeyStates.None);
            e.OffsetLocation(-root.Left, -root.Top);
            // The root gets the event directly here, so an Activity's DispatchTouchEvent override
            // is skipped. For a dialog, nothing falls back to Dialog.OnTouchEvent. On Android both
            // go through the window callback.
            if (root.DispatchTouchEvent(e)) return true;
            return owner is Activity activity && activity.OnTouchEvent(e);
        }

        /// <summary>A finger down at (x, y), moved through the points, up at the last one; steps of ms apart.</summary>
        public void Gesture(float x, float y, int ms, params (float x, float y)[] moves)
        {
            long down = clock = Math.Max(clock + 1000, Environment.TickCount64);
            Touch(MotionEventActions.Down, x, y, down, down);
            foreach (var p in moves)
            {
                clock += ms;
                x = p.x; y = p.y;
                Touch(MotionEventActions.Move, x, y, down, clock);
            }
            clock += ms;
            Touch(MotionEventActions.Up, x, y, down, clock);
        }

        /// <summary>Where a view is in the screen: its left, top, width and height.</summary>
        public static (int x, int y, int w, int h) Frame(View v)
        {
            int x = v.Left, y = v.Top;
            for (View p = v.Parent as View; p != null; p = p.Parent as View) { x += p.Left - p.ScrollX; y += p.Top - p.ScrollY; }
            return (x, y, v.Width, v.Height);
        }

        public void Tap(View v)
        {
            var f = VisibleFrame(v);
            Gesture(f.x + f.w / 2f, f.y + f.h / 2f, 50);
        }

        public void LongPress(View v, float x, float y)
        {
            var f = VisibleFrame(v);
            Gesture(f.x + x, f.y + y, 700, (f.x + x, f.y + y));
        }

        public void Swipe(View v, bool left)
        {
            var f = VisibleFrame(v);
            float cx = f.x + f.w / 2f, cy = f.y + f.h / 2f, d = left ? -100 : 100;
            Gesture(cx - 2 * d, cy, 25, (cx - d, cy), (cx, cy), (cx + d, cy), (cx + 2 * d, cy));
        }

        // The screen: the top window, each shown view with a name or a text.

        /// <summary>The shown views of the top window in screen order, with their names: the id's
        /// name in the R class, else the field of the window, a fragment or a custom view that
        /// holds the view, else TYPE#N.</summary>
        public List<(string name, View view)> ShownViews()
        {
            var result = new List<(string, View)>();
            var (owner, root) = Windows().LastOrDefault();
            if (root == null) return result;
            var owners = new List<object> { owner };
            if (owner is Android.Support.V4.App.FragmentActivity fa) owners.AddRange(fa.SupportFragmentManager.Fragments);
            var views = Tree(root).Where(Shown).ToList();
            owners.AddRange(views.Where(v => v.GetType().Assembly == App));
            var fields = new Dictionary<View, string>();
            foreach (object o in owners)
                foreach (FieldInfo f in o.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    // A view held in a field, or in a field's wrapper (a generic holder with a Value).
                    object value = f.GetValue(o);
                    if (value != null && f.FieldType.IsGenericType && !(value is View)) value = f.FieldType.GetProperty("Value")?.GetValue(value);
                    if (value is View v && !fields.ContainsKey(v)) fields[v] = f.Name;
                }
            var counts = new Dictionary<string, int>();
            foreach (View v in views)
            {
                string type = v.GetType().Name;
                counts[type] = counts.TryGetValue(type, out int n) ? n + 1 : 1;
                string name = (v.Id != View.NoId ? ResourceName("Id", v.Id) : null) ?? (fields.TryGetValue(v, out string field) ? field : null);
                result.Add((name ?? type + "#" + counts[type], v));
            }
            return result;
        }

        private static bool Shown(View v)
        {
            for (View p = v; p != null; p = p.Parent as View)
                if (p.Visibility != ViewStates.Visible) return false;
            var f = Frame(v);
            View root = v.RootView;
            return f.w > 0 && f.h > 0 && f.x < root.Left + root.Width && f.y < root.Top + root.Height && f.x + f.w > root.Left && f.y + f.h > root.Top;
        }

        public string Screen()
        {
            var (owner, root) = Windows().LastOrDefault();
            if (root == null) return "(no window)";
            StringBuilder sb = new StringBuilder(owner.GetType().Name);
            if (owner is AlertDialog alert) sb.Append(" \"").Append(alert.Title).Append("\" \"").Append(alert.Message?.Replace("\n", "\\n")).Append('"');
            foreach (var (name, v) in ShownViews())
            {
                string text = (v as TextView)?.Text ?? "", drawn = DrawnText(v);
                bool named = !name.Contains('#');
                if (text.Length == 0 && drawn == null && !(v is CompoundButton || v is NumberPicker) && (!named || (v.Id == View.NoId || ResourceName("Id", v.Id) == null) && v is ViewGroup)) continue;
                sb.Append('\n').Append(name);
                if (named) sb.Append(' ').Append(v.GetType().Name);
                if (text.Length > 0) sb.Append(" \"").Append(text.Replace("\n", "\\n")).Append('"');
                if (drawn != null) sb.Append(" drawn ").Append(drawn);
                if (!v.Enabled) sb.Append(" disabled");
                if (v is CompoundButton cb) sb.Append(cb.Checked ? " checked" : " unchecked");
                if (v is NumberPicker np) sb.Append(" value=").Append(np.Value);
                if (v is ViewPager vp && vp.Adapter != null) sb.Append(" page=").Append(vp.CurrentItem).Append('/').Append(vp.Adapter.Count);
                if (v is DrawerLayout dl && dl.Open) sb.Append(" open");
            }
            return sb.ToString();
        }

        /// <summary>A shown view by its name (as Screen prints it) or its text; null when none.</summary>
        public View FindShown(string name)
        {
            var views = ShownViews();
            return views.FirstOrDefault(p => p.name == name).view ?? views.FirstOrDefault(p => p.view is TextView t && t.Text == name).view;
        }

        /// <summary>The commands of the view side (tap, longpress, swipe, item, set); null when not one.</summary>
        private string CommandViews(string[] a)
        {
            if (!new[] { "tap", "longpress", "swipe", "set", "item" }.Contains(a[0])) return null;
            if (a.Length < (a[0] == "tap" ? 2 : a[0] == "longpress" ? 4 : 3)) return "usage: tap VIEW | longpress VIEW X Y | swipe VIEW left|right | set VIEW VALUE | item VIEW N";
            // A tap's view may be named by a text with spaces: the rest of the line.
            string name = a[0] == "tap" ? string.Join(" ", a.Skip(1)) : a[1];
            View v = FindShown(name);
            if (v == null) return "no view " + name + " on the screen";
            switch (a[0])
            {
                case "tap": Tap(v); break;
                case "longpress": LongPress(v, float.Parse(a[2]), float.Parse(a[3])); break;
                case "swipe": Swipe(v, a[2] == "left"); break;
                case "set": ((NumberPicker)v).Value = int.Parse(a[2]); break;
                case "item":
                    ListView list = (ListView)v;
                    int n = int.Parse(a[2]);
                    list.FillRows();
                    list.PerformItemClick(list.GetChildAt(n), n, list.Adapter.GetItemId(n));
                    break;
            }
            return "";
        }
    }
}
