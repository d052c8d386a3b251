/*
 * Checks that loading scene 0 sets first-run defaults, logs SDK startup and, once a percentage
 * progress text reaches 99%, enters the game with music playing.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Farm;

public class LaunchTests
{
    [Fact]
    public void Launch_SetsFirstRunDefaults_InitialisesSdks_AndOpensTheFarmWithMusic()
    {
        // Disposed when the test method ends.
        using var farm = new Farm();
        Host.LoadScene(0);
        Assert.Equal(2, Int("knifeIndex0state"));
        Assert.Equal("English", I2.Loc.LocalizationManager.CurrentLanguage);
        Assert.Contains("[analytics] init", farm.Log);
        Assert.Contains("[tapdb] onStart", farm.Log);
        // Every poll also checks the text's format, so any non-percentage value fails the test
        // early.
        farm.Until(() =>
        {
            Assert.Matches("^[0-9]+%$", Text("Canvas/ProgressText"));
            return Text("Canvas/ProgressText") == "99%";
        });
        // An alpha of 255 means the icon is fully opaque.
        Assert.Equal(255, ((Color32)Find("Canvas/Icon").GetComponent<Image>().color).a);
        farm.Until(() => Game);
        Assert.True(Find("SoundManager/BgMusic").GetComponent<AudioSource>().isPlaying);
    }
}
