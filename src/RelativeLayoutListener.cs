/*
 * Wraps Android's global layout callback as a C# event. Whenever the observed view tree finishes a
 * layout pass, OnGlobalLayoutTriggered is raised with this listener and a "LayoutReady" argument.
 */
using System;
using Android.Runtime;
using Android.Views;
using Java.Lang;


namespace ActivityTracker
{
    namespace Interface
    {
        public class RelativeLayoutListener : Java.Lang.Object, ViewTreeObserver.IOnGlobalLayoutListener
        {

            public event OnGlobalLayoutEventHandler OnGlobalLayoutTriggered;
            public void OnGlobalLayout()
            {
                OnGlobalLayoutTriggered(this, new Toolkit.CustomEventArgs("LayoutReady", 0, "", null, null));
            }

            public delegate void OnGlobalLayoutEventHandler(object sender, Toolkit.CustomEventArgs e);
        }
    }
}
