// Stand-in for the phone itself: the task of activities it starts, its dialer and lock screen, and the
// taps and Home, Back and Enter keys that the example and the tests hand it.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Views;
using Android.Widget;

namespace Android.App
{
    public static class Phone
    {
        public static readonly List<Activity> Task = new List<Activity>();

        // The number the dialer shows, while it is open over the app.
        public static string Dialer;

        // Whether the phone has a secure lock screen; only a test sets it.
        public static bool SecureLockScreen;

        public static Activity Top => Task.Count == 0 ? null : Task[Task.Count - 1];

        public static void Start(Intent intent)
        {
            Activity covered = Top;
            if (intent.Action == Intent.ActionDial)
            {
                Dialer = intent.Data.ToString();
            }
            else
            {
                Activity activity = (Activity)Activator.CreateInstance(intent.Type);
                activity.Intent = intent;
                activity.OnCreate(null);
                Task.Add(activity);
            }
            covered?.OnStop();
        }

        public static void Tap(View view)
        {
            if (!view.Enabled)
            {
                return;
            }
            if (view is EditText)
            {
                view.RequestFocus();
            }
            view.PerformClick();
        }

        // Back closes the dialer; else the key goes to the focused view, and a Back it leaves closes the top screen.
        public static void Key(Keycode keyCode)
        {
            if (keyCode == Keycode.Back && Dialer != null)
            {
                Dialer = null;
                return;
            }
            Activity top = Top;
            if (top == null)
            {
                return;
            }
            bool handled = top.CurrentFocus != null && top.CurrentFocus.DispatchKeyEvent(new KeyEvent(KeyEventActions.Down, keyCode));
            if (!handled && keyCode == Keycode.Back)
            {
                Finish(top);
            }
        }

        // Leaves the app and comes back to it.
        public static void Home()
        {
            if (Dialer == null)
            {
                Top?.OnStop();
            }
        }

        internal static void Finish(Activity activity)
        {
            Task.Remove(activity);
            activity.OnDestroy();
        }
    }
}
