// Stand-in for Android's intents, broadcasts and services: a broadcast reaches, on the main
// looper, the receivers whose filter names its action; a bound service is created, bound,
// unbound and destroyed on the main looper as on a phone; a Messenger hands its messages to the
// Handler behind the service's binder.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.OS;

namespace Android.Content
{
    public partial class Context
    {
        public const string AudioService = "audio";
        public const string InputMethodService = "input_method";

        static readonly object registry = new object();
        static readonly List<(BroadcastReceiver Receiver, IntentFilter Filter, Context Context)> receivers = new List<(BroadcastReceiver, IntentFilter, Context)>();
        static readonly Dictionary<IServiceConnection, Intent> bindings = new Dictionary<IServiceConnection, Intent>();
        // Touched on the main looper only.
        static readonly Dictionary<Type, RunningService> services = new Dictionary<Type, RunningService>();

        /// <summary>
        /// Every context has this fixed name here; on Android it is the package of the app the
        /// context belongs to.
        /// </summary>
        public string PackageName => "com.privitia.android";

        public Res.Resources Resources => Res.Resources.System;

        /// <summary>
        /// Names other than audio and input method give null here, though Android returns a manager
        /// for many more.
        /// </summary>
        public Java.Lang.Object GetSystemService(string name) => name switch
        {
            AudioService => Media.AudioManager.Instance,
            InputMethodService => Views.InputMethods.InputMethodManager.Instance,
            _ => null,
        };

        #region Broadcasts

        public Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter)
        {
            lock (registry)
                receivers.Add((receiver, filter, this));
            // Always null here; Android returns a matching sticky broadcast if one exists.
            return null;
        }

        public void UnregisterReceiver(BroadcastReceiver receiver)
        {
            lock (registry)
                if (receivers.RemoveAll(r => r.Receiver == receiver) == 0)
                    throw new Java.Lang.IllegalArgumentException("Receiver not registered: " + receiver);
        }

        /// <summary>
        /// Only the action is matched here; Android also applies a package set on the intent and
        /// the filter's categories and data.
        /// </summary>
        public void SendBroadcast(Intent intent)
        {
            lock (registry)
                foreach (var (receiver, filter, context) in receivers.Where(r => r.Filter.HasAction(intent.Action)))
                    Looper.MainLooper.Post(() => receiver.OnReceive(context, intent));
        }

        #endregion

        #region Services

        sealed class RunningService
        {
            public Service Service;
            public IBinder Binder;
            public bool Started;
            public readonly HashSet<IServiceConnection> Connections = new HashSet<IServiceConnection>();
        }

        /// <summary>
        /// Flags are ignored and true is returned here, so the service is created even without
        /// AutoCreate, unlike Android, which needs that flag and returns false for a service it
        /// cannot find.
        /// </summary>
        public bool BindService(Intent service, IServiceConnection connection, Bind flags)
        {
            lock (registry)
                bindings[connection] = service;
            Looper.MainLooper.Post(() =>
            {
                lock (registry)
                    if (!bindings.TryGetValue(connection, out var bound) || bound != service)
                        return;
                var running = Running(service);
                running.Binder ??= running.Service.OnBind(service);
                running.Connections.Add(connection);
                connection.OnServiceConnected(service.Component, running.Binder);
            });
            return true;
        }

        /// <summary>Throws, as on a phone, when the connection is not bound.</summary>
        public void UnbindService(IServiceConnection connection)
        {
            Intent service;
            lock (registry)
                if (!bindings.Remove(connection, out service))
                    throw new Java.Lang.IllegalArgumentException("Service not registered: " + connection);
            Looper.MainLooper.Post(() =>
            {
                if (!services.TryGetValue(service.ComponentType, out var running) || !running.Connections.Remove(connection))
                    return;
                if (running.Connections.Count == 0)
                {
                    running.Service.OnUnbind(service);
                    running.Binder = null;
                }
                EndIfUnused(running);
            });
        }

        /// <summary>
        /// Here the service is only created and marked started; Android also calls its
        /// onStartCommand on each start.
        /// </summary>
        public ComponentName StartService(Intent service)
        {
            Looper.MainLooper.Post(() => Running(service).Started = true);
            return service.Component;
        }

        /// <summary>
        /// Always true here; Android returns true only when a running service was actually stopped.
        /// </summary>
        public bool StopService(Intent service)
        {
            Looper.MainLooper.Post(() =>
            {
                if (services.TryGetValue(service.ComponentType, out var running))
                {
                    running.Started = false;
                    EndIfUnused(running);
                }
            });
            return true;
        }

        static RunningService Running(Intent service)
        {
            if (!services.TryGetValue(service.ComponentType, out var running))
            {
                running = new RunningService { Service = (Service)Activator.CreateInstance(service.ComponentType) };
                services.Add(service.ComponentType, running);
                running.Service.OnCreate();
            }
            return running;
        }

        static void EndIfUnused(RunningService running)
        {
            if (running.Started || running.Connections.Count > 0)
                return;
            services.Remove(running.Service.GetType());
            running.Service.OnDestroy();
        }

        #endregion
    }

    public partial class ContextWrapper
    {
    }

    public enum Bind { AutoCreate = 1 }

    public interface IServiceConnection
    {
        void OnServiceConnected(ComponentName name, IBinder service);
        void OnServiceDisconnected(ComponentName name);
    }

    public sealed class ComponentName : Java.Lang.Object
    {
        public ComponentName(Context context, string className)
        {
            PackageName = context.PackageName;
            ClassName = className;
        }

        public string PackageName { get; }
        public string ClassName { get; }

        public static ComponentName CreateRelative(Context context, string className) =>
            new ComponentName(context, className.StartsWith(".") ? context.PackageName + className : className);
    }

    public class Intent : Java.Lang.Object
    {
        public Intent(string action) => Action = action;

        public Intent(Context context, Type type)
        {
            ComponentType = type;
            Component = new ComponentName(context, type.FullName);
        }

        public string Action { get; set; }
        public string Package { get; private set; }
        public ComponentName Component { get; }
        internal Type ComponentType { get; }

        public Intent SetPackage(string packageName)
        {
            Package = packageName;
            return this;
        }
    }

    public class IntentFilter : Java.Lang.Object
    {
        readonly List<string> actions = new List<string>();

        public IntentFilter(string action) => actions.Add(action);

        public void AddAction(string action) => actions.Add(action);

        public bool HasAction(string action) => actions.Contains(action);
    }

    public abstract class BroadcastReceiver : Java.Lang.Object
    {
        public abstract void OnReceive(Context context, Intent intent);
    }

    public class DialogClickEventArgs : EventArgs
    {
        public DialogClickEventArgs(int which) => Which = which;

        public int Which { get; }
    }
}

namespace Android.Content.Res
{
    public sealed class Resources : Java.Lang.Object
    {
        public static Resources System { get; } = new Resources();
    }
}

namespace Android.App
{
    public abstract class Service : Android.Content.ContextWrapper
    {
        public virtual void OnCreate() { }
        public abstract IBinder OnBind(Android.Content.Intent intent);
        public virtual bool OnUnbind(Android.Content.Intent intent) => false;
        public virtual void OnDestroy() { }
    }
}

namespace Android.OS
{
    public interface IBinder { }

    public class Binder : Java.Lang.Object, IBinder { }

    public sealed class Messenger : Java.Lang.Object
    {
        sealed class MessengerBinder : Binder
        {
            public Handler Handler;
        }

        readonly Handler handler;

        public Messenger(Handler target)
        {
            handler = target;
            Binder = new MessengerBinder { Handler = target };
        }

        public Messenger(IBinder target)
        {
            handler = ((MessengerBinder)target).Handler;
            Binder = target;
        }

        public IBinder Binder { get; }

        public void Send(Message message) => handler.SendMessage(message);
    }
}
