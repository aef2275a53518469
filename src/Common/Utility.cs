using System;
using Android.Graphics;
using Plugin.CurrentActivity;
using SQLite;

namespace TextVoiceG.Common
{
    static class Utility
    {
        #region Moresymbols
        /// <summary>
        /// Single characters used as Morse key outputs for play, delete and notes, so each must
        /// stay distinct.
        /// </summary>
        public const string play_disabled = "^"; // Added on 2024-03-23 for Morse Settings
        public const string deleteText_disabled = "<"; // Added on 2024-03-23 for Morse Settings
        public const string showNotes_disabled = ">"; // Added on 2024-03-23 for Morse Settings
        #endregion
        public const string infoTitle_disabled = "Disabled Person Mode"; // Added on 2024-03-23 for disabled person mode.
        /// <summary>
        /// The Morse codes listed here are shown to the user and should match the symbols defined
        /// above.
        /// </summary>
        public const string infoMsg_disabled = "This setting is created for disabled persons (For Autism (ASD), Autistic Person) who are not able to speak and not able to click small buttons.\n\nFeatures\n1) Separate user interface\n2) Supports Morse Keyboard\n3) Play Button ^ (......)\n4) Delete Button < (-.---)\n5) Notes Button > (-.----)\n6) Big size buttons\n7) Auto Open Keyboard"; //Added on 2024-03-23 for disabled person mode.
        public const int downloadcharacterForNewUsers = 3000; //Date 26-02-2024 Added this line to make download character limit for new users.
        public const int downloadcharacterOldUsers = 3500;  //Date 26-02-2024 Added this line to make download character limit for old users.
        public static bool isGoogleTTSWorking = true;
        /// <summary>
        /// Starts at the older users' limit of 3500 and can be lowered at runtime to the 3000
        /// allowed for new users.
        /// </summary>
        public static int downloadcharacterLimit = downloadcharacterOldUsers; //Date 26-02-2024 Added this line to make download character limit.
        public static bool isFirstTime = false; // for inter ad first time load
        public static bool isUpdatePopupShown = false; // showing update popup true of false
        public static string appVersion = "";
        public static string fdLastDirPath = ""; // Last Directory path library
        public static bool fileDiaRequest = false; // to show that current request for filechooser
        public static bool isUpdateRequired = false;
        public static bool IsSettingsChanged = false;
        public static object bookDetails;
        public static string ReadCompletedUID = ""; // instead of checking main text
        public static string oldConversionText = "";
        public static string deviceInfo = "";
        public static string UserSavedVoiceLocale = "";
        public static bool isRequestFromBooks = false;
        public static int selectedBookId = 0;
        public static int showAdClickCount = 0;
        /// <summary>
        /// A count reaching this limit of 5 is meant to trigger an ad, so the count and limit are
        /// kept as a pair.
        /// </summary>
        public static int showAdClickLimit = 5;
        public static int showAdClickCountHome = 0;
        public static int showAdClickLimitHome = 2;
        public static int showAdClickCountHomeDisabled = 0; // FOR DISABLED SHOW ADS TIME
        public static int showAdClickLimitHomeDisabled = 2; // FOR DISABLED SHOW ADS TIME
        public static int highLightWordCount = 22;

        /* Start of Variables for NOT NULL & "" value*/
        public static int VERSIONSdkForSpeak = 0;
        public static string OsNameForMsg = "";
        public static string EditTextHistory = "";
        /* End of Variables for NOT NULL & "" value*/
        public static bool IsTextOrSettingsChanged(string lastText, string newText)
        {
            // A null text is read as an empty one, so a null and an empty or blank text count as
            // equal and Trim is never called on null.
            if ((lastText ?? "").Trim() != (newText ?? "").Trim() || IsSettingsChanged)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
    }
}
