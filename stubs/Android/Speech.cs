// Stand-in for the phone's text-to-speech engine (Android.Speech.Tts) and the speech
// recogniser's intent names (Android.Speech). Speaking takes a set time per word on the engine's
// own thread; files are written as silent WAV audio of the same length.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Android.Content;
using Android.OS;
using Android.StandIn;
using Java.Util;

namespace Android.Speech
{
    public static class RecognizerIntent
    {
        public const string ActionRecognizeSpeech = "android.speech.action.RECOGNIZE_SPEECH";
        public const string ExtraLanguageModel = "android.speech.extra.LANGUAGE_MODEL";
        public const string LanguageModelFreeForm = "free_form";
        public const string ExtraPrompt = "android.speech.extra.PROMPT";
        public const string ExtraResults = "android.speech.extra.RESULTS";
    }
}

namespace Android.Speech.Tts
{
    public enum OperationResult { Success = 0, Error = -1, Stopped = -2 }
    public enum QueueMode { Flush = 0, Add = 1 }
    public enum LanguageAvailableResult { Available = 0, CountryAvailable = 1, CountryVarAvailable = 2, MissingData = -1, NotSupported = -2 }

    public class Voice : Java.Lang.Object
    {
        internal Voice(string name, Locale locale) { Name = name; Locale = locale; }
        public string Name { get; }
        public Locale Locale { get; }
    }

    public abstract class UtteranceProgressListener : Java.Lang.Object
    {
        public abstract void OnStart(string utteranceId);
        public abstract void OnDone(string utteranceId);
        public abstract void OnError(string utteranceId);
        public virtual void OnStop(string utteranceId, bool interrupted) { }
    }

    public class TextToSpeech : Java.Lang.Object
    {
        public interface IOnInitListener
        {
            void OnInit(OperationResult status);
        }

        public static class Engine
        {
            public const string KeyParamUtteranceId = "utteranceId";
            public const string ActionInstallTtsData = "android.speech.tts.engine.INSTALL_TTS_DATA";
        }

        /// <summary>
        /// A fixed set of locales, and with it of voices, where Android asks the installed engine.
        /// </summary>
        static readonly string[] locales = { "en_US", "en_GB", "hi_IN", "fr_FR", "de_DE", "es_ES", "it_IT", "ja_JP", "ko_KR", "pt_BR", "ru_RU", "zh_CN" };

        class Utterance
        {
            public string Text, Id, File;
            public bool Stopped;
        }

        readonly bool bound;
        readonly object gate = new object();
        readonly Queue<Utterance> queue = new Queue<Utterance>();
        Utterance current;
        bool shutdown;
        UtteranceProgressListener listener;

        public TextToSpeech(Context context, IOnInitListener listener, string engine)
        {
            // Binding needs the named package in Host.Packages, so a null or missing engine gives
            // Error in OnInit, where Android falls back to the default engine.
            bound = Host.Packages.Contains(engine);
            Voices = locales.Select(l => new Voice(l.Replace('_', '-').ToLowerInvariant() + "-x-std-local", Locale.Parse(l))).ToList();
            lock (Host.Engines) Host.Engines.Add(this);
            if (bound) new Thread(Work) { IsBackground = true, Name = "tts" }.Start();
            Host.Post(() => listener.OnInit(bound ? OperationResult.Success : OperationResult.Error));
        }

        public ICollection<Voice> Voices { get; }
        public Voice Voice { get; private set; }
        public Locale Language { get; private set; } = Locale.Default;
        public float Pitch { get; private set; } = 1;
        public float SpeechRate { get; private set; } = 1;

        public bool IsSpeaking
        {
            get { lock (gate) return current != null || queue.Count > 0; }
        }

        internal bool Busy => IsSpeaking;

        void CheckBound()
        {
            // Throws here, where Android logs a warning that the engine is not bound and returns
            // an error value from the call.
            if (!bound) throw new InvalidOperationException("TextToSpeech: not bound to TTS engine");
        }

        public LanguageAvailableResult IsLanguageAvailable(Locale loc)
        {
            CheckBound();
            if (loc == null || !locales.Any(l => l.StartsWith(loc.Language + "_"))) return LanguageAvailableResult.NotSupported;
            return locales.Contains(loc.ToString()) ? LanguageAvailableResult.CountryAvailable : LanguageAvailableResult.Available;
        }

        public LanguageAvailableResult SetLanguage(Locale loc)
        {
            var result = IsLanguageAvailable(loc);
            if (result >= 0) Language = loc;
            return result;
        }

        public OperationResult SetVoice(Voice voice)
        {
            CheckBound();
            Voice = voice;
            Language = voice.Locale;
            return OperationResult.Success;
        }

        public OperationResult SetPitch(float pitch) { Pitch = pitch; return OperationResult.Success; }
        public OperationResult SetSpeechRate(float speechRate) { SpeechRate = speechRate; return OperationResult.Success; }

        public OperationResult SetOnUtteranceProgressListener(UtteranceProgressListener listener)
        {
            this.listener = listener;
            return OperationResult.Success;
        }

        public OperationResult Speak(string text, QueueMode queueMode, Bundle @params, string utteranceId) =>
            Enqueue(new Utterance { Text = text, Id = utteranceId }, queueMode);

        public OperationResult Speak(string text, QueueMode queueMode, IDictionary<string, string> @params) =>
            Enqueue(new Utterance { Text = text, Id = @params != null && @params.TryGetValue(Engine.KeyParamUtteranceId, out var id) ? id : null }, queueMode);

        public OperationResult SynthesizeToFile(string text, Bundle @params, Java.IO.File file, string utteranceId) =>
            Enqueue(new Utterance { Text = text, Id = utteranceId, File = file.AbsolutePath }, QueueMode.Add);

        public OperationResult SynthesizeToFile(string text, IDictionary<string, string> @params, string filename) =>
            Enqueue(new Utterance { Text = text, Id = @params != null && @params.TryGetValue(Engine.KeyParamUtteranceId, out var id) ? id : null, File = filename }, QueueMode.Add);

        OperationResult Enqueue(Utterance utterance, QueueMode mode)
        {
            if (!bound) return OperationResult.Error;
            lock (gate)
            {
                if (mode == QueueMode.Flush) Clear();
                queue.Enqueue(utterance);
                Monitor.PulseAll(gate);
            }
            return OperationResult.Success;
        }

        void Clear()
        {
            // The engine is idle at once; the utterance that was speaking ends with OnStop.
            queue.Clear();
            if (current != null) current.Stopped = true;
            current = null;
            Monitor.PulseAll(gate);
        }

        public OperationResult Stop()
        {
            lock (gate) Clear();
            return OperationResult.Success;
        }

        public void Shutdown()
        {
            lock (gate) { Clear(); shutdown = true; }
            lock (Host.Engines) Host.Engines.Remove(this);
        }

        void Work()
        {
            while (true)
            {
                Utterance u;
                lock (gate)
                {
                    while (queue.Count == 0 && !shutdown) Monitor.Wait(gate);
                    if (shutdown) return;
                    u = current = queue.Dequeue();
                }
                int words = u.Text.Split((char[])null, StringSplitOptions.RemoveEmptyEntries).Length;
                // Pitch changes nothing here, and only the word count and SpeechRate set how long
                // an utterance takes: for example 5 words at WordMs 100 and rate 2 take 500 / 2 =
                // 250 ms.
                int ms = (int)(words * Host.WordMs / (SpeechRate > 0 ? SpeechRate : 1));
                listener?.OnStart(u.Id);
                if (u.File == null)
                {
                    Host.Print("[tts] " + u.Text);
                    lock (gate)
                    {
                        var end = DateTime.UtcNow.AddMilliseconds(ms);
                        while (!u.Stopped && !shutdown && DateTime.UtcNow < end) Monitor.Wait(gate, end - DateTime.UtcNow);
                    }
                }
                else
                {
                    WriteWav(u.File, ms);
                    Host.Print("[file] " + u.File);
                }
                bool stopped;
                lock (gate) stopped = u.Stopped;
                if (stopped) listener?.OnStop(u.Id, true); else listener?.OnDone(u.Id);
                lock (gate) { if (current == u) current = null; }
            }
        }

        /// <summary>A plain RIFF/WAVE file: 8 kHz, 16-bit mono silence of the given length.</summary>
        static void WriteWav(string path, int ms)
        {
            int dataBytes = 8000 * 2 * ms / 1000;
            using (var w = new BinaryWriter(File.Create(path)))
            {
                w.Write(Encoding.ASCII.GetBytes("RIFF")); w.Write(36 + dataBytes); w.Write(Encoding.ASCII.GetBytes("WAVE"));
                w.Write(Encoding.ASCII.GetBytes("fmt ")); w.Write(16); w.Write((short)1); w.Write((short)1);
                w.Write(8000); w.Write(16000); w.Write((short)2); w.Write((short)16);
                w.Write(Encoding.ASCII.GetBytes("data")); w.Write(dataBytes); w.Write(new byte[dataBytes]);
            }
        }
    }
}
