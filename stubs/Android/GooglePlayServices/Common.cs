// Stand-in for Xamarin.GooglePlayServices.Base/Basement: Android.Gms.Common and Android.Gms.Common.Apis (ConnectionResult, GoogleApiAvailability, GoogleApiClient, Api, Scope, PendingResult, IResultCallback...) - members the app calls, plain.
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;

namespace Android.Gms.Common
{
    public sealed class ConnectionResult : Java.Lang.Object
    {
        public int ErrorCode { get; }
        public bool HasResolution { get; }

        /// <summary>
        /// An empty body: nothing is started here, while the public method starts the resolution's
        /// activity, whose answer comes back to the activity's OnActivityResult with the request
        /// code.
        /// </summary>
        public void StartResolutionForResult(Activity activity, int requestCode) { }
    }

    public class GoogleApiAvailability : Java.Lang.Object
    {
        private static readonly GoogleApiAvailability instance = new GoogleApiAvailability();

        internal GoogleApiAvailability() { }

        public static GoogleApiAvailability Instance { get { return instance; } }

        /// <summary>
        /// Any error code gives a new blank Dialog in this stub; the public method builds an error
        /// dialog for that code, or gives null when the code has no user fix.
        /// </summary>
        public virtual Dialog GetErrorDialog(Activity activity, int errorCode, int requestCode) { return new Dialog(activity); }
    }
}

namespace Android.Gms.Common.Apis
{
    public sealed class Api : Java.Lang.Object
    {
        internal Api() { }
    }

    public sealed class Scope : Java.Lang.Object
    {
        public Scope(string scopeUri) { }
    }

    public interface IResultCallback : IJavaObject
    {
        void OnResult(Java.Lang.Object result);
    }

    /// <summary>A request's answer; the callback runs later on the main thread, as Play services deliver it.</summary>
    public class PendingResult : Java.Lang.Object
    {
        private readonly object sync = new object();
        private IResultCallback callback;
        private Java.Lang.Object result;
        private bool ready;

        internal PendingResult() { }

        public void SetResultCallback(IResultCallback resultCallback)
        {
            bool callNow;
            lock (sync)
            {
                callback = resultCallback;
                callNow = ready;
            }
            if (callNow) Android.Host.Device.Current.Post(() => resultCallback.OnResult(result));
        }

        internal void SetResult(Java.Lang.Object value)
        {
            IResultCallback target;
            lock (sync)
            {
                if (ready) return;
                result = value;
                ready = true;
                target = callback;
            }
            if (target != null) Android.Host.Device.Current.Post(() => target.OnResult(value));
        }
    }

    public abstract class GoogleApi : Java.Lang.Object
    {
        protected GoogleApi(Context context) { }
    }

    public class GoogleApiClient : Java.Lang.Object
    {
        private readonly object sync = new object();
        private bool connected;
        private bool connecting;

        internal GoogleApiClient(Builder builder)
        {
            ConnectionCallbacks = builder.connectionCallbacks.AsReadOnly();
        }

        internal IList<IConnectionCallbacks> ConnectionCallbacks { get; }

        public bool IsConnected { get { lock (sync) { return connected; } } }
        public bool IsConnecting { get { lock (sync) { return connecting; } } }

        /// <summary>Sign-in stand-in: the user is signed in, so the connection succeeds; the callbacks run from the main thread's queue.</summary>
        public void Connect()
        {
            lock (sync)
            {
                if (connected || connecting) return;
                connecting = true;
            }
            Android.Host.Device.Current.Post(() =>
            {
                lock (sync)
                {
                    if (!connecting) return;
                    connecting = false;
                    connected = true;
                }
                foreach (IConnectionCallbacks callbacks in ConnectionCallbacks) callbacks.OnConnected(null);
            });
        }
        public void Disconnect() { lock (sync) { connected = false; connecting = false; } }

        public interface IConnectionCallbacks : IJavaObject
        {
            void OnConnected(Bundle connectionHint);
        }

        public interface IOnConnectionFailedListener : IJavaObject
        {
        }

        public sealed class Builder : Java.Lang.Object
        {
            internal readonly List<IConnectionCallbacks> connectionCallbacks = new List<IConnectionCallbacks>();

            public Builder(Context context) { }

            // Signed in already: the apis, scopes and failure listeners are not needed.
            public Builder AddApi(Api api) { return this; }
            public Builder AddScope(Scope scope) { return this; }
            public Builder AddConnectionCallbacks(IConnectionCallbacks listener) { connectionCallbacks.Add(listener); return this; }
            public Builder AddConnectionCallbacks(Action<Bundle> onConnected, Action<int> onConnectionSuspended)
            {
                // The suspension action is dropped, so it never runs in this stub; the public
                // client calls it when a connection is suspended.
                connectionCallbacks.Add(new ConnectionCallbacksImpl(onConnected));
                return this;
            }
            public Builder AddOnConnectionFailedListener(IOnConnectionFailedListener listener) { return this; }
            public Builder AddOnConnectionFailedListener(Action<ConnectionResult> onConnectionFailed) { return this; }
            public GoogleApiClient Build() { return new GoogleApiClient(this); }
        }

        private sealed class ConnectionCallbacksImpl : Java.Lang.Object, IConnectionCallbacks
        {
            private readonly Action<Bundle> connected;
            public ConnectionCallbacksImpl(Action<Bundle> connected) { this.connected = connected; }
            public void OnConnected(Bundle connectionHint) { connected?.Invoke(connectionHint); }
        }
    }
}
