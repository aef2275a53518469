using System.Linq;
using Xunit;

namespace TextVoiceG.Tests
{
    public class StartTests
    {
        [Fact]
        public void AppStartsOnTheHomeScreenAndCreatesItsDatabase()
        {
            using (var app = new DeviceFixture().Start())
            {
                string screen = app.Screen();
                Assert.Contains("[activity] MainActivity created", app.Phone.Log);
                Assert.Contains("[activity] MainActivity resumed", app.Phone.Log);
                foreach (var id in new[] { "toolbar", "drawerLayout", "navigationView", "editWhatToSay EditText", "togglebtnPlayPause ToggleButton", "btnClearText", "btnDownload", "seekMaintext SeekBar" })
                {
                    Assert.Contains(id, screen);
                }
                Assert.Contains("<int name=\"downloadcharacterLimit\" value=\"3000\" />", app.Prefs);
                Assert.True(System.IO.File.Exists(System.IO.Path.Combine(app.DataDir, "files", "TextVoice.db3")));
                Assert.Same(app.Phone.Top, Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity);
            }
        }

        [Fact]
        public void AnOlderInstallGetsTheHigherDownloadLimit()
        {
            using (var app = new DeviceFixture("<boolean name=\"IsInstallTtsShown\" value=\"true\" />").Start())
            {
                Assert.Contains("<int name=\"downloadcharacterLimit\" value=\"3500\" />", app.Prefs);
                Assert.Equal(3500, Common.Utility.downloadcharacterLimit);
            }
        }
    }
}
