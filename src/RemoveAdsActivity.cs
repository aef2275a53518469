/*
 * Shows the remove-ads screen. The toolbar's up arrow closes it, and the install button opens the
 * store listing of the ad-free app through an ActionView Intent. Every handler catches exceptions
 * and passes a formatted report to SendError, which sends it only when an active network
 * connection exists.
 */
using Android.App;
using AndroidX.AppCompat.App;
using Android.Content;
using Android.Net;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace TextVoiceG
{
    [Activity(Label = "Remove Ads/Pro App", Theme = "@style/Theme.DesignDemo")]
    public class RemoveAdsActivity : AndroidX.AppCompat.App.AppCompatActivity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            try
            {
                base.OnCreate(savedInstanceState);
                SetContentView(Resource.Layout.activityRemoveAdsPro);
                var appbar = FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.appBar);
                SetSupportActionBar(appbar);
                SupportActionBar.SetDisplayHomeAsUpEnabled(true);
                ImageButton btnInstallPaidVersion = FindViewById<ImageButton>(Resource.Id.btnInstallPaidVersion);
                // The lambda discards the sender and event arguments and calls the parameterless
                // handler.
                btnInstallPaidVersion.Click += (object sender, System.EventArgs e) => btnInstallPaidVersion_Click();
            }
            catch (System.Exception ex)
            {
                var errorMessage = ex.ToString() + "<br /><br />" + System.Convert.ToString(ex.Message) + "<br /><br />" + System.Convert.ToString(ex.StackTrace) + "<br /><br />" + System.Convert.ToString(ex.Source);
                SendError(errorMessage);
            }
        }
        /// <summary>
        /// Lets the system choose an app that can open the store address. If no app can handle the
        /// Intent, StartActivity throws and the error is reported instead of ending the activity.
        /// </summary>
        void btnInstallPaidVersion_Click()
        {
            try
            {
                var uri = Android.Net.Uri.Parse("https://play.google.com/store/apps/details?id=com.TextVoice.TextVoiceGAdsFree");
                var intent = new Intent(Intent.ActionView, uri);
                StartActivity(intent);
            }
            catch (System.Exception ex)
            {
                var errorMessage = ex.ToString() + "<br /><br />" + System.Convert.ToString(ex.Message) + "<br /><br />" + System.Convert.ToString(ex.StackTrace) + "<br /><br />" + System.Convert.ToString(ex.Source);
                SendError(errorMessage);
            }
        }
        /// <summary>
        /// Returns true when the connectivity service reports an active network. It returns false
        /// when the service or the active network is missing, or when the check throws. Only the
        /// presence of a network is tested, not whether it reaches the internet.
        /// </summary>
        protected bool CheckInternet()
        {
            try
            {
                ConnectivityManager connectivityManager = (ConnectivityManager)GetSystemService(ConnectivityService);
                if (connectivityManager != null)
                {
                    NetworkInfo activeConnection = connectivityManager.ActiveNetworkInfo;
                    if (activeConnection != null)
                    {
                        return true;
                    }
                }
                return false;
            }
            catch (System.Exception)
            {
                return false;
            }
        }
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            try
            {
                switch (item.ItemId)
                {
                    case Android.Resource.Id.Home:
                        Finish();
                        return true;
                }
                return base.OnOptionsItemSelected(item);
            }
            catch (System.Exception ex)
            {
                var errorMessage = ex.ToString() + "<br /><br />" + System.Convert.ToString(ex.Message) + "<br /><br />" + System.Convert.ToString(ex.StackTrace) + "<br /><br />" + System.Convert.ToString(ex.Source);
                SendError(errorMessage);
                // Returning false after an error tells the framework that the menu item was not
                // handled.
                return false;
            }
        }
        /// <summary>
        /// Uses the same active-network test as CheckInternet but swallows any failure, so it can
        /// be called safely from catch blocks; without a connection the report is dropped.
        /// </summary>
        private void SendError(string errorBody)
        {
            try
            {
                ConnectivityManager connectivityManager = (ConnectivityManager)GetSystemService(ConnectivityService);
                if (connectivityManager != null)
                {
                    NetworkInfo activeConnection = connectivityManager.ActiveNetworkInfo;
                    if (activeConnection != null)
                    {
                        // Network is present and connected
                        Common.ReportError.SendError(errorBody);
                    }
                }
            }
            catch (System.Exception)
            {
            }
        }
    }
}
