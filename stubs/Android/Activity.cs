// Stand-in for the Android device's side of Unity's player: com.unity3d.player.UnityPlayer, the game's activity,
// its package manager (the store app's services) and its files folder.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;

namespace AndroidDevice
{
    [JavaClass("com.unity3d.player.UnityPlayer")]
    internal class UnityPlayer
    {
        public static readonly Activity currentActivity = new Activity();

        public static void UnitySendMessage(string gameObjectName, string methodName, string message)
        {
            EngineHost.Post(() => {
                GameObject target = GameObject.Find(gameObjectName);
                if (target != null) target.SendMessage(methodName, message);
            });
        }
    }

    internal class Activity
    {
        internal const string PACKAGE = "com.company.runner";

        // The connections of the services bound now.
        internal readonly List<AndroidJavaProxy> connections = new List<AndroidJavaProxy>();
        readonly PackageManager packageManager = new PackageManager();

        public string getPackageName()
        {
            return PACKAGE;
        }

        public JavaFile getFilesDir()
        {
            string path = Path.Combine(EngineHost.DataPath, "files");
            Directory.CreateDirectory(path);
            return new JavaFile(path);
        }

        public PackageManager getPackageManager()
        {
            return packageManager;
        }

        // The connection hears of the service on the device's main thread, which runs with the engine's frames.
        public bool bindService(Intent service, AndroidJavaProxy conn, int flags)
        {
            JavaBinder binder = PackageManager.Resolve(service);
            if (binder == null) return false;
            lock (connections) connections.Add(conn);
            ComponentName name = new ComponentName(PackageManager.STORE, service.action);
            EngineHost.Post(() => {
                bool bound;
                lock (connections) bound = connections.Contains(conn);
                if (bound) conn.Invoke("onServiceConnected", name, binder);
            });
            return true;
        }

        public void unbindService(AndroidJavaProxy conn)
        {
            lock (connections) {
                if (!connections.Remove(conn)) throw new ArgumentException("Service not registered: " + conn);
            }
        }

        // Starts another app's activity (the store's buy screen); its result reaches the game as Unity's activity
        // passes it on: a message to the Global object with the request code, result code and the data's extras.
        public void startIntentSenderForResult(IntentSender intent, int requestCode, Intent fillInIntent, int flagsMask, int flagsValues, int extraFlags)
        {
            Intent data = new Intent(null);
            int resultCode = intent.target.send(data);
            Dictionary<string, object> result = new Dictionary<string, object> {
                { "request", requestCode }, { "result", resultCode }, { "data", data.extras.map }
            };
            UnityPlayer.UnitySendMessage("Global", "OnActivityResult", JsonConvert.SerializeObject(result));
        }

        // The game starts only a chooser for a share intent: the device shows what would be shared.
        public void startActivity(Intent intent)
        {
            Intent target = (Intent)intent.extras.getParcelable(Intent.EXTRA_INTENT);
            Debug.Log("Share (" + target.type + "): " + target.extras.getString(Intent.EXTRA_TEXT));
        }
    }

    internal class PackageManager
    {
        internal const string STORE = "com.android.vending";

        public JavaList queryIntentServices(Intent intent, int flags)
        {
            JavaList services = new JavaList();
            if (Resolve(intent) != null) services.add(new ComponentName(STORE, intent.action));
            return services;
        }

        // The store app's services, found by their action within its package.
        internal static JavaBinder Resolve(Intent intent)
        {
            if (intent.package != null && intent.package != STORE) return null;
            if (intent.action == BillingService.ACTION) return new BillingService.Stub();
            if (intent.action == LicensingServer.DESCRIPTOR) return new LicensingServer();
            return null;
        }
    }

    internal class ComponentName
    {
        readonly string package, className;

        internal ComponentName(string package, string className)
        {
            this.package = package;
            this.className = className;
        }

        public override string ToString()
        {
            return package + "/" + className;
        }
    }

    internal class JavaFile
    {
        readonly string path;

        internal JavaFile(string path)
        {
            this.path = path;
        }

        public string getAbsolutePath()
        {
            return Path.GetFullPath(path);
        }
    }
}
