/*
 * Drives the main menu through its public handlers in the order a player would use them: choose a
 * mode, a world and a level, then open settings and credits, switch sound and follow the social
 * link. Each GameObject field gets an Animation object so panel activation and clip playback can
 * be read back. URL opens are captured instead of launched.
 */
using UnityEngine;
using Xunit;

public class MenuTests : SceneTest
{
    [Fact]
    public void MenuChoosesModeWorldAndLevelAndOpensSettingsAndCredits()
    {
        var menu = Make<OnGUI>("Main Camera");
        var audio = menu.gameObject.AddComponent<AudioSource>();
        menu.tap = new AudioClip();
        foreach (var f in typeof(OnGUI).GetFields())
            if (f.FieldType == typeof(GameObject))
                f.SetValue(menu, Make<Animation>(f.Name).gameObject);
        string opened = null;
        Host.openURL = url => opened = url;
        Host.Step();
        Assert.False(menu.WorldSelectionScreen.activeSelf);
        Assert.False(menu.SettingsMenu.activeSelf);

        // Choosing a mode replaces the other mode's key: the second call removes the key the first
        // one set to 1.
        menu.Play();
        Assert.Equal(1, PlayerPrefs.GetInt("PlayNormal"));
        menu.PlaySOLBENIX();
        Assert.False(PlayerPrefs.HasKey("PlayNormal"));
        Assert.True(PlayerPrefs.HasKey("PlaySOLBENIX"));
        Assert.True(menu.WorldSelectionScreen.activeSelf);
        Assert.False(menu.PlayButton.activeSelf);
        Assert.Equal("ScrollWorldSelect", menu.WorldSelectionScreen.GetComponent<Animation>().playing);

        menu.World2Select();
        Assert.True(menu.World2Levels.activeSelf);
        menu.W2l1();
        Assert.Equal("World2Intro", menu.World2Intro.GetComponent<Animation>().playing);
        // World2(3) requests W2_Level3, while World1(4) requests Level4 with no prefix.
        menu.World2(3);
        Assert.Equal("W2_Level3", Host.requestedScene);
        menu.World1(4);
        Assert.Equal("Level4", Host.requestedScene);
        menu.BackToChapterSelect();
        Assert.False(menu.World2Levels.activeSelf);
        menu.BacktoMainMenu();
        Assert.True(menu.CheckSOLBENIX);

        menu.Settings();
        Assert.False(menu.CheckSOLBENIX);
        Assert.False(menu.SettingsBackButton.activeSelf);
        // The settings back button appears only after a delay; it is hidden at first and shown by
        // 0.9 s.
        Host.Run(0.9f);
        Assert.True(menu.SettingsBackButton.activeSelf);
        menu.OffSound();
        Assert.Equal(0, AudioListener.volume);
        menu.OnSound();
        Assert.Equal(1, AudioListener.volume);
        menu.CreditScreen();
        Assert.True(menu.Credits.activeSelf);
        menu.backFromCreditScreen();
        Assert.True(menu.FlummoxTitle.activeSelf && menu.PlayButton.activeSelf);
        menu.Twitter();
        Assert.Equal("https://twitter.com/samplegamesco", opened);
        // Across the 14 handler calls above, the menu's AudioSource must record exactly 11 plays.
        Assert.Equal(11, audio.played.Count);
    }
}
