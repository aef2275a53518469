/*
 * Drives a text-to-speech screen: text in editWhatToSay is split into parts, either per sentence
 * (dot-to-dot mode) or per fixed word count, and each part is queued on an Android TextToSpeech
 * engine under its own utterance ID, so playback can resume, be sought with seekMaintext and have
 * the current part highlighted. The same text can instead be synthesized into a file in the public
 * Downloads folder and shared, and in book mode the pages from Common.Utility.bookDetails are
 * spoken one after another with page navigation. OnCreateView creates the engine, and OnInit later
 * applies the locale, registers the progress listener and starts any pending replayed conversion
 * or book. Speak, CreatePlayList, HighlightText and OnSingleSoundPartEnd share listTextGroup,
 * finalText, lastAddedText and the isReqFr* flags. Settings come from the default shared
 * preferences, ads and a rate prompt are driven by click counters, and most catch blocks forward a
 * report to SendError.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Gms.Ads;
using Android.Graphics;
using Android.Net;
using Android.OS;
using Android.Preferences;
using Android.Runtime;
using Android.Speech.Tts;
using Android.Text;
using Android.Text.Style;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.Core.App;
using AndroidX.Core.Content;
using Google.Android.Material.Snackbar;
using Java.IO;
using Java.Util;
using TextVoiceG.Common;
using static Android.Widget.PopupMenu;

namespace TextVoiceG
{
    class HomeFragment : Fragment, TextToSpeech.IOnInitListener, ITextToSpeech
    {
        /// <summary>
        /// Static, so it is shared by every instance of the fragment. It is set in OnCreateView
        /// from MainActivity.GetApplicationContext(). It serves preferences, toasts, the layout
        /// inflater and connectivity checks, so any method that uses it must run after
        /// OnCreateView.
        /// </summary>
        private static Context mainContext;
        private EditText editWhatToSay;
        /// <summary>
        /// Created in OnCreateView only when Common.Utility.isGoogleTTSWorking is true; otherwise
        /// togglebtnPlayPause_Click or Speak create it on demand. OnDestroy shuts it down, and the
        /// engine cannot be used until its OnInit callback has arrived.
        /// </summary>
        private TextToSpeech textToSpeech;
        /// <summary>
        /// Assigned by SetDotToDot only when no "selectedLoc" preference is saved, and by SetData
        /// on every new text. OnInit and Speak pass it to SetLanguage.
        /// </summary>
        private Locale selectedLoc;
        /// <summary>
        /// Set only when SetData finds a voice whose Name matches the saved preference. No code
        /// here clears it, so a voice found earlier stays applied by Speak until another match
        /// replaces it.
        /// </summary>
        private Voice selectedVoice;
        /// <summary>
        /// Holds a MainActivity constructed in OnCreateView, a separate object from the fragment's
        /// Activity. Its RunOnUiThread is what the background threads in OnPlayListEnd,
        /// OnSingleSoundPartEnd and HighlightText use to reach the views.
        /// </summary>
        MainActivity mainActivity;

        private ToggleButton togglebtnPlayPause;

        /// <summary>
        /// True while a download synthesis is in progress. It makes OnSingleSoundPartEnd wait for
        /// the output file instead of advancing the seek bar, and it makes HighlightText skip
        /// highlighting. Playing text resets it to false.
        /// </summary>
        private bool isReqFrDownload = false;
        /// <summary>
        /// Ensures one database row per new text. Speak resets it to false before SetData, and
        /// SetData sets it to true after the insert.
        /// </summary>
        private bool isInsertedIntoDb = false;
        /// <summary>
        /// Set while replaying a stored conversion or a book page. Either flag stops SetData from
        /// inserting the text again, and btnClearText_Click resets both.
        /// </summary>
        private bool isReqFrOldConversion = false;
        private bool isReqFrBooks = false;

        /// <summary>
        /// Its progress counts finished parts, and Speak sets its Max to the number of parts.
        /// Dragging it restarts playback at the part index under the thumb.
        /// </summary>
        private SeekBar seekMaintext;
        /// <summary>
        /// Zero-based index of the part that CreatePlayList starts from. Speak sets it to 0 for new
        /// text or to the next unfinished part when resuming.
        /// </summary>
        private int partId = 0;
        private ImageButton btnPopupMenu;
        private ImageButton btnClearText;
        private ImageButton btnDownload;

        /// <summary>
        /// Zero-based index into listAudioBookPages. It is shown one-based by HideShowNextPreBtns
        /// and starts at 0 for a fresh fragment.
        /// </summary>
        private int selectedBookPageNo = 0;
        private TextView tvBookPageNo;

        /// <summary>
        /// Each dialog is kept in a field so that its dismiss handler can reach it. Most handlers
        /// set the field back to null after dismissing, so the next show builds a new dialog.
        /// </summary>
        private AlertDialog loadingPopup;
        private AlertDialog shareAudioPopup;
        private AlertDialog GoToPagePopup;
        private EditText txtGoToPageno;
        private AlertDialog rateUsPopup;
        private AlertDialog installTtsPopup;

        /// <summary>
        /// Replaced wholesale by either grouping method. Each TextGroup carries the spoken text, a
        /// one-based textPartNo, a GUID utterance ID and start/end indexes into the joined text
        /// that HighlightText spans.
        /// </summary>
        private List<TextGroup> listTextGroup = new List<TextGroup>();
        /// <summary>
        /// Parts joined by single spaces and trimmed. Speak builds it, and HighlightText uses it as
        /// the displayed text in word-count mode.
        /// </summary>
        string finalText = string.Empty;
        /// <summary>
        /// The text that was last grouped. Speak compares it with new input to decide between
        /// regrouping and resuming. Clearing it forces the next play to regroup from the first
        /// part.
        /// </summary>
        string lastAddedText = string.Empty;

        List<string> listAudioBookPages = new List<string>();
        /// <summary>
        /// Absolute output path and file name of the latest download. OnSingleSoundPartEnd checks
        /// the file for existence, and the share popup is handed both values.
        /// </summary>
        string downloadFilePath = string.Empty;
        string downloadAudioFileName = string.Empty;

        /// <summary>
        /// Request code that OnActivityResult matches before launching the engine's data installer.
        /// </summary>
        private int NeedLang = 103;
        Color selectedHighlightBgColor = Color.LightSteelBlue;

        /// <summary>
        /// Set true by OnCreateView and OnResume and false by OnPause and OnDestroy. ShowAlert and
        /// ShowInstallTts do nothing while it is false, so dialogs are not opened on a fragment
        /// that is out of view.
        /// </summary>
        private bool isFocusOnHomeFrag = true;
        /// <summary>
        /// Chooses sentence grouping (GroupForHighlightTextDotToDot) over word-count grouping.
        /// fullStopOperator is the character that sentences are split on and re-appended with.
        /// </summary>
        bool isDotToDotChecked = false;
        char fullStopOperator = '.';
        /// <summary>
        /// Request code for the storage permission. OnRequestPermissionsResult handles only this
        /// code and passes every other code to the base class.
        /// </summary>
        int requestStorage = 1;
        RelativeLayout homelayout;

        protected AdView mAdView;
        /// <summary>
        /// Prevents ShowInstallTts from stacking dialogs. HideInstallTtsPopup resets it.
        /// </summary>
        bool isInstallTtsPopupVisible = false;
        /// <summary>
        /// Appended by CheckDefaultEngine on each successful OnInit. Nothing here clears it, so
        /// entries can repeat.
        /// </summary>
        List<string> langAvailable = new List<string>();
        protected InterstitialAd mInterstitialAd;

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
                // The report joins the full exception text, its message, stack trace and source
                // with HTML line breaks, and SendError forwards it only when a network is active.
                string eBody = ex.ToString() + "<br /><br />" + Convert.ToString(ex.Message) + "<br /><br />" + Convert.ToString(ex.StackTrace) + "<br /><br />" + Convert.ToString(ex.Source);
                SendError(eBody);
            }
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            try
            {
                // A MainActivity object created here, not the hosting Activity. It is kept only
                // for its RunOnUiThread in the background-thread callbacks.
                mainActivity = new MainActivity();
                View view = inflater.Inflate(Resource.Layout.Layout1, container, false);

                homelayout = view.FindViewById<RelativeLayout>(Resource.Id.homelayout);

                // Must be assigned before anything below, because MobileAds, SetDotToDot,
                // BindEditTextSettings and the engine constructor all use mainContext.
                mainContext = MainActivity.GetApplicationContext();
                isFocusOnHomeFrag = true;

                string appId = Resources.GetString(Resource.String.app_id);
                MobileAds.Initialize(mainContext, appId);

                mAdView = view.FindViewById<AdView>(Resource.Id.adView);
                AdRequest adRequest = new AdRequest.Builder().Build();
                mAdView.LoadAd(adRequest);

                // The interstitial's ad unit comes from a string resource. Its listener requests
                // the next ad as soon as the current one is closed, so ShowInterstitialAd usually
                // finds one loaded.
                mInterstitialAd = new InterstitialAd(mainContext);
                mInterstitialAd.AdUnitId = GetString(Resource.String.BannerAds);
                mInterstitialAd.AdListener = new AdListener(this);

                togglebtnPlayPause = view.FindViewById<ToggleButton>(Resource.Id.togglebtnPlayPause);
                togglebtnPlayPause.Click += delegate { togglebtnPlayPause_Click(); };

                btnClearText = view.FindViewById<ImageButton>(Resource.Id.btnClearText);
                btnClearText.Click += delegate { btnClearText_Click(); };
                btnDownload = view.FindViewById<ImageButton>(Resource.Id.btnDownload);
                btnDownload.Click += delegate { btnDownload_Click(); };

                editWhatToSay = view.FindViewById<EditText>(Resource.Id.editWhatToSay);
                // Restores the text that OnPause saved to Common.Utility.EditTextHistory, so the
                // box survives the fragment being recreated.
                editWhatToSay.Text = Common.Utility.EditTextHistory;
                // Runs after editWhatToSay is found, because it sets the font size on that view.
                // It also fixes the word-group size used by GroupForHighlightText.
                this.BindEditTextSettings();

                seekMaintext = view.FindViewById<SeekBar>(Resource.Id.seekMaintext);
                // Seeking starts from the released thumb position only, not while dragging.
                seekMaintext.StopTrackingTouch += new EventHandler<SeekBar.StopTrackingTouchEventArgs>(seekMaintext_StopTrackingTouch);
                seekMaintext.Progress = 0;

                btnPopupMenu = view.FindViewById<ImageButton>(Resource.Id.btnPopupMenu);
                btnPopupMenu.Click += BtnPopupMenu_Click;

                tvBookPageNo = view.FindViewById<TextView>(Resource.Id.tvBookPageNo);

                // Runs before the engine is created, so fullStopOperator, isDotToDotChecked and
                // possibly selectedLoc are set before OnInit applies the language.
                this.SetDotToDot();

                if (Common.Utility.isGoogleTTSWorking)
                {
                    // The third argument selects the engine by package name. Creation is
                    // asynchronous, and OnInit is called back with the result.
                    textToSpeech = new TextToSpeech(mainContext, this, "com.google.android.tts");
                }
                else
                {
                    // When an earlier OnInit marked the engine as not working, no engine is
                    // created here, and the install prompt is shown instead. A later play tap
                    // still tries to create one.
                    this.ShowInstallTts("Install");
                }

                // The saved name maps to one of eight highlight colors. An empty or unknown value,
                // including a first run with nothing saved, falls back to LightSteelBlue.
                string selectedHighlightBgColorString = GetSavedString("HighlightBgColor");

                switch (selectedHighlightBgColorString)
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
                string eBody = ex.ToString() + "<br /><br />" + Convert.ToString(ex.Message) + "<br /><br />" + Convert.ToString(ex.StackTrace) + "<br /><br />" + Convert.ToString(ex.Source);
                SendError(eBody);
            }
            // Reached only when the try block threw, so the fragment gets no view in that case.
            return null;
        }

        protected void RequestNewInterstitial()
        {
            try
            {
                AdRequest adRequest = new AdRequest.Builder().Build();
                // Loads a fresh interstitial. Callers invoke this only when no ad is loaded or
                // after one has closed.
                mInterstitialAd.LoadAd(adRequest);
            }
            catch (Exception ex)
            {
                string eBody = ex.ToString() + "<br /><br />" + Convert.ToString(ex.Message) + "<br /><br />" + Convert.ToString(ex.StackTrace) + "<br /><br />" + Convert.ToString(ex.Source);
                SendError(eBody);
            }
        }

        protected void BeginSecondActivity()
        {

        }

        private void SetDotToDot()
        {
            try
            {
                var prefs = PreferenceManager.GetDefaultSharedPreferences(mainContext);
                // The preference is read first, but the switch below can force dot-to-dot mode on
                // regardless of the saved value.
                isDotToDotChecked = prefs.GetBoolean("cbDotToDot", false);

                string savedLoc = prefs.GetString("selectedLoc", string.Empty);
                // With no saved language, the device's default locale is used both as selectedLoc
                // and as the language name for the switch.
                if (string.IsNullOrWhiteSpace(savedLoc))
                {
                    try
                    {
                        selectedLoc = Locale.Default;
                        if (selectedLoc != null)
                        {
                            savedLoc = selectedLoc.DisplayLanguage;
                        }

                    }
                    catch (Exception)
                    {

                    }
                }

                // "English" keeps '.' as the sentence delimiter and "Hindi" uses the danda '।'.
                // Both turn dot-to-dot mode on, so for these languages text is always split per
                // sentence. Any other language keeps the saved preference and the '.' delimiter.
                switch (savedLoc)
                {
                    case "English":
                        this.fullStopOperator = '.';
                        this.isDotToDotChecked = true;
                        break;
                    case "Hindi":
                        this.fullStopOperator = '।';
                        this.isDotToDotChecked = true;
                        break;
                    default:
                        break;
                }


            }
            catch (Exception ex)
            {
                string eBody = ex.ToString() + "<br /><br />" + Convert.ToString(ex.Message) + "<br /><br />" + Convert.ToString(ex.StackTrace) + "<br /><br />" + Convert.ToString(ex.Source);
                SendError(eBody);
            }
        }

        private void ShowAlert(string alertTitle, string alertMsg)
        {
            AndroidX.AppCompat.App.AlertDialog.Builder alert;
            try
            {
                // Nothing is shown while the fragment is paused or destroyed. This method also
                // serves as the fallback when the custom install dialog in ShowInstallTts fails.
                if (isFocusOnHomeFrag)
                {
                    alert = new AndroidX.AppCompat.App.AlertDialog.Builder(Activity);
                    alert.SetTitle(alertTitle);
                    alert.SetMessage(alertMsg);
                    alert.SetNegativeButton("Ok", (senderAlert, args) =>
                    {
                        alert.Dispose();
                    });
                    // The positive button leads to btnGoToPlayStore_Click, which closes the app's
                    // task before opening the store.
                    alert.SetPositiveButton("Install", (senderAlert, args) =>
                    {
                        this.btnGoToPlayStore_Click();
                        alert.Dispose();
                    });

                    Dialog dialog = alert.Create();
                    dialog.Show();
                }
            }
            catch (Exception ex)
            {
                string eBody = ex.ToString() + "<br /><br />" + Convert.ToString(ex.Message) + "<br /><br />" + Convert.ToString(ex.StackTrace) + "<br /><br />" + Convert.ToString(ex.Source);
                SendError(eBody);
            }
        }

        private void ShowInstallTts(string reqFrom)
        {
            // Records the last step reached, so an error report shows how far building the dialog
            // got before the exception.
            int line = 0;
            try
            {
                // The visibility flag blocks a second dialog while one is already up. OnInit,
                // OnResume, Speak and CheckDefaultEngine can all call this method repeatedly.
                if (isFocusOnHomeFrag && !isInstallTtsPopupVisible)
                {
                    // Discards any previous dialog object first, so the null check below normally
                    // leads to a new dialog bound to the current Activity.
                    this.HideInstallTtsPopup();

                    line = 1;
                    LayoutInflater layoutInflater = (LayoutInflater)mainContext.GetSystemService(Context.LayoutInflaterService);
                    View popupView = layoutInflater.Inflate(Resource.Layout.PopupInstallTts, null);
                    line = 2;

                    Button btnOkTts = popupView.FindViewById<Button>(Resource.Id.btnOkPopup);
                    btnOkTts.Click += delegate { btnGoToPlayStore_Click(); };
                    line = 3;

                    Button btnCancelTts = popupView.FindViewById<Button>(Resource.Id.btnCancelPopup);
                    btnCancelTts.Click += delegate { btnCancelTtsPopup_Click(); };
                    btnCancelTts.Text = "Cancel";
                    line = 4;

                    if (installTtsPopup == null)
                    {
                        line = 5;
                        if (Activity != null)
                        {
                            line = 6;
                            installTtsPopup = new AlertDialog.Builder(Activity).Create();
                        }
                    }

                    line = 7;
                    TextView tvTtsPopupTitle = popupView.FindViewById<TextView>(Resource.Id.tvTtsPopupTitle);
                    TextView popupMsg = popupView.FindViewById<TextView>(Resource.Id.tvPopupMsg);

                    line = 8;

                    line = 9;
                    installTtsPopup.SetView(popupView);

                    line = 10;
                    // Not cancelable, so only the two buttons close it: one opens the store, and
                    // the other calls HideInstallTtsPopup.
                    installTtsPopup.SetCancelable(false);

                    line = 11;
                    installTtsPopup.Show();
                    isInstallTtsPopupVisible = true;

                    line = 12;
                }
            }
            catch (Exception ex)
            {
                // If the custom dialog cannot be built, a plain alert with manual setup steps is
                // shown instead, and it also offers the store.
                this.ShowAlert("Follow Steps", "Keep internet on or\n\nGoogle Text To Speech Engine (App) is required to convert text into speech.\n\nAlso it has more languages, more voices and best quality.\n\nInstall it from Play Store. Then Go to Phone Settings &gt; Additional Settings or General Management &gt; Language and Input &gt; Text to Speech &gt; Set Google Text to Speech as default &gt; Restart the app\n\n(For more help go to App Settings -&gt; Help -&gt; App Installation Guide)");

                string eBody = "lineNo: " + line + "<br /><br />" + ex.ToString() + "<br /><br />" + Convert.ToString(ex.Message) + "<br /><br />" + Convert.ToString(ex.StackTrace) + "<br /><br />" + Convert.ToString(ex.Source);
                SendError(eBody);
            }
        }

        private void HideInstallTtsPopup()
        {
            try
            {
                if (installTtsPopup != null)
                {
                    // The flag is reset before hiding, so a failing Hide or Dismiss still lets
                    // ShowInstallTts open a new dialog later. The field is nulled so the next show
                    // builds a fresh dialog.
                    isInstallTtsPopupVisible = false;
                    installTtsPopup.Hide();
                    installTtsPopup.Dismiss();
                    installTtsPopup = null;
                }

            }
            catch (Exception ex)
            {
                string eBody = ex.ToString() + "<br /><br />" + Convert.ToString(ex.Message) + "<br /><br />" + Convert.ToString(ex.StackTrace) + "<br /><br />" + Convert.ToString(ex.Source);
                SendError(eBody);
            }
        }

        private void btnCancelTtsPopup_Click()
        {
            try
            {
                this.HideInstallTtsPopup();
            }
            catch (Exception ex)
            {
                string eBody = ex.ToString() + "<br /><br />" + Convert.ToString(ex.Message) + "<br /><br />" + Convert.ToString(ex.StackTrace) + "<br /><br />" + Convert.ToString(ex.Source);
                SendError(eBody);
            }
        }

        private void btnGoToPlayStore_Click()
        {
            try
            {
                // FinishAffinity closes this activity and any activities below it in the same task
                // before the store page is opened with a view intent.
                Activity.FinishAffinity();
                var uri = Android.Net.Uri.Parse("https://play.google.com/store/apps/details?id=com.google.android.tts");
                var intent = new Intent(Intent.ActionView, uri);
                StartActivity(intent);
            }
            catch (Exception ex)
            {
                string eBody = ex.ToString() + "<br /><br />" + Convert.ToString(ex.Message) + "<br /><br />" + Convert.ToString(ex.StackTrace) + "<br /><br />" + Convert.ToString(ex.Source);
                SendError(eBody);
            }
        }

        private void ShowRateUs()
        {
            try
            {
                var prefs = PreferenceManager.GetDefaultSharedPreferences(mainContext);
                // Once the user ticks the "done rating" box, the prompt is never shown again.
                bool isDoneRating = prefs.GetBoolean("cbDoneRating", false);
                if (!isDoneRating)
                {
                    int ClickCountShowRateUs = this.GetIntValues("ClickCountShowRateUs");
                    int DoNotShowRateUs = this.GetIntValues("DoNotShowRateUs");


                    // Each call below 35 increments the counter. The call that finds 35 resets it
                    // to 0 and shows the prompt. Starting from 0, calls 1 to 35 raise it to 35 and
                    // call 36 shows it, so the prompt appears on every 36th play.
                    if (ClickCountShowRateUs >= 35)
                    {
                        this.SaveIntValues("ClickCountShowRateUs", 0);
                        LayoutInflater layoutInflater = (LayoutInflater)mainContext.GetSystemService(Context.LayoutInflaterService);
                        View popupViewRate = layoutInflater.Inflate(Resource.Layout.PopupRateUs, null);

                        Button btnOkRate = popupViewRate.FindViewById<Button>(Resource.Id.btnOkPopupRate);
                        btnOkRate.Click += delegate { btnRate_Click(); };

                        Button btnCancelRate = popupViewRate.FindViewById<Button>(Resource.Id.btnCancelPopup);
                        btnCancelRate.Click += delegate { btnCancelRatePopup_Click(); };

                        CheckBox cbDoneRating = popupViewRate.FindViewById<CheckBox>(Resource.Id.cbDoneRating);
                        cbDoneRating.Click += delegate { cbDoneRating_click(cbDoneRating); };

                        // DoNotShowRateUs is saved as 1 only after the first prompt, so the
                        // opt-out checkbox is hidden the first time and shown on later prompts.
                        if (DoNotShowRateUs > 0)
                        {
                            cbDoneRating.Visibility = ViewStates.Visible;
                        }
                        else
                        {
                            cbDoneRating.Visibility = ViewStates.Invisible;
                        }

                        if (Activity != null)
                        {
                            rateUsPopup = new AlertDialog.Builder(Activity).Create();
                        }

                        rateUsPopup.SetView(popupViewRate);
                        rateUsPopup.SetCanceledOnTouchOutside(false);
                        rateUsPopup.Show();
                        this.SaveIntValues("DoNotShowRateUs", 1);

                    }
                    else
                    {
                        ClickCountShowRateUs = ClickCountShowRateUs + 1;
                        this.SaveIntValues("ClickCountShowRateUs", ClickCountShowRateUs);
                    }
                }


            }
            catch (Exception ex)
            {
                string eBody = ex.ToString() + "<br /><br />" + Convert.ToString(ex.Message) + "<br /><br />" + Convert.ToString(ex.StackTrace) + "<br /><br />" + Convert.ToString(ex.Source);
                SendError(eBody);
            }
        }

        private void cbDoneRating_click(CheckBox cbDoneRating)
        {
            try
            {
                var prefs = PreferenceManager.GetDefaultSharedPreferences(mainContext);
                var prefEditor = prefs.Edit();
                // Stores the checkbox state as it is, so unticking it re-enables the prompt.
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
                string eBody = ex.ToString() + "<br /><br />" + Convert.ToString(ex.Message) + "<br /><br />" + Convert.ToString(ex.StackTrace) + "<br /><br />" + Convert.ToString(ex.Source);
                SendError(eBody);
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
                string eBody = ex.ToString() + "<br /><br />" + Convert.ToString(ex.Message) + "<br /><br />" + Convert.ToString(ex.StackTrace) + "<br /><br />" + Convert.ToString(ex.Source);
                SendError(eBody);
            }
        }

        private void btnRate_Click()
        {
            try
            {
                // Opens this app's own store listing, then closes the prompt. The click counter is
                // left as it is.
                var uri = Android.Net.Uri.Parse("https://play.google.com/store/apps/details?id=com.TextVoice.TextVoiceG");
                var intent = new Intent(Intent.ActionView, uri);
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
                string eBody = ex.ToString() + "<br /><br />" + Convert.ToString(ex.Message) + "<br /><br />" + Convert.ToString(ex.StackTrace) + "<br /><br />" + Convert.ToString(ex.Source);
                SendError(eBody);
            }
        }

        private void SaveIntValues(string Key, int value)
        {
            try
            {
                var prefs = PreferenceManager.GetDefaultSharedPreferences(mainContext);
                var prefEditor = prefs.Edit();

                // Apply writes asynchronously, so a value read back at once through GetIntValues
                // still sees the in-memory update from the same preferences object.
                prefEditor.PutInt(Key, value);
                prefEditor.Apply();
            }
            catch (Exception ex)
            {
                string eBody = ex.ToString() + "<br /><br />" + Convert.ToString(ex.Message) + "<br /><br />" + Convert.ToString(ex.StackTrace) + "<br /><br />" + Convert.ToString(ex.Source);
                SendError(eBody);
            }
        }

        private int GetIntValues(string GetKey)
        {
            try
            {
                ISharedPreferences prefs = PreferenceManager.GetDefaultSharedPreferences(mainContext);
                // Missing keys read as 0, and so does any failure. ShowRateUs relies on this for
                // its first run.
                return prefs.GetInt(GetKey, 0);
            }
            catch (Exception ex)
            {
                string eBody = ex.ToString() + "<br /><br />" + Convert.ToString(ex.Message) + "<br /><br />" + Convert.ToString(ex.StackTrace) + "<br /><br />" + Convert.ToString(ex.Source);
                SendError(eBody);
            }
            return 0;
        }

        private void BindEditTextSettings()
        {
            try
            {
                var prefs = PreferenceManager.GetDefaultSharedPreferences(mainContext);
                // Font size defaults to 18 sp. The group size falls back to the current
                // Common.Utility.highLightWordCount when nothing is saved.
                int savedFontSize = prefs.GetInt("FontSize", 18);
                Common.Utility.highLightWordCount = prefs.GetInt("HighlightedWords", Common.Utility.highLightWordCount);

                // Values below 1 are replaced with 22. This keeps GroupForHighlightText from
                // dividing by zero or using a negative group size.
                if (Common.Utility.highLightWordCount < 1)
                {
                    Common.Utility.highLightWordCount = 22;
                }

                editWhatToSay.SetTextSize(ComplexUnitType.Sp, savedFontSize);
            }
            catch (Exception ex)
            {
                string eBody = ex.ToString() + "<br /><br />" + Convert.ToString(ex.Message) + "<br /><br />" + Convert.ToString(ex.StackTrace) + "<br /><br />" + Convert.ToString(ex.Source);
                SendError(eBody);
            }
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
            if (requestCode == requestStorage)
            {
                // A grant does not retry the download. The snackbar asks the user to tap download
                // again.
                if (grantResults.Length == 1 && grantResults[0] == Permission.Granted)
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

        private void RequestPermission()
        {
            try
            {
                string[] requiredPermissions = new string[] { Android.Manifest.Permission.WriteExternalStorage };
                // The indefinite snackbar stays until acted on. Its Grant action raises the system
                // permission request with the requestStorage code.
                Snackbar.Make(homelayout, "Storage permission is needed to download audio. Click Grant > Allow", Snackbar.LengthIndefinite)
                    .SetAction("Grant", delegate { ActivityCompat.RequestPermissions(Activity, requiredPermissions, requestStorage); }).Show();
            }
            catch (Exception ex)
            {
                string eBody = ex.ToString() + "<br /><br />" + Convert.ToString(ex.Message) + "<br /><br />" + Convert.ToString(ex.StackTrace) + "<br /><br />" + Convert.ToString(ex.Source);
                SendError(eBody);
            }
        }

        private void btnDownload_Click_Action()
        {
            try
            {
                // Set before any check, so even a rejected request switches OnSingleSoundPartEnd
                // and HighlightText into download behaviour until the next play resets it.
                isReqFrDownload = true;
                string text = this.editWhatToSay.Text.Trim();
                if (textToSpeech != null && !string.IsNullOrEmpty(text))
                {
                    // The limit is exclusive: text whose length equals downloadcharacterLimit is
                    // refused with the toast below.
                    if (text.Length < Common.Utility.downloadcharacterLimit)
                    {
                        // The saved extension only changes the file name, and it defaults to
                        // "wav". The synthesis call is the same for every extension.
                        var extensionOnWhichConverting = GetSavedString("selectedDownloadExt");

                        if (string.IsNullOrEmpty(extensionOnWhichConverting))
                        {
                            extensionOnWhichConverting = "wav";
                        }

                        var uid = System.Guid.NewGuid();
                        // A new GUID both names the file and serves as the utterance ID, so
                        // repeated downloads never overwrite one another.
                        downloadAudioFileName = "TextVoice" + Convert.ToString(uid) + "." + extensionOnWhichConverting;

                        downloadFilePath = System.IO.Path.Combine(Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryDownloads).ToString(), downloadAudioFileName);

                        // Applies the saved pitch, rate and voice to the engine before synthesis
                        // and records the text in the database on its first use.
                        SetData(text);

                        #region CodeForDownload

                        // Above SDK 20 the Bundle/File overload is used. The loading popup stays
                        // until OnSingleSoundPartEnd sees the file on disk.
                        if (Common.Utility.VERSIONSdkForSpeak > 20)
                        {
                            Bundle _params = null;
                            textToSpeech.SynthesizeToFile(text, _params, new File(downloadFilePath), Convert.ToString(uid));
                            this.ShowLoadingPopup();
                        }
                        else
                        {
                            IDictionary<string, string> myHashRender = new Dictionary<string, string>();
                            // The older overload takes the utterance ID through a string map, and
                            // it reports whether the request was queued.
                            myHashRender.Add(Android.Speech.Tts.TextToSpeech.Engine.KeyParamUtteranceId, Convert.ToString(uid));

                            OperationResult resultSynthesize = textToSpeech.SynthesizeToFile(text, myHashRender, downloadFilePath);

                            if (resultSynthesize == OperationResult.Success)
                            {
                                this.ShowLoadingPopup();
                                // On the older path, the popup is hidden after a fixed wait of 8
                                // seconds for the file, which runs off the UI thread.
                                System.Threading.Tasks.Task.Delay(8000).ContinueWith(t => Activity.RunOnUiThread(() => this.HideLoadingPopup()));
                            }
                            else
                            {
                                Toast.MakeText(mainContext, "Please contact support", ToastLength.Long).Show();
                            }
                        }

                        #endregion

                    }
                    else
                    {
                        Toast.MakeText(mainContext, "Please reduce the words. Download supports " + Common.Utility.downloadcharacterLimit + " characters for single request.", ToastLength.Long).Show();
                    }
                }
                else
                {
                    Toast.MakeText(mainContext, "Please enter text", ToastLength.Long).Show();
                }

            }
            catch (Exception ex)
            {
                string eBody = ex.ToString() + "<br /><br />" + Convert.ToString(ex.Message) + "<br /><br />" + Convert.ToString(ex.StackTrace) + "<br /><br />" + Convert.ToString(ex.Source);
                SendError(eBody);
            }
        }

        private void btnDownload_Click()
        {
            try
            {
                // On SDK 33 and above, the download starts without a storage permission check.
                if ((int)Build.VERSION.SdkInt >= 33)
                {
                    this.btnDownload_Click_Action();
                }
                else if ((int)Build.VERSION.SdkInt >= 23)
                {
                    // On SDK 23 to 32 the write permission must be granted at runtime. Without it,
                    // the user is asked through RequestPermission and nothing is synthesized.
                    if (ContextCompat.CheckSelfPermission(mainContext, Android.Manifest.Permission.WriteExternalStorage) == Android.Content.PM.Permission.Granted)
                    {
                        this.btnDownload_Click_Action();
                    }
                    else
                    {
                        this.RequestPermission();
                    }
                }
                else
                {
                    // Below SDK 23, permissions are granted at install time, so the download
                    // proceeds directly.
                    this.btnDownload_Click_Action();
                }
            }
            catch (Exception ex)
            {
                string eBody = ex.ToString() + "<br /><br />" + Convert.ToString(ex.Message) + "<br /><br />" + Convert.ToString(ex.StackTrace) + "<br /><br />" + Convert.ToString(ex.Source);
                SendError(eBody);
            }
        }

        private void ShowShareAudioPopup(string AudioFilePath, string fileName)
        {
            try
            {
                LayoutInflater layoutInflater = (LayoutInflater)mainContext.GetSystemService(Context.LayoutInflaterService);
                View popupView = layoutInflater.Inflate(Resource.Layout.PopupGoToShareAudio, null);

                Button btnThumbUp = popupView.FindViewById<Button>(Resource.Id.btnOkPopup);
                btnThumbUp.Click += delegate { btnGoToShareAudio_Click(AudioFilePath); };

                Button btnCancel = popupView.FindViewById<Button>(Resource.Id.btnCancelPopup);
                btnCancel.Click += delegate { btnCancelPopup_Click(); };

                TextView popupMsg = popupView.FindViewById<TextView>(Resource.Id.tvPopupMsg);
                popupMsg.Text = "Check your Download folder or\n\nPath: " + AudioFilePath;

                // A dialog left over from an earlier show is reused, and only its view is
                // replaced.
                if (shareAudioPopup == null && Activity != null)
                {
                    shareAudioPopup = new AlertDialog.Builder(Activity).Create();
                }
                shareAudioPopup.SetView(popupView);
                shareAudioPopup.SetCanceledOnTouchOutside(false);
                shareAudioPopup.Show();

            }
            catch (Exception ex)
            {
                string eBody = ex.ToString() + "<br /><br />" + Convert.ToString(ex.Message) + "<br /><br />" + Convert.ToString(ex.StackTrace) + "<br /><br />" + Convert.ToString(ex.Source);
                SendError(eBody);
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
                string eBody = ex.ToString() + "<br /><br />" + Convert.ToString(ex.Message) + "<br /><br />" + Convert.ToString(ex.StackTrace) + "<br /><br />" + Convert.ToString(ex.Source);
                SendError(eBody);
            }
        }

        private void btnGoToShareAudio_Click(string AudioFilePath)
        {
            try
            {
                if (!string.IsNullOrEmpty(AudioFilePath))
                {
                    Intent share = new Intent();
                    share.SetAction(Intent.ActionSend);

                    Android.Net.Uri uri = Android.Net.Uri.Parse("file://" + AudioFilePath);
                    share.SetType("audio/wav");
                    share.PutExtra(Intent.ExtraStream, (IParcelable)uri);
                    share.SetFlags(ActivityFlags.GrantReadUriPermission);

                    share.AddFlags(ActivityFlags.ClearTop);
                    share.AddFlags(ActivityFlags.NewTask);

                    StartActivity(Intent.CreateChooser(share, "Share using..."));

                    // The share popup is closed only after the chooser has been started.
                    this.btnCancelPopup_Click();
                }
            }
            catch (Exception ex)
            {
                string eBody = ex.ToString() + "<br /><br />" + Convert.ToString(ex.Message) + "<br /><br />" + Convert.ToString(ex.StackTrace) + "<br /><br />" + Convert.ToString(ex.Source);
                SendError(eBody);
            }
        }

        private void BtnPopupMenu_Click(object sender, EventArgs e)
        {
            try
            {
                PopupMenu popupMenu = new PopupMenu(mainContext, btnPopupMenu);
                popupMenu.Inflate(Resource.Menu.menu);
                // The menu is visible only in book mode, which OnInit switches on. Each item maps
                // to one page-navigation or screen action, and the two remaining ids do nothing.
                popupMenu.MenuItemClick += (s1, arg1) =>
                {
                    switch (arg1.Item.ItemId)
                    {
                        case Resource.Id.NextPage:
                            this.btnNxtPageBook_Click();
                            break;
                        case Resource.Id.PreviousPage:
                            this.btnPrevPageBook_Click();
                            break;
                        case Resource.Id.imgGoToPage:
                            this.ShowGoToPage();
                            break;
                        case Resource.Id.imgHome:
                            this.btnHome_Click();
                            break;
                        case Resource.Id.addNewPDF:
                            this.btnAddNewPDF_Click();
                            break;
                        case Resource.Id.action_namespage:
                        case Resource.Id.podcasts:
                            break;
                        default:
                            break;
                    }
                };
                popupMenu.DismissEvent += (s2, arg2) =>
                {
                };
                popupMenu.Show();
            }
            catch (Exception ex)
            {
                string eBody = ex.ToString() + "<br /><br />" + Convert.ToString(ex.Message) + "<br /><br />" + Convert.ToString(ex.StackTrace) + "<br /><br />" + Convert.ToString(ex.Source);
                SendError(eBody);
            }
        }

        private void btnAddNewPDF_Click()
        {
            try
            {
                Intent newpdf = new Intent(mainContext, typeof(AudioBooksListActivity));
                StartActivity(newpdf);
            }
            catch (Exception ex)
            {
                string eBody = ex.ToString() + "<br /><br />" + Convert.ToString(ex.Message) + "<br /><br />" + Convert.ToString(ex.StackTrace) + "<br /><br />" + Convert.ToString(ex.Source);
                SendError(eBody);
            }
        }

        private void btnHome_Click()
        {
            try
            {
                // Clearing first stops speech and resets the replay flags before MainActivity is
                // started again. It also counts as one click toward the interstitial.
                this.btnClearText_Click();
                Intent intent = new Intent(mainContext, typeof(MainActivity));
                StartActivity(intent);
            }
            catch (Exception ex)
            {
                string eBody = ex.ToString() + "<br /><br />" + Convert.ToString(ex.Message) + "<br /><br />" + Convert.ToString(ex.StackTrace) + "<br /><br />" + Convert.ToString(ex.Source);
                SendError(eBody);
            }
        }

        private void ShowLoadingPopup()
        {
            try
            {
                // Uses the Activity's inflater rather than mainContext, so the call fails if the
                // fragment is detached. The catch then reports it.
                LayoutInflater layoutInflater = (LayoutInflater)this.Activity.GetSystemService(Context.LayoutInflaterService);
                View popupView = layoutInflater.Inflate(Resource.Layout.PopupLoading, null);

                if (Activity != null)
                {
                    // Every call creates a new dialog and overwrites the field, so
                    // HideLoadingPopup can only close the latest one.
                    loadingPopup = new AlertDialog.Builder(Activity).Create();
                }

                loadingPopup.SetView(popupView);
                loadingPopup.SetCanceledOnTouchOutside(false);
                loadingPopup.Show();

            }
            catch (Exception ex)
            {
                string eBody = ex.ToString() + "<br /><br />" + Convert.ToString(ex.Message) + "<br /><br />" + Convert.ToString(ex.StackTrace) + "<br /><br />" + Convert.ToString(ex.Source);
                SendError(eBody);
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
                string eBody = ex.ToString() + "<br /><br />" + Convert.ToString(ex.Message) + "<br /><br />" + Convert.ToString(ex.StackTrace) + "<br /><br />" + Convert.ToString(ex.Source);
                SendError(eBody);
            }
        }

        private void CreatePlayList(int _PartId)
        {
            try
            {
                // Does nothing when there are no parts, for example before any text has been
                // grouped.
                if (listTextGroup != null && listTextGroup.Count > 0)
                {
                    // A start index past the end wraps to the first part and resets the seek bar.
                    // With 5 parts, a start of 5 replays parts 0 to 4, while a start of 3 plays
                    // parts 3 and 4.
                    if (_PartId >= listTextGroup.Count)
                    {
                        _PartId = 0;
                        this.seekMaintext.Progress = 0;
                    }

                    if (Common.Utility.VERSIONSdkForSpeak > 20)
                    {
                        // The first part is spoken with Flush, which drops anything queued or
                        // playing. The rest are appended with Add, so the engine plays them in
                        // order without further calls.
                        textToSpeech.Speak(listTextGroup[_PartId].textPart, QueueMode.Flush, null, listTextGroup[_PartId].utterenceId);
                        _PartId++;

                        for (int i = _PartId; i < listTextGroup.Count; i++)
                        {
                            textToSpeech.Speak(listTextGroup[i].textPart, QueueMode.Add, null, listTextGroup[i].utterenceId);
                        }
                    }
                    else
                    {
                        // On SDK 20 and below the overload takes no utterance ID, so progress
                        // callbacks carry no part IDs on that path.
                        textToSpeech.Speak(listTextGroup[_PartId].textPart, QueueMode.Flush, null);
                        _PartId++;

                        for (int i = _PartId; i < listTextGroup.Count; i++)
                        {
                            textToSpeech.Speak(listTextGroup[i].textPart, QueueMode.Add, null);
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                string eBody = ex.ToString() + "<br /><br />" + Convert.ToString(ex.Message) + "<br /><br />" + Convert.ToString(ex.StackTrace) + "<br /><br />" + Convert.ToString(ex.Source);
                SendError(eBody);
            }
        }

        private void seekMaintext_StopTrackingTouch(object sender, SeekBar.StopTrackingTouchEventArgs e)
        {
            try
            {
                SeekBar seekMaintext = sender as SeekBar;
                // The thumb position is used directly as a part index, because Speak sets Max to
                // the part count. The parts already built are reused, not regrouped.
                int progressStarted = seekMaintext.Progress;
                this.togglebtnPlayPause.Checked = true;
                this.CreatePlayList(progressStarted);
            }
            catch (Exception ex)
            {
                string eBody = ex.ToString() + "<br /><br />" + Convert.ToString(ex.Message) + "<br /><br />" + Convert.ToString(ex.StackTrace) + "<br /><br />" + Convert.ToString(ex.Source);
                SendError(eBody);
            }
        }

        private void StopTTS()
        {
            try
            {
                // The seek bar is reset before stopping and the toggle unchecked after, so the
                // views show a stopped state even if Stop throws.
                this.seekMaintext.Progress = 0;
                if (textToSpeech != null)
                {
                    textToSpeech.Stop();
                }
                this.togglebtnPlayPause.Checked = false;
            }
            catch (Exception ex)
            {
                string eBody = ex.ToString() + "<br /><br />" + Convert.ToString(ex.Message) + "<br /><br />" + Convert.ToString(ex.StackTrace) + "<br /><br />" + Convert.ToString(ex.Source);
                SendError(eBody);
            }
        }

        private void btnClearText_Click()
        {
            try
            {
                // Each clear counts as one click toward the interstitial ad.
                this.ShowInterstitialAd();
                partId = 0;
                isReqFrOldConversion = false;
                isReqFrBooks = false;
                this.editWhatToSay.Text = string.Empty;
                // Emptying lastAddedText makes the next Speak regroup even if the same text is
                // typed again.
                this.lastAddedText = "";
                this.StopTTS();
            }
            catch (Exception ex)
            {
                string eBody = ex.ToString() + "<br /><br />" + Convert.ToString(ex.Message) + "<br /><br />" + Convert.ToString(ex.StackTrace) + "<br /><br />" + Convert.ToString(ex.Source);
                SendError(eBody);
            }
        }

        private string GetSavedString(string GetKey)
        {
            try
            {
                ISharedPreferences prefs = PreferenceManager.GetDefaultSharedPreferences(mainContext);
                return prefs.GetString(GetKey, string.Empty);
            }
            catch (Exception ex)
            {
                string eBody = ex.ToString() + "<br /><br />" + Convert.ToString(ex.Message) + "<br /><br />" + Convert.ToString(ex.StackTrace) + "<br /><br />" + Convert.ToString(ex.Source);
                SendError(eBody);
            }
            return string.Empty;
        }

        private void SetData(string text)
        {
            try
            {
                string savedVoiceLocale = "";
                float selectedPitch = 0;
                float selectedSpeed = 0;

                var prefs = PreferenceManager.GetDefaultSharedPreferences(mainContext);
                // The saved value is compared with voice Names, not locale tags. It is also
                // published to Common.Utility.UserSavedVoiceLocale below, even when no voice
                // matches.
                savedVoiceLocale = prefs.GetString("actualVoiceLocaleName", string.Empty);
                selectedPitch = prefs.GetFloat("PitchVal", 1);
                selectedSpeed = prefs.GetFloat("SpeedVal", 1);


                if (string.IsNullOrEmpty(savedVoiceLocale))
                {
                    selectedLoc = Locale.Default;
                }
                else
                {
                    try
                    {
                        // A voice can be looked up only above SDK 20 and only when the engine
                        // lists voices. Every other path, including a thrown exception, falls back
                        // to the default locale.
                        if (Common.Utility.VERSIONSdkForSpeak > 20)
                        {
                            var voices = textToSpeech.Voices;
                            if (voices != null && voices.Count > 0)
                            {
                                var matchingVoice = voices.FirstOrDefault(t => t.Name == savedVoiceLocale);

                                if (matchingVoice != null)
                                {
                                    this.selectedLoc = matchingVoice.Locale;
                                    this.selectedVoice = matchingVoice;
                                }
                                else
                                {
                                    selectedLoc = Locale.Default;
                                }
                            }
                            else
                            {
                                selectedLoc = Locale.Default;
                            }
                        }
                        else
                        {
                            selectedLoc = Locale.Default;
                        }
                    }
                    catch
                    {
                        selectedLoc = Locale.Default;
                    }

                }

                Common.Utility.UserSavedVoiceLocale = savedVoiceLocale;

                // A stored 0 would make speech silent or stalled, so both pitch and rate fall back
                // to 1, the engine's normal value.
                if (selectedPitch == 0)
                {
                    selectedPitch = 1;
                }

                if (selectedSpeed == 0)
                {
                    selectedSpeed = 1;
                }

                textToSpeech.SetPitch(selectedPitch);
                textToSpeech.SetSpeechRate(selectedSpeed);

                // Inserts one row per new text typed by the user. Replays of stored conversions
                // and book pages are skipped, and the audio name and path are left empty.
                if (!isInsertedIntoDb && !isReqFrOldConversion && !isReqFrBooks)
                {
                    TbConversions conversions = new TbConversions();
                    conversions.text = text;
                    conversions.textCharCount = text.Length;
                    conversions.audioFileName = "";
                    conversions.audioFilePath = "";
                    conversions.selectedVoiceLocale = savedVoiceLocale;
                    conversions.pitchVal = selectedPitch;
                    conversions.speedVal = selectedSpeed;

                    DbOperations.InsertInToDb(conversions);
                    isInsertedIntoDb = true;
                }


            }
            catch (Exception ex)
            {
                string eBody = ex.ToString() + "<br /><br />" + Convert.ToString(ex.Message) + "<br /><br />" + Convert.ToString(ex.StackTrace) + "<br /><br />" + Convert.ToString(ex.Source);
                SendError(eBody);
            }
        }

        protected void ShowInterstitialAd()
        {
            try
            {
                // The counter climbs on every call and persists across fragments in
                // Common.Utility. With a limit of 3, calls 1 and 2 do nothing and call 3 shows a
                // loaded ad. If no ad is loaded, the counter keeps rising, so the next call with a
                // loaded ad shows it.
                Common.Utility.showAdClickCountHome = Common.Utility.showAdClickCountHome + 1;

                if (mInterstitialAd != null && mInterstitialAd.IsLoaded && Common.Utility.showAdClickCountHome >= Common.Utility.showAdClickLimitHome)
                {
                    mInterstitialAd.Show();
                    Common.Utility.showAdClickCountHome = 0;
                }
                // Loads a replacement whenever none is ready, including right after Show, so the
                // next threshold can be met.
                if (mInterstitialAd != null && !mInterstitialAd.IsLoaded)
                {
                    this.RequestNewInterstitial();
                }
            }
            catch (Exception ex)
            {
                string eBody = ex.ToString() + "<br /><br />" + Convert.ToString(ex.Message) + "<br /><br />" + Convert.ToString(ex.StackTrace) + "<br /><br />" + Convert.ToString(ex.Source);
                SendError(eBody);
            }
        }

        private void togglebtnPlayPause_Click()
        {
            try
            {
                // Asterisks become spaces before the text is compared, grouped or spoken.
                string text = this.editWhatToSay.Text.Trim().Replace("*", " ");
                isReqFrDownload = false;
                if (!string.IsNullOrEmpty(text))
                {
                    if (this.textToSpeech == null)
                    {
                        // A newly created engine initializes asynchronously. OnInit will then run
                        // the pending replay or book start.
                        this.textToSpeech = new TextToSpeech(mainContext, this, "com.google.android.tts");
                    }

                    // The toggle acts as play/pause. Tapping while speaking stops the engine, and
                    // the next tap calls Speak with unchanged text, which resumes after the last
                    // finished part.
                    if (!this.textToSpeech.IsSpeaking)
                    {
                        this.Speak(text);
                        // Only starting playback counts toward the rate prompt. Stopping counts
                        // toward the interstitial instead.
                        this.ShowRateUs();
                    }
                    else
                    {
                        this.textToSpeech.Stop();
                        this.ShowInterstitialAd();
                    }
                }
                else
                {
                    Toast.MakeText(mainContext, "Please enter text", ToastLength.Long).Show();
                    this.togglebtnPlayPause.Checked = false;
                }
            }
            catch (Exception ex)
            {
                string eBody = ex.ToString() + "<br /><br />" + Convert.ToString(ex.Message) + "<br /><br />" + Convert.ToString(ex.StackTrace) + "<br /><br />" + Convert.ToString(ex.Source);
                SendError(eBody);
            }
        }

        private void PlayOldConversion()
        {
            try
            {
                if (!string.IsNullOrEmpty(Common.Utility.oldConversionText))
                {
                    // The flag stops SetData from inserting the replayed text again. Clearing the
                    // shared text afterwards makes each stored conversion play only once.
                    isReqFrOldConversion = true;
                    this.CommonPlay(Common.Utility.oldConversionText);
                    Common.Utility.oldConversionText = "";
                }
            }
            catch (Exception ex)
            {
                string eBody = ex.ToString() + "<br /><br />" + Convert.ToString(ex.Message) + "<br /><br />" + Convert.ToString(ex.StackTrace) + "<br /><br />" + Convert.ToString(ex.Source);
                SendError(eBody);
            }
        }

        private void CommonPlay(string textToPlay)
        {
            try
            {
                isReqFrDownload = false;

                // Stopping first matters: togglebtnPlayPause_Click stops rather than plays when
                // the engine is speaking, so without this step the new text would not start.
                if (textToSpeech.IsSpeaking)
                {
                    textToSpeech.Stop();
                }
                editWhatToSay.Text = textToPlay;
                this.togglebtnPlayPause_Click();
                // Forces the toggle to its playing state, because this path does not come from a
                // real toggle tap.
                togglebtnPlayPause.Checked = true;

            }
            catch (Exception ex)
            {
                string eBody = ex.ToString() + "<br /><br />" + Convert.ToString("textToPlay<br /><br /> " + textToPlay + " <br /><br /> " + ex.Message) + "<br /><br />" + Convert.ToString(ex.StackTrace) + "<br /><br />" + Convert.ToString(ex.Source);
                SendError(eBody);
            }
        }

        private void HideShowNextPreBtns(int selectedItemPos)
        {
            try
            {
                // Only updates the label. Index 0 of a 12-page book shows "Page 1/12".
                this.tvBookPageNo.Text = "Page " + (selectedItemPos + 1) + "/" + listAudioBookPages.Count;
            }
            catch (Exception ex)
            {
                string eBody = ex.ToString() + "<br /><br />" + Convert.ToString(ex.Message) + "<br /><br />" + Convert.ToString(ex.StackTrace) + "<br /><br />" + Convert.ToString(ex.Source);
                SendError(eBody);
            }
        }

        private void ShowGoToPage()
        {
            try
            {
                LayoutInflater layoutInflater = (LayoutInflater)mainContext.GetSystemService(Context.LayoutInflaterService);
                View popupView = layoutInflater.Inflate(Resource.Layout.PopupGoToPage, null);

                Button btnOkPopup = popupView.FindViewById<Button>(Resource.Id.btnOkPopup);
                btnOkPopup.Click += BtnGoToPage_Click;


                txtGoToPageno = popupView.FindViewById<EditText>(Resource.Id.txtGoToPageno);


                // An existing dialog is reused, and a new view with its own OK handler replaces
                // the old content.
                if (GoToPagePopup == null && Activity != null)
                {
                    GoToPagePopup = new AlertDialog.Builder(Activity).Create();
                }

                GoToPagePopup.SetView(popupView);
                GoToPagePopup.SetCanceledOnTouchOutside(false);
                GoToPagePopup.Show();

            }
            catch (Exception ex)
            {
                string eBody = ex.ToString() + "<br /><br />" + Convert.ToString(ex.Message) + "<br /><br />" + Convert.ToString(ex.StackTrace) + "<br /><br />" + Convert.ToString(ex.Source);
                SendError(eBody);
            }
        }

        private void BtnGoToPage_Click(object sender, EventArgs e)
        {
            try
            {
                if (!string.IsNullOrEmpty(this.txtGoToPageno.Text))
                {
                    // Input is one-based. "3" in a 10-page book becomes index 2. Non-numeric text
                    // makes Convert.ToInt32 throw, and the catch reports the input and page count,
                    // skipping the dismissal below.
                    int goToPage = Convert.ToInt32(this.txtGoToPageno.Text);
                    if (goToPage > 0 && goToPage <= this.listAudioBookPages.Count)
                    {
                        this.selectedBookPageNo = Convert.ToInt32(goToPage);
                        this.selectedBookPageNo = this.selectedBookPageNo - 1;
                        this.HideShowNextPreBtns(this.selectedBookPageNo);
                        this.CommonPlay(this.listAudioBookPages[this.selectedBookPageNo]);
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
                // The dialog is dismissed after both valid and rejected numbers, so a wrong entry
                // needs the menu again.
                if (GoToPagePopup != null)
                {
                    GoToPagePopup.Hide();
                    GoToPagePopup.Dismiss();
                    GoToPagePopup = null;
                }
            }
            catch (Exception ex)
            {
                string eBody = "txtGoToPageno.Text: " + this.txtGoToPageno.Text + " listAudioBookPages.Count: " + this.listAudioBookPages.Count.ToString() + "<br /><br />" + ex.ToString() + "<br /><br />" + Convert.ToString(ex.Message) + "<br /><br />" + Convert.ToString(ex.StackTrace) + "<br /><br />" + Convert.ToString(ex.Source);
                SendError(eBody);
            }
        }

        private void btnPrevPageBook_Click()
        {
            try
            {
                // On the first page the index stays at 0, and that page is replayed.
                if (this.selectedBookPageNo != 0)
                {
                    this.selectedBookPageNo = this.selectedBookPageNo - 1;
                }
                this.HideShowNextPreBtns(this.selectedBookPageNo);
                this.CommonPlay(this.listAudioBookPages[this.selectedBookPageNo]);
            }
            catch (Exception ex)
            {
                string eBody = ex.ToString() + "<br /><br />" + Convert.ToString(ex.Message) + "<br /><br />" + Convert.ToString(ex.StackTrace) + "<br /><br />" + Convert.ToString(ex.Source);
                SendError(eBody);
            }
        }

        private void btnNxtPageBook_Click()
        {
            try
            {
                // On the last page the index does not move. OnPlayListEnd queues a stop on the UI
                // thread, and the same page is handed to CommonPlay below.
                if (this.selectedBookPageNo != this.listAudioBookPages.Count - 1)
                {
                    this.selectedBookPageNo = this.selectedBookPageNo + 1;
                }
                else
                {
                    this.OnPlayListEnd();
                }
                this.HideShowNextPreBtns(this.selectedBookPageNo);
                this.CommonPlay(this.listAudioBookPages[this.selectedBookPageNo]);
            }
            catch (Exception ex)
            {
                string eBody = ex.ToString() + "<br /><br />" + Convert.ToString(ex.Message) + "<br /><br />" + Convert.ToString(ex.StackTrace) + "<br /><br />" + Convert.ToString(ex.Source);
                SendError(eBody);
            }
        }

        private void PlayBook()
        {

            try
            {
                // Clearing the shared request means the book starts only once, not on every later
                // OnInit.
                Common.Utility.isRequestFromBooks = false;
                this.isReqFrBooks = true;
                PdfBooks bookDetails = (PdfBooks)Common.Utility.bookDetails;
                // Pages come from the shared book object, and playback starts at
                // selectedBookPageNo, which is 0 for a fresh fragment.
                listAudioBookPages = bookDetails.textByPages;

                this.HideShowNextPreBtns(this.selectedBookPageNo);
                this.CommonPlay(this.listAudioBookPages[this.selectedBookPageNo]);

            }
            catch (Exception ex)
            {
                string eBody = ex.ToString() + "<br /><br />" + Convert.ToString(ex.Message) + "<br /><br />" + Convert.ToString(ex.StackTrace) + "<br /><br />" + Convert.ToString(ex.Source);
                SendError(eBody);
            }
        }

        private void CheckDefaultEngine()
        {
            try
            {
                // Asks the engine about every device locale. Several locales can share a display
                // language, so names can be added more than once.
                List<Locale> locale = Locale.GetAvailableLocales().ToList();
                if (locale != null)
                {
                    foreach (var item in locale)
                    {
                        if (textToSpeech != null)
                        {
                            try
                            {
                                // All three availability levels (language only, with country, with
                                // country variant) count as available. Missing or unsupported
                                // results add nothing.
                                switch (textToSpeech.IsLanguageAvailable(item))
                                {
                                    case Android.Speech.Tts.LanguageAvailableResult.Available:
                                        langAvailable.Add(item.DisplayLanguage);
                                        break;
                                    case Android.Speech.Tts.LanguageAvailableResult.CountryAvailable:
                                        langAvailable.Add(item.DisplayLanguage);
                                        break;
                                    case Android.Speech.Tts.LanguageAvailableResult.CountryVarAvailable:
                                        langAvailable.Add(item.DisplayLanguage);
                                        break;
                                }
                            }
                            catch
                            {
                                // The first exception from the engine stops the scan and shows the
                                // install prompt.
                                this.ShowInstallTts("Install");
                                break;
                            }

                        }
                    }
                }
            }
            catch (Exception ex)
            {
                string eBody = ex.ToString() + "<br /><br />" + Convert.ToString(ex.Message) + "<br /><br />" + Convert.ToString(ex.StackTrace) + "<br /><br />" + Convert.ToString(ex.Source);
                SendError(eBody);
            }
        }

        #region MyDecleration

        public void OnInit([GeneratedEnum] OperationResult status)
        {
            try
            {
                // On failure the engine is still given the default locale, and a thrown exception
                // shows the install prompt. The shared flag is set to false so that later
                // OnCreateView calls skip creating the engine and OnResume prompts again.
                if (status == OperationResult.Error)
                {
                    try
                    {
                        textToSpeech.SetLanguage(Locale.Default);
                    }
                    catch (Exception)
                    {

                        ShowInstallTts("Install");
                    }
                    Common.Utility.isGoogleTTSWorking = false;
                }
                else if (status == OperationResult.Success)
                {
                    Common.Utility.isGoogleTTSWorking = true;

                    // Runs only after a successful init, because querying languages needs a ready
                    // engine.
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
                        this.ShowInstallTts("Install");
                    }


                    // The progress listener receives this fragment, and its callbacks drive
                    // highlighting and part completion.
                    textToSpeech.SetOnUtteranceProgressListener(new utteranceProgressListener(this));

                    // A pending stored conversion plays first, if any. A pending book then starts,
                    // and CommonPlay stops whatever was playing.
                    if (!string.IsNullOrEmpty(Common.Utility.oldConversionText))
                    {
                        this.PlayOldConversion();
                    }
                    if (Common.Utility.isRequestFromBooks)
                    {
                        this.PlayBook();

                        // Book mode swaps the clear button for the page menu and shows the page
                        // label. Free-text mode reverses this, and hides the label while keeping
                        // its space.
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
                else
                {
                    Common.Utility.isGoogleTTSWorking = false;
                }
            }
            catch (Exception ex)
            {
                this.ShowInstallTts("Install");
                string eBody = ex.ToString() + "<br /><br />" + Convert.ToString(ex.Message) + "<br /><br />" + Convert.ToString(ex.StackTrace) + "<br /><br />" + Convert.ToString(ex.Source);
                SendError(eBody);
            }
        }

        public override void OnActivityResult(int req, Result res, Intent data)
        {
            try
            {
                if (req == NeedLang)
                {
                    // Starts the engine's own data installer through the INSTALL_TTS_DATA action,
                    // whatever result code came back.
                    Intent settingsIntent = new Intent();
                    settingsIntent.SetAction("android.speech.tts.engine.INSTALL_TTS_DATA");
                    StartActivity(settingsIntent);
                }

            }
            catch (Exception ex)
            {
                string eBody = ex.ToString() + "<br /><br />" + Convert.ToString(ex.Message) + "<br /><br />" + Convert.ToString(ex.StackTrace) + "<br /><br />" + Convert.ToString(ex.Source);
                SendError(eBody);
            }
        }

        private void OnPlayListEnd()
        {
            try
            {
                // A new thread posts StopTTS through mainActivity, so callers on any thread,
                // including engine callbacks, can end playback without touching views directly.
                new System.Threading.Thread(new System.Threading.ThreadStart(() =>
                {
                    this.mainActivity.RunOnUiThread(() =>
                    {
                        this.StopTTS();
                    });
                })).Start();
            }
            catch (Exception ex)
            {
                string eBody = ex.ToString() + "<br /><br />" + Convert.ToString(ex.Message) + "<br /><br />" + Convert.ToString(ex.StackTrace) + "<br /><br />" + Convert.ToString(ex.Source);
                SendError(eBody);
            }
        }

        public void OnSingleSoundPartEnd()
        {
            try
            {
                if (!isReqFrDownload)
                {
                    // Each finished utterance moves the seek bar by one, so it tracks the index of
                    // the next part.
                    this.seekMaintext.Progress = this.seekMaintext.Progress + 1;
                    //when play list ends
                    if (listTextGroup.Count > 0 && listTextGroup[listTextGroup.Count - 1].utterenceId == Common.Utility.ReadCompletedUID)
                    {
                        if (isReqFrBooks)
                        {
                            new System.Threading.Thread(new System.Threading.ThreadStart(() =>
                            {
                                this.mainActivity.RunOnUiThread(() =>
                                {
                                    this.btnNxtPageBook_Click();
                                });
                            })).Start();
                        }
                        else
                        {
                            this.OnPlayListEnd();
                        }
                    }
                }
                else if (isReqFrDownload && System.IO.File.Exists(downloadFilePath))
                {
                    Activity.RunOnUiThread(() =>
                    {
                        this.HideLoadingPopup();
                        this.ShowShareAudioPopup(downloadFilePath, downloadAudioFileName);
                    }
                    );
                }
            }
            catch (Exception ex)
            {
                string eBody = ex.ToString() + "<br /><br />" + Convert.ToString(ex.Message) + "<br /><br />" + Convert.ToString(ex.StackTrace) + "<br /><br />" + Convert.ToString(ex.Source);
                SendError(eBody);
            }
        }

        public void HighlightText(string utteranceId)
        {
            try
            {
                if (isDotToDotChecked)
                {
                    // Highlighting is skipped during a download, before any grouping, and when the
                    // callback carries no ID. An ID not found in the list makes First throw into
                    // the catch.
                    if (!isReqFrDownload && listTextGroup.Count > 0 && !string.IsNullOrEmpty(finalText) && !string.IsNullOrEmpty(utteranceId))
                    {
                        var startIndex = listTextGroup.First(item => item.utterenceId == utteranceId).textStartIndex;
                        // Parts built by GroupForHighlightTextDotToDot end with a trailing space,
                        // so one is subtracted to leave it unhighlighted. The last part has no
                        // suffix and keeps its full end. For "Hi. " at 0 to 4, the span covers 0
                        // to 3.
                        var endIndex = listTextGroup.First(item => item.utterenceId == utteranceId).textEndIndex - 1;

                        if (listTextGroup[listTextGroup.Count - 1].utterenceId == utteranceId)
                        {
                            endIndex = endIndex + 1;
                        }

                        SpannableStringBuilder Span = new SpannableStringBuilder("");

                        // The displayed text is rebuilt by joining parts directly, because each
                        // part already includes its separator. This makes the stored start and end
                        // indexes line up with the text.
                        for (int i = 0; i < listTextGroup.Count; i++)
                        {
                            Span.Append(listTextGroup[i].textPart);
                        }
                        Span.SetSpan(new BackgroundColorSpan(this.selectedHighlightBgColor), startIndex, endIndex, 0);
                        // Building the span happens here, while a background thread posts setting
                        // the text to the UI thread. The box is replaced with the rebuilt text on
                        // every highlight.
                        new System.Threading.Thread(new System.Threading.ThreadStart(delegate
                        {
                            this.mainActivity.RunOnUiThread(() =>
                            {
                                this.editWhatToSay.SetText(Span, TextView.BufferType.Spannable);
                            });

                            // After the first part, the caret moves 50 characters past the
                            // highlight, capped at the text length, to scroll upcoming text into
                            // view. An end of 120 in 400 characters gives 170, and an end of 380
                            // gives 400.
                            if (startIndex != 0)
                            {
                                if ((endIndex + 50) >= Span.ToString().Length)
                                {
                                    endIndex = Span.ToString().Length;
                                }
                                else
                                {
                                    endIndex = endIndex + 50;
                                }

                                this.mainActivity.RunOnUiThread(() =>
                                {
                                    this.editWhatToSay.SetSelection(endIndex);
                                });
                            }
                        })).Start();
                    }
                }
                else
                {
                    if (!isReqFrDownload && listTextGroup.Count > 0 && !string.IsNullOrEmpty(finalText) && !string.IsNullOrEmpty(utteranceId))
                    {
                        var startIndex = listTextGroup.First(item => item.utterenceId == utteranceId).textStartIndex;
                        var endIndex = listTextGroup.First(item => item.utterenceId == utteranceId).textEndIndex;

                        // When the end falls one short of finalText's length, it is moved to the
                        // full length so the last character is included.
                        if (endIndex == finalText.Length - 1)
                        {
                            endIndex = endIndex + 1;
                        }

                        // In word-count mode the span is laid over finalText, whose single-space
                        // joins match the indexes from GroupForHighlightText. The box then shows
                        // the joined parts rather than the typed text.
                        SpannableString Span = new SpannableString(finalText);
                        Span.SetSpan(new BackgroundColorSpan(this.selectedHighlightBgColor), startIndex, endIndex, 0);
                        new System.Threading.Thread(new System.Threading.ThreadStart(delegate
                        {
                            this.mainActivity.RunOnUiThread(() =>
                            {
                                this.editWhatToSay.SetText(Span, TextView.BufferType.Spannable);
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

                                this.mainActivity.RunOnUiThread(() =>
                                {
                                    this.editWhatToSay.SetSelection(endIndex);
                                });
                            }
                        })).Start();
                    }
                }
            }

            catch (Exception ex)
            {
                string eBody = " isDotToDotChecked " + this.isDotToDotChecked + " finalText: " + this.finalText + " --- " + ex.ToString() + "<br /><br />" + Convert.ToString(ex.Message) + "<br /><br />" + Convert.ToString(ex.StackTrace) + "<br /><br />" + Convert.ToString(ex.Source);
                SendError(eBody);
            }
        }

        private List<TextGroup> GroupForHighlightTextDotToDot(string cleanText)
        {
            // The field is reset first, so if the catch fires the caller gets the parts built up
            // to the exception.
            listTextGroup = new List<TextGroup>();

            try
            {
                if (!string.IsNullOrEmpty(cleanText))
                {
                    // Splits on runs of anything other than ASCII letters, digits and dots, and
                    // drops lone dots and blanks. Only tokens that still contain a dot go through
                    // the protection below.
                    var alphaNumssWithDots = System.Text.RegularExpressions.Regex.Split(cleanText, @"[^a-zA-Z0-9\.]+").Where(c => c != "." && c.Trim() != "");
                    foreach (var item in alphaNumssWithDots)
                    {
                        if (item != "" && item != "." && item.Contains("."))
                        {
                            double temp;
                            bool isNum = double.TryParse(item.Trim('.'), out temp);
                            var splitNum = item.Trim('.').Split('.');
                            // A token that parses as a number without its edge dots and has a dot
                            // between digits, such as "3.14" or "3.14." at a sentence end, becomes
                            // "3#&14" (an edge full stop stays). Only the first two pieces are kept,
                            // so a token with more dots loses its later pieces in the replacement.
                            if (isNum && splitNum.Length > 1)
                            {
                                if (splitNum != null && splitNum.Length > 0)
                                {
                                    string numItem = splitNum[0] + "#&" + splitNum[1];
                                    cleanText = cleanText.Replace(item.Trim('.'), numItem);
                                }
                            }
                            else
                            {
                                // Abbreviation case: only single-character pieces are kept, each
                                // followed by "#&" except the final piece. "U.S.A." splits into U,
                                // S, A and an empty piece and becomes "U#&S#&A#&". "end." keeps no
                                // piece, so it is left alone and its dot still ends the sentence.
                                string[] splitAbres = item.Split('.');
                                if (splitAbres != null && splitAbres.Length > 0)
                                {
                                    var strBul = new System.Text.StringBuilder();
                                    for (int i = 0; i < splitAbres.Length; i++)
                                    {
                                        if (!string.IsNullOrEmpty(splitAbres[i]) && splitAbres[i].Length == 1)
                                        {
                                            if (i == splitAbres.Length - 1)
                                            {
                                                strBul.Append(splitAbres[i]);
                                            }
                                            else
                                            {
                                                strBul.Append(splitAbres[i] + "#&");
                                            }
                                        }
                                    }
                                    if (!string.IsNullOrEmpty(Convert.ToString(strBul)))
                                    {
                                        // Replace rewrites every occurrence of the token in the
                                        // text, not just this one.
                                        cleanText = cleanText.Replace(item, Convert.ToString(strBul));
                                    }
                                    if (strBul != null)
                                    {
                                        strBul.Clear();
                                        strBul = null;
                                    }
                                }

                            }
                        }
                    }

                    cleanText = cleanText.Trim();

                    // Dots hidden as "#&" do not split, so only real sentence ends, in
                    // fullStopOperator, divide the text.
                    string[] cleanTextSplit = cleanText.Split(this.fullStopOperator);
                    List<Common.TextGroupProp> allDots = new List<Common.TextGroupProp>();

                    for (int i = 0; i < cleanTextSplit.Length; i++)
                    {
                        // Sentences of 400 or more trimmed characters are cut into word groups by
                        // TextGroupByWordLimit. These are flagged isNoDot, so no full stop is
                        // appended between the pieces.
                        if (!string.IsNullOrEmpty(cleanTextSplit[i]) && cleanTextSplit[i].Trim().Length >= 400)
                        {
                            var splitDataTable = Common.TextGroupByWordLimit.CreateTextGroup(cleanTextSplit[i]);

                            for (int j = 0; j < splitDataTable.Rows.Count; j++)
                            {
                                var addTextProp = new Common.TextGroupProp();
                                addTextProp.text = Convert.ToString(splitDataTable.Rows[j]["Groups"]);
                                addTextProp.isNoDot = true;

                                allDots.Add(addTextProp);
                            }
                        }
                        else
                        {
                            var addTextProp = new Common.TextGroupProp();
                            addTextProp.text = Convert.ToString(cleanTextSplit[i]);
                            addTextProp.isNoDot = false;
                            allDots.Add(addTextProp);
                        }
                    }

                    // With a single piece, meaning no delimiter anywhere, the whole text is one
                    // part from 0 to its length with hidden dots restored. "Hello." still yields
                    // two pieces, "Hello" and an empty one.
                    if (allDots.Count == 1)
                    {
                        var uid = System.Guid.NewGuid();
                        TextGroup addTextPart = new TextGroup();
                        addTextPart.textPartNo = 1;
                        addTextPart.textPart = cleanText.Replace("#&", ".");
                        addTextPart.utterenceId = Convert.ToString(uid);
                        addTextPart.textStartIndex = 0;
                        addTextPart.textEndIndex = addTextPart.textPart.Length;

                        listTextGroup.Add(addTextPart);
                    }
                    else
                    {
                        int textStartIndex = 0;
                        for (int i = 0; i < allDots.Count; i++)
                        {
                            // Blank pieces, such as the empty one after a final delimiter, are
                            // skipped and get no part or index range.
                            if (!string.IsNullOrEmpty(allDots[i].text.Trim()))
                            {
                                string modText = Convert.ToString(allDots[i].text.Trim(' '));

                                var uid = System.Guid.NewGuid();

                                TextGroup addTextPart = new TextGroup();
                                addTextPart.textPartNo = listTextGroup.Count + 1;

                                modText = modText.Replace("#&", ".");

                                // The last piece gets no suffix, flagged pieces get a space, and
                                // other pieces get the delimiter and a space back. "Hi. Bye."
                                // becomes "Hi. " at 0 to 4 and "Bye. " at 4 to 9.
                                if (i == allDots.Count - 1)
                                {
                                    modText = modText.Trim(' ');
                                }
                                else if (allDots[i].isNoDot)
                                {
                                    modText = modText.Trim(' ') + " ";
                                }
                                else
                                {
                                    modText = modText.Trim(' ') + this.fullStopOperator.ToString() + " ";
                                }

                                // When the next piece starts with a newline, the trailing space is
                                // dropped, so the newline follows the full stop directly. Trim('
                                // ') leaves that leading newline inside the next part.
                                if (i < (allDots.Count - 1) && allDots[i + 1].text.StartsWith("\n"))
                                {
                                    modText = modText.TrimEnd(' ');
                                }


                                addTextPart.textPart = modText;
                                addTextPart.utterenceId = Convert.ToString(uid);
                                addTextPart.textStartIndex = textStartIndex;
                                addTextPart.textEndIndex = textStartIndex + modText.Length;

                                // Ranges are contiguous: each part starts where the previous one
                                // ended, and together the parts cover the text that HighlightText
                                // rebuilds.
                                textStartIndex = addTextPart.textEndIndex;

                                listTextGroup.Add(addTextPart);
                            }
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                string eBody = ex.ToString() + "<br /><br />" + Convert.ToString("cleanText<br /><br /> " + cleanText + " <br /><br /> " + ex.Message) + "<br /><br />" + Convert.ToString(ex.StackTrace) + "<br /><br />" + Convert.ToString(ex.Source);
                SendError(eBody);
            }


            return listTextGroup;

        }

        private List<TextGroup> GroupForHighlightText(string cleanText)
        {
            listTextGroup = new List<TextGroup>();

            try
            {
                if (!string.IsNullOrEmpty(cleanText))
                {
                    #region modified

                    // The text is cleaned before grouping, so parts and finalText hold the cleaned
                    // text, not what was typed.
                    cleanText = TextV.CleanText.GetCleanText(cleanText);

                    var GroupText = new StringBuilder();
                    var iCount = 0;

                    // Splitting on single spaces means consecutive spaces produce empty words.
                    // These still count toward the group size and are emitted as bare spaces.
                    string[] splitWords = cleanText.Split(' ');

                    // Fewer words than the group size make a single part. Exactly
                    // highLightWordCount words go to the loop and form one full group.
                    if (splitWords.Length <= (Common.Utility.highLightWordCount - 1))
                    {
                        var uid = System.Guid.NewGuid();
                        TextGroup addTextPart = new TextGroup();
                        addTextPart.textPartNo = 1;
                        addTextPart.textPart = cleanText;
                        addTextPart.utterenceId = Convert.ToString(uid);
                        addTextPart.textStartIndex = 0;
                        addTextPart.textEndIndex = cleanText.Length;

                        listTextGroup.Add(addTextPart);
                    }
                    else
                    {
                        int textStartIndex = 0;
                        // Example with 50 words and a group size of 22: eachPartCount is 2,
                        // eachBulkCount is 44, and lastCount is 6. Words 0 to 43 form two full
                        // groups, and words 44 to 49 form the remainder group.
                        int eachPartCount = splitWords.Length / Common.Utility.highLightWordCount;
                        int eachBulkCount = eachPartCount * Common.Utility.highLightWordCount;
                        int lastCount = splitWords.Length % Common.Utility.highLightWordCount;

                        for (int c = 0; c < splitWords.Length; c++)
                        {
                            GroupText.Append(splitWords[c].Trim(' ') + " ");
                            iCount++;

                            if (iCount == Common.Utility.highLightWordCount)
                            {
                                string textPart = Convert.ToString(GroupText).Trim(' ');
                                var uid = System.Guid.NewGuid();
                                TextGroup addTextPart = new TextGroup();
                                addTextPart.textPartNo = listTextGroup.Count + 1;
                                addTextPart.textPart = textPart;
                                addTextPart.utterenceId = Convert.ToString(uid);
                                addTextPart.textStartIndex = textStartIndex;
                                addTextPart.textEndIndex = textStartIndex + textPart.Length;

                                // At the last word of the text, the +1 for a separating space is
                                // skipped; a remainder group after this one keeps it.
                                if (c == (splitWords.Length - 1))
                                {
                                    textStartIndex = textStartIndex + textPart.Length;
                                }
                                else
                                {
                                    textStartIndex = textStartIndex + textPart.Length + 1;
                                }

                                listTextGroup.Add(addTextPart);

                                GroupText.Clear();
                                iCount = 0;
                            }
                            else if (c >= eachBulkCount && iCount == lastCount)
                            {
                                string textPart = Convert.ToString(GroupText).Trim(' ');
                                var uid = System.Guid.NewGuid();
                                TextGroup addTextPart = new TextGroup();
                                addTextPart.textPartNo = listTextGroup.Count + 1;
                                addTextPart.textPart = textPart.Trim(' ');
                                addTextPart.utterenceId = Convert.ToString(uid);
                                addTextPart.textStartIndex = textStartIndex;
                                addTextPart.textEndIndex = textStartIndex + textPart.Length;

                                if (c == (splitWords.Length - 1))
                                {
                                    textStartIndex = textStartIndex + textPart.Length;
                                }
                                else
                                {
                                    textStartIndex = textStartIndex + textPart.Length + 1;
                                }

                                listTextGroup.Add(addTextPart);

                                GroupText.Clear();
                                iCount = 0;
                            }
                        }
                    }

                    #endregion

                }

            }
            catch (Exception ex)
            {
                string eBody = ex.ToString() + "<br /><br />" + Convert.ToString("cleanText<br /><br /> " + cleanText + " <br /><br /> " + ex.Message) + "<br /><br />" + Convert.ToString(ex.StackTrace) + "<br /><br />" + Convert.ToString(ex.Source);
                SendError(eBody);
            }

            return listTextGroup;

        }

        public void Speak(string text)
        {
            try
            {
                if (!string.IsNullOrEmpty(text))
                {
                    string cleanText = text;

                    // Common.Utility.IsTextOrSettingsChanged decides between regrouping and
                    // resuming. It is given the last grouped text and the new text.
                    if (Common.Utility.IsTextOrSettingsChanged(this.lastAddedText, cleanText))
                    {
                        Common.Utility.showAdClickCount = Common.Utility.showAdClickCount + 1;

                        if (isDotToDotChecked)
                        {
                            listTextGroup = this.GroupForHighlightTextDotToDot(cleanText);
                        }
                        else
                        {
                            listTextGroup = this.GroupForHighlightText(cleanText);

                        }

                        // New text always restarts from the first part, and the seek bar is
                        // rescaled so its Max equals the number of parts.
                        this.partId = 0;

                        seekMaintext.Progress = 0;
                        seekMaintext.Max = listTextGroup.Count;

                        if (textToSpeech == null)
                        {
                            textToSpeech = new TextToSpeech(mainContext, this, "com.google.android.tts");
                        }

                        // Resetting the flag lets SetData insert this new text. Clearing
                        // IsSettingsChanged marks the current settings as applied.
                        isInsertedIntoDb = false;
                        Common.Utility.IsSettingsChanged = false;

                        this.SetData(cleanText);

                        this.lastAddedText = cleanText;

                        try
                        {
                            textToSpeech.SetLanguage(selectedLoc);

                        }
                        catch
                        {
                            this.ShowInstallTts("Install");
                        }

                        // SetVoice runs after SetLanguage, so the saved voice, when one was found,
                        // is the one left in effect.
                        if (selectedVoice != null)
                        {
                            textToSpeech.SetVoice(selectedVoice);
                        }

                        if (listTextGroup.Count > 0)
                        {
                            StringBuilder buildText = new StringBuilder();
                            for (int i = 0; i < listTextGroup.Count; i++)
                            {
                                buildText.Append(listTextGroup[i].textPart + " ");
                            }
                            // Joined with single spaces and trimmed, matching the index arithmetic
                            // of GroupForHighlightText.
                            this.finalText = Convert.ToString(buildText).Trim(' ');
                        }
                    }
                    else if (listTextGroup.Count > 0)
                    {
                        var currnetCompletedText = listTextGroup.FirstOrDefault(t => t.utterenceId == Common.Utility.ReadCompletedUID);
                        // textPartNo is one-based, so used as a zero-based index it points at the
                        // part after the one last finished. Parts 1 to 5 with part 3 finished
                        // resume at index 3, the fourth part. A finished last part or no match
                        // starts over at 0.
                        if (currnetCompletedText != null && currnetCompletedText.textPartNo < listTextGroup.Count)
                        {
                            this.partId = currnetCompletedText.textPartNo;
                        }
                        else
                        {
                            this.partId = 0;
                        }
                    }

                    CreatePlayList(this.partId);
                }

            }
            catch (Exception ex)
            {
                string eBody = ex.ToString() + "<br /><br />" + Convert.ToString("text<br /><br /> " + text + " <br /><br /> " + ex.Message) + "<br /><br />" + Convert.ToString(ex.StackTrace) + "<br /><br />" + Convert.ToString(ex.Source);
                SendError(eBody);
            }
        }

        /// <summary>
        /// lastAddedText is cleared so that a new view never resumes a stale part list. The engine
        /// is shut down, so its service connection is released.
        /// </summary>
        public override void OnDestroy()
        {

            try
            {
                // Cleared first, so that no dialog is opened while the fragment is being torn
                // down.
                this.isFocusOnHomeFrag = false;

                if (mAdView != null)
                {
                    mAdView.Destroy();
                }

                base.OnDestroy();

                if (textToSpeech != null)
                {
                    this.lastAddedText = "";
                    this.StopTTS();
                    textToSpeech.Shutdown();
                }

            }
            catch (Exception ex)
            {
                string eBody = ex.ToString() + "<br /><br />" + Convert.ToString(ex.Message) + "<br /><br />" + Convert.ToString(ex.StackTrace) + "<br /><br />" + Convert.ToString(ex.Source);
                SendError(eBody);
            }
        }

        public override void OnResume()
        {
            try
            {
                base.OnResume();

                // Loads an interstitial if none is ready. The focus flag set below re-enables the
                // dialogs that OnPause disabled.
                if (mInterstitialAd != null && !mInterstitialAd.IsLoaded)
                {
                    this.RequestNewInterstitial();
                }

                if (!Common.Utility.isGoogleTTSWorking)
                {
                    this.ShowInstallTts("Install");
                }


                this.isFocusOnHomeFrag = true;
                if (mAdView != null)
                {
                    mAdView.Resume();
                }

            }
            catch (Exception ex)
            {
                string eBody = ex.ToString() + "<br /><br />" + Convert.ToString(ex.Message) + "<br /><br />" + Convert.ToString(ex.StackTrace) + "<br /><br />" + Convert.ToString(ex.Source);
                SendError(eBody);
            }
        }

        public override void OnPause()
        {
            try
            {
                this.isFocusOnHomeFrag = false;
                if (mAdView != null)
                {
                    mAdView.Pause();
                }

                base.OnPause();

                // Saved so that OnCreateView can restore the text box when the fragment is
                // rebuilt.
                Common.Utility.EditTextHistory = this.editWhatToSay.Text;

                // Speech stops when the fragment leaves view. Clearing lastAddedText makes the
                // next play regroup and start from the first part.
                if (textToSpeech != null && textToSpeech.IsSpeaking)
                {
                    this.lastAddedText = "";
                    this.StopTTS();
                }
            }
            catch (Exception ex)
            {
                string eBody = ex.ToString() + "<br /><br />" + Convert.ToString(ex.Message) + "<br /><br />" + Convert.ToString(ex.StackTrace) + "<br /><br />" + Convert.ToString(ex.Source);
                SendError(eBody);
            }
        }

        private void SendError(string errorBody)
        {
            try
            {
                ConnectivityManager connMgr = (ConnectivityManager)mainContext.GetSystemService(Context.ConnectivityService);
                // A report is sent only while an active network is reported. Every failure here is
                // swallowed, so reporting can never throw out of another catch block.
                if (connMgr != null)
                {
                    NetworkInfo networkInfo = connMgr.ActiveNetworkInfo;
                    if (networkInfo != null)
                    {
                        Common.ReportError.SendError(errorBody);
                    }
                }

            }
            catch (Exception)
            {

            }
        }
        #endregion

        #region AdsSection
        /// <summary>
        /// Listener for the interstitial. Closing an ad immediately requests the next one and then
        /// calls BeginSecondActivity.
        /// </summary>
        private class AdListener : Android.Gms.Ads.AdListener
        {
            HomeFragment that;
            public AdListener(HomeFragment t)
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
        /// Click listener that shows the interstitial when one is loaded and otherwise goes
        /// straight to BeginSecondActivity.
        /// </summary>
        private class OnClickListener : Java.Lang.Object, View.IOnClickListener
        {
            HomeFragment that;
            public OnClickListener(HomeFragment t)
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
    }
}
