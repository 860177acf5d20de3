// Stand-in for Xamarin.Android.Support.v4 / Fragment / Compat: Android.Support.V4.App (Fragment, FragmentActivity, FragmentManager, FragmentTransaction, FragmentStatePagerAdapter, ActivityCompat, NotificationCompat) - members the app calls; fragments follow their activity's lifecycle, results come back to the fragment.
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.Content;
using Android.Support.V4.View;
using Android.Views;
using Android.Widget;

namespace Android.Support.V4.App
{
    public class Fragment : Java.Lang.Object
    {
        private FragmentActivity host;

        public Fragment() { }

        public FragmentActivity Activity { get { return host; } }
        public Context Context { get { return host; } }
        public Resources Resources
        {
            get
            {
                if (host == null) throw new Java.Lang.IllegalStateException("Fragment is not attached: " + this);
                return host.Resources;
            }
        }
        public Bundle Arguments { get; set; }
        public Android.Views.View View { get; internal set; }

        internal int ContainerId { get; set; }
        internal void Attach(FragmentActivity activity) { host = activity; }
        internal void Detach() { host = null; }

        // Lifecycle as the FragmentManager moves it: 0 none, 1 created (view made), 2 started, 3 resumed.
        internal int State;
        /// <summary>
        /// Every callback gets a null Bundle here, so saved state is never restored, whereas the
        /// real manager passes the state saved before the activity was recreated.
        /// </summary>
        internal void MoveTo(int target)
        {
            if (State == 0 && target > 0)
            {
                OnAttach(host);
                OnCreate(null);
                ViewGroup container = null;
                if (ContainerId != 0)
                {
                    container = host.FindViewById(ContainerId) as ViewGroup;
                    if (container == null) throw new Java.Lang.IllegalArgumentException("No container view 0x" + ContainerId.ToString("x") + " for " + this);
                }
                View = OnCreateView(host.LayoutInflater, container, null);
                if (View != null)
                {
                    container?.AddView(View);
                    OnViewCreated(View, null);
                }
                OnActivityCreated(null);
                State = 1;
            }
            if (State == 1 && target >= 2) { OnStart(); State = 2; }
            if (State == 2 && target >= 3) { OnResume(); State = 3; }
            if (State == 3 && target < 3) { OnPause(); State = 2; }
            if (State == 2 && target < 2) { OnStop(); State = 1; }
            if (State == 1 && target < 1)
            {
                OnDestroyView();
                (View?.Parent as ViewGroup)?.RemoveView(View);
                View = null;
                OnDestroy();
                OnDetach();
                State = 0;
            }
        }

        public virtual void OnAttach(Context context) { }
        public virtual void OnCreate(Bundle savedInstanceState) { }
        public virtual Android.Views.View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) { return null; }
        public virtual void OnViewCreated(Android.Views.View view, Bundle savedInstanceState) { }
        public virtual void OnActivityCreated(Bundle savedInstanceState) { }
        public virtual void OnStart() { }
        public virtual void OnResume() { }
        public virtual void OnPause() { }
        public virtual void OnStop() { }
        public virtual void OnDestroyView() { }
        public virtual void OnDestroy() { }
        public virtual void OnDetach() { }
        public virtual void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data) { }

        public void StartActivityForResult(Intent intent, int requestCode)
        {
            if (host == null) throw new Java.Lang.IllegalStateException("Fragment is not attached: " + this);
            host.StartActivityFromFragment(this, intent, requestCode);
        }
    }

    public class FragmentActivity : Android.App.Activity, ActivityCompat.IOnRequestPermissionsResultCallback
    {
        private FragmentManager supportFragmentManager;

        public FragmentActivity() { }

        public FragmentManager SupportFragmentManager
        {
            get
            {
                if (supportFragmentManager == null) supportFragmentManager = new FragmentManager(this);
                return supportFragmentManager;
            }
        }

        private readonly Dictionary<int, Fragment> fragmentRequests = new Dictionary<int, Fragment>();
        private int nextRequestIndex;

        private void DispatchFragments(int state) { supportFragmentManager?.MoveTo(state); }
        protected override void OnStart() { base.OnStart(); DispatchFragments(2); }
        protected override void OnPostResume() { base.OnPostResume(); OnResumeFragments(); }
        protected virtual void OnResumeFragments() { DispatchFragments(3); }
        protected override void OnPause() { base.OnPause(); DispatchFragments(2); }
        protected override void OnStop() { base.OnStop(); DispatchFragments(1); }
        protected override void OnDestroy() { base.OnDestroy(); DispatchFragments(0); }

        // As the support library: the fragment's request goes out with its index in the upper 16 bits,
        // and the result comes back through this activity's OnActivityResult to the fragment.
        public virtual void StartActivityFromFragment(Fragment fragment, Intent intent, int requestCode)
        {
            if (requestCode == -1)
            {
                StartActivityForResult(intent, -1);
                return;
            }
            if ((requestCode & unchecked((int)0xffff0000)) != 0) throw new Java.Lang.IllegalArgumentException("Request code does not fit in 16 bits");
            int index = ++nextRequestIndex;
            fragmentRequests[index] = fragment;
            StartActivityForResult(intent, (index << 16) + (requestCode & 0xffff));
        }

        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            int index = requestCode >> 16;
            if (index != 0)
            {
                if (fragmentRequests.TryGetValue(index, out Fragment fragment))
                {
                    fragmentRequests.Remove(index);
                    fragment.OnActivityResult(requestCode & 0xffff, resultCode, data);
                }
                return;
            }
            base.OnActivityResult(requestCode, resultCode, data);
        }
    }

    public class FragmentManager : Java.Lang.Object
    {
        private readonly FragmentActivity host;
        private readonly List<Fragment> added = new List<Fragment>();
        private int state = 1;

        internal FragmentManager(FragmentActivity host) { this.host = host; }

        public IList<Fragment> Fragments { get { return added.AsReadOnly(); } }

        public FragmentTransaction BeginTransaction() { return new FragmentTransaction(this); }

        internal void AddFragment(Fragment fragment, int containerViewId, string tag)
        {
            fragment.ContainerId = containerViewId;
            // An already added fragment is skipped without error here, with only its container id
            // updated, whereas the real FragmentManager throws IllegalStateException; the tag is
            // also ignored here, while the real manager keeps it for lookup by tag.
            if (added.Contains(fragment)) return;
            fragment.Attach(host);
            added.Add(fragment);
            // Up to the activity's state at once: the fragment's view goes into its container.
            fragment.MoveTo(state);
        }

        internal void RemoveFragment(Fragment fragment)
        {
            if (!added.Remove(fragment)) return;
            fragment.MoveTo(0);
            fragment.Detach();
        }

        internal void MoveTo(int state)
        {
            this.state = state;
            foreach (Fragment fragment in added.ToArray()) fragment.MoveTo(state);
        }
    }

    public class FragmentTransaction : Java.Lang.Object
    {
        private readonly FragmentManager manager;
        private readonly List<Action> ops = new List<Action>();
        private bool committed;

        internal FragmentTransaction(FragmentManager manager) { this.manager = manager; }

        public FragmentTransaction Add(int containerViewId, Fragment fragment, string tag)
        {
            ops.Add(() => manager.AddFragment(fragment, containerViewId, tag));
            return this;
        }

        public FragmentTransaction Remove(Fragment fragment)
        {
            ops.Add(() => manager.RemoveFragment(fragment));
            return this;
        }

        /// <summary>
        /// The queued operations run at once and in order here, so views exist when Commit returns;
        /// the real Commit only schedules the transaction on the main thread (CommitNow is the
        /// synchronous form) and returns a back stack id.
        /// </summary>
        public int Commit()
        {
            if (committed) throw new Java.Lang.IllegalStateException("Transaction committed twice");
            committed = true;
            foreach (Action op in ops) op();
            return -1;
        }
    }

    /// <summary>
    /// This stub has no DestroyItem, so pages are never removed and their state is never saved; the
    /// real adapter removes pages that leave the window and keeps their saved state.
    /// </summary>
    public abstract class FragmentStatePagerAdapter : PagerAdapter
    {
        private readonly FragmentManager fragmentManager;
        private readonly List<Fragment> fragments = new List<Fragment>();
        private FragmentTransaction curTransaction;

        public FragmentStatePagerAdapter(FragmentManager fm) { fragmentManager = fm; }

        public abstract Fragment GetItem(int position);

        public override Java.Lang.Object InstantiateItem(ViewGroup container, int position)
        {
            if (fragments.Count > position && fragments[position] != null) return fragments[position];
            if (curTransaction == null) curTransaction = fragmentManager.BeginTransaction();
            Fragment fragment = GetItem(position);
            while (fragments.Count <= position) fragments.Add(null);
            fragments[position] = fragment;
            curTransaction.Add(container.Id, fragment, null);
            return fragment;
        }

        public override void FinishUpdate(ViewGroup container)
        {
            if (curTransaction != null)
            {
                curTransaction.Commit();
                curTransaction = null;
            }
        }

        public override bool IsViewFromObject(Android.Views.View view, Java.Lang.Object @object)
        {
            return ((Fragment)@object).View == view;
        }
    }

    public class ActivityCompat : ContextCompat
    {
        /// <summary>
        /// This stub always calls the activity method; below API 23, where that method does not
        /// exist, the real ActivityCompat reports the grant results to the callback itself.
        /// </summary>
        public static void RequestPermissions(Android.App.Activity activity, string[] permissions, int requestCode)
        {
            activity.RequestPermissions(permissions, requestCode);
        }

        public interface IOnRequestPermissionsResultCallback : IJavaObject
        {
        }
    }

    public class NotificationCompat : Java.Lang.Object
    {
        public class Builder : Java.Lang.Object
        {
            private string contentTitle;
            private string contentText;
            private bool ongoing;
            private RemoteViews customContentView;
            private Style style;

            [Obsolete("Use Builder(Context, string) with a channel id.")]
            public Builder(Context context) : this(context, null) { }
            /// <summary>
            /// The channel id is dropped here, while the real builder sets it on the notification
            /// for Android 8 and later.
            /// </summary>
            public Builder(Context context, string channelId) { }

            public Builder SetContentTitle(string title) { contentTitle = title; return this; }
            public Builder SetContentText(string text) { contentText = text; return this; }
            /// <summary>
            /// This setter and the content intent, category, number and sound setters store nothing
            /// in this stub, so Build leaves those fields unset, where the real builder fills them
            /// in.
            /// </summary>
            public Builder SetSmallIcon(int icon) { return this; }
            public Builder SetContentIntent(PendingIntent intent) { return this; }
            public Builder SetOngoing(bool ongoing) { this.ongoing = ongoing; return this; }
            public Builder SetCategory(string category) { return this; }
            public Builder SetNumber(int number) { return this; }
            public Builder SetCustomContentView(RemoteViews contentView) { customContentView = contentView; return this; }
            public Builder SetSound(Android.Net.Uri sound) { return this; }
            public Builder SetStyle(Style style)
            {
                if (this.style != style)
                {
                    this.style = style;
                    if (style != null) style.SetBuilder(this);
                }
                return this;
            }

            public Notification Build()
            {
                Notification notification = new Notification();
                notification.ContentView = customContentView;
                if (ongoing) notification.Flags |= NotificationFlags.OngoingEvent;
                if (contentTitle != null) notification.Extras.PutString(Notification.ExtraTitle, contentTitle);
                if (contentText != null) notification.Extras.PutString(Notification.ExtraText, contentText);
                if (style != null) style.AddCompatExtras(notification.Extras);
                return notification;
            }
        }

        public abstract class Style : Java.Lang.Object
        {
            protected Builder mBuilder;

            internal virtual void AddCompatExtras(Bundle extras) { }

            public void SetBuilder(Builder builder)
            {
                if (mBuilder != builder)
                {
                    mBuilder = builder;
                    if (mBuilder != null) mBuilder.SetStyle(this);
                }
            }
        }

        public class BigTextStyle : Style
        {
            private string bigText;

            public BigTextStyle() { }

            public BigTextStyle BigText(string cs) { bigText = cs; return this; }

            internal override void AddCompatExtras(Bundle extras)
            {
                if (bigText != null) extras.PutString("android.bigText", bigText);
            }
        }
    }
}
