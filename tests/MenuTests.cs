/*
 * Runs the main menu scene through the test host. Each test calls Start(0), optionally with seeded
 * prefs, then taps, toggles and slides controls by name. It reads PlayerPrefs, menu texts and
 * which panels show. Engine.Load(0) reloads the menu to check what is kept across loads, and the
 * bonus tests also change saved counters and dates between loads.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;
using static Play;

/// <summary>The main menu.</summary>
public class MenuTests
{
    [Fact]
    public void FirstRunWritesTheDefaultsAndShowsTheFirstCharacter()
    {
        // No prefs are seeded, so these values are the ones the menu writes on its own first run.
        Start(0);
        Assert.Equal(1, PlayerPrefs.GetInt("music"));
        Assert.Equal(1, PlayerPrefs.GetInt("sfx"));
        Assert.Equal("0,0,0,0,0,0,0", PlayerPrefs.GetString("ClaimManage"));
        Assert.Equal(1, PlayerPrefs.GetInt("Reward"));
        Assert.Equal(1, PlayerPrefs.GetInt("FirstBonus"));
        Assert.NotEqual("", PlayerPrefs.GetString("PlayDate"));
        Assert.Equal("0", Menu.MoneyText.text);
        Assert.True(Shows("Char0") && !Shows("Char1") && !Shows("Char2"));
    }

    [Fact]
    public void ALaterRunShowsTheSavedBalanceCharacterAndSound()
    {
        // The balance text, shown character and toggles follow the seeded prefs; music 0 leaves
        // the toggle off and the menu music muted.
        Start(0, ("FirstLaunch", 1), ("Money", 120), ("HighScore", 999), ("Character", 2), ("music", 0), ("sfx", 1));
        Assert.Equal("120", Menu.MoneyText.text);
        Assert.True(Shows("Char2") && !Shows("Char0") && !Shows("Char1"));
        Assert.False(Menu.Music.isOn);
        Assert.True(Menu.MusicAS.mute);
        Assert.True(Menu.SFX.isOn);
    }

    [Fact]
    public void NextAndPreviousShowOneCharacterAndBackSavesIt()
    {
        Start(0);
        Tap("Character");
        // Previous is refused on the first character and Next on Char2, so three characters can be
        // reached, and going back saves the one shown.
        Assert.False(Host.Tap("Previous"));
        Tap("Next", "Next");
        Assert.True(Shows("Char2") && !Shows("Char1"));
        Assert.False(Host.Tap("Next"));
        Tap("Previous", "CharacterBack");
        Assert.True(Shows("MainMenu") && Shows("Char1") && !Shows("CharacterMenu"));
        Assert.Equal(1, PlayerPrefs.GetInt("Character"));
    }

    [Fact]
    public void ATogglePreviewsAtOnceAndClosingSavesTheSettings()
    {
        Start(0);
        Tap("Setting");
        // The toggle mutes the menu music at once, but the pref changes only when SettingBack
        // closes the panel.
        Assert.True(Host.Toggle("Music", false));
        Assert.True(Menu.MusicAS.mute);
        Assert.Equal(1, PlayerPrefs.GetInt("music"));
        Assert.True(Host.Slide("Sensitivity", 2.5f));
        Tap("SettingBack");
        Assert.Equal(0, PlayerPrefs.GetInt("music"));
        Assert.Equal(1, PlayerPrefs.GetInt("sfx"));
        Assert.Equal(2.5f, PlayerPrefs.GetFloat("Sensitivity"));
        Assert.True(Shows("MainMenu") && !Shows("SettingMenu"));
        // Reloading the menu and running a frame reads the saved 2.5 back into the slider.
        Engine.Load(0);
        Engine.Frame();
        Assert.Equal(2.5f, Menu.Sensitivity.value);
        Assert.Equal(2.5f, PlayerPrefs.GetFloat("Sensitivity"));
    }

    [Fact]
    public void TheRatePromptComesOnTheThirdMenuLoadThenEverySecond()
    {
        Start(0);
        var asked = new int[6];
        for (int load = 1; load <= 5; load++)
        {
            // Each load is checked in a window from 0.9 to 1.1 s. The count starts again with each
            // loaded menu, so an entry of 1 marks a load that asked: here the third and fifth.
            if (load > 1) Engine.Load(0);
            Host.Wait(0.9f);
            Assert.Equal(0, Menu.NativePopUpsRating.asked);
            Host.Wait(0.2f);
            asked[load] = Menu.NativePopUpsRating.asked;
        }
        Assert.Equal(new[] { 0, 0, 0, 1, 0, 1 }, asked);
    }

    [Fact]
    public void TheFirstBonusCountsUpToFiftyThenPausesAndASecondOpenGrantsNothing()
    {
        Start(0);
        Tap("DailyBonus");
        Assert.Equal(1f, Time.timeScale);
        // The bonus counts up while time runs and reaches 50 within a second, and then time stops.
        Host.Wait(1);
        Assert.Equal("50", Bonus.DailyBonusMoneyText[0].text);
        Assert.Equal(0f, Time.timeScale);
        Assert.Contains("<Day1> \"50\" <Day2 x>", Host.Screen());

        Tap("DailyBonusClose");
        // After a reload the first slot keeps its 50, and the panel opens with time stopped.
        Engine.Load(0);
        Tap("DailyBonus");
        Assert.Equal("50,0,0,0,0,0,0", PlayerPrefs.GetString("ClaimMoneyManage"));
        Assert.Equal(0f, Time.timeScale);
        Assert.True(Shows("DailyBonusMenu"));
    }

    /// <summary>The streak after the first bonus is claimed: a day later it goes on, after two it starts again, an 8th day starts a new week; the new bonus stays claimable.</summary>
    [Theory]
    [InlineData(30, 1, 1, "50,100,0,0,0,0,0", 2)]
    [InlineData(50, 3, 3, "50,0,0,0,0,0,0", 1)]
    [InlineData(30, 7, 7, "400,0,0,0,0,0,0", 8)]
    public void TheStreakFollowsTheTimeSinceTheLastBonus(int hoursAgo, int total, int week, string slots, int newTotal)
    {
        Start(0);
        Tap("DailyBonus");
        Host.Wait(1);
        Tap("Day1", "Claim");
        PlayerPrefs.SetInt("TotalDayCounter", total);
        PlayerPrefs.SetInt("WeekDayCounter", week);
        // Dating the last play back moves the streak. 30 h after day 1 gives day 2 with 100. 50 h
        // starts again at day 1 with 50. 30 h after day 7 starts a new week in slot 1 with 400, a
        // total of 8.
        PlayerPrefs.SetString("PlayDate", DateTime.Now.AddHours(-hoursAgo).ToString());
        Engine.Load(0);
        Engine.Frame();
        Tap("DailyBonus");
        Assert.Equal(slots, PlayerPrefs.GetString("ClaimMoneyManage"));
        Assert.Equal(newTotal, DailyBonusScript.TotalDayCounter);
        Host.Wait(5);
        int slot = PlayerPrefs.GetInt("WeekDayCounter") - 1;
        // The amount is 50 per total day, for example 8 * 50 = 400, in the slot of the week day.
        Assert.Equal((newTotal * 50).ToString(), Bonus.DailyBonusMoneyText[slot].text);
        Tap("DailyBonusClose", "DailyBonus");
        Assert.True(Bonus.Days[slot].GetComponent<UnityEngine.UI.Button>().interactable);
    }

    [Fact]
    public void AClaimedBonusStaysInTheBalanceAfterAGameAndBack()
    {
        Start(0);
        Tap("DailyBonus");
        Host.Wait(1);
        Tap("Day1");
        Assert.True(Shows("DayClaimMenu"));
        // Claiming adds 50 to Money and marks the first claim slot, and Day1 then cannot be tapped
        // again.
        Tap("Claim");
        Assert.Equal(50, PlayerPrefs.GetInt("Money"));
        Assert.Equal("1,0,0,0,0,0,0", PlayerPrefs.GetString("DailyBonusClaim"));
        Assert.False(Host.Tap("Day1"));
        Tap("DailyBonusClose");
        Assert.False(Shows("DailyBonusMenu"));
        Assert.Equal(1f, Time.timeScale);

        // The balance survives a trip through the game and back with Home.
        Tap("Play", "Pause", "Home");
        Assert.Equal("MainMenu", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        Assert.Equal("50", Menu.MoneyText.text);
    }

    [Fact]
    public void PlayShowsTheLoadingPanelAndStartsTheGameWithTheSavedCharacter()
    {
        Start(0);
        Tap("Character", "Next", "Next", "CharacterBack");
        // Loading shows the chosen character's art. The Game scene is active one frame later, and
        // Player2 is selected the frame after.
        Assert.True(Host.Tap("Play"));
        Assert.True(Shows("LoadingMenu") && Shows("LoadingChar2"));
        Engine.Frame();
        Assert.Equal("Game", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        Engine.Frame();
        Assert.Equal("Player2", GameManager.Instance.SelectChar.name);
        Assert.Equal(new[] { "Player2" }, All<PlayerController>().Where(p => p.gameObject.activeInHierarchy).Select(p => p.gameObject.name));
    }
}
