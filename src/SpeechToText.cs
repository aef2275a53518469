/*
 * Starts the system speech recogniser and adds what it heard to a text box. btnSpeak_Click
 * launches the recogniser with a request code, and OnActivityResult handles only replies carrying
 * that code. Each method catches its own exceptions and passes a report to SendError.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Speech;
using Android.Widget;
using TextVoiceG.Common;

namespace TextVoiceG
{
    /// <summary>
    /// A button starts the phone's speech recogniser; each recognised result is appended to the
    /// text box.
    /// </summary>
    [Activity(Label = "Speech To Text", Theme = "@style/Theme.DesignDemo")]
    public class SpeechToText : ToolbarActivity
    {
        /// <summary>
        /// Tags the recogniser request so OnActivityResult can tell its reply from any other.
        /// </summary>
        private const int VoiceRequest = 10;
        EditText txtSpeechResult;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            try
            {
                base.OnCreate(savedInstanceState);
                SetContentViewWithToolbar(Resource.Layout.activity_speech_to_text);
                txtSpeechResult = FindViewById<EditText>(Resource.Id.txtSpeechResult);
                FindViewById<Button>(Resource.Id.btnSpeak).Click += delegate { btnSpeak_Click(); };
            }
            catch (Exception ex)
            {
                string errorBody = ex.ToString() + "<br /><br />" + Convert.ToString(ex.Message) + "<br /><br />" + Convert.ToString(ex.StackTrace) + "<br /><br />" + Convert.ToString(ex.Source);
                SendError(errorBody);
            }
        }

        private void btnSpeak_Click()
        {
            try
            {
                // The free-form model suits open dictation rather than short search phrases.
                Intent voiceIntent = new Intent(RecognizerIntent.ActionRecognizeSpeech);
                voiceIntent.PutExtra(RecognizerIntent.ExtraLanguageModel, RecognizerIntent.LanguageModelFreeForm);
                voiceIntent.PutExtra(RecognizerIntent.ExtraPrompt, GetString(Resource.String.speech_prompt));
                // The result arrives later in OnActivityResult. If no recogniser is installed,
                // StartActivityForResult throws and the catch reports it.
                StartActivityForResult(voiceIntent, VoiceRequest);
            }
            catch (Exception ex)
            {
                string errorBody = ex.ToString() + "<br /><br />" + Convert.ToString(ex.Message) + "<br /><br />" + Convert.ToString(ex.StackTrace) + "<br /><br />" + Convert.ToString(ex.Source);
                SendError(errorBody);
            }
        }

        /// <summary>
        /// The best match is appended after a space; a cancelled or empty result changes nothing.
        /// </summary>
        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            try
            {
                // The base call runs first; replies with any other request code are then left
                // alone.
                base.OnActivityResult(requestCode, resultCode, data);
                if (requestCode == VoiceRequest)
                {
                    // A non-OK result or missing data gives null. The recogniser lists its
                    // candidates best first, so only the first is used.
                    IList<string> matches = resultCode == Result.Ok && data != null ? data.GetStringArrayListExtra(RecognizerIntent.ExtraResults) : null;
                    if (matches != null && matches.Count > 0 && !string.IsNullOrWhiteSpace(matches[0]))
                    {
                        // The trim drops the joining space when the box was empty: "" + " " +
                        // "hello" gives "hello", and "hello" + " " + "world" gives "hello world".
                        txtSpeechResult.Text = (txtSpeechResult.Text + " " + matches[0]).Trim();
                    }
                    else
                    {
                        // A cancel, an empty list and a blank best match all give this message.
                        Toast.MakeText(this, "No speech was recognized", ToastLength.Long).Show();
                    }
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
