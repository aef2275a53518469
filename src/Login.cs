/*
 * Entry screen that shows the Login layout and, when the stored "IsAdmin" preference reads "True",
 * moves straight on to MainActivity and closes itself. The preference helpers wrap the default
 * SharedPreferences and fall back to false, 0 or an empty string when a key is absent or a read
 * fails. Every method catches its own exceptions and builds an error body from them. It hands that
 * body to SendError, which reports only while a network connection is active.
 */
using Android.App;
using Android.OS;
using AndroidX.AppCompat.App;
using TextVoiceG.Common;
using System;
using Android.Preferences;
using Android.Content;
using Android.Views;
using Android.Content.PM;
using Android.Net;

namespace TextVoiceG
{
    [Activity(Label = "Login", Theme ="@style/Theme.DesignDemo", ScreenOrientation = ScreenOrientation.SensorLandscape)]
    public partial class Login : AppCompatActivity
    {
        /// <summary>
        /// Application context captured in OnCreate and returned by the static
        /// GetApplicationContext. It stays null until the first OnCreate has run, and it is a
        /// separate field from the one of the same name in MainActivity.
        /// </summary>
        static Context context;
        protected override void OnCreate(Bundle savedInstanceState)
        {
            try
            {
                base.OnCreate(savedInstanceState);
                SetContentView(Resource.Layout.Login);
                // Captured before CheckLoginUser, so it is already set even when that call
                // finishes this activity straight away.
                context = ApplicationContext;
                CheckLoginUser();
            }
            catch (Exception ex)
            {
                // The body joins the full exception text, message, stack trace and source with
                // HTML line breaks; every catch block in these activities builds it the same way.
                string errorBody = ex.ToString() + "<br /><br />" + Convert.ToString(ex.Message) + "<br /><br />" + Convert.ToString(ex.StackTrace) +
                    "<br /><br />" + Convert.ToString(ex.Source);
                SendError(errorBody);
            }
        }

        /// <summary>
        /// Reads "IsAdmin" as a string and compares it with Convert.ToString(true), which is
        /// "True". Only that exact text moves on, so "true" or an absent key, which reads as empty,
        /// keeps the user on this screen.
        /// </summary>
        private void CheckLoginUser()
        {
            try
            {
                string isAdmin = GetEnteredValue("IsAdmin");
                if(isAdmin == System.Convert.ToString(true))
                {
                    Intent iSpeechToText = new Intent(this, typeof(MainActivity));
                    StartActivity(iSpeechToText);
                    // Finishing removes Login from the back stack, so Back from MainActivity does
                    // not come back here.
                    Finish();
                }
            }
            catch (Exception ex)
            {
                string errorBody = ex.ToString() + "<br /><br />" + Convert.ToString(ex.Message) + "<br /><br />" + Convert.ToString(ex.StackTrace) +
                    "<br /><br />" + Convert.ToString(ex.Source);
                SendError(errorBody);
            }
        }

        /// <summary>
        /// Static accessor for the context saved in OnCreate; it returns null if no Login has been
        /// created in this process.
        /// </summary>
        public static Context GetApplicationContext()
        {
            return context;
        }
        /// <summary>
        /// Writes one boolean to the default preferences. Apply updates the in-memory copy at once
        /// and saves to disk in the background.
        /// </summary>
        private void SaveBoolValues(string Key, bool value)
        {
            try
            {
                ISharedPreferences prefs = PreferenceManager.GetDefaultSharedPreferences(this);
                ISharedPreferencesEditor editor = prefs.Edit();
                editor.PutBoolean(Key, value);
                editor.Apply();
            }
            catch (Exception ex)
            {
                string errorBody = ex.ToString() + "<br /><br />" + Convert.ToString(ex.Message) + "<br /><br />" + Convert.ToString(ex.StackTrace) +
                             "<br /><br />" + Convert.ToString(ex.Source);
                SendError(errorBody);
            }
        }

        /// <summary>
        /// Returns false both for an absent key and after a failed read, so callers cannot tell the
        /// two apart.
        /// </summary>
        private bool GetBoolValues(string GetKey)
        {
            try
            {
                ISharedPreferences prefs = PreferenceManager.GetDefaultSharedPreferences(this);
                return prefs.GetBoolean(GetKey, false);
            }
            catch (Exception ex)
            {
                string errorBody = ex.ToString() + "<br /><br />" + Convert.ToString(ex.Message) + "<br /><br />" + Convert.ToString(ex.StackTrace) +
                             "<br /><br />" + Convert.ToString(ex.Source);
                SendError(errorBody);
                return false;
            }
        }

        /// <summary>
        /// A string preference; an absent key or a failed read gives an empty string.
        /// </summary>
        private string GetEnteredValue(string GetKey)
        {
            try
            {
                ISharedPreferences prefs = PreferenceManager.GetDefaultSharedPreferences(this);
                return prefs.GetString(GetKey, string.Empty);
            }
            catch (Exception ex)
            {
                string errorBody = ex.ToString() + "<br /><br />" + Convert.ToString(ex.Message) + "<br /><br />" + Convert.ToString(ex.StackTrace) +
                             "<br /><br />" + Convert.ToString(ex.Source);
                SendError(errorBody);
                return string.Empty;
            }
        }

        /// <summary>
        /// Same pattern as SaveBoolValues, for an int value.
        /// </summary>
        private void SaveIntValues(string Key, int value)
        {
            try
            {
                ISharedPreferences prefs = PreferenceManager.GetDefaultSharedPreferences(this);
                ISharedPreferencesEditor editor = prefs.Edit();
                editor.PutInt(Key, value);
                editor.Apply();
            }
            catch (Exception ex)
            {
                string errorBody = ex.ToString() + "<br /><br />" + Convert.ToString(ex.Message) + "<br /><br />" + Convert.ToString(ex.StackTrace) +
                             "<br /><br />" + Convert.ToString(ex.Source);
                SendError(errorBody);
            }
        }

        /// <summary>
        /// Gives 0 for an absent key. After a failure the catch block falls through to the final
        /// return 0, so a failed read also looks like 0.
        /// </summary>
        private int GetIntValues(string GetKey)
        {
            try
            {
                ISharedPreferences prefs = PreferenceManager.GetDefaultSharedPreferences(this);
                return prefs.GetInt(GetKey, 0);
            }
            catch (Exception ex)
            {
                string errorBody = ex.ToString() + "<br /><br />" + Convert.ToString(ex.Message) + "<br /><br />" + Convert.ToString(ex.StackTrace) +
                             "<br /><br />" + Convert.ToString(ex.Source);
                SendError(errorBody);
            }
            return 0;
        }

        /// <summary>
        /// Sending error information
        /// </summary>
        /// <param name="errorBody"></param>
        private void SendError(string errorBody)
        {
            // Reporting is tried only when the connectivity service exists and ActiveNetworkInfo
            // is not null, meaning a default network is present; otherwise the error is silently
            // dropped.
            try
            {
                var connectivityManager = (ConnectivityManager)GetSystemService(ConnectivityService);
                if (connectivityManager != null)
                {
                    var activeConnection = connectivityManager.ActiveNetworkInfo;
                    if (activeConnection != null)
                    {
                        // Any exception from the reporting path is swallowed by the empty catch
                        // below, so SendError never throws back into the catch blocks that call
                        // it.
                        ReportError.SendError(errorBody);
                    }
                }
            }
            catch (Exception ex)
            {

            }
        }
    }
}
