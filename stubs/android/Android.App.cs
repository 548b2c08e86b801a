// Stand-in for Mono.Android's Java.Lang, Android.App, Android.Content, Android.OS, Android.Net and
// Android.Runtime, and for AppCompat's AppCompatActivity: only the members CALSAVIK calls.
using System;
using System.Collections.Generic;
using System.Net.NetworkInformation;
using System.Threading;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;

namespace Java.Lang
{
    public class Object
    {
        string text;

        public static implicit operator Object(string text)
        {
            return new Object() { text = text };
        }

        public override string ToString()
        {
            return text ?? base.ToString();
        }
    }
}

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
    }

    public class Activity : Context
    {
        public Intent Intent { get; internal set; }
        public View ContentView { get; private set; }
        public View CurrentFocus { get; internal set; }

        protected internal virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected internal virtual void OnStop()
        {
        }

        protected internal virtual void OnDestroy()
        {
        }

        public void SetContentView(int layoutResID)
        {
            ContentView = LayoutInflater.From(this).Inflate(layoutResID, null, false);
            CurrentFocus = ContentView.Find(view => view is EditText);
        }

        public T FindViewById<T>(int id) where T : View
        {
            return ContentView.FindViewById<T>(id);
        }

        public void FinishAffinity()
        {
            while (Phone.Top != null)
            {
                Phone.Finish(Phone.Top);
            }
        }
    }

    public class KeyguardManager
    {
        public bool IsDeviceSecure => Phone.SecureLockScreen;
        public bool IsKeyguardSecure => Phone.SecureLockScreen;
    }
}

namespace Android.Support.V7.App
{
    public class AppCompatActivity : Android.App.Activity
    {
    }
}

namespace Android.Content
{
    public class Context : Java.Lang.Object
    {
        public const string KeyguardService = "keyguard";
        public const string InputMethodService = "input_method";
        public const string ConnectivityService = "connectivity";

        public void StartActivity(Intent intent)
        {
            Android.App.Phone.Start(intent);
        }

        public object GetSystemService(string name)
        {
            switch (name)
            {
                case KeyguardService:
                    return new Android.App.KeyguardManager();
                case InputMethodService:
                    return new InputMethodManager();
                case ConnectivityService:
                    return new Android.Net.ConnectivityManager();
            }
            return null;
        }
    }

    public class Intent
    {
        public const string ActionDial = "android.intent.action.DIAL";

        public Intent(Context packageContext, Type type)
        {
            Type = type;
        }

        public Intent(string action, Android.Net.Uri uri)
        {
            Action = action;
            Data = uri;
        }

        public Type Type { get; }
        public string Action { get; }
        public Android.Net.Uri Data { get; }
        public Bundle Extras { get; } = new Bundle();

        public Intent PutExtra(string name, string value)
        {
            Extras.PutString(name, value);
            return this;
        }
    }
}

namespace Android.Content.PM
{
    [Flags]
    public enum ConfigChanges
    {
        Orientation = 0x80,
        ScreenSize = 0x400
    }
}

namespace Android.OS
{
    public class Bundle
    {
        readonly Dictionary<string, string> values = new Dictionary<string, string>();

        public void PutString(string key, string value)
        {
            values[key] = value;
        }

        public string GetString(string key)
        {
            return values.TryGetValue(key, out string value) ? value : null;
        }
    }

    public abstract class AsyncTask : Java.Lang.Object
    {
        protected abstract Java.Lang.Object DoInBackground(params Java.Lang.Object[] @params);

        protected virtual void OnPostExecute(Java.Lang.Object result)
        {
        }

        /// <summary>
        /// Blocks until DoInBackground has run on its own thread and OnPostExecute has followed on
        /// the calling thread, unlike Android, where Execute returns at once and OnPostExecute runs
        /// later on the UI thread.
        /// </summary>
        public AsyncTask Execute(params Java.Lang.Object[] @params)
        {
            Java.Lang.Object result = null;
            Thread worker = new Thread(() => result = DoInBackground(@params));
            worker.Start();
            worker.Join();
            OnPostExecute(result);
            return this;
        }
    }

    public static class Process
    {
        public static int MyPid()
        {
            return Environment.ProcessId;
        }

        public static void KillProcess(int pid)
        {
            System.Diagnostics.Process.GetProcessById(pid).Kill();
        }
    }
}

namespace Android.Net
{
    public class Uri
    {
        readonly string text;

        Uri(string text)
        {
            this.text = text;
        }

        public static Uri Parse(string uriString)
        {
            return new Uri(uriString);
        }

        public override string ToString()
        {
            return text;
        }
    }

    public class ConnectivityManager
    {
        /// <summary>
        /// Always gives a network info whose IsConnected asks the host machine, unlike Android,
        /// where ActiveNetworkInfo is null when there is no active network.
        /// </summary>
        public NetworkInfo ActiveNetworkInfo => new NetworkInfo();
    }

    public class NetworkInfo
    {
        public bool IsConnected => NetworkInterface.GetIsNetworkAvailable();
    }
}

namespace Android.Runtime
{
    public static class ResourceIdManager
    {
        // The ids are constants here: nothing to update.
        public static void UpdateIdValues()
        {
        }
    }
}
