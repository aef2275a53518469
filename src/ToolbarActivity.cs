using System;
using Android.Net;
using Android.Views;
using AndroidX.AppCompat.App;
using TextVoiceG.Common;

namespace TextVoiceG
{
    /// <summary>
    /// A screen opened from MainActivity with a toolbar whose Up arrow closes it, and the error
    /// reporting every screen uses.
    /// </summary>
    public abstract class ToolbarActivity : AppCompatActivity
    {
        /// <summary>
        /// The layout must hold a Toolbar with the id appBar.
        /// </summary>
        protected void SetContentViewWithToolbar(int layoutResID)
        {
            SetContentView(layoutResID);
            SetSupportActionBar(FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.appBar));
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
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
        /// Reports only with an active network and swallows its own failures, so the catch blocks
        /// calling it cannot throw.
        /// </summary>
        protected void SendError(string errorBody)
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
