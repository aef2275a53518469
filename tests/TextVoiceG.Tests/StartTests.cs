/*
 * Xunit tests that start the app through DeviceFixture and check it by reading back the fixture's
 * phone log, rendered screen text, preferences XML and data directory. Each test builds a fresh
 * fixture, optionally seeded with preference entries. It calls Start, with an activity name when
 * not using the default, and disposes the app at the end of its using block. Run takes one or more
 * scripted inputs such as menu, nav, tap, button, up and back, and returns output that the
 * assertions search for markers.
 */
using System.Linq;
using Xunit;

namespace TextVoiceG.Tests
{
    public class StartTests
    {
        [Fact]
        public void AppStartsOnTheHomeScreenAndCreatesItsDatabase()
        {
            // With no seeded preferences the expected download limit is 3000, against 3500 when
            // IsInstallTtsShown is seeded in the test below.
            using (var app = new DeviceFixture().Start())
            {
                string screen = app.Screen();
                Assert.Contains("[activity] MainActivity created", app.Phone.Log);
                Assert.Contains("[activity] MainActivity resumed", app.Phone.Log);
                // These are substring checks against the whole screen text, so the order and
                // nesting of the views are not verified.
                foreach (var id in new[] { "toolbar", "drawerLayout", "navigationView", "editWhatToSay EditText", "togglebtnPlayPause ToggleButton", "btnClearText", "btnDownload", "seekMaintext SeekBar" })
                {
                    Assert.Contains(id, screen);
                }
                Assert.Contains("<int name=\"downloadcharacterLimit\" value=\"3000\" />", app.Prefs);
                Assert.True(System.IO.File.Exists(System.IO.Path.Combine(app.DataDir, "files", "TextVoice.db3")));
                // CrossCurrentActivity must point at the activity on top of the phone once start
                // has finished.
                Assert.Same(app.Phone.Top, Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity);
            }
        }

        [Fact]
        public void AnOlderInstallGetsTheHigherDownloadLimit()
        {
            // Seeding IsInstallTtsShown as true is what raises the expected limit to 3500, both in
            // the saved preferences and in the static Common.Utility field.
            using (var app = new DeviceFixture("<boolean name=\"IsInstallTtsShown\" value=\"true\" />").Start())
            {
                Assert.Contains("<int name=\"downloadcharacterLimit\" value=\"3500\" />", app.Prefs);
                Assert.Equal(3500, Common.Utility.downloadcharacterLimit);
            }
        }

        [Fact]
        public void MenuAndDrawerOpenTheStoreShareRemoveAdsAndExit()
        {
            using (var app = new DeviceFixture().Start())
            {
                const string store = "https://play.google.com/store/apps/details?id=com.TextVoice.TextVoiceG";
                Assert.Contains("[intent] android.intent.action.CHOOSER intent={android.intent.action.SEND type=text/plain text=" + store + "}", app.Run("menu Share"));
                Assert.Contains("[intent] android.intent.action.VIEW " + store, app.Run("menu Rating"));
                Assert.Contains("[intent] android.intent.action.VIEW " + store, app.Run("menu Update"));

                Assert.Contains("[activity] RemoveAdsActivity resumed", app.Run("menu Remove"));
                // The paid-version button opens the same store link with AdsFree appended directly
                // to the id.
                Assert.Contains("[intent] android.intent.action.VIEW " + store + "AdsFree", app.Run("tap btnInstallPaidVersion"));
                Assert.Contains("[activity] RemoveAdsActivity destroyed", app.Run("up"));
                // Run applies several inputs in order, so the drawer opens RemoveAdsActivity, up
                // leaves it, and the output still holds the resumed line.
                Assert.Contains("[activity] RemoveAdsActivity resumed", app.Run("nav nav_RemoveAds", "up"));
                Assert.Contains("[activity] MainActivity created", app.Run("nav nav_home"));
                Assert.Equal(2, Android.StandIn.Host.Stack.Count);
                Assert.Same(app.Phone.Top, Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity);

                Assert.Contains("[dialog] Exit | Do you want to Exit? | Yes, No", app.Run("back"));
                // Answering No must keep every activity alive, so no destroyed line may appear.
                Assert.DoesNotContain("destroyed", app.Run("button No"));
                Assert.Contains("[dialog] Exit", app.Run("nav nav_signout"));
                // Yes ends the last activity, and no engine may remain in the host afterwards.
                Assert.Contains("[app] no activity left", app.Run("button Yes"));
                Assert.Empty(Android.StandIn.Host.Engines);
            }
        }

        [Fact]
        public void LoginGoesOnToTheHomeScreenOnlyForAnAdmin()
        {
            // Without IsAdmin the app stays on Login, while IsAdmin True moves on to MainActivity
            // and destroys Login.
            using (var app = new DeviceFixture().Start("Login"))
            {
                Assert.Contains("[screen] Login", app.Screen());
            }
            using (var app = new DeviceFixture("<string name=\"IsAdmin\">True</string>").Start("Login"))
            {
                Assert.Contains("[screen] MainActivity", app.Screen());
                Assert.Contains("[activity] Login destroyed", app.Phone.Log);
            }
        }
    }
}
