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
        public const int Success = 0;
        public const int ServiceMissing = 1;
        public const int ServiceVersionUpdateRequired = 2;
        public const int ServiceDisabled = 3;
        public const int SignInRequired = 4;
        public const int InvalidAccount = 5;
        public const int ResolutionRequired = 6;
        public const int NetworkError = 7;
        public const int InternalError = 8;
        public const int Canceled = 13;

        public ConnectionResult(int statusCode) : this(statusCode, null, null) { }
        public ConnectionResult(int statusCode, PendingIntent pendingIntent) : this(statusCode, pendingIntent, null) { }
        public ConnectionResult(int statusCode, PendingIntent pendingIntent, string message)
        {
            ErrorCode = statusCode;
            Resolution = pendingIntent;
            ErrorMessage = message;
        }

        public int ErrorCode { get; }
        public PendingIntent Resolution { get; }
        public string ErrorMessage { get; }
        public bool HasResolution { get { return ErrorCode != Success && Resolution != null; } }
        public bool IsSuccess { get { return ErrorCode == Success; } }

        public void StartResolutionForResult(Activity activity, int requestCode) { }

        public override string ToString()
        {
            return "ConnectionResult{statusCode=" + ErrorCode + ", resolution=" + Resolution + ", message=" + ErrorMessage + "}";
        }
    }

    public class GoogleApiAvailability : Java.Lang.Object
    {
        private static readonly GoogleApiAvailability instance = new GoogleApiAvailability();

        internal GoogleApiAvailability() { }

        public static GoogleApiAvailability Instance { get { return instance; } }

        public virtual Dialog GetErrorDialog(Activity activity, int errorCode, int requestCode) { return new Dialog(activity); }
    }
}

namespace Android.Gms.Common.Apis
{
    public sealed class Api : Java.Lang.Object
    {
        internal Api(string name) { Name = name; }
        public string Name { get; }
        public override string ToString() { return Name; }
    }

    public sealed class Scope : Java.Lang.Object
    {
        public Scope(string scopeUri) { ScopeUri = scopeUri; }
        public string ScopeUri { get; }
        public override bool Equals(object obj) { return obj is Scope s && s.ScopeUri == ScopeUri; }
        public override int GetHashCode() { return ScopeUri == null ? 0 : ScopeUri.GetHashCode(); }
        public override string ToString() { return ScopeUri; }
    }

    public sealed class Statuses : Java.Lang.Object
    {
        public Statuses(int statusCode) : this(statusCode, null) { }
        public Statuses(int statusCode, string statusMessage) { StatusCode = statusCode; StatusMessage = statusMessage; }
        public int StatusCode { get; }
        public string StatusMessage { get; }
        public bool IsSuccess { get { return StatusCode <= 0; } }
    }

    public interface IResult : IJavaObject
    {
        Statuses Status { get; }
    }

    public interface IResultCallback : IJavaObject
    {
        void OnResult(Java.Lang.Object result);
    }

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
            if (callNow) resultCallback.OnResult(result);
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
            if (target != null) target.OnResult(value);
        }
    }

    public abstract class GoogleApi : Java.Lang.Object
    {
        protected GoogleApi(Context context) { ApplicationContext = context; }
        public Context ApplicationContext { get; }
    }

    public class GoogleApiClient : Java.Lang.Object
    {
        private readonly object sync = new object();
        private bool connected;
        private bool connecting;

        internal GoogleApiClient(Builder builder)
        {
            Context = builder.context;
            Apis = builder.apis.AsReadOnly();
            Scopes = builder.scopes.AsReadOnly();
            ConnectionCallbacks = builder.connectionCallbacks.AsReadOnly();
            ConnectionFailedListeners = builder.failedListeners.AsReadOnly();
        }

        internal Context Context { get; }
        internal IList<Api> Apis { get; }
        internal IList<Scope> Scopes { get; }
        internal IList<IConnectionCallbacks> ConnectionCallbacks { get; }
        internal IList<IOnConnectionFailedListener> ConnectionFailedListeners { get; }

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
            void OnConnectionSuspended(int cause);
        }

        public interface IOnConnectionFailedListener : IJavaObject
        {
            void OnConnectionFailed(ConnectionResult result);
        }

        public sealed class Builder : Java.Lang.Object
        {
            internal readonly Context context;
            internal readonly List<Api> apis = new List<Api>();
            internal readonly List<Scope> scopes = new List<Scope>();
            internal readonly List<IConnectionCallbacks> connectionCallbacks = new List<IConnectionCallbacks>();
            internal readonly List<IOnConnectionFailedListener> failedListeners = new List<IOnConnectionFailedListener>();

            public Builder(Context context) { this.context = context; }

            public Builder AddApi(Api api) { apis.Add(api); return this; }
            public Builder AddScope(Scope scope) { scopes.Add(scope); return this; }
            public Builder AddConnectionCallbacks(IConnectionCallbacks listener) { connectionCallbacks.Add(listener); return this; }
            public Builder AddConnectionCallbacks(Action<Bundle> onConnected, Action<int> onConnectionSuspended)
            {
                connectionCallbacks.Add(new ConnectionCallbacksImpl(onConnected, onConnectionSuspended));
                return this;
            }
            public Builder AddOnConnectionFailedListener(IOnConnectionFailedListener listener) { failedListeners.Add(listener); return this; }
            public Builder AddOnConnectionFailedListener(Action<ConnectionResult> onConnectionFailed)
            {
                failedListeners.Add(new ConnectionFailedImpl(onConnectionFailed));
                return this;
            }
            public GoogleApiClient Build() { return new GoogleApiClient(this); }
        }

        private sealed class ConnectionCallbacksImpl : Java.Lang.Object, IConnectionCallbacks
        {
            private readonly Action<Bundle> connected;
            private readonly Action<int> suspended;
            public ConnectionCallbacksImpl(Action<Bundle> connected, Action<int> suspended) { this.connected = connected; this.suspended = suspended; }
            public void OnConnected(Bundle connectionHint) { connected?.Invoke(connectionHint); }
            public void OnConnectionSuspended(int cause) { suspended?.Invoke(cause); }
        }

        private sealed class ConnectionFailedImpl : Java.Lang.Object, IOnConnectionFailedListener
        {
            private readonly Action<ConnectionResult> failed;
            public ConnectionFailedImpl(Action<ConnectionResult> failed) { this.failed = failed; }
            public void OnConnectionFailed(ConnectionResult result) { failed?.Invoke(result); }
        }
    }
}
