/*
 * Loads the saved preferences into the settings controls, fills the voice list once the speech
 * engine reports ready, and writes everything back on Save. OnCreate reads the preferences and
 * starts the engine. OnInit builds listVoices and selects the saved voice, and
 * btnSaveSettings_Click maps the spinner positions back through listVoices and the two fixed
 * arrays. The spinner positions only mean something because each spinner is built from the same
 * array or list that Save indexes. OnDestroy shuts the engine down.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Preferences;
using Android.Speech.Tts;
using Android.Widget;
using TextVoiceG.Common;

namespace TextVoiceG
{
    /// <summary>
    /// Voice, pitch, speed, sentence mode, disabled-person mode, font size, highlighted words,
    /// highlight colour and download format. Save stores them and opens a new home screen; Up
    /// leaves unsaved.
    /// </summary>
    [Activity(Label = "Settings", Theme = "@style/Theme.DesignDemo")]
    public class SettingsActivity : ToolbarActivity, TextToSpeech.IOnInitListener
    {
        // The names HomeFragment knows; the first is its default.
        static readonly string[] highlightColors = { "LightSteelBlue", "LightPink", "Lime", "LightYellow", "LightBlue", "Wheat", "LightGreen", "Yellow" };
        /// <summary>
        /// Spinner positions map to these entries; a saved value is found again with Array.IndexOf.
        /// </summary>
        static readonly string[] downloadExtensions = { "wav", "mp3" };

        /// <summary>
        /// Held until OnDestroy shuts it down; it is only used here to read the voice list.
        /// </summary>
        TextToSpeech textToSpeech;
        /// <summary>
        /// Starts empty, so Save can tell that the engine never reported its voices.
        /// </summary>
        List<Localevoices> listVoices = new List<Localevoices>();
        Spinner spinnerVoice;
        Spinner spinnerHighlightColor;
        Spinner spinnerDownloadExt;
        SeekBar seekPitch;
        SeekBar seekSpeed;
        CheckBox cbDotToDot;
        CheckBox cbDisabledPersonMode;
        EditText txtFontSize;
        EditText txtHighlightedWords;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            try
            {
                base.OnCreate(savedInstanceState);
                SetContentViewWithToolbar(Resource.Layout.activity_settings);

                spinnerVoice = FindViewById<Spinner>(Resource.Id.spinnerVoice);
                spinnerHighlightColor = FindViewById<Spinner>(Resource.Id.spinnerHighlightColor);
                spinnerDownloadExt = FindViewById<Spinner>(Resource.Id.spinnerDownloadExt);
                seekPitch = FindViewById<SeekBar>(Resource.Id.seekPitch);
                seekSpeed = FindViewById<SeekBar>(Resource.Id.seekSpeed);
                cbDotToDot = FindViewById<CheckBox>(Resource.Id.cbDotToDot);
                cbDisabledPersonMode = FindViewById<CheckBox>(Resource.Id.cbDisabledPersonMode);
                txtFontSize = FindViewById<EditText>(Resource.Id.txtFontSize);
                txtHighlightedWords = FindViewById<EditText>(Resource.Id.txtHighlightedWords);
                cbDisabledPersonMode.Click += delegate { cbDisabledPersonMode_Click(); };
                FindViewById<Button>(Resource.Id.btnSaveSettings).Click += delegate { btnSaveSettings_Click(); };

                // Built from the same arrays Save indexes, so a selected position maps straight
                // back to a name.
                spinnerHighlightColor.Adapter = new ArrayAdapter<string>(this, Android.Resource.Layout.SimpleSpinnerItem, highlightColors);
                spinnerDownloadExt.Adapter = new ArrayAdapter<string>(this, Android.Resource.Layout.SimpleSpinnerItem, downloadExtensions);

                // Pitch and speed are kept as floats; the bars step by a tenth, so 10 is normal.
                ISharedPreferences prefs = PreferenceManager.GetDefaultSharedPreferences(this);
                // A stored 1.5 becomes progress 15; Math.Round keeps a float such as 1.4999 from
                // truncating to 14.
                seekPitch.Progress = (int)Math.Round(prefs.GetFloat("PitchVal", 1) * 10);
                seekSpeed.Progress = (int)Math.Round(prefs.GetFloat("SpeedVal", 1) * 10);
                cbDotToDot.Checked = prefs.GetBoolean("cbDotToDot", false);
                cbDisabledPersonMode.Checked = prefs.GetBoolean("cbDisabledPersonMode", false);
                // Defaults of 18 and 22 are used when nothing has been saved yet.
                txtFontSize.Text = Convert.ToString(prefs.GetInt("FontSize", 18));
                txtHighlightedWords.Text = Convert.ToString(prefs.GetInt("HighlightedWords", 22));
                // A saved name missing from the array gives -1 from IndexOf.
                spinnerHighlightColor.SetSelection(Array.IndexOf(highlightColors, prefs.GetString("HighlightBgColor", highlightColors[0])));
                spinnerDownloadExt.SetSelection(Array.IndexOf(downloadExtensions, prefs.GetString("selectedDownloadExt", downloadExtensions[0])));

                // The voices come from the engine, so the list is filled once it is ready.
                textToSpeech = new TextToSpeech(this, this, "com.google.android.tts");
            }
            catch (Exception ex)
            {
                string errorBody = ex.ToString() + "<br /><br />" + Convert.ToString(ex.Message) + "<br /><br />" + Convert.ToString(ex.StackTrace) + "<br /><br />" + Convert.ToString(ex.Source);
                SendError(errorBody);
            }
        }

        /// <summary>
        /// Called by the engine after construction with whether it started; the voices are
        /// available only from here on.
        /// </summary>
        public void OnInit(OperationResult status)
        {
            try
            {
                if (status == OperationResult.Success)
                {
                    // Each voice is labelled with its locale's display name and sorted by it, and
                    // the spinner is filled from this sorted list so positions line up.
                    listVoices = textToSpeech.Voices.Select(v => new Localevoices { _displayNameLanguage = v.Locale.DisplayName, _actualName = v.Name, _voice = v })
                        .OrderBy(v => v._displayNameLanguage).ToList();
                    spinnerVoice.Adapter = new ArrayAdapter<string>(this, Android.Resource.Layout.SimpleSpinnerItem, listVoices.Select(v => v._displayNameLanguage).ToList());

                    string savedVoice = PreferenceManager.GetDefaultSharedPreferences(this).GetString("actualVoiceLocaleName", string.Empty);
                    // With no saved voice, the voice of the phone's language is shown.
                    int voiceIndex = listVoices.FindIndex(v => v._actualName == savedVoice);
                    // Tries the saved voice name first and falls back to the first voice whose
                    // locale equals the phone's default; FindIndex gives -1 when neither matches.
                    spinnerVoice.SetSelection(voiceIndex >= 0 ? voiceIndex : listVoices.FindIndex(v => v._voice.Locale.Equals(Java.Util.Locale.Default)));
                }
                else
                {
                    Toast.MakeText(this, "Text to speech engine is not available", ToastLength.Long).Show();
                }
            }
            catch (Exception ex)
            {
                string errorBody = ex.ToString() + "<br /><br />" + Convert.ToString(ex.Message) + "<br /><br />" + Convert.ToString(ex.StackTrace) + "<br /><br />" + Convert.ToString(ex.Source);
                SendError(errorBody);
            }
        }

        private void cbDisabledPersonMode_Click()
        {
            try
            {
                // Only checking the box shows the explanation; unchecking it is silent.
                if (cbDisabledPersonMode.Checked)
                {
                    AndroidX.AppCompat.App.AlertDialog.Builder alert = new AndroidX.AppCompat.App.AlertDialog.Builder(this);
                    alert.SetTitle(Utility.infoTitle_disabled);
                    alert.SetMessage(Utility.infoMsg_disabled);
                    alert.SetPositiveButton("Ok", (senderAlert, args) =>
                    {
                        // Disposes the builder when OK is pressed.
                        alert.Dispose();
                    });
                    Dialog dialog = alert.Create();
                    dialog.Show();
                }
            }
            catch (Exception ex)
            {
                string errorBody = ex.ToString() + "<br /><br />" + Convert.ToString(ex.Message) + "<br /><br />" + Convert.ToString(ex.StackTrace) + "<br /><br />" + Convert.ToString(ex.Source);
                SendError(errorBody);
            }
        }

        private void btnSaveSettings_Click()
        {
            try
            {
                int fontSize;
                int highlightedWords;
                // Both fields must parse as whole numbers, or nothing is saved and the screen
                // stays open. Only the parse is checked.
                if (!int.TryParse(txtFontSize.Text, out fontSize) || !int.TryParse(txtHighlightedWords.Text, out highlightedWords))
                {
                    Toast.MakeText(this, "Please enter a number for font size and highlighted words", ToastLength.Long).Show();
                    return;
                }

                ISharedPreferencesEditor editor = PreferenceManager.GetDefaultSharedPreferences(this).Edit();
                // Without the engine's voice list the saved voice is kept.
                if (listVoices.Count > 0)
                {
                    // The spinner was filled from listVoices in order, so its position indexes the
                    // same voice.
                    Localevoices voice = listVoices[spinnerVoice.SelectedItemPosition];
                    editor.PutString("actualVoiceLocaleName", voice._actualName);
                    editor.PutString("selectedVoiceLocale", voice._voice.Locale.ToString());
                    editor.PutString("selectedLoc", voice._voice.Locale.DisplayLanguage);
                }
                // Reverses the tenths scale from OnCreate: progress 15 is stored as 1.5.
                editor.PutFloat("PitchVal", seekPitch.Progress / 10f);
                editor.PutFloat("SpeedVal", seekSpeed.Progress / 10f);
                editor.PutBoolean("cbDotToDot", cbDotToDot.Checked);
                editor.PutBoolean("cbDisabledPersonMode", cbDisabledPersonMode.Checked);
                editor.PutInt("FontSize", fontSize);
                editor.PutInt("HighlightedWords", highlightedWords);
                editor.PutString("HighlightBgColor", highlightColors[spinnerHighlightColor.SelectedItemPosition]);
                editor.PutString("selectedDownloadExt", downloadExtensions[spinnerDownloadExt.SelectedItemPosition]);
                // Apply updates the in-memory preferences at once and writes to disk in the
                // background, so the screen started next reads the new values.
                editor.Apply();

                // The next play rebuilds its parts with the new settings.
                Utility.IsSettingsChanged = true;
                StartActivity(new Intent(this, typeof(MainActivity)));
                // Closes Settings so it is not left behind the new home screen.
                Finish();
            }
            catch (Exception ex)
            {
                string errorBody = ex.ToString() + "<br /><br />" + Convert.ToString(ex.Message) + "<br /><br />" + Convert.ToString(ex.StackTrace) + "<br /><br />" + Convert.ToString(ex.Source);
                SendError(errorBody);
            }
        }


        protected override void OnDestroy()
        {
            try
            {
                base.OnDestroy();
                // Null when OnCreate failed before creating the engine.
                if (textToSpeech != null)
                {
                    textToSpeech.Shutdown();
                }
            }
            catch (Exception ex)
            {
                string errorBody = ex.ToString() + "<br /><br />" + Convert.ToString(ex.Message) + "<br /><br />" + Convert.ToString(ex.StackTrace) + "<br /><br />" + Convert.ToString(ex.Source);
                SendError(errorBody);
            }
        }
    }
}
