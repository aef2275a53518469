// Stand-in for the Java runtime types of Mono.Android (Java.Lang, Java.IO, Java.Util) and
// Android.Runtime, on plain .NET objects.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Android.Runtime
{
    public enum JniHandleOwnership { DoNotTransfer = 0, TransferLocalRef = 1, TransferGlobalRef = 2 }

    public interface IJavaObject : IDisposable { }

    [AttributeUsage(AttributeTargets.All)]
    public sealed class GeneratedEnumAttribute : Attribute { }

    public static class ResourceIdManager
    {
        public static void UpdateIdValues() { }
    }

    public static class Extensions
    {
        /// <summary>
        /// A plain .NET cast that throws InvalidCastException on a mismatch, whereas Xamarin's
        /// JavaCast checks the type on the Java side and can return a new wrapper.
        /// </summary>
        public static T JavaCast<T>(this IJavaObject instance) where T : class, IJavaObject => (T)instance;
    }
}

namespace Java.Lang
{
    public class Object : Android.Runtime.IJavaObject
    {
        public Object() { }
        public Object(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) { }
        public virtual void Dispose() { }
    }

    public interface ICharSequence
    {
        string ToString();
    }

    public class String : Object, ICharSequence
    {
        readonly string value;
        public String(string value) { this.value = value; }
        public override string ToString() => value;
    }
}

namespace Java.IO
{
    public class File : Java.Lang.Object
    {
        public File(string path) { AbsolutePath = System.IO.Path.GetFullPath(path); }
        public string AbsolutePath { get; }
        public override string ToString() => AbsolutePath;
    }
}

namespace Java.Util
{
    public class Locale : Java.Lang.Object
    {
        static readonly Dictionary<string, string> languages = new Dictionary<string, string>
        {
            ["en"] = "English", ["hi"] = "Hindi", ["fr"] = "French", ["de"] = "German", ["es"] = "Spanish",
            ["it"] = "Italian", ["ja"] = "Japanese", ["ko"] = "Korean", ["pt"] = "Portuguese", ["ru"] = "Russian",
            ["zh"] = "Chinese", ["nl"] = "Dutch", ["ar"] = "Arabic", ["ta"] = "Tamil",
        };
        static readonly Dictionary<string, string> countries = new Dictionary<string, string>
        {
            ["US"] = "United States", ["GB"] = "United Kingdom", ["IN"] = "India", ["FR"] = "France", ["DE"] = "Germany",
            ["ES"] = "Spain", ["IT"] = "Italy", ["JP"] = "Japan", ["KR"] = "South Korea", ["BR"] = "Brazil",
            ["RU"] = "Russia", ["CN"] = "China", ["NL"] = "Netherlands", ["EG"] = "Egypt",
        };

        public Locale(string language, string country = "")
        {
            Language = language.ToLowerInvariant();
            // A null country becomes empty here, where Java's Locale constructor throws
            // NullPointerException.
            Country = (country ?? "").ToUpperInvariant();
        }

        public static Locale Default { get; set; } = new Locale("en", "US");
        public string Language { get; }
        public string Country { get; }
        public string DisplayLanguage => languages.TryGetValue(Language, out var name) ? name : Language;
        public string DisplayCountry => countries.TryGetValue(Country, out var name) ? name : Country;
        public string DisplayName => Country == "" ? DisplayLanguage : DisplayLanguage + " (" + DisplayCountry + ")";

        /// <summary>
        /// A fixed list of 16 locales, where Java returns every locale the runtime has installed.
        /// </summary>
        public static Locale[] GetAvailableLocales() =>
            new[] { "en_US", "en_GB", "en_IN", "hi_IN", "fr_FR", "de_DE", "es_ES", "it_IT", "ja_JP", "ko_KR", "pt_BR", "ru_RU", "zh_CN", "nl_NL", "ar_EG", "ta_IN" }
                .Select(Parse).ToArray();

        public static Locale Parse(string tag)
        {
            var parts = tag.Split('_', '-');
            return new Locale(parts[0], parts.Length > 1 ? parts[1] : "");
        }

        public override string ToString() => Country == "" ? Language : Language + "_" + Country;
        public override bool Equals(object obj) => obj is Locale l && l.ToString() == ToString();
        public override int GetHashCode() => ToString().GetHashCode();
    }
}
