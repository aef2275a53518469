using System;
using Android.App;
using Android.Content;
using Android.Net;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using TextVoiceG.Common;

namespace TextVoiceG
{
    /// <summary>
    /// A short contact text and a button that opens the app's store page, where users write to
    /// the maker through reviews.
    /// </summary>
    [Activity(Label = "Contact Us", Theme = "@style/Theme.DesignDemo")]
    public class ContactUsActivity : AppCompatActivity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            try
            {
                base.OnCreate(savedInstanceState);
                SetContentView(Resource.Layout.activity_contact_us);
                var appbar = FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.appBar);
                SetSupportActionBar(appbar);
                SupportActionBar.SetDisplayHomeAsUpEnabled(true);
                FindViewById<Button>(Resource.Id.btnRateApp).Click += delegate { btnRateApp_Click(); };
            }
            catch (Exception ex)
            {
                string errorBody = ex.ToString() + "<br /><br />" + Convert.ToString(ex.Message) + "<br /><br />" + Convert.ToString(ex.StackTrace) + "<br /><br />" + Convert.ToString(ex.Source);
                SendError(errorBody);
            }
        }

        private void btnRateApp_Click()
        {
            try
            {
                // The same store link that MainActivity shares.
                var uri = Android.Net.Uri.Parse("https://play.google.com/store/apps/details?id=com.TextVoice.TextVoiceG");
                StartActivity(new Intent(Intent.ActionView, uri));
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
