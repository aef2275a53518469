/*
 * Shows the contact screen and opens the app's store page when its button is pressed. OnCreate
 * wires the button, and btnRateApp_Click sends a view intent for the store link. Each method
 * catches its own exceptions and passes a report to SendError.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Widget;
using TextVoiceG.Common;

namespace TextVoiceG
{
    /// <summary>
    /// A short contact text and a button that opens the app's store page, where users write to
    /// the maker through reviews.
    /// </summary>
    [Activity(Label = "Contact Us", Theme = "@style/Theme.DesignDemo")]
    public class ContactUsActivity : ToolbarActivity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            try
            {
                base.OnCreate(savedInstanceState);
                SetContentViewWithToolbar(Resource.Layout.activity_contact_us);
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
                // A view intent lets the system pick the app that handles the link. If no app can
                // handle it, StartActivity throws, and the catch below reports it.
                StartActivity(new Intent(Intent.ActionView, uri));
            }
            catch (Exception ex)
            {
                string errorBody = ex.ToString() + "<br /><br />" + Convert.ToString(ex.Message) + "<br /><br />" + Convert.ToString(ex.StackTrace) + "<br /><br />" + Convert.ToString(ex.Source);
                SendError(errorBody);
            }
        }
    }
}
