// Stand-in for Xamarin.Android.Support.v7.Preference: Android.Support.V7.Preferences (PreferenceFragmentCompat, PreferenceManager, Preference, PreferenceGroup, PreferenceCategory, PreferenceScreen, PreferenceViewHolder) - members the app calls, plain.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Support.V7.Widget;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Android.Support.V7.Preferences
{
    public class Preference : Java.Lang.Object
    {
        public Preference(Context context) : this(context, null) { }
        public Preference(Context context, IAttributeSet attrs) : this(context, attrs, 0) { }
        public Preference(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs, defStyleAttr, 0) { }
        /// <summary>
        /// Every constructor ignores the context and attributes, so the title and layout are never
        /// read from XML as they are by the real Preference; they must be set in code, and
        /// LayoutResource starts at 0.
        /// </summary>
        public Preference(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) { }

        public string Title { get; set; }
        public int LayoutResource { get; set; }

        public virtual void OnBindViewHolder(PreferenceViewHolder holder)
        {
            TextView titleView = holder.FindViewById(Android.Resource.Id.Title) as TextView;
            if (titleView != null && !string.IsNullOrEmpty(Title)) titleView.Text = Title;
        }

        protected virtual void OnClick() { }

        // What a tap on the preference's row does (Preference.performClick).
        internal void PerformClick() { OnClick(); }
    }

    public abstract class PreferenceGroup : Preference
    {
        private readonly List<Preference> preferences = new List<Preference>();

        public PreferenceGroup(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public PreferenceGroup(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }

        public int PreferenceCount { get { return preferences.Count; } }
        public Preference GetPreference(int index) { return preferences[index]; }

        public virtual bool AddPreference(Preference preference)
        {
            if (preferences.Contains(preference)) return true;
            preferences.Add(preference);
            return true;
        }
    }

    public class PreferenceCategory : PreferenceGroup
    {
        public PreferenceCategory(Context context) : base(context, null) { }
        public PreferenceCategory(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public PreferenceCategory(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
    }

    public sealed class PreferenceScreen : PreferenceGroup
    {
        internal PreferenceScreen(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class PreferenceManager : Java.Lang.Object
    {
        private PreferenceScreen preferenceScreen;

        public PreferenceManager(Context context) { }

        public PreferenceScreen PreferenceScreen { get { return preferenceScreen; } }

        public PreferenceScreen CreatePreferenceScreen(Context context)
        {
            return new PreferenceScreen(context, null);
        }

        public bool SetPreferences(PreferenceScreen preferenceScreen)
        {
            if (preferenceScreen == this.preferenceScreen) return false;
            this.preferenceScreen = preferenceScreen;
            return true;
        }
    }

    public class PreferenceViewHolder : RecyclerView.ViewHolder
    {
        internal PreferenceViewHolder(View itemView) : base(itemView) { }

        public View FindViewById(int id) { return ItemView.FindViewById<View>(id); }
    }

    public abstract class PreferenceFragmentCompat : Android.Support.V4.App.Fragment
    {
        public const string ArgPreferenceRoot = "android.support.v7.preference.PreferenceFragmentCompat.PREFERENCE_ROOT";

        private PreferenceManager preferenceManager;

        public PreferenceFragmentCompat() { }

        public PreferenceManager PreferenceManager { get { return preferenceManager; } }

        public PreferenceScreen PreferenceScreen
        {
            get { return preferenceManager.PreferenceScreen; }
            set { preferenceManager.SetPreferences(value); }
        }

        /// <summary>
        /// No preference theme is needed here, while the real fragment throws IllegalStateException
        /// when the activity theme lacks preferenceTheme.
        /// </summary>
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            preferenceManager = new PreferenceManager(Context);
            string rootKey = Arguments != null ? Arguments.GetString(ArgPreferenceRoot) : null;
            OnCreatePreferences(savedInstanceState, rootKey);
        }

        public abstract void OnCreatePreferences(Bundle savedInstanceState, string rootKey);

        // The list: a row per preference of the screen, a group's row followed by its children's;
        // each row inflated from the preference's LayoutResource (a category's default row is its
        // title view) and bound; a tap on a row that is not a group reaches the preference's OnClick.
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            RecyclerView list = new RecyclerView(Context);
            list.LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
            if (PreferenceScreen != null) AddRows(LayoutInflater.From(Context), list, PreferenceScreen);
            return list;
        }

        private void AddRows(LayoutInflater inflater, RecyclerView list, PreferenceGroup group)
        {
            for (int i = 0; i < group.PreferenceCount; i++)
            {
                Preference preference = group.GetPreference(i);
                View row = preference.LayoutResource != 0 ? inflater.Inflate(preference.LayoutResource, list, false) : new TextView(Context) { Id = Android.Resource.Id.Title };
                if (!(preference is PreferenceGroup)) row.Click += (sender, e) => preference.PerformClick();
                preference.OnBindViewHolder(new PreferenceViewHolder(row));
                list.AddView(row);
                if (preference is PreferenceGroup inner) AddRows(inflater, list, inner);
            }
        }

        /// <summary>
        /// This does nothing in this stub; the real fragment draws the drawable between the rows of
        /// its list.
        /// </summary>
        public virtual void SetDivider(Drawable divider) { }
    }
}

