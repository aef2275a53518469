using System;
using Android.App;
using Android.OS;
using Android.Widget;
using TextVoiceG.Common;

namespace TextVoiceG
{
    /// <summary>
    /// How to use the app, the App Installation Guide for the speech engine and the disabled-person
    /// mode features.
    /// </summary>
    [Activity(Label = "Help", Theme = "@style/Theme.DesignDemo")]
    public class HelpActivity : ToolbarActivity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            try
            {
                base.OnCreate(savedInstanceState);
                SetContentViewWithToolbar(Resource.Layout.activity_help);
                // The disabled-person mode features are told the same way as in Settings.
                FindViewById<TextView>(Resource.Id.tvHelpText).Text = GetString(Resource.String.help_text) + "\n\n" + Utility.infoTitle_disabled + "\n" + Utility.infoMsg_disabled;
            }
            catch (Exception ex)
            {
                string errorBody = ex.ToString() + "<br /><br />" + Convert.ToString(ex.Message) + "<br /><br />" + Convert.ToString(ex.StackTrace) + "<br /><br />" + Convert.ToString(ex.Source);
                SendError(errorBody);
            }
        }
    }
}
