/*
 * Shows the saved text-to-audio conversions that DbOperations returns as a list. A long press
 * deletes an item after a confirmation dialog, and a tap stores the item's text in
 * Utility.oldConversionText and moves on to MainActivity. That move is gated by an interstitial
 * ad: ShowAd bumps a click counter held on Utility and shows the ad once it is loaded and the
 * counter reaches Utility.showAdClickLimit; otherwise it opens MainActivity directly. When a shown
 * ad closes, the nested AdListener loads a new ad and opens MainActivity. BindAds must create
 * mInterstitialAd before ShowAd, RequestNewInterstitial or the click listener use it.
 */
using Android.App;
using Android.Widget;
using Android.OS;
using System;
using System.Collections.Generic;
using TextVoiceG.Common;
using AndroidX.AppCompat.Widget;
using Android.Views;
using Android.Gms.Ads;
using AndroidX.AppCompat.App;
using Android.Content;
using AndroidX.Core.Content;
using Android.Content.PM;
using Android;
using AndroidX.Core.App;
using Android.Net;

namespace TextVoiceG
{
    [Activity(Label = "OldConversionActivity", Theme = "@style/Theme.DesignDemo")]
    public class OldConversionActivity : AndroidX.AppCompat.App.AppCompatActivity
    {
        /// <summary>
        /// Rows currently bound to listView, in adapter order; both click handlers index it
        /// directly by list position, and BindListOldConversions rebuilds it.
        /// </summary>
        List<TableItem> listTableItems;
        private ListView listView;
        TextView tvNoConversions;
        /// <summary>
        /// Created by BindAds and null until then; ShowAd treats null as a cue to call BindAds.
        /// </summary>
        protected InterstitialAd mInterstitialAd;
        protected override void OnCreate(Bundle savedInstanceState)
        {
            try
            {
                base.OnCreate(savedInstanceState);
                SetContentView(Resource.Layout.activityOldConversions);
                tvNoConversions = FindViewById<TextView>(Resource.Id.tvNoConversions);
                var appbar = FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.appBar);
                SetSupportActionBar(appbar);
                SupportActionBar.SetDisplayHomeAsUpEnabled(true);
                listView = FindViewById<ListView>(Resource.Id.homeScreenListView);
                listView.ItemClick += OnListItemClick;
                listView.ItemLongClick += OnListItemLongClick;
                // Order matters: listView must be found before BindListOldConversions sets its
                // adapter, and BindAds must create mInterstitialAd before ShowAd inspects it. All
                // steps share one try block, so any exception skips every later step.
                BindListOldConversions();
                BindAds();
                // On first run the new ad is not loaded and no redirect is asked for, so ShowAd
                // reaches its last branch and starts the first ad load; the call still increments
                // the shared click counter.
                ShowAd(false);
            }
            catch (Exception ex)
            {
                // Builds an HTML-style report, parts joined by <br /> breaks, of the exception
                // text, message, stack trace and source; every catch block in this class uses the
                // same format.
                var errorMessage = ex.ToString() + "<br /><br />" + Convert.ToString(ex.Message) + "<br /><br />" + Convert.ToString(ex.StackTrace) + "<br /><br />" + Convert.ToString(ex.Source);
                SendError(errorMessage);
            }
        }
        /// <summary>
        /// Listener that BindAds attaches to the interstitial; it holds the activity so that
        /// closing the ad can continue the navigation the ad interrupted.
        /// </summary>
        private class AdListener : Android.Gms.Ads.AdListener
        {
            OldConversionActivity that;
            public AdListener(OldConversionActivity t)
            {
                that = t;
            }
            public override void OnAdClosed()
            {
                try
                {
                    // Loads the next ad before opening MainActivity, so a fresh ad is being
                    // fetched for the next gated tap.
                    that.RequestNewInterstitial();
                    that.BeginSecondActivity();
                }
                catch (Exception ex)
                {
                    var errorMessage = ex.ToString() + "<br /><br />" + Convert.ToString(ex.Message) + "<br /><br />" + Convert.ToString(ex.StackTrace) + "<br /><br />" + Convert.ToString(ex.Source);
                    // Reports through ReportError.SendError directly, without the active-network
                    // check that the activity's SendError applies.
                    ReportError.SendError(errorMessage);
                }
            }
        }
        /// <summary>
        /// isRedirectReq says whether the caller wants to reach MainActivity. Example with a limit
        /// of 3 and a loaded ad: taps bringing the counter to 1 and 2 open MainActivity directly;
        /// the tap that reaches 3 resets it to 0 and shows the ad, and the ad's close handler then
        /// opens MainActivity.
        /// </summary>
        private void ShowAd(bool isRedirectReq)
        {
            try
            {
                // Counted before any check, so the OnCreate call also advances the counter, and it
                // keeps counting while no ad is loaded.
                Utility.showAdClickCount++;
                if (mInterstitialAd != null)
                {
                    Toast.MakeText(this, "Old Conversion", ToastLength.Short).Show();
                    // Both conditions are needed. When the limit is reached but no ad is loaded,
                    // the counter is not reset and keeps growing until an ad is ready.
                    if (mInterstitialAd.IsLoaded && Utility.showAdClickCount >= Utility.showAdClickLimit)
                    {
                        Utility.showAdClickCount = 0;
                        mInterstitialAd.Show();
                    }
                    else if (isRedirectReq)
                    {
                        BeginSecondActivity();
                    }
                    else if (!mInterstitialAd.IsLoaded)
                    {
                        // Reached only when no redirect is wanted. With a loaded ad below the
                        // limit, such a call does nothing beyond the toast and the counter.
                        RequestNewInterstitial();
                    }
                }
                else
                {
                    // Creates the ad without loading it or navigating, so a redirecting call made
                    // while mInterstitialAd is null does not open MainActivity.
                    BindAds();
                }
            }
            catch (Exception ex)
            {
                var errorMessage = ex.ToString() + "<br /><br />" + Convert.ToString(ex.Message) + "<br /><br />" + Convert.ToString(ex.StackTrace) + "<br /><br />" + Convert.ToString(ex.Source);
                SendError(errorMessage);
            }

        }
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                // The toolbar's up arrow, enabled in OnCreate, closes this activity instead of
                // starting another one.
                case Android.Resource.Id.Home:
                    Finish();
                    return true;
            }
            return base.OnOptionsItemSelected(item);
        }
        /// <summary>
        /// Reloads rows from the database on each call, replacing listTableItems and the adapter. A
        /// null result leaves both unchanged. An empty result binds an empty adapter and shows an
        /// explanatory message in tvNoConversions in place of the delete hint.
        /// </summary>
        public void BindListOldConversions()
        {
            try
            {

                List<TbConversions> historyList = DbOperations.GetOldConversions();
                if (historyList != null)
                {
                    listTableItems = new List<TableItem>();
                    if (historyList.Count > 0)
                    {
                        tvNoConversions.Text = "Long press on item to delete.";
                        // Walks the result from last to first, so the list shows rows in reverse
                        // of the order GetOldConversions returns them; for rows at indexes 0, 1
                        // and 2 the list shows 2, 1, 0.
                        for (int i = historyList.Count - 1; i > -1; i--)
                        {
                            string text = string.Empty;
                            text = Convert.ToString(historyList[i].text);
                            var item = new TableItem();
                            // The database id is kept so deletion targets the stored row whatever
                            // its list position.
                            item.Id = historyList[i].id;
                            item.AudioText = Convert.ToString(historyList[i].text);
                            item.SubHeading = text;
                            // The character count is stored as a string for display.
                            item.CharacterCount = Convert.ToString(historyList[i].textCharCount);
                            item.AudioUrl = historyList[i].audioFilePath;
                            item.ImageResourceId = TextVoiceG.Resource.Mipmap.ic_launcher_foreground;
                            listTableItems.Add(item);
                        }

                        listView.Adapter = new HomeScreenAdapter(this, listTableItems);
                    }
                    else
                    {
                        listView.Adapter = new HomeScreenAdapter(this, listTableItems);
                        tvNoConversions.Text = "There is no old conversions. Please convert text into audio and then that text and audio will be saved as old conversions.";
                    }
                }
            }
            catch (Exception ex)
            {
                var errorMessage = ex.ToString() + "<br /><br />" + Convert.ToString(ex.Message) + "<br /><br />" + Convert.ToString(ex.StackTrace) + "<br /><br />" + Convert.ToString(ex.Source);
                SendError(errorMessage);
            }
        }
        /// <summary>
        /// Asks for confirmation before deleting. The row and its position are captured when the
        /// dialog opens. Ok deletes the database row by id, drops the row from the in-memory list
        /// and then rebinds from the database, so the shown list ends up matching the stored rows.
        /// </summary>
        private void OnListItemLongClick(object sender, AdapterView.ItemLongClickEventArgs e)
        {
            try
            {

                // Guards against indexing an empty list.
                if (listTableItems.Count > 0)
                {
                    var tableItem = listTableItems[e.Position];
                    AndroidX.AppCompat.App.AlertDialog.Builder alert = new AndroidX.AppCompat.App.AlertDialog.Builder(this);
                    alert.SetTitle("Please Confirm");
                    alert.SetMessage("Are you sure you want to delete this conversion? ");
                    alert.SetPositiveButton("Ok", (senderAlert, args) =>
                    {
                        alert.Dispose();
                        DbOperations.DeletOldConversions(tableItem.Id);
                        listTableItems.RemoveAt(e.Position);
                        RunOnUiThread(() => BindListOldConversions());
                    });
                    alert.SetNegativeButton("Cancel", (senderAlert, args) =>
                    {
                        alert.Dispose();
                    });
                    Dialog dialog = alert.Create();
                    dialog.Show();
                }
            }
            catch (Exception ex)
            {
                var errorMessage = ex.ToString() + "<br /><br />" + Convert.ToString(ex.Message) + "<br /><br />" + Convert.ToString(ex.StackTrace) + "<br /><br />" + Convert.ToString(ex.Source);
                SendError(errorMessage);
            }
        }
        /// <summary>
        /// Stores the tapped row's text in the shared Utility.oldConversionText field, since
        /// BeginSecondActivity starts MainActivity with an Intent that carries no extras.
        /// ShowAd(true) then opens MainActivity either now or after the ad closes.
        /// </summary>
        private void OnListItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            try
            {
                var listView = sender as ListView;
                // e.Position indexes listTableItems directly, which relies on the adapter having
                // been built from this same list.
                var tableItem = listTableItems[e.Position];
                Utility.oldConversionText = tableItem.AudioText;
                ShowAd(true);
            }
            catch (Exception ex)
            {
                var errorMessage = ex.ToString() + "<br /><br />" + Convert.ToString(ex.Message) + "<br /><br />" + Convert.ToString(ex.StackTrace) + "<br /><br />" + Convert.ToString(ex.Source);
                SendError(errorMessage);
            }
        }
        /// <summary>
        /// Forwards a report only when an active network is reported and drops it otherwise. It
        /// swallows any exception, so calling it from a catch block cannot raise a second error.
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
                        ReportError.SendError(errorBody);
                    }
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Initializes the Mobile Ads SDK with the app id, creates an interstitial for the unit id
        /// taken from resources, and attaches the listener. It does not load an ad;
        /// RequestNewInterstitial does that. Each call replaces mInterstitialAd with a new,
        /// unloaded ad.
        /// </summary>
        void BindAds()
        {
            try
            {
                string appId = Resources.GetString(Resource.String.AD_ID);
                MobileAds.Initialize(ApplicationContext, appId);
                mInterstitialAd = new InterstitialAd(this);
                mInterstitialAd.AdUnitId = GetString(Resource.String.home_page_inter_id);
                //ad listeners are required to prevent lose of events
                //https://developers.google.com/admob/android/interstitial
                mInterstitialAd.AdListener = new AdListener(this);
            }
            catch (Exception ex)
            {
                var errorMessage = ex.ToString() + "<br /><br />" + Convert.ToString(ex.Message) + "<br /><br />" + Convert.ToString(ex.StackTrace) + "<br /><br />" + Convert.ToString(ex.Source);
                SendError(errorMessage);
            }
        }
        /// <summary>
        /// Starts an asynchronous load with a default request. IsLoaded stays false until the load
        /// completes, so a gated tap in the meantime goes straight to MainActivity.
        /// </summary>
        protected void RequestNewInterstitial()
        {
            try
            {
                AdRequest adRequest = new AdRequest.Builder().Build();
                mInterstitialAd.LoadAd(adRequest);
            }
            catch (Exception ex)
            {
                var errorMessage = ex.ToString() + "<br /><br />" + Convert.ToString(ex.Message) + "<br /><br />" + Convert.ToString(ex.StackTrace) + "<br /><br />" + Convert.ToString(ex.Source);
                SendError(errorMessage);
            }
        }
        /// <summary>
        /// Opens MainActivity without finishing this activity, so Back returns to this list.
        /// </summary>
        protected void BeginSecondActivity()
        {
            try
            {
                Intent newIntent = new Intent(this, typeof(MainActivity));
                StartActivity(newIntent);
            }
            catch (Exception ex)
            {
                var errorMessage = ex.ToString() + "<br /><br />" + Convert.ToString(ex.Message) + "<br /><br />" + Convert.ToString(ex.StackTrace) + "<br /><br />" + Convert.ToString(ex.Source);
                SendError(errorMessage);
            }
        }
        /// <summary>
        /// Click handler that shows the ad whenever it is loaded, with no counter or limit, and
        /// otherwise opens MainActivity. It assumes mInterstitialAd has already been created.
        /// </summary>
        class OnClickListener : Java.Lang.Object, View.IOnClickListener
        {
            OldConversionActivity that;
            public OnClickListener(OldConversionActivity t)
            {
                that = t;
            }
            public void OnClick(View v)
            {
                try
                {
                    if (that.mInterstitialAd.IsLoaded)
                    {
                        that.mInterstitialAd.Show();
                    }
                    else
                    {
                        that.BeginSecondActivity();
                    }
                }
                catch (Exception ex)
                {
                    var errorMessage = ex.ToString() + "<br /><br />" + Convert.ToString(ex.Message) + "<br /><br />" + Convert.ToString(ex.StackTrace) + "<br /><br />" + Convert.ToString(ex.Source);
                    ReportError.SendError(errorMessage);
                }
            }
        }
        /// <summary>
        /// Starts a load on each resume when no ad is ready; a null ad is skipped rather than
        /// created here.
        /// </summary>
        protected void Ads_OnResume()
        {
            try
            {
                if (mInterstitialAd != null && !mInterstitialAd.IsLoaded)
                {
                    RequestNewInterstitial();
                }
            }
            catch (Exception ex)
            {
                var errorMessage = ex.ToString() + "<br /><br />" + Convert.ToString(ex.Message) + "<br /><br />" + Convert.ToString(ex.StackTrace) + "<br /><br />" + Convert.ToString(ex.Source);
                SendError(errorMessage);
            }
        }
        protected override void OnPause()
        {
            try
            {
                base.OnPause();
            }
            catch (Exception ex)
            {
                var errorMessage = ex.ToString() + "<br /><br />" + Convert.ToString(ex.Message) + "<br /><br />" + Convert.ToString(ex.StackTrace) + "<br /><br />" + Convert.ToString(ex.Source);
                SendError(errorMessage);
            }
        }
        protected override void OnResume()
        {
            try
            {
                base.OnResume();
                // Runs after base.OnResume, so returning to this screen starts a load if the
                // previous ad was shown or never arrived.
                Ads_OnResume();
            }
            catch (Exception ex)
            {
                var errorMessage = ex.ToString() + "<br /><br />" + Convert.ToString(ex.Message) + "<br /><br />" + Convert.ToString(ex.StackTrace) + "<br /><br />" + Convert.ToString(ex.Source);
                SendError(errorMessage);
            }
        }
        protected override void OnDestroy()
        {
            try
            {
                base.OnDestroy();
            }
            catch (Exception ex)
            {
                var errorMessage = ex.ToString() + "<br /><br />" + Convert.ToString(ex.Message) + "<br /><br />" + Convert.ToString(ex.StackTrace) + "<br /><br />" + Convert.ToString(ex.Source);
                SendError(errorMessage);
            }
        }
    }
}
