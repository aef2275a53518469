/*
 * Process-wide application class that registers itself for activity lifecycle callbacks and keeps
 * the CurrentActivity plugin pointed at the latest activity. Created, started and resumed events
 * store that activity. The paused, stopped, destroyed and save-state callbacks are empty, so the
 * plugin keeps the last stored activity until another is created, started or resumed.
 */
using System;
using Android.App;
using Android.OS;
using Android.Runtime;

namespace TextVoiceG
{
    [Application]
    public class MainApplication : Application, Application.IActivityLifecycleCallbacks
    {
        /// <summary>
        /// The Xamarin.Android runtime uses this constructor, with a JNI handle and ownership mode,
        /// to create the managed wrapper for the Java application object.
        /// </summary>
        public MainApplication(IntPtr handle, JniHandleOwnership transer) : base(handle, transer)
        {
        }

        public override void OnCreate()
        {
            base.OnCreate();
            // Registered in the application's OnCreate, which runs before any activity is created,
            // so the first activity's events reach this class.
            RegisterActivityLifecycleCallbacks(this);
        }

        public override void OnTerminate()
        {
            base.OnTerminate();
            UnregisterActivityLifecycleCallbacks(this);
        }

        public void OnActivityCreated(Activity activity, Bundle savedInstanceState)
        {
#pragma warning disable CS0618 // Type or member is obsolete
            Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity = activity;
#pragma warning restore CS0618 // Type or member is obsolete
        }

        public void OnActivityDestroyed(Activity activity)
        {
        }

        public void OnActivityPaused(Activity activity)
        {
        }

        public void OnActivityResumed(Activity activity)
        {
#pragma warning disable CS0618 // Type or member is obsolete
            Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity = activity;
#pragma warning restore CS0618 // Type or member is obsolete
        }

        public void OnActivitySaveInstanceState(Activity activity, Bundle outState)
        {
        }

        public void OnActivityStarted(Activity activity)
        {
#pragma warning disable CS0618 // Type or member is obsolete
            Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity = activity;
#pragma warning restore CS0618 // Type or member is obsolete
        }

        public void OnActivityStopped(Activity activity)
        {
        }
    }
}
