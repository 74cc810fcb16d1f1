using UnityEngine;
using UnityEngine.Hosting;
using Xunit;

public class MenuTests : SceneTest
{
    [Fact]
    public void LaunchCountsAndWelcomesEveryFifthCount()
    {
        string folder = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "aquarium-prefs-" + System.Guid.NewGuid());
        Player.SetPrefsFolder(folder);
        Load();
        Assert.True(Find("Canvas/Menus/Main").activeSelf);
        Assert.False(Find("Canvas/Dialogues/Welcome").activeSelf);
        PlayerPrefs.SetInt("launchCount", 5);
        PlayerPrefs.Save();

        // A second run reads the first run's file.
        Player.SetPrefsFolder(folder);
        Restart();
        Assert.True(Find("Canvas/Dialogues/Welcome").activeSelf);
        Assert.Equal(6, PlayerPrefs.GetInt("launchCount"));
    }
}
