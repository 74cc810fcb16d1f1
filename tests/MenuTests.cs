using UnityEngine;
using UnityEngine.Hosting;
using Xunit;

public class MenuTests : SceneTest
{
    [Fact]
    public void LaunchIsCountedAcrossRunsAndWelcomesOnEveryFifthCount()
    {
        // A unique temporary folder lets saved prefs survive the Restarts in this test without
        // reaching other tests. The folder is set again before each Restart below.
        string folder = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "aquarium-prefs-" + System.Guid.NewGuid());
        Player.SetPrefsFolder(folder);
        Load();
        Assert.True(Find("Canvas/Menus/Main").activeSelf);
        // The first launch counts 1, and 1 is not a fifth count, so no welcome shows.
        Assert.Equal(1, PlayerPrefs.GetInt("launchCount"));
        Assert.False(Find("Canvas/Dialogues/Welcome").activeSelf);
        PlayerPrefs.SetInt("launchCount", 4);
        // Save writes the forced count of 4 to the folder so that the next run reads it.
        PlayerPrefs.Save();

        // Each run reads the previous run's file; the count is read before it is incremented.
        Player.SetPrefsFolder(folder);
        // This run reads 4, which is not a fifth count, so no welcome shows, and the count becomes
        // 5.
        Restart();
        Assert.False(Find("Canvas/Dialogues/Welcome").activeSelf);
        Player.SetPrefsFolder(folder);
        // This run reads 5, so the welcome shows, and the count becomes 6.
        Restart();
        Assert.True(Find("Canvas/Dialogues/Welcome").activeSelf);
        Assert.Equal(6, PlayerPrefs.GetInt("launchCount"));
    }

    [Fact]
    public void MenusChangeWithFadeAndBackNeverPopsTheRoot()
    {
        Load();
        // A menu change starts FadeOut on the Menu Manager's animator. About 0.2 s later the new
        // menu is active and FadeIn plays.
        Press("Canvas/Menus/Main/Options");
        Assert.Equal("FadeOut", Find<Animator>("Menu Manager").playingState);
        Player.RunSeconds(0.2f);
        Assert.False(Find("Canvas/Menus/Main").activeSelf);
        Assert.True(Find("Canvas/Menus/Options").activeSelf);
        Assert.Equal("FadeIn", Find<Animator>("Menu Manager").playingState);

        // Escape on Options goes back to the previous menu, Main.
        Player.ReleaseKey(KeyCode.Escape);
        Player.RunSeconds(0.2f);
        Assert.True(Find("Canvas/Menus/Main").activeSelf);
        Assert.False(Find("Canvas/Menus/Options").activeSelf);

        // Escape on the exit-from menu asks to exit; Escape again closes the question only.
        Player.ReleaseKey(KeyCode.Escape);
        Player.Step();
        Assert.True(Find("Canvas/Dialogues/Exit Menu").activeSelf);
        Player.ReleaseKey(KeyCode.Escape);
        Player.RunSeconds(0.2f);
        Assert.False(Find("Canvas/Dialogues/Exit Menu").activeSelf);
        Assert.True(Find("Canvas/Menus/Main").activeSelf);
        // Going back from the root leaves Main shown, because the root is never popped.
        MenuManager.Instance.PreviousMenu();
        Player.RunSeconds(0.2f);
        Assert.True(Find("Canvas/Menus/Main").activeSelf);
    }

    [Fact]
    public void OneDialogueAtATimeAndAChangeWithADialogueOpenOnlyClosesIt()
    {
        Load();
        MenuManager menus = MenuManager.Instance;
        menus.ShowDialogue(Find("Canvas/Dialogues/Welcome"));
        // Showing a second dialogue hides the first one.
        menus.ShowDialogue(Find("Canvas/Dialogues/Exit Menu"));
        Assert.False(Find("Canvas/Dialogues/Welcome").activeSelf);
        Assert.True(menus.IsShowingDialogue("Exit Menu"));

        // With a dialogue open, this call closes the dialogue and stays on Main.
        menus.ChangeMenu(Find("Canvas/Menus/Options"));
        Player.RunSeconds(0.2f);
        Assert.False(menus.IsShowingDialogue());
        Assert.True(Find("Canvas/Menus/Main").activeSelf);
        Assert.False(Find("Canvas/Menus/Options").activeSelf);
    }

    [Fact]
    public void LockedPopUpShowsOnceOnTheFishMenuWhileLockedPastTheLaunchDelay()
    {
        Load();
        Press("Canvas/Menus/Main/Fish");
        Player.RunSeconds(0.2f);
        Assert.True(MenuManager.Instance.IsShowingDialogue("Locked Menu"));
        Press("Canvas/Dialogues/Locked Menu/Close");
        Press("Canvas/Menus/Fish/Back");
        Player.RunSeconds(0.2f);
        // In the same run the pop-up does not show a second time.
        Press("Canvas/Menus/Main/Fish");
        Player.RunSeconds(0.2f);
        Assert.False(MenuManager.Instance.IsShowingDialogue());

        // The launch count must be above the delay.
        Restart();
        // A delay equal to the launch count is not below it, so the pop-up stays off.
        OnlineSettings.Instance.DelayPopupToMinAppLoads.Value = GameSettings.Instance.GetLaunchCount();
        Press("Canvas/Menus/Main/Fish");
        Player.RunSeconds(0.2f);
        Assert.True(Find("Canvas/Menus/Fish").activeSelf);
        Assert.False(MenuManager.Instance.IsShowingDialogue());

        Restart();
        // With the online flag off, the pop-up stays off.
        OnlineSettings.Instance.FirstMenuPopup.Value = false;
        Press("Canvas/Menus/Main/Fish");
        Player.RunSeconds(0.2f);
        Assert.False(MenuManager.Instance.IsShowingDialogue());

        Restart();
        // With the fish unlocked, the pop-up stays off.
        GameSettings.Instance.UnlockFish();
        Press("Canvas/Menus/Main/Fish");
        Player.RunSeconds(0.2f);
        Assert.False(MenuManager.Instance.IsShowingDialogue());
    }
}
