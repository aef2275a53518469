/*
 * Turns typed or passed-in text into speech with moving highlights, and can also synthesize it to
 * an audio file in the public Downloads folder. OnCreateView wires the views and ads and creates
 * the TextToSpeech engine. The engine's OnInit callback then sets the language, attaches the
 * utterance listener, and starts any pending old-conversion or book playback. Speak splits the
 * text into utterance groups (listTextGroup, joined as finalText) only when the text or settings
 * changed, and CreatePlayList queues those groups. OnSingleSoundPartEnd and HighlightText react to
 * finished utterances and utterance ids to move the seek bar, turn book pages, highlight, or offer
 * the downloaded file. Almost every method catches its own exceptions and hands a report to
 * SendError.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

using Android.Gms.Ads;
using Android.OS;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Preferences;
using Android.Runtime;
using Android.Views;
using Android.Widget;

using Android.Speech.Tts;
using Android.Text;
using Android.Text.Style;
using Java.IO;
using Java.Util;
using Android.Net;
using Google.Android.Material.Snackbar;
using TextVoiceG.Common;
using TextVoiceG.TextV;

namespace TextVoiceG
{
    /// <summary>
    /// Passes itself as the init listener to each TextToSpeech it creates, so OnInit runs when
    /// engine setup completes with a success or error status.
    /// </summary>
    class HomeFragmentForDisabled : Android.App.Fragment, TextToSpeech.IOnInitListener, ITextToSpeech
    {
        #region GlobalVariable
        /// <summary>
        /// Request code checked in OnActivityResult; a result carrying it opens the engine's
        /// voice-data install screen.
        /// </summary>
        private int NeedLang = 103;
        /// <summary>
        /// Static application context taken from MainActivity in OnCreateView; preferences, toasts,
        /// inflaters and SendError all depend on it being set first.
        /// </summary>
        private static Context mainContext;
        private EditText editWhatToSay;
        private TextToSpeech textToSpeech;
        /// <summary>
        /// Language handed to SetLanguage in OnInit and Speak; SetDotToDot or SetData fill it,
        /// falling back to the device default locale.
        /// </summary>
        private Locale selectedLoc;
        /// <summary>
        /// Set by SetData only when a saved voice name matches an engine voice; a later failed
        /// match leaves the earlier voice in place.
        /// </summary>
        private Voice selectedVoice;

        private MainActivity mainActivity;
        private ToggleButton togglebtnPlayPause;

        /// <summary>
        /// True while a file synthesis is running; OnSingleSoundPartEnd then waits for the file
        /// instead of advancing playback, and HighlightText does nothing. Play paths set it back to
        /// false.
        /// </summary>
        private bool isReqFrDownload = false;
        /// <summary>
        /// Makes SetData write the conversion record at most once per new text; Speak clears it
        /// just before calling SetData.
        /// </summary>
        private bool isInsertedIntoDb = false;
        /// <summary>
        /// While set, SetData skips the database insert; PlayOldConversion sets it and
        /// btnClearText_Click clears it.
        /// </summary>
        private bool isReqFrOldConversion = false;
        /// <summary>
        /// Book-playback mode: SetData skips the insert and OnSingleSoundPartEnd turns to the next
        /// page when the last group ends.
        /// </summary>
        private bool isReqFrBooks = false;

        /// <summary>
        /// Its Max is the group count, and Progress counts finished groups, so a drag position is
        /// also the group index to resume from.
        /// </summary>
        private SeekBar seekMaintext;
        /// <summary>
        /// Index of the first group CreatePlayList queues; Speak sets it to 0 for new text or to
        /// the group after the last completed one.
        /// </summary>
        private int partId;

        private ImageButton btnPopupMenu;
        private ImageButton btnClearText;
        private ImageButton btnDownload;

        /// <summary>
        /// Current utterance groups, each with a GUID utterance id and character offsets. Only the
        /// two grouping methods replace it, and they do so wholesale.
        /// </summary>
        private List<TextGroup> listTextGroup = new List<TextGroup>();
        /// <summary>
        /// All group texts joined with single spaces; in word-count mode the highlight offsets
        /// index into this string.
        /// </summary>
        private string finalText = string.Empty;
        /// <summary>
        /// Text that was last grouped; clearing it forces the next Speak to regroup and start from
        /// the first group.
        /// </summary>
        private string lastAddedText = string.Empty;

        private List<String> listAudioBookPages = new List<String>();
        /// <summary>
        /// Zero-based index into listAudioBookPages; the label and the go-to dialog show it
        /// one-based.
        /// </summary>
        private int selectedBookPageNo = 0;
        private TextView tvBookPageNo;

        private AlertDialog loadingPopup;

        private AlertDialog shareAudioPopup;
        private string downloadFilePath = string.Empty;
        private string downloadAudioFileName = string.Empty;

        private AlertDialog GoToPagePopup;
        private EditText txtGoToPageno;

        private AlertDialog rateUsPopup;

        private AlertDialog installTtsPopup;

        private Color selectedHighlightBgColor = Color.LightSteelBlue;
        /// <summary>
        /// From the "cbDotToDot" preference: true groups by sentence, false groups by a fixed word
        /// count.
        /// </summary>
        private bool isDotToDotChecked;
        /// <summary>
        /// Sentence separator used when grouping by sentence; SetDotToDot changes it only for the
        /// two language names it knows.
        /// </summary>
        private char fullStopOperator = '.';
        /// <summary>
        /// Request code for the storage permission, matched again in OnRequestPermissionsResult.
        /// </summary>
        private int requestStorage = 1;
        /// <summary>
        /// Distinct display names of languages the engine reports as available. CheckDefaultEngine
        /// adds to it and never clears it between calls.
        /// </summary>
        private List<string> langAvailable = new List<string>();
        /// <summary>
        /// Cleared in OnPause and OnDestroy, set in OnCreateView and OnResume; ShowInstallTts shows
        /// nothing while it is false.
        /// </summary>
        private bool isFocusOnHomeFrag = true;

        private RelativeLayout homelayout;
        protected AdView mAdView;
        protected InterstitialAd mInterstitialAd;

        /// <summary>
        /// Ad callback: when the interstitial closes it loads a fresh one, so one can be shown next
        /// time, and then calls BeginSecondActivity.
        /// </summary>
        private class AdListener : Android.Gms.Ads.AdListener
        {
            HomeFragmentForDisabled that;
            public AdListener(HomeFragmentForDisabled t)
            {
                that = t;
            }

            public override void OnAdClosed()
            {
                that.RequestNewInterstitial();
                that.BeginSecondActivity();
            }
        }

        /// <summary>
        /// Click handler that shows the interstitial when one is loaded; otherwise it calls
        /// BeginSecondActivity directly.
        /// </summary>
        private class OnClickListener : Java.Lang.Object, View.IOnClickListener
        {
            HomeFragmentForDisabled that;
            public OnClickListener(HomeFragmentForDisabled t)
            {
                that = t;
            }

            public void OnClick(View v)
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
        }
        #endregion

        #region FormEvents
        public override void OnCreate(Bundle savedInstanceState)
        {
            try
            {
                base.OnCreate(savedInstanceState);

                StrictMode.VmPolicy.Builder builder = new StrictMode.VmPolicy.Builder();
                StrictMode.SetVmPolicy(builder.Build());
            }
            catch (Exception ex)
            {
                // Joins the exception parts with HTML line breaks, so the report body is HTML;
                // every catch below follows the same pattern.
                string errorDetails = ex.ToString() + "<br /><br />" + Convert.ToString(ex.Message) + "<br /><br />" + Convert.ToString(ex.StackTrace) + "<br /><br />" + Convert.ToString(ex.Source);
                SendError(errorDetails);
            }
        }

        /// <summary>
        /// Order matters: the context and ads come first, then the views and handlers, then
        /// SetDotToDot before the engine is created, because OnInit later uses selectedLoc and the
        /// grouping mode.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            try
            {
                mainActivity = new MainActivity();
                View view = inflater.Inflate(Resource.Layout.fragment_home_disabled, container, false);
                homelayout = view.FindViewById<RelativeLayout>(Resource.Id.homelayout);

                // Every preference read below depends on this context, so it must be set before
                // SetDotToDot, BindEditTextSettings or GetSavedString run.
                mainContext = MainActivity.GetApplicationContext();
                isFocusOnHomeFrag = true;
                var adMobId = Resources.GetString(Resource.String.AdMobId);
                MobileAds.Initialize(mainContext, adMobId);
                mAdView = view.FindViewById<AdView>(Resource.Id.adView);
                AdRequest adRequest = new AdRequest.Builder().Build();
                mAdView.LoadAd(adRequest);
                // The interstitial gets its unit id and listener here, but it is first loaded only
                // by RequestNewInterstitial, from OnResume or ShowInterstitialAd.
                mInterstitialAd = new InterstitialAd(mainContext);
                mInterstitialAd.AdUnitId = GetString(Resource.String.fullscreen_ad_id);
                mInterstitialAd.AdListener = new AdListener(this);

                togglebtnPlayPause = view.FindViewById<ToggleButton>(Resource.Id.togglebtnPlayPause);
                togglebtnPlayPause.Click += (s, e) => { togglebtnPlayPause_Click(); };
                btnClearText = view.FindViewById<ImageButton>(Resource.Id.btnClearText);
                btnClearText.Click += (s, e) => { btnClearText_Click(); };

                btnDownload = view.FindViewById<ImageButton>(Resource.Id.btnDownload);
                btnDownload.Click += (s, e) => { btnDownload_Click(); };

                editWhatToSay = view.FindViewById<EditText>(Resource.Id.txtData);
                editWhatToSay.TextChanged += EditWhatToSay_TextChanged;
                // The handler is attached before the text is restored, so saved text containing
                // '^', '<' or '>' runs those actions at once.
                editWhatToSay.Text = Utility.EditTextHistory;
                BindEditTextSettings();

                seekMaintext = view.FindViewById<SeekBar>(Resource.Id.seekMaintext);
                seekMaintext.StopTrackingTouch += new EventHandler<SeekBar.StopTrackingTouchEventArgs>(seekMaintext_StopTrackingTouch);
                seekMaintext.Progress = 0;

                btnPopupMenu = view.FindViewById<ImageButton>(Resource.Id.btnPopupMenu);
                btnPopupMenu.Click += BtnPopupMenu_Click;

                tvBookPageNo = view.FindViewById<TextView>(Resource.Id.tvBookPageNo);

                SetDotToDot();
                // The engine starts binding at this point; nothing may be spoken until OnInit
                // reports Success.
                textToSpeech = new TextToSpeech(mainContext, this, "com.google.android.tts");

                // Maps the saved highlight color name to a Color; an empty or unknown name falls
                // back to LightSteelBlue.
                var txtHighlightBgColor = GetSavedString("HighlightBgColor");
                switch (txtHighlightBgColor)
                {
                    case "LightSteelBlue":
                        selectedHighlightBgColor = Color.LightSteelBlue;
                        break;
                    case "LightPink":
                        selectedHighlightBgColor = Color.LightPink;
                        break;
                    case "Lime":
                        selectedHighlightBgColor = Color.Lime;
                        break;
                    case "LightYellow":
                        selectedHighlightBgColor = Color.LightYellow;
                        break;
                    case "LightBlue":
                        selectedHighlightBgColor = Color.LightBlue;
                        break;
                    case "Wheat":
                        selectedHighlightBgColor = Color.Wheat;
                        break;
                    case "LightGreen":
                        selectedHighlightBgColor = Color.LightGreen;
                        break;
                    case "Yellow":
                        selectedHighlightBgColor = Color.Yellow;
                        break;
                    default:
                        selectedHighlightBgColor = Color.LightSteelBlue;
                        break;
                }

                return view;
            }
            catch (Exception ex)
            {
                string errorDetails = ex.ToString() + "<br /><br />" + Convert.ToString(ex.Message) + "<br /><br />" + Convert.ToString(ex.StackTrace) + "<br /><br />" + Convert.ToString(ex.Source);
                SendError(errorDetails);
            }
            // Reached only after an exception, so the fragment then has no view.
            return null;
        }

        /// <summary>
        /// Starts loading the next interstitial; ShowInterstitialAd checks IsLoaded, so showing
        /// waits until this load finishes.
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
                string errorDetails = ex.ToString() + "<br /><br />" + Convert.ToString(ex.Message) + "<br /><br />" + Convert.ToString(ex.StackTrace) + "<br /><br />" + Convert.ToString(ex.Source);
                SendError(errorDetails);
            }
        }

        protected void BeginSecondActivity()
        {
        }

        /// <summary>
        /// Special characters act as typed commands: '^' is removed and starts playback, '&lt;'
        /// clears everything and stops, '&gt;' is removed and opens OldConversionActivity.
        /// </summary>
        private void EditWhatToSay_TextChanged(object sender, Android.Text.TextChangedEventArgs e)
        {
            try
            {
                if (!string.IsNullOrWhiteSpace(editWhatToSay.Text))
                {
                    if (editWhatToSay.Text.Contains("^"))
                    {
                        // Assigning Text fires this handler again with the '^' already gone, so
                        // the branch does not repeat. Example: "hi^" becomes "hi", then playback
                        // of "hi" starts.
                        editWhatToSay.Text = editWhatToSay.Text.Replace("^", "");
                        togglebtnPlayPause.Checked = true;
                        togglebtnPlayPause_Click();
                    }
                    if (editWhatToSay.Text.Contains("<"))
                    {
                        // Clearing sets the text to empty, so the re-entered handler and the '>'
                        // check below find nothing to act on.
                        btnClearText_Click();
                    }
                    if (editWhatToSay.Text.Contains(">"))
                    {
                        editWhatToSay.Text = editWhatToSay.Text.Replace(">", "");
                        Intent myIntent = new Intent(mainContext, typeof(OldConversionActivity));
                        StartActivity(myIntent);
                    }
                }
            }
            catch (Exception ex)
            {
                string errorDetails = ex.ToString() + "<br /><br />" + Convert.ToString(ex.Message) + "<br /><br />" + Convert.ToString(ex.StackTrace) + "<br /><br />" + Convert.ToString(ex.Source);
                SendError(errorDetails);
            }
        }

        /// <summary>
        /// Reads the sentence-mode flag and picks the sentence separator from the saved language
        /// name, or from the default locale's display name when none is saved.
        /// </summary>
        private void SetDotToDot()
        {
            try
            {
                ISharedPreferences sharedPref = PreferenceManager.GetDefaultSharedPreferences(mainContext);
                isDotToDotChecked = sharedPref.GetBoolean("cbDotToDot", false);
                string selectedLanguageName = sharedPref.GetString("selectedLoc", string.Empty);
                if (string.IsNullOrWhiteSpace(selectedLanguageName))
                {
                    try
                    {
                        // Also stores the default locale as selectedLoc, which OnInit later passes
                        // to SetLanguage.
                        selectedLoc = Java.Util.Locale.Default;
                        if (selectedLoc != null)
                        {
                            selectedLanguageName = selectedLoc.DisplayLanguage;
                        }
                    }
                    catch (Exception) { }
                }
                // Exact name match only; any other name keeps the current separator, which starts
                // as '.'.
                switch (selectedLanguageName)
                {
                    case "English":
                        fullStopOperator = '.';
                        break;
                    case "Hindi":
                        fullStopOperator = '।';
                        break;
                }
            }
            catch (Exception ex)
            {
                string errorDetails = ex.ToString() + "<br /><br />" + Convert.ToString(ex.Message) + "<br /><br />" + Convert.ToString(ex.StackTrace) + "<br /><br />" + Convert.ToString(ex.Source);
                SendError(errorDetails);
            }
        }

        /// <summary>
        /// Fallback dialog: "Ok" only closes it, while "Install" opens the engine's store page
        /// through btnGoToPlayStore_Click.
        /// </summary>
        private void ShowAlert(string alertTitle, string alertMsg)
        {
            AndroidX.AppCompat.App.AlertDialog.Builder alert;
            try
            {
                alert = new AndroidX.AppCompat.App.AlertDialog.Builder(Activity);
                alert.SetTitle(alertTitle);
                alert.SetMessage(alertMsg);
                alert.SetNegativeButton("Ok", (senderAlert, args) =>
                {
                    alert.Dispose();
                });

                alert.SetPositiveButton("Install", (senderAlert, args) =>
                {
                    btnGoToPlayStore_Click();
                    alert.Dispose();
                });
                var dialog = alert.Create();
                dialog.Show();
            }
            catch (Exception ex)
            {
                string errorDetails = ex.ToString() + "<br /><br />" + Convert.ToString(ex.Message) + "<br /><br />" + Convert.ToString(ex.StackTrace) + "<br /><br />" + Convert.ToString(ex.Source);
                SendError(errorDetails);
            }
        }

        /// <summary>
        /// Shows the install-engine popup only while this fragment has focus. It dismisses any
        /// earlier instance first, so at most one popup is open at a time.
        /// </summary>
        private void ShowInstallTts(string reqFrom)
        {
            // n records how far setup got; the catch sends it with the report to locate the
            // failing step.
            int n = 0;
            try
            {
                if (isFocusOnHomeFrag)
                {
                    HideInstallTtsPopup();
                    n = 1;
                    LayoutInflater layoutInflaterobj = (LayoutInflater)mainContext.GetSystemService(Context.LayoutInflaterService);
                    View rateAlert = layoutInflaterobj.Inflate(Resource.Layout.PopupTtsInstalllayout, null);

                    n = 2;
                    Button btnGoToInstallTts = rateAlert.FindViewById<Button>(Resource.Id.btnGoToPlayStore);
                    btnGoToInstallTts.Click += (s, e) => { btnGoToPlayStore_Click(); };

                    n = 3;
                    Button btnCancelInstallTts = rateAlert.FindViewById<Button>(Resource.Id.btnCancelPopup);
                    btnCancelInstallTts.Click += (s, e) => { btnCancelTtsPopup_Click(); };
                    btnCancelInstallTts.Text = "Cancel";

                    n = 4;
                    // HideInstallTtsPopup above nulls the field, so a new dialog is built here on
                    // each call whenever Activity is available.
                    if (installTtsPopup == null)
                    {
                        n = 5;
                        if (Activity != null)
                        {
                            n = 6;
                            installTtsPopup = new AlertDialog.Builder(Activity).Create();
                        }
                    }
                    n = 7;
                    TextView tvmainMessage = rateAlert.FindViewById<TextView>(Resource.Id.tvmainMessagettspopup);
                    TextView tvSubMessage = rateAlert.FindViewById<TextView>(Resource.Id.tvsubMessagettspopup);
                    n = 8;
                    n = 9;
                    installTtsPopup.SetView(rateAlert);
                    n = 10;
                    installTtsPopup.SetCancelable(false);
                    n = 11;
                    installTtsPopup.Show();
                    n = 12;
                }
            }
            catch (Exception ex)
            {
                // If the custom popup cannot be built, a plain dialog with the same instructions
                // is shown instead.
                ShowAlert("Follow Steps", "Keep internet on or\n\nGoogle Text To Speech Engine (App) is required to convert text into speech.\n\nAlso it has more languages, more voices and best quality.\n\nInstall it from Play Store. Then Go to Phone Settings &gt; Additional Settings or General Management &gt; Language and Input &gt; Text to Speech &gt; Set Google Text to Speech as default &gt; Restart the app" + "\n\n(For more help go to App Settings -&gt; Help -&gt; App Installation Guide)");
                string errorDetails = "lineNo: " + n.ToString() + "<br /><br />" + ex.ToString() + "<br /><br />" + Convert.ToString(ex.Message) + "<br /><br />" + Convert.ToString(ex.StackTrace) + "<br /><br />" + Convert.ToString(ex.Source);
                SendError(errorDetails);
            }
        }

        /// <summary>
        /// Hides, dismisses and nulls the popup so the next ShowInstallTts builds a fresh one.
        /// </summary>
        private void HideInstallTtsPopup()
        {
            try
            {
                if (installTtsPopup != null)
                {
                    installTtsPopup.Hide();
                    installTtsPopup.Dismiss();
                    installTtsPopup = null;
                }
            }
            catch (Exception ex)
            {
                string errorDetails = ex.ToString() + "<br /><br />" + Convert.ToString(ex.Message) + "<br /><br />" + Convert.ToString(ex.StackTrace) + "<br /><br />" + Convert.ToString(ex.Source);
                SendError(errorDetails);
            }
        }

        private void btnCancelTtsPopup_Click()
        {
            try
            {
                HideInstallTtsPopup();
            }
            catch (Exception ex)
            {
                string errorDetails = ex.ToString() + "<br /><br />" + Convert.ToString(ex.Message) + "<br /><br />" + Convert.ToString(ex.StackTrace) + "<br /><br />" + Convert.ToString(ex.Source);
                SendError(errorDetails);
            }
        }

        private void btnGoToPlayStore_Click()
        {
            try
            {
                Android.Net.Uri uri = Android.Net.Uri.Parse("https://play.google.com/store/apps/details?id=com.google.android.tts");
                Intent intent = new Intent(Intent.ActionView, uri);
                StartActivity(intent);
            }
            catch (Exception ex)
            {
                string errorDetails = ex.ToString() + "<br /><br />" + Convert.ToString(ex.Message) + "<br /><br />" + Convert.ToString(ex.StackTrace) + "<br /><br />" + Convert.ToString(ex.Source);
                SendError(errorDetails);
            }
        }

        /// <summary>
        /// Counts plays through a preference and shows the rate dialog when the stored count has
        /// reached 35, then resets it. Starting from 0, the calls store 1 through 35, and the 36th
        /// call shows the dialog. Once "cbDoneRating" is saved as true, it never shows again.
        /// </summary>
        private void ShowRateUs()
        {
            try
            {
                ISharedPreferences sharedPref = PreferenceManager.GetDefaultSharedPreferences(mainContext);
                bool cbDoneRating = sharedPref.GetBoolean("cbDoneRating", false);

                if (!cbDoneRating)
                {
                    int clickCount = GetIntValues("ClickCountShowRateUs");
                    int doShowRateUs = GetIntValues("DoNotShowRateUs");
                    if (clickCount >= 35)
                    {
                        SaveIntValues("ClickCountShowRateUs", 0);
                        LayoutInflater layoutInflaterobj = (LayoutInflater)mainContext.GetSystemService(Context.LayoutInflaterService);
                        View rateAlert = layoutInflaterobj.Inflate(Resource.Layout.RateUsLayout, null);
                        Button btnRate = rateAlert.FindViewById<Button>(Resource.Id.btnRate);
                        btnRate.Click += (s, e) => { btnRate_Click(); };
                        Button btnCancelRatePopup = rateAlert.FindViewById<Button>(Resource.Id.btnCancelRatePopup);
                        btnCancelRatePopup.Click += (s, e) => { btnCancelRatePopup_Click(); };
                        CheckBox cbDoneRating1 = rateAlert.FindViewById<CheckBox>(Resource.Id.cbDoneRating);
                        cbDoneRating1.Click += (s, e) =>
                        {
                            cbDoneRating_click(cbDoneRating1);
                        };
                        // "DoNotShowRateUs" becomes 1 after the first showing, so the "done
                        // rating" checkbox is visible only from the second showing on.
                        if (doShowRateUs > 0)
                        {
                            cbDoneRating1.Visibility = ViewStates.Visible;
                        }
                        else
                        {
                            cbDoneRating1.Visibility = ViewStates.Invisible;
                        }
                        if (Activity != null)
                        {
                            rateUsPopup = new AlertDialog.Builder(Activity).Create();
                        }
                        rateUsPopup.SetView(rateAlert);
                        rateUsPopup.SetCanceledOnTouchOutside(false);
                        rateUsPopup.Show();
                        SaveIntValues("DoNotShowRateUs", 1);
                    }
                    else
                    {
                        SaveIntValues("ClickCountShowRateUs", ++clickCount);
                    }
                }
            }
            catch (Exception ex)
            {
                string errorDetails = ex.ToString() + "<br /><br />" + Convert.ToString(ex.Message) + "<br /><br />" + Convert.ToString(ex.StackTrace) + "<br /><br />" + Convert.ToString(ex.Source);
                SendError(errorDetails);
            }
        }

        /// <summary>
        /// Saves the checkbox state as "cbDoneRating", the flag ShowRateUs reads before counting.
        /// </summary>
        private void cbDoneRating_click(CheckBox cbDoneRating)
        {
            try
            {
                ISharedPreferences sharedPref = PreferenceManager.GetDefaultSharedPreferences(mainContext);
                ISharedPreferencesEditor prefEditor = sharedPref.Edit();
                if (cbDoneRating.Checked)
                {
                    prefEditor.PutBoolean("cbDoneRating", true);
                }
                else
                {
                    prefEditor.PutBoolean("cbDoneRating", false);
                }
                prefEditor.Apply();
            }
            catch (Exception ex)
            {
                string errorDetails = ex.ToString() + "<br /><br />" + Convert.ToString(ex.Message) + "<br /><br />" + Convert.ToString(ex.StackTrace) + "<br /><br />" + Convert.ToString(ex.Source);
                SendError(errorDetails);
            }
        }

        private void btnCancelRatePopup_Click()
        {
            try
            {
                if (rateUsPopup != null)
                {
                    rateUsPopup.Hide();
                    rateUsPopup.Dismiss();
                    rateUsPopup = null;
                }
            }
            catch (Exception ex)
            {
                string errorDetails = ex.ToString() + "<br /><br />" + Convert.ToString(ex.Message) + "<br /><br />" + Convert.ToString(ex.StackTrace) + "<br /><br />" + Convert.ToString(ex.Source);
                SendError(errorDetails);
            }
        }

        /// <summary>
        /// Opens the app's store page, then closes the rate dialog.
        /// </summary>
        private void btnRate_Click()
        {
            try
            {
                Android.Net.Uri uri = Android.Net.Uri.Parse("https://play.google.com/store/apps/details?id=com.TextVoice.TextVoiceG");
                Intent intent = new Intent(Intent.ActionView, uri);
                StartActivity(intent);
                if (rateUsPopup != null)
                {
                    rateUsPopup.Hide();
                    rateUsPopup.Dismiss();
                    rateUsPopup = null;
                }
            }
            catch (Exception ex)
            {
                string errorDetails = ex.ToString() + "<br /><br />" + Convert.ToString(ex.Message) + "<br /><br />" + Convert.ToString(ex.StackTrace) + "<br /><br />" + Convert.ToString(ex.Source);
                SendError(errorDetails);
            }
        }

        /// <summary>
        /// Apply updates the in-memory preferences at once and writes to disk in the background, so
        /// an immediate GetIntValues already sees the new value.
        /// </summary>
        private void SaveIntValues(string Key, int value)
        {
            try
            {
                ISharedPreferences sharedPref = PreferenceManager.GetDefaultSharedPreferences(mainContext);
                ISharedPreferencesEditor prefEditor = sharedPref.Edit();
                prefEditor.PutInt(Key, value);
                prefEditor.Apply();
            }
            catch (Exception ex)
            {
                string errorDetails = ex.ToString() + "<br /><br />" + Convert.ToString(ex.Message) + "<br /><br />" + Convert.ToString(ex.StackTrace) + "<br /><br />" + Convert.ToString(ex.Source);
                SendError(errorDetails);
            }
        }

        /// <summary>
        /// Returns 0 for a missing key and also after an exception.
        /// </summary>
        private int GetIntValues(string GetKey)
        {
            try
            {
                ISharedPreferences sharedPref = PreferenceManager.GetDefaultSharedPreferences(mainContext);
                return sharedPref.GetInt(GetKey, 0);
            }
            catch (Exception ex)
            {
                string errorDetails = ex.ToString() + "<br /><br />" + Convert.ToString(ex.Message) + "<br /><br />" + Convert.ToString(ex.StackTrace) + "<br /><br />" + Convert.ToString(ex.Source);
                SendError(errorDetails);
            }
            return 0;
        }

        /// <summary>
        /// Applies the saved font size (18 sp by default) and loads the words-per-highlight count.
        /// </summary>
        private void BindEditTextSettings()
        {
            try
            {
                ISharedPreferences sharedPref = PreferenceManager.GetDefaultSharedPreferences(mainContext);
                int fontSize = sharedPref.GetInt("FontSize", 18);
                Utility.highLightWordCount = sharedPref.GetInt("HighlightedWords", Utility.highLightWordCount);
                // A count below 1 is replaced by 22, which keeps the divisor and modulus in
                // GroupForHighlightText at least 1.
                if (Utility.highLightWordCount < 1)
                {
                    Utility.highLightWordCount = 22;
                }
                editWhatToSay.SetTextSize(Android.Util.ComplexUnitType.Sp, fontSize);
            }
            catch (Exception ex)
            {
                string errorDetails = ex.ToString() + "<br /><br />" + Convert.ToString(ex.Message) + "<br /><br />" + Convert.ToString(ex.StackTrace) + "<br /><br />" + Convert.ToString(ex.Source);
                SendError(errorDetails);
            }
        }

        /// <summary>
        /// Only the storage request code is handled here. Granting does not retry the download; the
        /// user is told to tap again.
        /// </summary>
        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, Android.Content.PM.Permission[] grantResults)
        {
            if (requestCode == requestStorage)
            {
                if (grantResults.Length == 1 && grantResults[0] == Android.Content.PM.Permission.Granted)
                {
                    Snackbar.Make(homelayout, "Storage Permission has been granted. Try again.", Snackbar.LengthLong).Show();
                }
                else
                {
                    Snackbar.Make(homelayout, "You can anytime grant permission from phone settings > apps > permissions. Check Help", Snackbar.LengthLong).Show();
                }
            }
            else
            {
                base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            }
        }

        /// <summary>
        /// The permission request is made only when the user taps Grant on the indefinite snackbar.
        /// </summary>
        private void RequestPermission()
        {
            try
            {
                var requiredPermissions = new String[] { Android.Manifest.Permission.WriteExternalStorage };
                Snackbar.Make(homelayout, "Storage permission is needed to download audio. Click Grant > Allow", Snackbar.LengthIndefinite)
                        .SetAction("Grant", delegate (View obj)
                        {
                            AndroidX.Core.App.ActivityCompat.RequestPermissions(Activity, requiredPermissions, requestStorage);
                        }).Show();
            }
            catch (Exception ex)
            {
                string errorDetails = ex.ToString() + "<br /><br />" + Convert.ToString(ex.Message) + "<br /><br />" + Convert.ToString(ex.StackTrace) + "<br /><br />" + Convert.ToString(ex.Source);
                SendError(errorDetails);
            }
        }

        /// <summary>
        /// Synthesizes the trimmed text into a new file in the public Downloads folder.
        /// isReqFrDownload is set first, so later utterance callbacks treat the work as a download.
        /// </summary>
        private void btnDownload_Click_Action()
        {
            try
            {
                isReqFrDownload = true;
                string txtDataToPlay = editWhatToSay.Text.Trim();
                if (textToSpeech != null && !string.IsNullOrEmpty(txtDataToPlay))
                {
                    // The length must be strictly below Utility.downloadcharacterLimit; longer
                    // text only gets a toast.
                    if (txtDataToPlay.Length < Utility.downloadcharacterLimit)
                    {
                        var selectedExt = GetSavedString("selectedDownloadExt");
                        if (string.IsNullOrEmpty(selectedExt))
                        {
                            // A missing saved extension falls back to "wav".
                            selectedExt = "wav";
                        }

                        var guid = Guid.NewGuid();
                        // A new GUID per request gives each file a unique name, for example
                        // "TextVoice<guid>.wav", and serves as the utterance id.
                        downloadAudioFileName = "TextVoice" + guid + "." + selectedExt;
                        downloadFilePath = System.IO.Path.Combine(Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryDownloads).ToString(), downloadAudioFileName);
                        // SetData applies the saved pitch and rate, and may store the conversion
                        // record, before synthesis starts.
                        SetData(txtDataToPlay);
                        if (Utility.VERSIONSdkForSpeak > 20)
                        {
                            // On newer APIs the loading popup stays until OnSingleSoundPartEnd,
                            // running with isReqFrDownload set, finds the file and replaces the
                            // popup with the share dialog.
                            textToSpeech.SynthesizeToFile(txtDataToPlay, null, new Java.IO.File(downloadFilePath), Convert.ToString(guid));
                            ShowLoadingPopup();
                        }
                        else
                        {
                            // On older APIs the utterance id is passed in a parameter map. The
                            // loading popup is hidden after a fixed 8 seconds, waited off the UI
                            // thread.
                            Dictionary<string, string> myHashAlarm = new Dictionary<string, string>();
                            myHashAlarm.Add("utteranceId", Convert.ToString(guid));
                            var successStatus = textToSpeech.SynthesizeToFile(txtDataToPlay, myHashAlarm, downloadFilePath);
                            if (successStatus == OperationResult.Success)
                            {
                                ShowLoadingPopup();
                                System.Threading.Tasks.Task.Delay(8000).ContinueWith(t => Activity.RunOnUiThread(() => HideLoadingPopup()));

                            }
                            else
                                Toast.MakeText(mainContext, "Please contact support", ToastLength.Long).Show();
                        }
                    }
                    else
                    {
                        Toast.MakeText(mainContext, "Please reduce the words. Download supports " + Utility.downloadcharacterLimit.ToString() + " characters for single request.", ToastLength.Long).Show();
                    }
                }
                else
                {
                    Toast.MakeText(mainContext, "Please enter text", ToastLength.Long).Show();
                }
            }
            catch (Exception ex)
            {
                string errorDetails = ex.ToString() + "<br /><br />" + Convert.ToString(ex.Message) + "<br /><br />" + Convert.ToString(ex.StackTrace) + "<br /><br />" + Convert.ToString(ex.Source);
                SendError(errorDetails);
            }
        }

        /// <summary>
        /// Runtime permission checks exist from API 23. From API 33 on, the storage permission is
        /// not checked, and below 23 the download runs directly.
        /// </summary>
        private void btnDownload_Click()
        {
            try
            {
                if ((int)Android.OS.Build.VERSION.SdkInt >= 33)
                {
                    btnDownload_Click_Action();
                }
                else if ((int)Build.VERSION.SdkInt >= 23)
                {
                    if (AndroidX.Core.Content.ContextCompat.CheckSelfPermission(mainContext, Android.Manifest.Permission.WriteExternalStorage) == (int)Android.Content.PM.Permission.Granted)
                    {
                        btnDownload_Click_Action();
                    }
                    else
                    {
                        RequestPermission();
                    }
                }
                else
                {
                    btnDownload_Click_Action();
                }
            }
            catch (Exception ex)
            {
                string errorDetails = ex.ToString() + "<br /><br />" + Convert.ToString(ex.Message) + "<br /><br />" + Convert.ToString(ex.StackTrace) + "<br /><br />" + Convert.ToString(ex.Source);
                SendError(errorDetails);
            }
        }

        /// <summary>
        /// Offers the new file: one button shares it, the other closes. An existing dialog is
        /// reused and given the new content view.
        /// </summary>
        private void ShowShareAudioPopup(string AudioFilePath, string fileName)
        {
            try
            {
                LayoutInflater layoutInflaterobj = (LayoutInflater)mainContext.GetSystemService(Context.LayoutInflaterService);
                View shareAudioContentView = layoutInflaterobj.Inflate(Resource.Layout.PopupShareAudioFile, null);

                Button btnOpenAudio = shareAudioContentView.FindViewById<Button>(Resource.Id.btnGoToPlayStore);
                btnOpenAudio.Click += (s, e) => { btnGoToShareAudio_Click(AudioFilePath); };


                Button btnCancelPopup = shareAudioContentView.FindViewById<Button>(Resource.Id.btnCancelPopup);
                btnCancelPopup.Click += (s, e) => { btnCancelPopup_Click(); };

                TextView tvHeader = shareAudioContentView.FindViewById<TextView>(Resource.Id.tvHeader);
                // Shows the full path so the user can find the file without sharing it.
                tvHeader.Text = "Check your Download folder or\n\nPath: " + AudioFilePath;

                if (shareAudioPopup == null && Activity != null)
                {
                    shareAudioPopup = new AlertDialog.Builder(Activity).Create();
                }
                shareAudioPopup.SetView(shareAudioContentView);
                shareAudioPopup.SetCanceledOnTouchOutside(false);
                shareAudioPopup.Show();
            }
            catch (Exception ex)
            {
                string errorDetails = ex.ToString() + "<br /><br />" + Convert.ToString(ex.Message) + "<br /><br />" + Convert.ToString(ex.StackTrace) + "<br /><br />" + Convert.ToString(ex.Source);
                SendError(errorDetails);
            }
        }

        private void btnCancelPopup_Click()
        {
            try
            {
                if (shareAudioPopup != null)
                {
                    shareAudioPopup.Hide();
                    shareAudioPopup.Dismiss();
                    shareAudioPopup = null;
                }
            }
            catch (Exception ex)
            {
                string errorDetails = ex.ToString() + "<br /><br />" + Convert.ToString(ex.Message) + "<br /><br />" + Convert.ToString(ex.StackTrace) + "<br /><br />" + Convert.ToString(ex.Source);
                SendError(errorDetails);
            }
        }

        private void btnGoToShareAudio_Click(string AudioFilePath)
        {
            try
            {
                if (!string.IsNullOrEmpty(AudioFilePath))
                {
                    Intent shareIntent = new Intent();
                    shareIntent.SetAction(Android.Content.Intent.ActionSend);
                    var uri = Android.Net.Uri.Parse("file://" + AudioFilePath);
                    shareIntent.SetType("audio/wav");
                    shareIntent.PutExtra(Intent.ExtraStream, uri);
                    shareIntent.SetFlags(Android.Content.ActivityFlags.GrantReadUriPermission);
                    shareIntent.AddFlags(ActivityFlags.ClearTop);
                    shareIntent.AddFlags(Android.Content.ActivityFlags.NewTask);
                    StartActivity(Intent.CreateChooser(shareIntent, "Share using..."));

                    btnCancelPopup_Click();
                }
            }
            catch (Exception ex)
            {
                string errorDetails = ex.ToString() + "<br /><br />" + Convert.ToString(ex.Message) + "<br /><br />" + Convert.ToString(ex.StackTrace) + "<br /><br />" + Convert.ToString(ex.Source);
                SendError(errorDetails);
            }
        }

        /// <summary>
        /// Book-mode menu: each item goes to next or previous page, go-to-page, home, or the book
        /// list.
        /// </summary>
        private void BtnPopupMenu_Click(object sender, EventArgs e)
        {
            try
            {
                PopupMenu popup = new PopupMenu(mainContext, btnPopupMenu);
                popup.Inflate(Resource.Menu.HomeMenus);
                popup.MenuItemClick += (s1, arg1) =>
                {
                    switch (arg1.Item.ItemId)
                    {
                        case Resource.Id.next_page_toolbar:
                            btnNxtPageBook_Click();
                            break;
                        case Resource.Id.previous_page_toolbar:
                            btnPrevPageBook_Click();
                            break;
                        case Resource.Id.go_to_page_toolbar:
                            ShowGoToPage();
                            break;
                        case Resource.Id.home_toolbar:
                            btnHome_Click();
                            break;
                        case Resource.Id.new_pdf_toolbar:
                            btnAddNewPDF_Click();
                            break;
                    }
                };
                popup.DismissEvent += (s2, arg2) =>
                {
                };
                popup.Show();
            }
            catch (Exception ex)
            {
                string errorDetails = ex.ToString() + "<br /><br />" + Convert.ToString(ex.Message) + "<br /><br />" + Convert.ToString(ex.StackTrace) + "<br /><br />" + Convert.ToString(ex.Source);
                SendError(errorDetails);
            }
        }

        private void btnAddNewPDF_Click()
        {
            try
            {
                Intent myIntent = new Intent(mainContext, typeof(AudioBooksListActivity));
                StartActivity(myIntent);
            }
            catch (Exception ex)
            {
                string errorDetails = ex.ToString() + "<br /><br />" + Convert.ToString(ex.Message) + "<br /><br />" + Convert.ToString(ex.StackTrace) + "<br /><br />" + Convert.ToString(ex.Source);
                SendError(errorDetails);
            }
        }

        /// <summary>
        /// Clears the text and stops speech before opening MainActivity, so nothing keeps playing
        /// from this screen.
        /// </summary>
        private void btnHome_Click()
        {
            try
            {
                btnClearText_Click();
                Intent myIntent = new Intent(mainContext, typeof(MainActivity));
                StartActivity(myIntent);
            }
            catch (Exception ex)
            {
                string errorDetails = ex.ToString() + "<br /><br />" + Convert.ToString(ex.Message) + "<br /><br />" + Convert.ToString(ex.StackTrace) + "<br /><br />" + Convert.ToString(ex.Source);
                SendError(errorDetails);
            }
        }

        /// <summary>
        /// Builds a new loading dialog on every call and keeps only the latest in loadingPopup,
        /// which HideLoadingPopup closes.
        /// </summary>
        private void ShowLoadingPopup()
        {
            try
            {
                LayoutInflater layoutInflaterobj = (LayoutInflater)Activity.GetSystemService(Context.LayoutInflaterService);
                View shareAudioContentView = layoutInflaterobj.Inflate(Resource.Layout.PopupLoadingLayout, null);

                if (Activity != null)
                {
                    loadingPopup = new AlertDialog.Builder(Activity).Create();
                }
                loadingPopup.SetView(shareAudioContentView);
                loadingPopup.SetCanceledOnTouchOutside(false);
                loadingPopup.Show();
            }
            catch (Exception ex)
            {
                string errorDetails = ex.ToString() + "<br /><br />" + Convert.ToString(ex.Message) + "<br /><br />" + Convert.ToString(ex.StackTrace) + "<br /><br />" + Convert.ToString(ex.Source);
                SendError(errorDetails);
            }
        }

        private void HideLoadingPopup()
        {
            try
            {

                if (loadingPopup != null)
                {
                    loadingPopup.Dismiss();
                    loadingPopup.Hide();
                }
            }
            catch (Exception ex)
            {
                string errorDetails = ex.ToString() + "<br /><br />" + Convert.ToString(ex.Message) + "<br /><br />" + Convert.ToString(ex.StackTrace) + "<br /><br />" + Convert.ToString(ex.Source);
                SendError(errorDetails);
            }
        }

        /// <summary>
        /// Queues groups from _PartId to the end. The first call uses Flush, dropping anything
        /// queued or playing, and the rest use Add. Example: 5 groups and _PartId 2 speak groups 2,
        /// 3 and 4 in order.
        /// </summary>
        private void CreatePlayList(int _PartId)
        {
            try
            {
                if (listTextGroup != null && listTextGroup.Count > 0)
                {
                    // An index at or past the end, such as a seek bar dragged fully to Max,
                    // restarts from the first group.
                    if (_PartId >= listTextGroup.Count)
                    {
                        _PartId = 0;
                        seekMaintext.Progress = 0;
                    }

                    // Only the newer Speak overload carries the group's utterance id, which the
                    // highlight and end-of-list logic match against.
                    if (Utility.VERSIONSdkForSpeak > 20)
                    {
                        textToSpeech.Speak(listTextGroup[_PartId].textPart, QueueMode.Flush, null, listTextGroup[_PartId].utterenceId);
                        _PartId += 1;
                        for (int i = _PartId; i < listTextGroup.Count; i++)
                        {
                            textToSpeech.Speak(listTextGroup[i].textPart, QueueMode.Add, null, listTextGroup[i].utterenceId);
                        }
                    }
                    else
                    {
                        textToSpeech.Speak(listTextGroup[_PartId].textPart, QueueMode.Flush, null);
                        _PartId += 1;
                        for (int i = _PartId; i < listTextGroup.Count; i++)
                        {
                            textToSpeech.Speak(listTextGroup[i].textPart, QueueMode.Add, null);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                string errorDetails = ex.ToString() + "<br /><br />" + Convert.ToString(ex.Message) + "<br /><br />" + Convert.ToString(ex.StackTrace) + "<br /><br />" + Convert.ToString(ex.Source);
                SendError(errorDetails);
            }
        }

        /// <summary>
        /// Restarts playback from the group whose index equals the seek position and marks the
        /// toggle as playing.
        /// </summary>
        private void seekMaintext_StopTrackingTouch(object sender, SeekBar.StopTrackingTouchEventArgs e)
        {
            try
            {
                var seekBar = sender as SeekBar;
                var seek_position = seekBar.Progress;

                togglebtnPlayPause.Checked = true;
                CreatePlayList(seek_position);
            }
            catch (Exception ex)
            {
                string errorDetails = ex.ToString() + "<br /><br />" + Convert.ToString(ex.Message) + "<br /><br />" + Convert.ToString(ex.StackTrace) + "<br /><br />" + Convert.ToString(ex.Source);
                SendError(errorDetails);
            }
        }

        /// <summary>
        /// Resets the seek bar, stops the engine and unchecks the toggle; the engine is not shut
        /// down.
        /// </summary>
        private void StopTTS()
        {
            try
            {
                seekMaintext.Progress = 0;
                if (textToSpeech != null)
                {
                    textToSpeech.Stop();
                }
                togglebtnPlayPause.Checked = false;
            }
            catch (Exception ex)
            {
                string errorDetails = ex.ToString() + "<br /><br />" + Convert.ToString(ex.Message) + "<br /><br />" + Convert.ToString(ex.StackTrace) + "<br /><br />" + Convert.ToString(ex.Source);
                SendError(errorDetails);
            }
        }

        /// <summary>
        /// Resets position and mode flags and empties lastAddedText, so the next Speak regroups
        /// from scratch. The empty text does not trigger any command in the change handler.
        /// </summary>
        private void btnClearText_Click()
        {
            try
            {
                partId = 0;
                isReqFrOldConversion = false;
                isReqFrBooks = false;
                editWhatToSay.Text = string.Empty;
                lastAddedText = "";
                StopTTS();
            }
            catch (Exception ex)
            {
                string errorDetails = ex.ToString() + "<br /><br />" + Convert.ToString(ex.Message) + "<br /><br />" + Convert.ToString(ex.StackTrace) + "<br /><br />" + Convert.ToString(ex.Source);
                SendError(errorDetails);
            }
        }

        /// <summary>
        /// Returns an empty string for a missing key and also after an exception.
        /// </summary>
        private string GetSavedString(string GetKey)
        {
            try
            {
                ISharedPreferences sharedPref = PreferenceManager.GetDefaultSharedPreferences(mainContext);
                return sharedPref.GetString(GetKey, string.Empty);
            }
            catch (Exception ex)
            {
                string errorDetails = ex.ToString() + "<br /><br />" + Convert.ToString(ex.Message) + "<br /><br />" + Convert.ToString(ex.StackTrace) + "<br /><br />" + Convert.ToString(ex.Source);
                SendError(errorDetails);
            }
            return string.Empty;
        }

        /// <summary>
        /// Loads the saved voice name, pitch and rate, and applies pitch and rate to the engine. It
        /// also stores the text as a conversion record once, unless playback comes from an old
        /// conversion or a book.
        /// </summary>
        private void SetData(string text)
        {
            try
            {
                string savedVoiceLocale = "";
                float pitchVal = 0;
                float speechRateVal = 0;
                ISharedPreferences sharedPref = PreferenceManager.GetDefaultSharedPreferences(mainContext);
                savedVoiceLocale = sharedPref.GetString("actualVoiceLocaleName", string.Empty);
                pitchVal = sharedPref.GetFloat("PitchVal", 1f);
                speechRateVal = sharedPref.GetFloat("SpeedVal", 1f);

                // No saved voice name means the default locale, and selectedVoice is left as it
                // was.
                if (string.IsNullOrEmpty(savedVoiceLocale))
                {
                    selectedLoc = Java.Util.Locale.Default;
                }
                else
                {
                    try
                    {
                        if (Utility.VERSIONSdkForSpeak > 20)
                        {
                            var voices = textToSpeech.Voices;
                            if (voices != null && voices.Count > 0)
                            {
                                // Voices are matched by exact name; when nothing matches, or the
                                // list is empty, the default locale is used.
                                var selectedVoiceObj = voices.FirstOrDefault(t => t.Name == savedVoiceLocale);
                                if (selectedVoiceObj != null)
                                {
                                    selectedLoc = selectedVoiceObj.Locale;
                                    selectedVoice = selectedVoiceObj;
                                }
                                else
                                {
                                    selectedLoc = Java.Util.Locale.Default;
                                }
                            }
                            else
                            {
                                selectedLoc = Java.Util.Locale.Default;
                            }
                        }
                        else
                        {
                            selectedLoc = Java.Util.Locale.Default;
                        }
                    }
                    catch
                    {
                        selectedLoc = Java.Util.Locale.Default;
                    }
                }

                Utility.UserSavedVoiceLocale = savedVoiceLocale;
                // A stored 0 is treated as 1, the normal pitch and rate.
                if (pitchVal == 0)
                {
                    pitchVal = 1f;
                }
                if (speechRateVal == 0)
                {
                    speechRateVal = 1f;
                }
                textToSpeech.SetPitch(pitchVal);
                textToSpeech.SetSpeechRate(speechRateVal);

                if (!isInsertedIntoDb && !isReqFrOldConversion && !isReqFrBooks)
                {
                    TbConversions newTextObj = new TbConversions();
                    newTextObj.text = text;
                    newTextObj.textCharCount = text.Length;
                    newTextObj.audioFileName = "";
                    newTextObj.audioFilePath = "";
                    newTextObj.selectedVoiceLocale = savedVoiceLocale;
                    newTextObj.pitchVal = pitchVal;
                    newTextObj.speedVal = speechRateVal;
                    // isInsertedIntoDb is set right after, so repeated calls for the same text,
                    // such as play and then download, store one record.
                    DbOperations.InsertInToDb(newTextObj);
                    isInsertedIntoDb = true;
                }
            }
            catch (Exception ex)
            {
                string errorDetails = ex.ToString() + "<br /><br />" + Convert.ToString(ex.Message) + "<br /><br />" + Convert.ToString(ex.StackTrace) + "<br /><br />" + Convert.ToString(ex.Source);
                SendError(errorDetails);
            }
        }

        /// <summary>
        /// Counts stop presses. When the count reaches Utility.showAdClickLimitHomeDisabled and an
        /// ad is loaded, the ad is shown and the count resets. Example: with a limit of 3, the
        /// third stop shows the ad if it is ready; otherwise the next stop with a loaded ad shows
        /// it.
        /// </summary>
        protected void ShowInterstitialAd()
        {
            try
            {
                Utility.showAdClickCountHomeDisabled += 1;
                if (mInterstitialAd != null && mInterstitialAd.IsLoaded && Utility.showAdClickCountHomeDisabled >= Utility.showAdClickLimitHomeDisabled)
                {
                    mInterstitialAd.Show();
                    Utility.showAdClickCountHomeDisabled = 0;
                }
                // Keeps an ad loading so that a later call can show one.
                if (mInterstitialAd != null && !mInterstitialAd.IsLoaded)
                {
                    RequestNewInterstitial();
                }
            }
            catch (Exception ex)
            {
                string errorDetails = ex.ToString() + "<br /><br />" + Convert.ToString(ex.Message) + "<br /><br />" + Convert.ToString(ex.StackTrace) + "<br /><br />" + Convert.ToString(ex.Source);
                SendError(errorDetails);
            }
        }

        /// <summary>
        /// Whether this starts or stops depends on the engine's IsSpeaking, not on the toggle's
        /// Checked state. '*' is spoken as a space.
        /// </summary>
        private void togglebtnPlayPause_Click()
        {
            try
            {
                string txtDataToPlay = editWhatToSay.Text.Trim().Replace("*", " ");
                isReqFrDownload = false;
                if (!string.IsNullOrEmpty(txtDataToPlay))
                {
                    if (!textToSpeech.IsSpeaking)
                    {
                        Speak(txtDataToPlay);
                        // The rate-us counter advances only when playback starts.
                        ShowRateUs();
                    }
                    else
                    {
                        textToSpeech.Stop();
                        ShowInterstitialAd();
                    }
                }
                else
                {
                    Toast.MakeText(mainContext, "Please enter text", ToastLength.Long).Show();
                    togglebtnPlayPause.Checked = false;
                }
            }
            catch (Exception ex)
            {
                string errorDetails = ex.ToString() + "<br /><br />" + Convert.ToString(ex.Message) + "<br /><br />" + Convert.ToString(ex.StackTrace) + "<br /><br />" + Convert.ToString(ex.Source);
                SendError(errorDetails);
            }
        }

        /// <summary>
        /// Plays the text passed in Utility.oldConversionText once, then empties it so OnInit does
        /// not replay it.
        /// </summary>
        private void PlayOldConversion()
        {
            try
            {
                if (!string.IsNullOrEmpty(Utility.oldConversionText))
                {
                    isReqFrOldConversion = true;
                    CommonPlay(Utility.oldConversionText);
                    Utility.oldConversionText = "";
                }
            }
            catch (Exception ex)
            {
                string errorDetails = ex.ToString() + "<br /><br />" + Convert.ToString(ex.Message) + "<br /><br />" + Convert.ToString(ex.StackTrace) + "<br /><br />" + Convert.ToString(ex.Source);
                SendError(errorDetails);
            }
        }

        /// <summary>
        /// Puts the given text in the editor and plays it from the start.
        /// </summary>
        private void CommonPlay(string textToPlay)
        {
            try
            {
                isReqFrDownload = false;
                if (textToSpeech.IsSpeaking)
                {
                    // Stopping first makes togglebtnPlayPause_Click see IsSpeaking false, so it
                    // starts playback instead of stopping it.
                    textToSpeech.Stop();
                }
                var cbPersonSalutation = GetSettingsBool("cbDisabledPersonMode");
                if (cbPersonSalutation)
                {
                    // Setting Text fires the change handler, so when this setting is on the
                    // command characters are removed first and cannot start, clear or navigate.
                    textToPlay = textToPlay.Replace("^", "").Replace("<", "").Replace(">", "");
                }
                editWhatToSay.Text = textToPlay;
                togglebtnPlayPause_Click();
                togglebtnPlayPause.Checked = true;
            }
            catch (Exception ex)
            {
                string errorDetails = ex.ToString() + "<br /><br />" + Convert.ToString("textToPlay<br /><br /> " + textToPlay + " <br /><br /> " + ex.Message) + "<br /><br />" + Convert.ToString(ex.StackTrace) + "<br /><br />" + Convert.ToString(ex.Source);
                SendError(errorDetails);
            }
        }

        /// <summary>
        /// Returns false for a missing key and also after an exception.
        /// </summary>
        private bool GetSettingsBool(string GetKey)
        {
            try
            {
                ISharedPreferences sharedPref = PreferenceManager.GetDefaultSharedPreferences(mainContext);
                return sharedPref.GetBoolean(GetKey, false);
            }
            catch (Exception ex)
            {
                string errorDetails = ex.ToString() + "<br /><br />" + Convert.ToString(ex.Message) + "<br /><br />" + Convert.ToString(ex.StackTrace) + "<br /><br />" + Convert.ToString(ex.Source);
                SendError(errorDetails);
            }
            return false;
        }

        /// <summary>
        /// Only updates the page label, shown one-based. Example: index 0 of 12 pages shows "Page
        /// 1/12".
        /// </summary>
        private void HideShowNextPreBtns(int selectedItemPos)
        {
            try
            {
                tvBookPageNo.Text = "Page " + (selectedItemPos + 1).ToString() + "/" + listAudioBookPages.Count.ToString();
            }
            catch (Exception ex)
            {
                string errorDetails = ex.ToString() + "<br /><br />" + Convert.ToString(ex.Message) + "<br /><br />" + Convert.ToString(ex.StackTrace) + "<br /><br />" + Convert.ToString(ex.Source);
                SendError(errorDetails);
            }
        }

        /// <summary>
        /// Reuses one go-to-page dialog and gives it a fresh content view with its own click
        /// handler each time.
        /// </summary>
        private void ShowGoToPage()
        {
            try
            {
                LayoutInflater layoutInflaterobj = (LayoutInflater)mainContext.GetSystemService(Context.LayoutInflaterService);
                View goToPageContentView = layoutInflaterobj.Inflate(Resource.Layout.GoToPageLayout, null);

                Button btnGoTo = goToPageContentView.FindViewById<Button>(Resource.Id.btnGoToPlayStore);
                btnGoTo.Click += BtnGoToPage_Click;

                txtGoToPageno = goToPageContentView.FindViewById<EditText>(Resource.Id.txtGoToPageNo);
                if (GoToPagePopup == null && Activity != null)
                {
                    GoToPagePopup = new AlertDialog.Builder(Activity).Create();
                }
                GoToPagePopup.SetView(goToPageContentView);
                GoToPagePopup.SetCanceledOnTouchOutside(false);
                GoToPagePopup.Show();
            }
            catch (Exception ex)
            {
                string errorDetails = ex.ToString() + "<br /><br />" + Convert.ToString(ex.Message) + "<br /><br />" + Convert.ToString(ex.StackTrace) + "<br /><br />" + Convert.ToString(ex.Source);
                SendError(errorDetails);
            }
        }

        /// <summary>
        /// Converts the one-based page typed by the user to a zero-based index and plays that page.
        /// Example: 5 with 12 pages selects index 4. Numbers outside 1..Count only show a toast.
        /// </summary>
        private void BtnGoToPage_Click(object sender, EventArgs e)
        {
            try
            {
                if (!string.IsNullOrEmpty(txtGoToPageno.Text))
                {
                    // Input that is not a number makes Convert throw; the catch then reports the
                    // typed text and the page count.
                    int pageno = Convert.ToInt32(txtGoToPageno.Text);
                    if (pageno > 0 && pageno <= listAudioBookPages.Count)
                    {
                        selectedBookPageNo = Convert.ToInt32(pageno);
                        selectedBookPageNo--;
                        HideShowNextPreBtns(selectedBookPageNo);
                        CommonPlay(listAudioBookPages[selectedBookPageNo]);
                    }
                    else
                    {
                        Toast.MakeText(mainContext, "Please enter a valid page number", ToastLength.Long).Show();
                    }
                }
                else
                {
                    Toast.MakeText(mainContext, "Please enter a valid page number", ToastLength.Long).Show();
                }
                if (GoToPagePopup != null)
                {
                    GoToPagePopup.Hide();
                    GoToPagePopup.Dismiss();
                    GoToPagePopup = null;
                }
            }
            catch (Exception ex)
            {
                var ts = "txtGoToPageno.Text: " + txtGoToPageno.Text + " listAudioBookPages.Count: " + listAudioBookPages.Count.ToString();
                string errorDetails = ts + "<br /><br />" + ex.ToString() + "<br /><br />" + Convert.ToString(ex.Message) + "<br /><br />" + Convert.ToString(ex.StackTrace) + "<br /><br />" + Convert.ToString(ex.Source);
                SendError(errorDetails);
            }
        }

        /// <summary>
        /// At the first page the index stays at 0 and that page is played again.
        /// </summary>
        private void btnPrevPageBook_Click()
        {
            try
            {
                if (selectedBookPageNo != 0)
                {
                    selectedBookPageNo--;
                }
                HideShowNextPreBtns(selectedBookPageNo);
                CommonPlay(listAudioBookPages[selectedBookPageNo]);
            }
            catch (Exception ex)
            {
                string errorDetails = ex.ToString() + "<br /><br />" + Convert.ToString(ex.Message) + "<br /><br />" + Convert.ToString(ex.StackTrace) + "<br /><br />" + Convert.ToString(ex.Source);
                SendError(errorDetails);
            }
        }

        /// <summary>
        /// Before the last page it advances by one. On the last page the index stays, OnPlayListEnd
        /// posts a StopTTS, and the same page is passed to CommonPlay again.
        /// </summary>
        private void btnNxtPageBook_Click()
        {
            try
            {
                if (selectedBookPageNo != listAudioBookPages.Count - 1)
                {
                    selectedBookPageNo++;
                }
                else
                {
                    OnPlayListEnd();
                }
                HideShowNextPreBtns(selectedBookPageNo);
                CommonPlay(listAudioBookPages[selectedBookPageNo]);
            }
            catch (Exception ex)
            {
                string errorDetails = ex.ToString() + "<br /><br />" + Convert.ToString(ex.Message) + "<br /><br />" + Convert.ToString(ex.StackTrace) + "<br /><br />" + Convert.ToString(ex.Source);
                SendError(errorDetails);
            }
        }

        /// <summary>
        /// Takes over the book handed in through Utility.bookDetails, clears its request flag,
        /// switches to book mode and plays the current page (0 for a new fragment).
        /// </summary>
        private void PlayBook()
        {
            try
            {
                Utility.isRequestFromBooks = false;
                isReqFrBooks = true;
                TextVoiceG.Common.PdfBooks bookDetailObj = (TextVoiceG.Common.PdfBooks)Utility.bookDetails;
                listAudioBookPages = bookDetailObj.textByPages;
                HideShowNextPreBtns(selectedBookPageNo);
                CommonPlay(listAudioBookPages[selectedBookPageNo]);
            }
            catch (Exception ex)
            {
                string errorDetails = ex.ToString() + "<br /><br />" + Convert.ToString(ex.Message) + "<br /><br />" + Convert.ToString(ex.StackTrace) + "<br /><br />" + Convert.ToString(ex.Source);
                SendError(errorDetails);
            }
        }
        #endregion

        /// <summary>
        /// Counts the distinct languages the engine reports for the device's locales. Ten or fewer,
        /// or an exception from any check, brings up the install-engine popup.
        /// </summary>
        private void CheckDefaultEngine()
        {
            try
            {
                var allLocales = Java.Util.Locale.GetAvailableLocales().ToList();
                if (allLocales != null)
                {
                    foreach (var locale in allLocales)
                    {
                        if (textToSpeech != null)
                        {
                            try
                            {
                                // All three "available" results count the same. Example: en_US,
                                // en_GB and fr_FR give "English" twice and "French" once, so 2
                                // distinct names, and the popup appears.
                                switch (textToSpeech.IsLanguageAvailable(locale))
                                {
                                    case LanguageAvailableResult.Available:
                                        langAvailable.Add(locale.DisplayLanguage);
                                        break;
                                    case LanguageAvailableResult.CountryAvailable:
                                        langAvailable.Add(locale.DisplayLanguage);
                                        break;
                                    case LanguageAvailableResult.CountryVarAvailable:
                                        langAvailable.Add(locale.DisplayLanguage);
                                        break;
                                }
                            }
                            catch
                            {
                                // The first locale check that throws stops the loop; the count
                                // below still runs on whatever was collected.
                                ShowInstallTts("Install");
                                break;
                            }
                        }
                    }

                    if (langAvailable != null)
                    {
                        langAvailable = langAvailable.OrderBy(t => t).Distinct().ToList();
                        if (langAvailable.Count == 0 || langAvailable.Count <= 10)
                        {
                            ShowInstallTts("Install");
                        }
                    }
                    else
                    {
                        ShowInstallTts("Install");
                    }
                }
            }
            catch (Exception ex)
            {
                string errorDetails = ex.ToString() + "<br /><br />" + Convert.ToString(ex.Message) + "<br /><br />" + Convert.ToString(ex.StackTrace) + "<br /><br />" + Convert.ToString(ex.Source);
                SendError(errorDetails);
            }
        }
        #region TTS Events
        /// <summary>
        /// Engine callback. On Error it tries the default language and asks for installation if
        /// that throws. On Success it checks the engine, stops any speech, applies selectedLoc and
        /// attaches the progress listener, then starts pending playback.
        /// </summary>
        public void OnInit([GeneratedEnum] OperationResult status)
        {
            try
            {
                if (status == OperationResult.Error)
                {
                    try
                    {
                        textToSpeech.SetLanguage(Locale.Default);
                    }
                    catch
                    {
                        ShowInstallTts("Install");
                    }
                }

                if (status == OperationResult.Success)
                {
                    Utility.isGoogleTTSWorking = true;
                    CheckDefaultEngine();
                    if (textToSpeech.IsSpeaking)
                    {
                        textToSpeech.Stop();
                    }

                    try
                    {
                        textToSpeech.SetLanguage(selectedLoc);
                    }
                    catch
                    {
                        ShowInstallTts("Install");
                    }

                    // The listener gets this fragment, so utterance events can reach
                    // OnSingleSoundPartEnd and HighlightText.
                    textToSpeech.SetOnUtteranceProgressListener(new utteranceProgressListenerForDisabled(this));

                    // Pending work handed in before the engine was ready starts here, an old
                    // conversion first and then a book; both use CommonPlay.
                    if (!string.IsNullOrEmpty(Utility.oldConversionText))
                    {
                        PlayOldConversion();
                    }

                    // Book mode shows the page menu and page label and hides the clear button;
                    // otherwise the reverse.
                    if (Utility.isRequestFromBooks)
                    {
                        PlayBook();
                        btnClearText.Visibility = ViewStates.Gone;
                        btnPopupMenu.Visibility = ViewStates.Visible;
                        tvBookPageNo.Visibility = ViewStates.Visible;
                    }
                    else
                    {
                        btnPopupMenu.Visibility = ViewStates.Gone;
                        btnClearText.Visibility = ViewStates.Visible;
                        tvBookPageNo.Visibility = ViewStates.Invisible;
                    }
                }
            }
            catch (Exception ex)
            {
                ShowInstallTts("Install");
                string errorDetails = ex.ToString() + "<br /><br />" + Convert.ToString(ex.Message) + "<br /><br />" + Convert.ToString(ex.StackTrace) + "<br /><br />" + Convert.ToString(ex.Source);
                SendError(errorDetails);
            }
        }

        /// <summary>
        /// Opens the voice-data install screen for any result that carries NeedLang, whatever its
        /// result code.
        /// </summary>
        public override void OnActivityResult(int req, [GeneratedEnum] Result res, Intent data)
        {
            try
            {
                if (req == NeedLang)
                {
                    Intent install = new Intent();
                    install.SetAction(TextToSpeech.Engine.ActionInstallTtsData);
                    StartActivity(install);
                }
            }
            catch (Exception ex)
            {
                string errorDetails = ex.ToString() + "<br /><br />" + Convert.ToString(ex.Message) + "<br /><br />" + Convert.ToString(ex.StackTrace) + "<br /><br />" + Convert.ToString(ex.Source);
                SendError(errorDetails);
            }
        }

        /// <summary>
        /// Posts StopTTS to the UI thread from a short-lived worker thread, so the stop runs after
        /// the current UI work.
        /// </summary>
        private void OnPlayListEnd()
        {
            try
            {
                (new System.Threading.Thread(() =>
                {
                    mainActivity.RunOnUiThread(() =>
                    {
                        StopTTS();
                    });
                })).Start();
            }
            catch (Exception ex)
            {
                string errorDetails = ex.ToString() + "<br /><br />" + Convert.ToString(ex.Message) + "<br /><br />" + Convert.ToString(ex.StackTrace) + "<br /><br />" + Convert.ToString(ex.Source);
                SendError(errorDetails);
            }
        }

        /// <summary>
        /// Playback mode: each call moves the seek bar on by one. When the last group's id equals
        /// Utility.ReadCompletedUID, books go to the next page and other text stops. Download mode:
        /// once the file exists, the loading dialog gives way to the share dialog.
        /// </summary>
        public void OnSingleSoundPartEnd()
        {
            try
            {
                if (!isReqFrDownload)
                {
                    seekMaintext.Progress = seekMaintext.Progress + 1;
                    // Comparing against the last group's id is what marks the end of the list;
                    // earlier groups only move the bar.
                    if (listTextGroup.Count > 0 && listTextGroup[listTextGroup.Count - 1].utterenceId == Utility.ReadCompletedUID)
                    {
                        if (isReqFrBooks)
                        {
                            (new System.Threading.Thread(() =>
                            {
                                mainActivity.RunOnUiThread(() =>
                                {
                                    btnNxtPageBook_Click();
                                });
                            })).Start();
                        }
                        else
                        {
                            OnPlayListEnd();
                        }
                    }
                }
                else if (isReqFrDownload && System.IO.File.Exists(downloadFilePath))
                {
                    Activity.RunOnUiThread(() =>
                    {
                        HideLoadingPopup();
                        ShowShareAudioPopup(downloadFilePath, downloadAudioFileName);
                    });
                }
            }
            catch (Exception ex)
            {
                string errorDetails = ex.ToString() + "<br /><br />" + Convert.ToString(ex.Message) + "<br /><br />" + Convert.ToString(ex.StackTrace) + "<br /><br />" + Convert.ToString(ex.Source);
                SendError(errorDetails);
            }
        }

        /// <summary>
        /// Rebuilds the editor text with the given utterance's characters shaded, then scrolls
        /// ahead of them. An id missing from listTextGroup makes First throw, which the catch
        /// reports with the mode and finalText.
        /// </summary>
        public void HighlightText(string utteranceId)
        {
            try
            {
                if (isDotToDotChecked)
                {
                    if (!isReqFrDownload && listTextGroup.Count > 0 && !string.IsNullOrEmpty(finalText) && !string.IsNullOrEmpty(utteranceId))
                    {
                        // Sentence groups carry a trailing space (". " or " "), so the end is
                        // pulled back one to leave it unshaded. The last group has no trailing
                        // space and gets the one back.
                        int startIndex = listTextGroup.First(item => item.utterenceId == utteranceId).textStartIndex;
                        int endIndex = listTextGroup.First(item => item.utterenceId == utteranceId).textEndIndex - 1;
                        if (listTextGroup[listTextGroup.Count - 1].utterenceId == utteranceId)
                        {
                            endIndex += 1;
                        }
                        // Group texts already include their separators, so plain concatenation
                        // rebuilds the string their offsets were counted in.
                        SpannableStringBuilder span = new SpannableStringBuilder("");
                        for (int i = 0; i < listTextGroup.Count; i++)
                        {
                            span.Append(listTextGroup[i].textPart);
                        }
                        span.SetSpan(new BackgroundColorSpan(selectedHighlightBgColor), startIndex, endIndex, 0);

                        (new System.Threading.Thread(() =>
                        {
                            mainActivity.RunOnUiThread(() =>
                            {
                                editWhatToSay.SetText(span, TextView.BufferType.Spannable);
                            });

                            // For every group but the first, the cursor goes 50 characters past
                            // the shaded end, capped at the text length. Example: end 120 in 140
                            // characters gives 140; end 120 in 400 gives 170.
                            if (startIndex != 0)
                            {
                                if ((endIndex + 50) >= span.ToString().Length)
                                {
                                    endIndex = span.ToString().Length;
                                }
                                else
                                {
                                    endIndex = endIndex + 50;
                                }

                                mainActivity.RunOnUiThread(() =>
                                {
                                    editWhatToSay.SetSelection(endIndex);
                                });
                            }
                        })).Start();
                    }
                }
                else
                {
                    // Word-count mode shades into finalText, whose groups are joined by single
                    // spaces, the same spacing the word-count offsets assume.
                    if (!isReqFrDownload && listTextGroup.Count > 0 && !string.IsNullOrEmpty(finalText) && !string.IsNullOrEmpty(utteranceId))
                    {
                        int startIndex = listTextGroup.First(item => item.utterenceId == utteranceId).textStartIndex;
                        int endIndex = listTextGroup.First(item => item.utterenceId == utteranceId).textEndIndex;
                        // A group ending one short of finalText's end is widened by one to reach
                        // the end.
                        if (endIndex == finalText.Length - 1)
                        {
                            endIndex += 1;
                        }
                        SpannableString span = new SpannableString(finalText);
                        span.SetSpan(new BackgroundColorSpan(selectedHighlightBgColor), startIndex, endIndex, 0);
                        (new System.Threading.Thread(() =>
                        {
                            mainActivity.RunOnUiThread(() =>
                            {
                                editWhatToSay.SetText(span, TextView.BufferType.Spannable);
                            });

                            if (startIndex != 0)
                            {
                                if ((endIndex + 50) >= finalText.Length)
                                {
                                    endIndex = finalText.Length;
                                }
                                else
                                {
                                    endIndex = endIndex + 50;
                                }

                                mainActivity.RunOnUiThread(() =>
                                {
                                    editWhatToSay.SetSelection(endIndex);
                                });

                            }
                        })).Start();
                    }
                }
            }
            catch (Exception ex)
            {
                string errorDetails = " isDotToDotChecked " + isDotToDotChecked.ToString() + " finalText: " + finalText + " --- " + ex.ToString() + "<br /><br />" + Convert.ToString(ex.Message) + "<br /><br />" + Convert.ToString(ex.StackTrace) + "<br /><br />" + Convert.ToString(ex.Source);
                SendError(errorDetails);
            }
        }

        /// <summary>
        /// Splits text into sentence groups. Dots inside numbers and single-letter abbreviations
        /// are first masked as "#&amp;" so the sentence split skips them, then restored. Each group
        /// gets offsets that chain end to start.
        /// </summary>
        private List<TextGroup> GroupForHighlightTextDotToDot(string cleanText)
        {
            listTextGroup = new List<TextGroup>();
            try
            {
                if (!string.IsNullOrEmpty(cleanText))
                {
                    // Tokens are runs of ASCII letters, digits and dots; only tokens containing a
                    // dot are examined below.
                    var wordsWithFullStop = Regex.Split(cleanText, "[^a-zA-Z0-9\\.]+")
                        .Where(c => c != "." && c.Trim() != "");
                    foreach (var wordsWithFullStopItem in wordsWithFullStop)
                    {
                        if (wordsWithFullStopItem != "" && wordsWithFullStopItem != "." && wordsWithFullStopItem.Contains("."))
                        {
                            double n;
                            bool isNumeric = double.TryParse(wordsWithFullStopItem.Trim('.'), out n);
                            var wordsWOFullStop = wordsWithFullStopItem.Trim('.').Split('.');
                            // A number with a decimal point, such as "3.14" (edge dots aside, so a
                            // sentence-ending "3.14." keeps its full stop), becomes "3#&14" so
                            // the later split on '.' keeps it whole. Only the first two
                            // dot-separated pieces are kept.
                            if (isNumeric && wordsWOFullStop.Length > 1)
                            {
                                if (wordsWOFullStop != null && wordsWOFullStop.Length > 0)
                                {
                                    var wordsWithDot = wordsWOFullStop[0] + "#&" + wordsWOFullStop[1];
                                    // Replace acts on every occurrence of the token in cleanText,
                                    // not only the one found here.
                                    cleanText = cleanText.Replace(wordsWithFullStopItem.Trim('.'), wordsWithDot);
                                }
                            }
                            else
                            {
                                // Keeps only single-character pieces, masked with "#&". Example:
                                // "U.S.A." gives pieces U, S, A and an empty one, so the text
                                // becomes "U#&S#&A#&" and holds no sentence break. "end.Next"
                                // keeps nothing, so its dot stays a break.
                                var wordsSplitted = wordsWithFullStopItem.Split('.');
                                if (wordsSplitted != null && wordsSplitted.Length > 0)
                                {
                                    StringBuilder stringBuilder = new StringBuilder();
                                    for (int i = 0; i < wordsSplitted.Length; i++)
                                    {
                                        if (!string.IsNullOrEmpty(wordsSplitted[i]) && wordsSplitted[i].Length == 1)
                                        {
                                            if (i == wordsSplitted.Length - 1)
                                            {
                                                stringBuilder.Append(wordsSplitted[i]);
                                            }
                                            else
                                            {
                                                stringBuilder.Append(wordsSplitted[i] + "#&");
                                            }
                                        }
                                    }
                                    if (!string.IsNullOrEmpty(Convert.ToString(stringBuilder)))
                                    {
                                        cleanText = cleanText.Replace(wordsWithFullStopItem, Convert.ToString(stringBuilder));
                                    }
                                    if (stringBuilder != null)
                                    {
                                        stringBuilder.Clear();
                                        stringBuilder = null;
                                    }
                                }
                            }
                        }
                    }
                    cleanText = cleanText.Trim();
                    List<TextGroupProp> textGrp = new List<TextGroupProp>();
                    // Splitting on the separator drops it; it is added back per group below.
                    var eachManyWords = cleanText.Split(fullStopOperator);
                    for (int i = 0; i < eachManyWords.Length; i++)
                    {
                        // A sentence of 400 or more trimmed characters is split by
                        // TextGroupByWordLimit into its "Groups" rows. These are marked isNoDot,
                        // so they get a space rather than a separator.
                        if (!string.IsNullOrEmpty(eachManyWords[i]) && eachManyWords[i].Trim().Length >= 400)
                        {
                            System.Data.DataTable createGrp = TextGroupByWordLimit.CreateTextGroup(eachManyWords[i]);
                            for (int j = 0; j < createGrp.Rows.Count; j++)
                            {
                                TextGroupProp textGrpObj = new TextGroupProp();
                                textGrpObj.text = Convert.ToString(createGrp.Rows[j]["Groups"]);
                                textGrpObj.isNoDot = true;
                                textGrp.Add(textGrpObj);
                            }
                        }
                        else
                        {
                            TextGroupProp textGrpObj = new TextGroupProp();
                            textGrpObj.text = Convert.ToString(eachManyWords[i]);
                            textGrpObj.isNoDot = false;
                            textGrp.Add(textGrpObj);
                        }
                    }

                    // A single segment becomes one group holding the whole trimmed text with its
                    // dots restored.
                    if (textGrp.Count == 1)
                    {
                        var guid = Guid.NewGuid();
                        TextGroup obj = new TextGroup();
                        obj.textPartNo = 1;
                        obj.textPart = cleanText.Replace("#&", ".");
                        obj.utterenceId = Convert.ToString(guid);
                        obj.textStartIndex = 0;
                        obj.textEndIndex = obj.textPart.Length;
                        listTextGroup.Add(obj);
                    }
                    else
                    {
                        var textStartIndex = 0;
                        for (int i = 0; i < textGrp.Count; i++)
                        {
                            // Blank segments, such as the empty one after a final separator, are
                            // skipped without breaking the offset chain.
                            if (!string.IsNullOrEmpty(textGrp[i].text.Trim()))
                            {
                                String s = Convert.ToString(textGrp[i].text.Trim(' '));
                                var guid = Guid.NewGuid();
                                TextGroup obj = new TextGroup();
                                obj.textPartNo = listTextGroup.Count + 1;
                                s = s.Replace("#&", ".");
                                if (i == textGrp.Count - 1)
                                {
                                    s = s.Trim(' ');
                                }
                                else
                                {
                                    if (textGrp[i].isNoDot)
                                    {
                                        s = s.Trim(' ') + " ";
                                    }
                                    else
                                    {
                                        // Example: "Hi there. Go now." splits into "Hi there", "
                                        // Go now" and "". The groups become "Hi there. " at 0..10
                                        // and "Go now. " at 10..18, and the empty segment is
                                        // skipped.
                                        s = s.Trim(' ') + fullStopOperator + " ";
                                    }
                                }
                                if (i < textGrp.Count - 1)
                                {
                                    // When the next segment begins with a newline, the trailing
                                    // space is dropped so the line break follows the separator
                                    // directly.
                                    if (textGrp[i + 1].text.StartsWith("\n"))
                                    {
                                        s = s.TrimEnd(' ');
                                    }
                                }

                                obj.textPart = s;
                                obj.utterenceId = Convert.ToString(guid);
                                obj.textStartIndex = textStartIndex;
                                obj.textEndIndex = textStartIndex + s.Length;
                                textStartIndex = obj.textEndIndex;
                                listTextGroup.Add(obj);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                string errorDetails = ex.ToString() + "<br /><br />" + Convert.ToString("cleanText<br /><br /> " + cleanText + " <br /><br /> " + ex.Message) + "<br /><br />" + Convert.ToString(ex.StackTrace) + "<br /><br />" + Convert.ToString(ex.Source);
                SendError(errorDetails);
            }
            return listTextGroup;
        }

        /// <summary>
        /// Cleans the text, splits it on single spaces, and groups a fixed number of words
        /// (Utility.highLightWordCount) per utterance, with a shorter final group for the
        /// remainder.
        /// </summary>
        private List<TextGroup> GroupForHighlightText(string cleanText)
        {
            listTextGroup = new List<TextGroup>();
            try
            {
                if (!string.IsNullOrEmpty(cleanText))
                {
                    cleanText = CleanText.GetCleanText(cleanText);
                    StringBuilder stringBuilder = new StringBuilder();
                    int stringCount = 0;
                    // Consecutive spaces produce empty words, and these count toward a group's
                    // size too.
                    var splittedText = cleanText.Split(' ');
                    // Fewer words than the group size means one group covering the whole cleaned
                    // text.
                    if (splittedText.Length <= Utility.highLightWordCount - 1)
                    {
                        var guid = Guid.NewGuid();
                        TextGroup obj = new TextGroup();
                        obj.textPartNo = 1;
                        obj.textPart = cleanText;
                        obj.utterenceId = Convert.ToString(guid);
                        obj.textStartIndex = 0;
                        obj.textEndIndex = cleanText.Length;
                        listTextGroup.Add(obj);
                    }
                    else
                    {
                        var textStartIndex = 0;
                        // Example: 50 words with 22 per group gives 2 full groups, eachBulkCount
                        // 44 and lastCount 6. Groups close at words 21 and 43, and the remainder
                        // closes at word 49. For exactly 22 words, lastCount is 0 and only the
                        // full group is made.
                        int eachPartCount = splittedText.Length / Utility.highLightWordCount;
                        int eachBulkCount = eachPartCount * Utility.highLightWordCount;
                        int lastCount = splittedText.Length % Utility.highLightWordCount;
                        for (int i = 0; i < splittedText.Length; i++)
                        {
                            stringBuilder.Append(splittedText[i].Trim(' ') + " ");
                            stringCount += 1;
                            if (stringCount == Utility.highLightWordCount)
                            {
                                var text = Convert.ToString(stringBuilder).Trim(' ');
                                var guid = Guid.NewGuid();
                                TextGroup obj = new TextGroup();
                                obj.textPartNo = listTextGroup.Count + 1;
                                obj.textPart = text;
                                obj.utterenceId = Convert.ToString(guid);
                                obj.textStartIndex = textStartIndex;
                                obj.textEndIndex = textStartIndex + text.Length;
                                // Offsets assume one space between parts. The step after the last
                                // word of the text adds no space. Example: parts of length 10, 12
                                // and 4 start at 0, 11 and 24.
                                if (i == splittedText.Length - 1)
                                {
                                    textStartIndex = textStartIndex + text.Length;
                                }
                                else
                                {
                                    textStartIndex = textStartIndex + text.Length + 1;
                                }
                                listTextGroup.Add(obj);
                                stringBuilder.Clear(); stringCount = 0;
                            }

                            else if (i >= eachBulkCount && stringCount == lastCount)
                            {
                                var text = Convert.ToString(stringBuilder).Trim(' ');
                                var guid = Guid.NewGuid();
                                TextGroup obj = new TextGroup();
                                obj.textPartNo = listTextGroup.Count + 1;
                                obj.textPart = text.Trim(' ');
                                obj.utterenceId = Convert.ToString(guid);
                                obj.textStartIndex = textStartIndex;
                                obj.textEndIndex = textStartIndex + text.Length;
                                if (i == splittedText.Length - 1)
                                {
                                    textStartIndex = textStartIndex + text.Length;
                                }
                                else
                                {
                                    textStartIndex = textStartIndex + text.Length + 1;
                                }
                                listTextGroup.Add(obj);
                                stringBuilder.Clear(); stringCount = 0;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                string errorDetails = ex.ToString() + "<br /><br />" + Convert.ToString("cleanText<br /><br /> " + cleanText + " <br /><br /> " + ex.Message) + "<br /><br />" + Convert.ToString(ex.StackTrace) + "<br /><br />" + Convert.ToString(ex.Source);
                SendError(errorDetails);
            }
            return listTextGroup;
        }

        /// <summary>
        /// Plays text. New or changed text (as judged by Utility.IsTextOrSettingsChanged) is
        /// regrouped and set up from the first group. Unchanged text resumes after the last
        /// completed group. CreatePlayList then queues from partId.
        /// </summary>
        public void Speak(string text)
        {
            try
            {
                if (!string.IsNullOrEmpty(text))
                {
                    var textToPlay = text;
                    if (Utility.IsTextOrSettingsChanged(lastAddedText, textToPlay))
                    {
                        Utility.showAdClickCount += 1;
                        if (isDotToDotChecked)
                        {
                            listTextGroup = GroupForHighlightTextDotToDot(textToPlay);
                        }
                        else
                        {
                            listTextGroup = GroupForHighlightText(textToPlay);
                        }

                        partId = 0;
                        seekMaintext.Progress = 0;
                        // One seek step per group, matching the one-per-group advance in
                        // OnSingleSoundPartEnd.
                        seekMaintext.Max = listTextGroup.Count;
                        if (textToSpeech == null)
                        {
                            textToSpeech = new TextToSpeech(mainContext, this, "com.google.android.tts");
                        }

                        // Cleared before SetData so the new text gets its own conversion record.
                        isInsertedIntoDb = false;
                        Utility.IsSettingsChanged = false;
                        SetData(textToPlay);
                        lastAddedText = textToPlay;

                        try
                        {
                            textToSpeech.SetLanguage(selectedLoc);
                        }
                        catch
                        {
                            ShowInstallTts("Install");
                        }

                        // A voice set here can replace the language set just above with the
                        // voice's own locale.
                        if (selectedVoice != null)
                        {
                            textToSpeech.SetVoice(selectedVoice);
                        }

                        if (listTextGroup.Count > 0)
                        {
                            StringBuilder stringBuilder = new StringBuilder();
                            for (int i = 0; i < listTextGroup.Count; i++)
                            {
                                stringBuilder.Append(listTextGroup[i].textPart + " "); ;
                            }
                            // Joined with single spaces; HighlightText's word-count mode indexes
                            // into this string.
                            finalText = Convert.ToString(stringBuilder).Trim(' ');
                        }
                    }
                    else
                    {
                        if (listTextGroup.Count > 0)
                        {
                            // textPartNo is one-based, so it already equals the zero-based index
                            // of the next group. Example: completing part 3 of 5 resumes at index
                            // 3, the fourth group; completing part 5 of 5 restarts at 0.
                            var serPartId = listTextGroup.FirstOrDefault(t => t.utterenceId == Utility.ReadCompletedUID);
                            if (serPartId == null || serPartId.textPartNo >= listTextGroup.Count)
                            {
                                partId = 0;
                            }
                            else
                            {
                                partId = serPartId.textPartNo;
                            }
                        }
                    }
                    CreatePlayList(partId);
                }
            }
            catch (Exception ex)
            {
                string errorDetails = ex.ToString() + "<br /><br />" + Convert.ToString("text<br /><br /> " + text + " <br /><br /> " + ex.Message) + "<br /><br />" + Convert.ToString(ex.StackTrace) + "<br /><br />" + Convert.ToString(ex.Source);
                SendError(errorDetails);
            }
        }
        #endregion

        /// <summary>
        /// Clears lastAddedText so a later Speak regroups, stops speech, and shuts the engine down
        /// after the ad view is destroyed.
        /// </summary>
        public override void OnDestroy()
        {
            try
            {
                isFocusOnHomeFrag = false;
                if (mAdView != null)
                {
                    mAdView.Destroy();
                }
                base.OnDestroy();
                if (textToSpeech != null)
                {
                    lastAddedText = "";
                    StopTTS();
                    textToSpeech.Shutdown();
                }
            }
            catch (Exception ex)
            {
                string errorDetails = ex.ToString() + "<br /><br />" + Convert.ToString(ex.Message) + "<br /><br />" + Convert.ToString(ex.StackTrace) + "<br /><br />" + Convert.ToString(ex.Source);
                SendError(errorDetails);
            }
        }

        /// <summary>
        /// Restores focus for the install popup, resumes the banner, and starts an interstitial
        /// load if none is ready.
        /// </summary>
        public override void OnResume()
        {
            try
            {
                base.OnResume();
                if (mInterstitialAd != null && !mInterstitialAd.IsLoaded)
                {
                    RequestNewInterstitial();
                }

                isFocusOnHomeFrag = true;

                if (mAdView != null)
                {
                    mAdView.Resume();
                }
            }
            catch (Exception ex)
            {
                string errorDetails = ex.ToString() + "<br /><br />" + Convert.ToString(ex.Message) + "<br /><br />" + Convert.ToString(ex.StackTrace) + "<br /><br />" + Convert.ToString(ex.Source);
                SendError(errorDetails);
            }
        }

        /// <summary>
        /// Saves the editor text to Utility.EditTextHistory for OnCreateView to restore. Speech
        /// that is playing stops, and the next play starts over from the first group.
        /// </summary>
        public override void OnPause()
        {
            try
            {
                isFocusOnHomeFrag = false;
                if (mAdView != null)
                {
                    mAdView.Pause();
                }
                base.OnPause();
                Utility.EditTextHistory = editWhatToSay.Text;
                if (textToSpeech != null && textToSpeech.IsSpeaking)
                {
                    lastAddedText = "";
                    StopTTS();
                }
            }
            catch (Exception ex)
            {
                string errorDetails = ex.ToString() + "<br /><br />" + Convert.ToString(ex.Message) + "<br /><br />" + Convert.ToString(ex.StackTrace) + "<br /><br />" + Convert.ToString(ex.Source);
                SendError(errorDetails);
            }
        }

        /// <summary>
        /// Sends a report only when the connectivity manager lists an active network. Every
        /// exception here is swallowed, so reporting from a catch block can never throw again.
        /// </summary>
        private void SendError(string errorBody)
        {
            try
            {
                var connectivityManager = (ConnectivityManager)mainContext.GetSystemService(Context.ConnectivityService);
                if (connectivityManager != null)
                {
                    var activeConnection = connectivityManager.ActiveNetworkInfo;
                    if (activeConnection != null)
                    {
                        ReportError.SendError(errorBody);
                    }
                }
            }
            catch (Exception)
            {

            }
        }
    }
}
