// Stand-in for Mono.Android: Android.Appwidget (AppWidgetProvider, AppWidgetManager) - members the app calls, plain.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Widget;

namespace Android.Appwidget
{
    public class AppWidgetManager : Java.Lang.Object
    {
        public const string ActionAppwidgetUpdate = "android.appwidget.action.APPWIDGET_UPDATE";
        public const string ActionAppwidgetEnabled = "android.appwidget.action.APPWIDGET_ENABLED";
        public const string ExtraAppwidgetIds = "appWidgetIds";
        public const string MetaDataAppwidgetProvider = "android.appwidget.provider";

        private readonly Dictionary<int, ComponentName> providers = new Dictionary<int, ComponentName>();
        private readonly Dictionary<int, RemoteViews> views = new Dictionary<int, RemoteViews>();

        public AppWidgetManager() { }

        public static AppWidgetManager GetInstance(Context context) { return context.GetSystemService(Context.AppwidgetService) as AppWidgetManager; }

        public int[] GetAppWidgetIds(ComponentName provider)
        {
            List<int> ids = new List<int>();
            lock (providers)
            {
                foreach (KeyValuePair<int, ComponentName> kv in providers)
                {
                    if (kv.Value.Equals(provider)) ids.Add(kv.Key);
                }
            }
            ids.Sort();
            return ids.ToArray();
        }

        // The views are parcelled to the home screen: later changes by the app do not reach it.
        public void UpdateAppWidget(int appWidgetId, RemoteViews views)
        {
            lock (providers) this.views[appWidgetId] = views.Parcel();
        }

        public void UpdateAppWidget(int[] appWidgetIds, RemoteViews views)
        {
            foreach (int id in appWidgetIds) UpdateAppWidget(id, views);
        }

        public void UpdateAppWidget(ComponentName provider, RemoteViews views)
        {
            UpdateAppWidget(GetAppWidgetIds(provider), views);
        }

        internal IDictionary<int, ComponentName> Providers { get { return providers; } }
        internal IDictionary<int, RemoteViews> Views { get { return views; } }
    }

    public class AppWidgetProvider : BroadcastReceiver
    {
        /// <summary>
        /// Handles only the update and enabled actions, whereas Android's provider also calls
        /// OnDeleted, OnDisabled and its other callbacks for their actions.
        /// </summary>
        public override void OnReceive(Context context, Intent intent)
        {
            string action = intent.Action;
            if (action == AppWidgetManager.ActionAppwidgetUpdate)
            {
                int[] ids = intent.GetIntArrayExtra(AppWidgetManager.ExtraAppwidgetIds);
                if (ids != null && ids.Length > 0) OnUpdate(context, AppWidgetManager.GetInstance(context), ids);
            }
            else if (action == AppWidgetManager.ActionAppwidgetEnabled)
            {
                OnEnabled(context);
            }
        }

        public virtual void OnUpdate(Context context, AppWidgetManager appWidgetManager, int[] appWidgetIds) { }
        public virtual void OnEnabled(Context context) { }
    }
}
