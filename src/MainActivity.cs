/*
 * Launcher activity that builds the toolbar, the navigation drawer and the home fragment, records
 * device and settings details, and sets up first-run state. OnCreate runs GetDeviceInfo,
 * BindSlidingMenu, CreateDatabase and the text-to-speech engine check in that order and stores
 * their results in static Utility fields. Toolbar menu items are routed by words in their titles
 * and drawer items by resource id; most of them start another activity. Opening and closing the
 * drawer hides or shows the soft keyboard, gated by a foreground flag that the lifecycle overrides
 * keep current. Every handler catches its own exceptions and reports them through SendError.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Speech.Tts;
using Android.Widget;
using Android;
using AndroidX.AppCompat.App;
using static Android.Speech.Tts.TextToSpeech;
using Java.Util;
using AndroidX.AppCompat.Widget;
using AndroidX.DrawerLayout.Widget;
using Google.Android.Material.Navigation;
using TextVoiceG.Common;
using Android.Views;
using Android.Views.InputMethods;
using System.Linq;

using V4App = AndroidX.Fragment.App;
using System.Collections.Generic;
using Android.Net;
using Android.Content;
using Android.Preferences;
using System;
using Android.Speech;
using Android.Runtime;
using Object = Java.Lang.Object;
using System.IO;
using Android.Graphics;

namespace TextVoiceG
{
    [Android.App.Activity(Label = "Text Voice Free", Theme = "@style/Theme.DesignDemo", MainLauncher = true)]
    public class MainActivity : AppCompatActivity
    {
        #region globalVariabledeclaration

        #region general global variables 
        /// <summary>
        /// Set in BindSlidingMenu; NavigationView_NavigationItemSelected uses it to close the
        /// drawer after each choice.
        /// </summary>
        DrawerLayout drawerLayout;
        NavigationView navigationView;
        /// <summary>
        /// Application context from the latest OnCreate, returned by the static
        /// GetApplicationContext.
        /// </summary>
        static Context context;

        List<TextGroup> listTextGroup = new List<TextGroup>();
        string finalText = string.Empty;

        #region popups
        /// <summary>
        /// Popup reference that both popup button handlers hide, dismiss and then set to null, so a
        /// repeated click finds null and does nothing.
        /// </summary>
        AndroidX.AppCompat.App.AlertDialog installTtsPopup;
        #endregion popups

        /// <summary>
        /// Input method service fetched in OnCreate. HideKeyBoard and ShowKeyBoard use it; if it is
        /// still null, their calls throw into their own catch blocks and get reported.
        /// </summary>
        InputMethodManager imm;

        #endregion general global variables

        #endregion globalVariabledeclaration

        #region overrided functions
        protected override void OnCreate(Bundle savedInstanceState)
        {
            try
            {
                base.OnCreate(savedInstanceState);
                // Set before the other setup steps, so the static accessor returns it even if a
                // later step throws.
                context = ApplicationContext;

                SetContentView(Resource.Layout.activity_main);

                // Fills Utility.deviceInfo, Utility.OsNameForMsg and Utility.VERSIONSdkForSpeak
                // before the rest of setup runs.
                GetDeviceInfo();
                isfocusOnMainActivity = true;

                BindSlidingMenu();

                // Sets Utility.isFirstTime and the download character limit from preferences; see
                // CreateDatabase for the first-run rule.
                CreateDatabase();
                imm = (InputMethodManager)GetSystemService(Context.InputMethodService);
                // The engine check result is kept in the static Utility.isGoogleTTSWorking rather
                // than on this activity.
                Utility.isGoogleTTSWorking = IsGoogleTTSInstalled();
            }
            catch (Exception ex)
            {
                string errorBody = ex.ToString() + "<br /><br />" + Convert.ToString(ex.Message) + "<br /><br />" + Convert.ToString(ex.StackTrace) +
                     "<br /><br />" + Convert.ToString(ex.Source);

                SendError(errorBody);
            }
        }

        /// <summary>
        /// GetApplicationInfo throws when the named package is not installed. The catch turns that,
        /// or any other exception, into false without reporting it.
        /// </summary>
        private bool IsGoogleTTSInstalled()
        {
            try
            {
                ApplicationInfo info = PackageManager.GetApplicationInfo("com.google.android.tts", 0);
                                              
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        private void HideKeyBoard()
        {
            try
            {
                // Uses the window token of the focused view; with nothing focused the method does
                // nothing.
                View view = this.CurrentFocus;
                if (view != null)
                {
                    imm.HideSoftInputFromWindow(view.WindowToken, 0);
                    imm.HideSoftInputFromWindow(view.WindowToken, 0);
                }
            }
            catch (Exception ex)
            {
                string errorBody = ex.ToString() + "<br /><br />" + Convert.ToString(ex.Message) + "<br /><br />" + Convert.ToString(ex.StackTrace) +
                           "<br /><br />" + Convert.ToString(ex.Source);

                SendError(errorBody);

            }
        }

        private void ShowKeyBoard()
        {
            try
            {
                // Forces the soft keyboard onto the focused view; with no focused view nothing
                // happens. In the shown code it is called only from DrawerLayout_DrawerClosed, and
                // only while the activity is in the foreground.
                View view = this.CurrentFocus;
                if (view != null)
                {
                    imm.ShowSoftInput(view, ShowFlags.Forced);
                    imm.ToggleSoftInput(ShowFlags.Forced, HideSoftInputFlags.ImplicitOnly);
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
        /// Get device and os details
        /// </summary>
        public void GetDeviceInfo()
        {
            try
            {
                // The report is built only while Utility.deviceInfo is empty. Once it is filled,
                // later calls in the same process reuse the first result.
                if (Utility.deviceInfo == "")
                {
                    ISharedPreferences prefs = PreferenceManager.GetDefaultSharedPreferences(this);
                    // The saved language, voice locale and the cbDotToDot flag go into the report.
                    // Absent keys show up as empty text or as False.
                    string SavedLocaleLanguage = prefs.GetString("selectedLoc", string.Empty);
                    string savedVoiceLocale = prefs.GetString("selectedVoiceLocale", string.Empty);
                    bool IsSpeakDotButDash = GetBoolValues("cbDotToDot");

                    string Os = string.Empty;
                    string Brand = System.Convert.ToString(Android.OS.Build.Brand);
                    string Device = System.Convert.ToString(Android.OS.Build.Device);
                    string Display = System.Convert.ToString(Android.OS.Build.Display);
                    string Hardware = System.Convert.ToString(Android.OS.Build.Hardware);
                    string Manufacturer = System.Convert.ToString(Android.OS.Build.Manufacturer);
                    string Model = System.Convert.ToString(Android.OS.Build.Model);
                    string Product = System.Convert.ToString(Android.OS.Build.Product);
                    string VERSIONSdk = System.Convert.ToString(Android.OS.Build.VERSION.Sdk);
                    // Build.VERSION.Sdk is the API level as text. If it were not numeric, this
                    // conversion would throw into the catch, deviceInfo would stay empty and the
                    // next call would try again.
                    Utility.VERSIONSdkForSpeak = System.Convert.ToInt32(Android.OS.Build.VERSION.Sdk);
                    string VERSIONSdkInt = System.Convert.ToString(Android.OS.Build.VERSION.SdkInt);

                    // Version name of this app's own package, read through the global application
                    // context.
                    string versionName = Android.App.Application.Context.ApplicationContext.PackageManager.GetPackageInfo(
                               Android.App.Application.Context.ApplicationContext.PackageName, 0).VersionName;

                    // Maps the API level text to a readable name; for example "30" becomes
                    // "Android 11". A level not listed here, such as "33", falls to the default
                    // case and becomes "default VERSIONSdk- 33".
                    switch (VERSIONSdk)
                    {
                        case "14":
                            Os = "4.0 Ice Cream Sandwich";
                            break;
                        case "15":
                            Os = "4.0.3 Ice Cream Sandwich";
                            break;
                        case "16":
                            Os = "4.1 Jellybean";
                            break;
                        case "17":
                            Os = "4.2 Jellybean";
                            break;
                        case "18":
                            Os = "4.3 Jellybean";
                            break;
                        case "19":
                            Os = "4.4 KitKat";
                            break;
                        case "20":
                            Os = "4.4 KitKat Watch";
                            break;
                        case "21":
                            Os = "5.0 Lollipop";
                            break;
                        case "22":
                            Os = "5.1 Lollipop";
                            break;
                        case "23":
                            Os = "6.0 Marshmallow";
                            break;
                        case "24":
                            Os = "7.0 Nougat";
                            break;
                        case "25":
                            Os = "7.1 Nougat";
                            break;
                        case "26":
                            Os = "8.0 Oreo";
                            break;
                        case "27":
                            Os = "8.1 Oreo MR1";
                            break;
                        case "28":
                            Os = "Pie";
                            break;
                        case "29":
                            Os = "Android 10";
                            break;
                        case "30":
                            Os = "Android 11";
                            break;
                        case "31":
                            Os = "Android 12";
                            break;
                        case "10000":
                            Os = "Current Development Version";
                            break;
                        default:
                            Os = "default VERSIONSdk- " + VERSIONSdk;
                            break;
                    }
                    // The short OS name is stored on its own, apart from the full report.
                    Utility.OsNameForMsg = Os;
                    // The fields are joined with HTML line breaks, the same separator the error
                    // bodies use.
                    Utility.deviceInfo = "Os- " + Os +
                                    " App Ver- " + versionName + "<br /><br />selectedLoc- " + SavedLocaleLanguage +
                                    "<br /><br />savedVoiceLocale- " + savedVoiceLocale +
                                    "<br /><br />cbDotToDot- " + IsSpeakDotButDash.ToString() +
                                    "<br /><br />VERSIONSdk - " + VERSIONSdk +
                                    "<br /><br />Brand - " + Brand + "<br /><br />Device - " + Device +
                                    "<br /><br />Display - " + Display +"<br /><br />Hardware - " + Hardware +
                                    "<br /><br />Manufacturer - " + Manufacturer + "<br /><br />Model - " + Model +
                                    "<br /><br />Product - " + Product +
                                    "<br /><br />VERSIONSdkInt - " + VERSIONSdkInt;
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
        /// Creating root menu of app
        /// </summary>
        /// <param name="menu"></param>
        /// <returns></returns>
        public override bool OnCreateOptionsMenu(Android.Views.IMenu menu)
        {
            try
            {
                // The "cbDisabledPersonMode" preference picks between the two menu resources.
                // BindSlidingMenu uses the same preference to choose the home fragment, and the
                // value is read again each time this method runs.
                bool isPersonModeEnable = GetSettingsBool("cbDisabledPersonMode");
                if (isPersonModeEnable)
                {
                    MenuInflater.Inflate(Resource.Menu.rootmenuForDisability, menu);
                }
                else
                {
                    MenuInflater.Inflate(Resource.Menu.rootmenu, menu);
                }
                return base.OnCreateOptionsMenu(menu);
            }
            catch (Exception ex)
            {
                string errorBody = ex.ToString() + "<br /><br />" + Convert.ToString(ex.Message) + "<br /><br />" + Convert.ToString(ex.StackTrace) +
                              "<br /><br />" + Convert.ToString(ex.Source);

                SendError(errorBody);
            }
            // Reached only after an exception; returning false leaves the options menu unshown.
            return false;
        }

        /// <summary>
        /// On slecting root menu items 
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public override bool OnOptionsItemSelected(Android.Views.IMenuItem item)
        {
            try
            {
                // Items are routed by substrings of the lowercased title, so renaming or
                // translating a menu title changes where it leads. This first test is a separate
                // if, outside the else-if chain, so a title containing "language" opens
                // SettingsActivity and the chain below is still checked.
                if (Convert.ToString(item.TitleFormatted).ToLower().Contains("language"))
                {
                    Intent iSpeechToText = new Intent(this, typeof(SettingsActivity));
                    StartActivity(iSpeechToText);
                }
                // Example: the title "Share App" lowercases to "share app", fails the "speech to
                // text" test, matches "share" and calls ShareURLViaAndroid. Earlier tests win, so
                // a title holding two keywords follows the first one that matches.
                if (Convert.ToString(item.TitleFormatted).ToLower().Contains("speech to text"))
                {
                    Intent iBookReader = new Intent(this, typeof(SpeechToText));
                    StartActivity(iBookReader);
                }
                else if (Convert.ToString(item.TitleFormatted).ToLower().Contains("share"))
                {
                    ShareURLViaAndroid();
                }
                else if (Convert.ToString(item.TitleFormatted).ToLower().Contains("remove"))
                {
                    Intent iRemoveAds = new Intent(this, typeof(RemoveAdsActivity));
                    StartActivity(iRemoveAds);
                }
                else if (Convert.ToString(item.TitleFormatted).ToLower().Contains("rating"))
                {
                    // The "rating" and "update" entries both open the same store listing.
                    OpenAppInPlayStore();
                }
                else if (Convert.ToString(item.TitleFormatted).ToLower().Contains("update"))
                {
                    OpenAppInPlayStore();
                }
                else if (Convert.ToString(item.TitleFormatted).ToLower().Contains("notes"))
                {
                    // The keyboard is hidden before the notes screen opens.
                    HideKeyBoard();
                    Intent iNotes = new Intent(this, typeof(OldConversionActivity));
                    StartActivity(iNotes);
                }
            }
            catch (Exception ex)
            {
                string errorBody = ex.ToString() + "<br /><br />" + Convert.ToString(ex.Message) + "<br /><br />" + Convert.ToString(ex.StackTrace) +
                             "<br /><br />" + Convert.ToString(ex.Source);

                SendError(errorBody);
            }
            // The base result is returned for every item, whether or not a test above matched.
            return base.OnOptionsItemSelected(item);
        }

        public void OpenAppInPlayStore()
        {
            try
            {
                // Opens this app's store listing through an ACTION_VIEW intent. If no app can
                // handle it, StartActivity throws and the error is reported.
                Android.Net.Uri uia = Android.Net.Uri.Parse("https://play.google.com/store/apps/details?id=com.TextVoice.TextVoiceG");
                Intent viewintento = new Intent(Intent.ActionView, uia);
                StartActivity(viewintento);
            }
            catch (Exception ex)
            {
                string errorBody = ex.ToString() + "<br /><br />" + Convert.ToString(ex.Message) + "<br /><br />" + Convert.ToString(ex.StackTrace) +
                                  "<br /><br />" + Convert.ToString(ex.Source);

                SendError(errorBody);
            }
        }

        /// <summary>
        /// On clicking share to share url via Android sharing sheet
        /// </summary>
        public void ShareURLViaAndroid()
        {
            try
            {
                // Sends the listing link as plain text through the system chooser, so the user
                // picks the target app every time.
                Android.Content.Intent sendIntent = new Android.Content.Intent();
                sendIntent.SetAction(Android.Content.Intent.ActionSend);
                sendIntent.PutExtra(Android.Content.Intent.ExtraText, "https://play.google.com/store/apps/details?id=com.TextVoice.TextVoiceG");
                sendIntent.SetType("text/plain");
                StartActivity(Android.Content.Intent.CreateChooser(sendIntent, "Share Via"));
            }
            catch (Exception ex)
            {
                string errorBody = ex.ToString() + "<br /><br />" + Convert.ToString(ex.Message) + "<br /><br />" + Convert.ToString(ex.StackTrace) +
                                  "<br /><br />" + Convert.ToString(ex.Source);
                SendError(errorBody);
            }
        }

        private void BindSlidingMenu()
        {
            try
            {
                // The toolbar becomes the action bar, and its home button shows the menu icon in
                // place of the up arrow.
                var toolbar = FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.toolbar);
                SetSupportActionBar(toolbar);

                SupportActionBar.SetDisplayHomeAsUpEnabled(true);
                SupportActionBar.SetDisplayShowHomeEnabled(true);
                SupportActionBar.SetHomeAsUpIndicator(Resource.Drawable.menu_icon);

                drawerLayout = FindViewById<DrawerLayout>(Resource.Id.drawerLayout);
                navigationView = FindViewById<NavigationView>(Resource.Id.navigationView);

                // Taps on drawer items go to NavigationView_NavigationItemSelected.
                navigationView.NavigationItemSelected += NavigationView_NavigationItemSelected;
                //Set hamburger items menu
                var toggle = new ActionBarDrawerToggle(this, drawerLayout, toolbar, Resource.String.open_drawer, Resource.String.close_drawer);

                //setting navigation view 
                drawerLayout.AddDrawerListener(toggle);
                // Opening the drawer hides the keyboard. Closing it shows the keyboard again, but
                // only while the activity is in the foreground.
                drawerLayout.DrawerOpened += DrawerLayout_DrawerOpened;
                drawerLayout.DrawerClosed += DrawerLayout_DrawerClosed;
                // SyncState is called after the listener is added so the toolbar indicator matches
                // the drawer's current open or closed state.
                toggle.SyncState();


                //loading default fragment homepage
                // A home fragment restored with the saved state after a rotation is kept, and no
                // second one is added over it.
                if (FragmentManager.FindFragmentById(Resource.Id.home_frame) != null)
                {
                    return;
                }
                // The same preference as in OnCreateOptionsMenu decides which home fragment is
                // added.
                bool isPersonModeEnable = GetSettingsBool("cbDisabledPersonMode");
                if (isPersonModeEnable)
                {
                    Android.App.FragmentTransaction transaction = FragmentManager.BeginTransaction();
                    // Added to the back stack. OnBackPressed does not call the base method, so
                    // Back shows the exit dialog instead of popping this transaction.
                    transaction.AddToBackStack(null);
                    transaction.Add(Resource.Id.home_frame, new HomeFragmentForDisabled());
                    transaction.Commit();
                }
                else
                {
                    Android.App.FragmentTransaction transaction = FragmentManager.BeginTransaction();
                    transaction.AddToBackStack(null);
                    transaction.Add(Resource.Id.home_frame, new HomeFragment());
                    transaction.Commit();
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
        /// True while this activity is in the foreground; cleared by OnPause and OnDestroy and set
        /// again in OnCreate and OnResume.
        /// </summary>
        bool isfocusOnMainActivity = true;
        private void DrawerLayout_DrawerClosed(object sender, DrawerLayout.DrawerClosedEventArgs e)
        {
            try
            {
                // The flag stops a drawer that closes while the activity is paused or destroyed
                // from forcing the keyboard open.
                if (isfocusOnMainActivity)
                {
                    ShowKeyBoard();
                }
            }
            catch (Exception ex)
            {
                string errorBody = ex.ToString() + "<br /><br />" + Convert.ToString(ex.Message) + "<br /><br />" + Convert.ToString(ex.StackTrace) +
                                          "<br /><br />" + Convert.ToString(ex.Source);

                SendError(errorBody);
            }
        }

        private void DrawerLayout_DrawerOpened(object sender, DrawerLayout.DrawerOpenedEventArgs e)
        {
            try
            {
                // Always hides the keyboard, whatever the foreground flag says.
                HideKeyBoard();
            }
            catch (Exception ex)
            {
                string errorBody = ex.ToString() + "<br /><br />" + Convert.ToString(ex.Message) + "<br /><br />" + Convert.ToString(ex.StackTrace) +
                           "<br /><br />" + Convert.ToString(ex.Source);

                SendError(errorBody);
            }
        }

        /// <summary>
        /// Getting settings key value 
        /// </summary>
        /// <param name="GetKey"></param>
        /// <returns></returns>
        private bool GetSettingsBool(string GetKey)
        {
            try
            {
                ISharedPreferences prefs = PreferenceManager.GetDefaultSharedPreferences(this);
                // Defaults to false, so an absent key selects the standard menu and home fragment.
                return prefs.GetBoolean(GetKey, false);
            }
            catch (Exception ex)
            {
                string errorBody = ex.ToString() + "<br /><br />" + Convert.ToString(ex.Message) + "<br /><br />" + Convert.ToString(ex.StackTrace) +
                               "<br /><br />" + Convert.ToString(ex.Source);

                SendError(errorBody);
            }
            return false;
        }

        protected override void OnResume()
        {
            try
            {
                base.OnResume();
                // Set after base.OnResume, which lets the drawer-close handler show the keyboard
                // again.
                isfocusOnMainActivity = true;
            }
            catch (Exception ex)
            {
                string errorBody = ex.ToString() + "<br /><br />" + Convert.ToString(ex.Message) + "<br /><br />" + Convert.ToString(ex.StackTrace) +
                            "<br /><br />" + Convert.ToString(ex.Source);

                SendError(errorBody);

            }
        }

        /// <summary>
        /// Bottom menu items for navigation
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void NavigationView_NavigationItemSelected(object sender, NavigationView.NavigationItemSelectedEventArgs e)
        {
            try
            {
                // Switches on the menu item id. Each case starts its activity with a plain intent
                // and no flags, so nav_home opens a new MainActivity on top of this one.
                switch (e.MenuItem.ItemId)
                {
                    case Resource.Id.nav_home:
                        Intent ihome = new Intent(this, typeof(MainActivity));
                        StartActivity(ihome);
                        break;
                    case Resource.Id.nav_RemoveAds:
                        Intent iRemoveAds = new Intent(this, typeof(RemoveAdsActivity));
                        StartActivity(iRemoveAds);
                        break;
                    case Resource.Id.nav_notes:
                        Intent iNotes = new Intent(this, typeof(OldConversionActivity));
                        StartActivity(iNotes);
                        break;
                    case Resource.Id.nav_options:
                        Intent iAudioBooks = new Intent(this, typeof(AudioBooksListActivity));
                        StartActivity(iAudioBooks);
                        break;
                    case Resource.Id.nav_settings:
                        Intent iSettings = new Intent(this, typeof(SettingsActivity));
                        StartActivity(iSettings);
                        break;
                    case Resource.Id.nav_speechToText:
                        Intent iSpeechToText = new Intent(this, typeof(SpeechToText));
                        StartActivity(iSpeechToText);
                        break;
                    case Resource.Id.nav_share:
                        Intent iContactUs = new Intent(this, typeof(ContactUsActivity));
                        StartActivity(iContactUs);
                        break;
                    case Resource.Id.nav_help:
                        Intent iHelp = new Intent(this, typeof(HelpActivity));
                        StartActivity(iHelp);
                        break;
                    case Resource.Id.nav_signout:
                        // Sign-out shows the exit confirmation instead of starting an activity.
                        CloseApp();
                        break;
                    default:
                        // Unknown ids start nothing, but the drawer is still closed below.
                        break;
                }
                //Close menu on selection
                drawerLayout.CloseDrawers();
            }
            catch (Exception ex)
            {
                string errorBody = ex.ToString() + "<br /><br />" + Convert.ToString(ex.Message) + "<br /><br />" + Convert.ToString(ex.StackTrace) +
                                    "<br /><br />" + Convert.ToString(ex.Source);

                SendError(errorBody);

            }
        }

        private void CloseApp()
        {
            try
            {
                // Builds the exit confirmation. "Yes" sits on the negative button and calls
                // FinishAffinity, which finishes this activity and those below it in the task that
                // share its affinity. "No" sits on the positive button and only disposes the
                // builder; the dialog itself closes on the click.
                AndroidX.AppCompat.App.AlertDialog.Builder alert = new AndroidX.AppCompat.App.AlertDialog.Builder(this);
                alert.SetTitle("Exit");
                alert.SetMessage("Do you want to Exit?");
                alert.SetNegativeButton("Yes", (senderAlert, args) =>
                {
                    alert.Dispose();
                    FinishAffinity();
                    return;
                });
                alert.SetPositiveButton("No", (senderAlert, args) =>
                {
                    alert.Dispose();
                    return;
                });

                Dialog dialog = alert.Create();
                dialog.Show();
            }
            catch (Exception ex)
            {
                string errorBody = ex.ToString() + "<br /><br />" + Convert.ToString(ex.Message) + "<br /><br />" + Convert.ToString(ex.StackTrace) +
                         "<br /><br />" + Convert.ToString(ex.Source);

                SendError(errorBody);
            }
        }

        public override void OnBackPressed()
        {
            try
            {
                // Back never finishes the activity directly; it always goes through the exit
                // dialog.
                CloseApp();
            }
            catch (Exception ex)
            {
                string errorBody = ex.ToString() + "<br /><br />" + Convert.ToString(ex.Message) + "<br /><br />" + Convert.ToString(ex.StackTrace) +
                                    "<br /><br />" + Convert.ToString(ex.Source);

                SendError(errorBody);
            }
        }

        /// <summary>
        /// Sending error information
        /// </summary>
        /// <param name="errorBody"></param>
        private void SendError(string errorBody)
        {
            try
            {
                // Same rule as in Login: the report is sent only with an active network, and
                // failures inside are swallowed, so reporting cannot throw out of a catch block.
                var connectivityManager = (ConnectivityManager)GetSystemService(ConnectivityService);
                if (connectivityManager != null)
                {
                    var activeConnection = connectivityManager.ActiveNetworkInfo;
                    if (activeConnection != null)
                    {
                        ReportError.SendError(errorBody);
                    }
                }
            }
            catch (Exception ex)
            {

            }
        }
        #endregion overrided functions

        #region CustomFunctions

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

        private void CreateDatabase()
        {
            try
            {
                // The "IsInstallTtsShown" flag marks the first launch. While the flag is false or
                // absent, the database is created, the flag is set and the limit gets the new-user
                // value. On later launches the old-user value is stored only when the limit reads
                // as 0. That covers a missing limit key, and also a failed read, since
                // GetIntValues returns 0 in that case too.
                if (!GetBoolValues("IsInstallTtsShown"))
                {
                    DbOperations.CreateDatabase();
                    // Saved after DbOperations.CreateDatabase. If creation throws, the flag stays
                    // false and the next launch tries again.
                    SaveBoolValues("IsInstallTtsShown", true);
                    SaveIntValues("downloadcharacterLimit", Utility.downloadcharacterForNewUsers);
                    Utility.isFirstTime = true;
                }
                else
                {
                    if (GetIntValues("downloadcharacterLimit") == 0)
                    {
                        SaveIntValues("downloadcharacterLimit", Utility.downloadcharacterOldUsers);
                    }
                    Utility.isFirstTime = false;
                }

                // Read back after saving. Apply updates the in-memory preferences at once, so this
                // read sees the value just written.
                Utility.downloadcharacterLimit = GetIntValues("downloadcharacterLimit");

            }
            catch (Exception ex)
            {
                string errorBody = ex.ToString() + "<br /><br />" + Convert.ToString(ex.Message) + "<br /><br />" + Convert.ToString(ex.StackTrace) +
                           "<br /><br />" + Convert.ToString(ex.Source);

                SendError(errorBody);
            }
        }

        private int GetIntValues(string GetKey)
        {
            try
            {
                ISharedPreferences prefs = PreferenceManager.GetDefaultSharedPreferences(this);
                // Returns 0 for an absent key and, through the fall-through return, after a
                // failure. CreateDatabase treats 0 as "no limit stored".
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

        void btnCancelPopup_Click()
        {
            try
            {
                // Hides, dismisses and clears the popup; when no popup is held, the method does
                // nothing.
                if (installTtsPopup != null)
                {
                    installTtsPopup.Hide();
                    installTtsPopup.Dismiss();
                    installTtsPopup = null;
                }
            }
            catch (Exception ex)
            {

                string errorBody = ex.ToString() + "<br /><br />" + Convert.ToString(ex.Message) + "<br /><br />" + Convert.ToString(ex.StackTrace) +
                                   "<br /><br />" + Convert.ToString(ex.Source);

                SendError(errorBody);

            }
        }


        void btnGoToPlayStore_Click()
        {
            try
            {
                // Opens the store page of the text-to-speech engine package, then closes the
                // popup. If starting the activity throws, the catch runs before the popup is
                // closed, so the popup stays open.
                Android.Net.Uri uia = Android.Net.Uri.Parse("https://play.google.com/store/apps/details?id=com.google.android.tts");
                Intent viewintento = new Intent(Intent.ActionView, uia);
                StartActivity(viewintento);
                if (installTtsPopup != null)
                {
                    installTtsPopup.Hide();
                    installTtsPopup.Dismiss();
                    installTtsPopup = null;
                }
            }
            catch (Exception ex)
            {
                string errorBody = ex.ToString() + "<br /><br />" + Convert.ToString(ex.Message) + "<br /><br />" + Convert.ToString(ex.StackTrace) +
                                  "<br /><br />" + Convert.ToString(ex.Source);

                SendError(errorBody);
            }
        }
        #endregion /CustomFunctions

        protected override void OnDestroy()
        {
            try
            {
                base.OnDestroy();
                // Cleared so a late drawer-close event cannot show the keyboard.
                isfocusOnMainActivity = false;

            }
            catch (Exception ex)
            {

                string errorBody = ex.ToString() + "<br /><br />" + Convert.ToString(ex.Message) + "<br /><br />" + Convert.ToString(ex.StackTrace) +
                                  "<br /><br />" + Convert.ToString(ex.Source);

                SendError(errorBody);

            }
        }

        protected override void OnPause()
        {
            try
            {
                base.OnPause();
                // Cleared on pause; OnResume sets it again.
                isfocusOnMainActivity = false;
            }
            catch (Exception ex)
            {
                string errorBody = ex.ToString() + "<br /><br />" + Convert.ToString(ex.Message) + "<br /><br />" + Convert.ToString(ex.StackTrace) +
                                           "<br /><br />" + Convert.ToString(ex.Source);

                SendError(errorBody);
            }
        }

        /// <summary>
        /// Returns the context saved by the latest OnCreate, or null if none has run in this
        /// process. Login keeps its own separate static copy.
        /// </summary>
        public static Context GetApplicationContext()
        {
            return context;
        }

    }
}
