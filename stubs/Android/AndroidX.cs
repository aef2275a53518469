// Stand-in for the Xamarin bindings of AndroidX, Material components, Google Mobile Ads (plain:
// ads never load) and Plugin.CurrentActivity, the parts of them the app calls.
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.StandIn;
using Android.Views;

namespace AndroidX.Fragment.App
{
    public class FragmentActivity : Activity { }
}

namespace AndroidX.AppCompat.App
{
    public class ActionBar : Java.Lang.Object
    {
        /// <summary>
        /// Does nothing in this stub, so no Up arrow appears; in AppCompat it shows the Up
        /// affordance on the bar.
        /// </summary>
        public void SetDisplayHomeAsUpEnabled(bool showHomeAsUp) { }
        public void SetDisplayShowHomeEnabled(bool showHome) { }
        public void SetHomeAsUpIndicator(int resId) { }
    }

    public class AppCompatActivity : AndroidX.Fragment.App.FragmentActivity
    {
        public ActionBar SupportActionBar { get; private set; }
        /// <summary>
        /// The toolbar argument is ignored and a fresh ActionBar with no behaviour is made, even
        /// for null; AppCompat instead wraps the given Toolbar as the action bar.
        /// </summary>
        public void SetSupportActionBar(AndroidX.AppCompat.Widget.Toolbar toolbar) => SupportActionBar = new ActionBar();
    }

    public class AlertDialog : Dialog
    {
        public class Builder : DialogBuilder<AlertDialog, Builder>
        {
            public Builder(Context context) : base(context) { }
        }
    }

    public class ActionBarDrawerToggle : Java.Lang.Object, AndroidX.DrawerLayout.Widget.DrawerLayout.IDrawerListener
    {
        public ActionBarDrawerToggle(Activity activity, AndroidX.DrawerLayout.Widget.DrawerLayout drawerLayout, AndroidX.AppCompat.Widget.Toolbar toolbar, int openDrawerContentDescRes, int closeDrawerContentDescRes) { }
        public void SyncState() { }
    }
}

namespace AndroidX.AppCompat.Widget
{
    public class Toolbar : ViewGroup { public Toolbar(Context context) : base(context) { } }
}

namespace AndroidX.DrawerLayout.Widget
{
    public class DrawerLayout : ViewGroup
    {
        public interface IDrawerListener { }
        public class DrawerOpenedEventArgs : EventArgs { }
        public class DrawerClosedEventArgs : EventArgs { }

        public DrawerLayout(Context context) : base(context) { }
        public bool IsOpen { get; private set; }
        public event EventHandler<DrawerOpenedEventArgs> DrawerOpened;
        public event EventHandler<DrawerClosedEventArgs> DrawerClosed;

        /// <summary>
        /// The listener is dropped, so a drawer toggle gets no open or close callbacks here,
        /// whereas DrawerLayout calls every added listener as the drawer moves.
        /// </summary>
        public void AddDrawerListener(IDrawerListener listener) { }

        public void OpenDrawer()
        {
            IsOpen = true;
            DrawerOpened?.Invoke(this, new DrawerOpenedEventArgs());
        }

        public void CloseDrawers()
        {
            if (!IsOpen) return;
            IsOpen = false;
            DrawerClosed?.Invoke(this, new DrawerClosedEventArgs());
        }
    }
}

namespace AndroidX.Core.Content
{
    public static class ContextCompat
    {
        public static Permission CheckSelfPermission(Context context, string permission) =>
            Host.Granted.Contains(permission) ? Permission.Granted : Permission.Denied;
    }
}

namespace AndroidX.Core.App
{
    public static class ActivityCompat
    {
        /// <summary>The device grants what is asked and answers through the activity.</summary>
        public static void RequestPermissions(Activity activity, string[] permissions, int requestCode)
        {
            Host.Print("[permission] granted " + string.Join(", ", permissions));
            foreach (var p in permissions) Host.Granted.Add(p);
            Host.Post(() => activity.OnRequestPermissionsResult(requestCode, permissions, Array.ConvertAll(permissions, p => Permission.Granted)));
        }
    }
}

namespace Google.Android.Material.Navigation
{
    public class NavigationView : ViewGroup
    {
        public class NavigationItemSelectedEventArgs : EventArgs
        {
            public NavigationItemSelectedEventArgs(bool handled, IMenuItem menuItem) { Handled = handled; MenuItem = menuItem; }
            public bool Handled { get; set; }
            public IMenuItem MenuItem { get; }
        }

        public NavigationView(Context context) : base(context) { }
        public IMenu Menu { get; } = new Menu();
        public event EventHandler<NavigationItemSelectedEventArgs> NavigationItemSelected;

        public void Choose(IMenuItem item) => NavigationItemSelected?.Invoke(this, new NavigationItemSelectedEventArgs(true, item));

        internal override void Apply(System.Xml.Linq.XElement e)
        {
            base.Apply(e);
            string menu = (string)e.Attribute(System.Xml.Linq.XName.Get("menu", "http://schemas.android.com/apk/res-auto"));
            if (menu != null) new MenuInflater().Inflate(Host.ResourceIdOf("Menu", menu.Substring(menu.IndexOf('/') + 1)), Menu);
        }
    }
}

namespace Google.Android.Material.Snackbar
{
    public class Snackbar : Java.Lang.Object
    {
        public const int LengthIndefinite = -2;
        public const int LengthLong = 0;

        readonly string text;
        string actionText;
        Action<View> action;
        Snackbar(string text) { this.text = text; }

        /// <summary>
        /// View and duration are ignored: nothing is attached or timed out, and the snackbar stays
        /// as Host.Snackbar until pressed or replaced, while the real one sits in the view's
        /// hierarchy and hides itself after its duration.
        /// </summary>
        public static Snackbar Make(View view, string text, int duration) => new Snackbar(text);

        public Snackbar SetAction(string text, Action<View> listener)
        {
            actionText = text;
            action = listener;
            return this;
        }

        public void Show()
        {
            Host.Snackbar = this;
            Host.Print("[snackbar] " + text + (actionText != null ? " [" + actionText + "]" : ""));
        }

        /// <summary>The user presses the snackbar's action.</summary>
        public bool Press()
        {
            if (action == null) return false;
            Host.Snackbar = null;
            action(null);
            return true;
        }
    }
}

namespace Android.Gms.Ads
{
    public static class MobileAds
    {
        public static void Initialize(Context context, string applicationCode) { }
    }

    public class AdRequest : Java.Lang.Object
    {
        public class Builder : Java.Lang.Object
        {
            public AdRequest Build() => new AdRequest();
        }
    }

    public class AdListener : Java.Lang.Object
    {
        public virtual void OnAdClosed() { }
    }

    public class AdView : View
    {
        public AdView(Context context) : base(context) { }
        public string AdUnitId { get; set; }
        public void LoadAd(AdRequest request) { }
        public void Pause() { }
        public void Resume() { }
        public void Destroy() { }
    }

    /// <summary>No network for ads here: never loaded, never shown.</summary>
    public class InterstitialAd : Java.Lang.Object
    {
        public InterstitialAd(Context context) { }
        public string AdUnitId { get; set; }
        public AdListener AdListener { get; set; }
        public bool IsLoaded => false;
        public void LoadAd(AdRequest request) { }
        public void Show() { }
    }
}

namespace Plugin.CurrentActivity
{
    public class CurrentActivityImplementation
    {
        public Activity Activity { get; set; }
    }

    public static class CrossCurrentActivity
    {
        public static CurrentActivityImplementation Current { get; } = new CurrentActivityImplementation();
    }
}
