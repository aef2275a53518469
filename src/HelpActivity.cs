using System;
using Android.App;
using Android.Net;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using TextVoiceG.Common;

namespace TextVoiceG
{
    /// <summary>
    /// How to use the app, the App Installation Guide for the speech engine and the disabled-person
    /// mode features.
    /// </summary>
    [Activity(Label = "Help", Theme = "@style/Theme.DesignDemo")]
    public class HelpActivity : AppCompatActivity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            try
            {
                base.OnCreate(savedInstanceState);
                SetContentView(Resource.Layout.activity_help);
                var appbar = FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.appBar);
                SetSupportActionBar(appbar);
                SupportActionBar.SetDisplayHomeAsUpEnabled(true);
                // The disabled-person mode features are told the same way as in Settings.
                FindViewById<TextView>(Resource.Id.tvHelpText).Text = GetString(Resource.String.help_text) + "\n\n" + Utility.infoTitle_disabled + "\n" + Utility.infoMsg_disabled;
            }
            catch (Exception ex)
            {
                string errorBody = ex.ToString() + "<br /><br />" + Convert.ToString(ex.Message) + "<br /><br />" + Convert.ToString(ex.StackTrace) + "<br /><br />" + Convert.ToString(ex.Source);
                SendError(errorBody);
            }
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case Android.Resource.Id.Home:
                    Finish();
                    return true;
            }
            return base.OnOptionsItemSelected(item);
        }

        /// <summary>
        /// Reports only with an active network and swallows its own failures.
        /// </summary>
        private void SendError(string errorBody)
        {
            try
            {
                ConnectivityManager connectivityManager = (ConnectivityManager)GetSystemService(ConnectivityService);
                if (connectivityManager != null && connectivityManager.ActiveNetworkInfo != null)
                {
                    ReportError.SendError(errorBody);
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
