/*
 * Plays the game scene through the test host and checks what the player sees. Every test first
 * calls Play.Game, optionally with saved prefs. It then moves time on with Host.Wait or Until,
 * feeds swipes, taps and ad outcomes, and checks the climber, camera, tower pieces, scores and
 * panels. The tests share static state: GameManager.Instance, Time.timeScale and PlayerPrefs.
 * Timing checks come as pairs of waits that bound when something happens.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using static Play;

/// <summary>The game scene.</summary>
public class GameTests
{
    /// <summary>
    /// Read anew on each use, so after Restart reloads the scene this gives the new manager rather
    /// than the one held before, as the NotSame check in the pause test shows.
    /// </summary>
    static GameManager Game => GameManager.Instance;

    [Fact]
    public void TheGameStartsWithTheSavedSettingsCharacterAndAStartPiece()
    {
        // Each pair seeds a saved pref before the scene starts. Music 0 should mute BGSound and
        // sfx 1 should leave UISound playing. Sensitivity 2 becomes the pad's horizontal speed,
        // and Character 1 leaves Player1 as the only active climber.
        Play.Game(("music", 0), ("sfx", 1), ("Sensitivity", 2), ("Character", 1));
        Assert.True(Game.BGSound.mute);
        Assert.False(Game.UISound.mute);
        Assert.Equal(2f, Game.ControllerTouchPad.GetComponent<ETCTouchPad>().axisX.speed);
        Assert.Equal(new[] { "Player1" }, All<PlayerController>().Where(p => p.gameObject.activeInHierarchy).Select(p => p.gameObject.name));
        Assert.Same(Game.SelectChar.transform, Game.Cam.GetComponent<CameraController>()._player);
        Assert.Equal("Start", Game.LevelsParent.name);
        Assert.Equal(Game.LevelSpawn.position, Game.LevelsParent.transform.position);
        // Turned, which the tests read for the tower's turn and the stacked pieces, is the second
        // child of the start piece.
        Assert.Same(Game.LevelsParent.transform.GetChild(1), Turned);

        // The starting fog colour is one of the SkyColor entries. With the list cut to red alone,
        // the next change can only pick red, and the two waits place that change between 19.9 and
        // 20.1 seconds.
        Assert.Contains(RenderSettings.fogColor, Game.SkyColor);
        Game.SkyColor = new[] { Color.red };
        Host.Wait(19.9f);
        Assert.NotEqual(Color.red, RenderSettings.fogColor);
        Host.Wait(0.2f);
        Assert.Equal(Color.red, RenderSettings.fogColor);
        Assert.Equal(Color.red, RenderSettings.skybox.tint);
    }

    [Fact]
    public void TheClimberRisesTheSwipeTurnsTheTowerAndTheCameraFollowsWithoutFalling()
    {
        Play.Game();
        Transform player = Player.transform, cam = Game.Cam.transform;
        // The camera starts 4 units above the climber, checked to one decimal, and is still there
        // after a second of climbing.
        Assert.Equal(4f, cam.position.y - player.position.y, 1);
        float start = player.position.y;
        Host.Wait(1);
        // A second of play raises the climber by 4.8 to 5.2 units, which is about 5 units per
        // second.
        Assert.InRange(player.position.y - start, 4.8f, 5.2f);
        Assert.Equal(4f, cam.position.y - player.position.y, 1);

        // Part 11 of the first ring; after a 30 degree swipe the tower's yaw is 30 and this part
        // sits at an x of about -1.5.
        Transform gap = Object("Ring1").transform.GetChild(11);
        Host.Swipe(30);
        Assert.Equal(30f, Turned.rotation.yaw, 1);
        Assert.InRange(gap.position.x, -1.6f, -1.4f);
        // Within a second the climber stops rising. Half a second later it is more than 6 units
        // below the camera's height, while the camera has not moved, so the camera follows upward
        // only.
        Until(() => !Player.Up, 1);
        float top = cam.position.y;
        Host.Wait(0.5f);
        Assert.True(player.position.y < top - 6);
        Assert.Equal(top, cam.position.y);
    }

    [Fact]
    public void ARingStopsTheClimberPinsItsLimbsAndItClimbsAgainAfterSevenTenths()
    {
        Play.Game();
        Host.Swipe(30);
        Until(() => !Player.Up, 2);
        float hit = Player.transform.position.y;
        // The waits below bound the cycle. The limbs are pinned on impact and released within 0.15
        // s. At 0.65 s the climber is still falling and more than 2.5 units down, by 0.75 s it
        // climbs again, and the dust goes between 0.9 and 1.1 s.
        Assert.True(PlayerController.Ik);
        GameObject dust = Object("Dust");
        Host.Wait(0.15f);
        Assert.False(PlayerController.Ik);
        Host.Wait(0.5f);
        Assert.False(Player.Up);
        Assert.True(Player.transform.position.y < hit - 2.5f);
        Host.Wait(0.1f);
        Assert.True(Player.Up);
        Host.Wait(0.15f);
        Assert.False(dust.destroyed);
        Host.Wait(0.2f);
        Assert.True(dust.destroyed);
    }

    [Fact]
    public void TwoOrbsTurnPowerOnWhichBreaksTheRingAboveAndEnds()
    {
        Play.Game();
        Until(() => Game.PScore == 2, 3);
        // The second orb brings the score to 2, and the screen then shows the score, the pause
        // button, the pad and one +1 per orb.
        Assert.Contains("\"2\" <Pause> [pad] \"+1\" \"+1\"", Host.Screen());
        Host.Wait(0.1f);
        // Power is still off 0.1 s after the second orb and is on by 0.3 s.
        Assert.False(Player.Power);
        Until(() => Player.Power, 0.2f);
        float y = Player.transform.position.y;
        Engine.Frame();
        // One powered frame lifts the climber 2 * 5 * step, twice the normal climb of about 5
        // units per second.
        Assert.Equal(2 * 5 * Engine.step, Player.transform.position.y - y, 2);
        Assert.True(Player.Break);
        Assert.Single(All<DestroyScript>(), d => d.gameObject.name == "Fracture");
        Transform ring2 = Object("Ring2").transform;
        Assert.Equal(13, ring2.childCount);
        // All 13 parts of the broken ring are on layer 8, the layer the passed-ring test also
        // finds on ring parts that no longer block.
        Assert.All(Enumerable.Range(0, ring2.childCount), i => Assert.Equal(8, ring2.GetChild(i).gameObject.layer));
        Host.Wait(0.3f);
        Assert.False(Player.Power);
        Assert.False(Player.Break);
    }

    [Theory]
    [InlineData("Ring", false)]
    [InlineData("Ring", true)]
    [InlineData("Spike", false)]
    [InlineData("Spike", true)]
    public void OnlyAnUnpoweredClimberIsStoppedByARingOrKilledByASpike(string above, bool powered)
    {
        Play.Game();
        if (above == "Ring") Place(5, 30);
        else Place(10, Host.Gap(0, 2));
        Player.Power = powered;
        Host.Wait(0.5f);
        // Stopped means no longer climbing for a ring and game over for a spike; a powered climber
        // must get past either one within half a second.
        bool stopped = above == "Ring" ? !Player.Up : Player.GameOver;
        Assert.Equal(!powered, stopped);
    }

    [Fact]
    public void APassedRingStopsBlockingButKeepsItsOrbsAndLeavingTheTopRemovesThePiece()
    {
        Play.Game();
        Until(() => Game.PScore == 1, 3);
        Transform ring1 = Object("Ring1").transform;
        // Every part of a passed ring is on layer 8 except the Power-tagged orbs, which stay on
        // layer 0, and at least one orb remains.
        foreach (Transform part in Enumerable.Range(0, ring1.childCount).Select(ring1.GetChild))
            Assert.Equal(part.gameObject.tag == "Power" ? 0 : 8, part.gameObject.layer);
        Assert.Contains(Enumerable.Range(0, ring1.childCount), i => ring1.GetChild(i).gameObject.tag == "Power");

        GameObject tier = Object("Start tier");
        // The start tier is still there 0.2 s after this and is removed within 0.5 s more.
        Place(41.6f, Host.Gap(0, 4));
        Host.Wait(0.2f);
        Assert.False(tier.destroyed);
        Until(() => tier.destroyed, 0.5f);
    }

    [Fact]
    public void ReachingAPieceTriggerStacksAnEasyPieceAbove()
    {
        Play.Game();
        Until(() => Turned.childCount == 2, 3);
        Transform added = Turned.GetChild(1);
        Assert.StartsWith("Easy", added.gameObject.name);
        // The new piece sits one PieceHeight above the start piece, to three decimals.
        Assert.Equal(Host.PieceHeight, added.position.y - Game.LevelsParent.transform.position.y, 3);
        // One more frame is needed before column 0 of the start piece holds the new piece.
        Engine.Frame();
        Transform column = Game.LevelsParent.transform.GetChild(0);
        Assert.Equal(1, column.childCount);
        Assert.StartsWith("Easy", column.GetChild(0).gameObject.name);
    }

    [Theory]
    [InlineData(30, "Easy")]
    [InlineData(90, "Medium")]
    [InlineData(91, "Hard")]
    public void TheNextPieceComesFromTheBandOfThePlayTime(float timer, string band)
    {
        Play.Game();
        // Timer is set one step short so that the frame below brings it to the case's value. 90
        // still gives Medium and 91 gives Hard.
        Game.Timer = timer - Engine.step;
        Place(9.5f);
        Engine.Frame();
        Assert.StartsWith(band, Turned.GetChild(1).gameObject.name);
    }

    [Fact]
    public void TheSamePieceNeverComesTwiceInARow()
    {
        Play.Game();
        var pieces = new List<string>();
        for (int k = 1; k <= 6; k++)
        {
            // Piece k's trigger is reached at 9.5 plus k - 1 piece heights, so six pieces stack
            // one above another, 0.1 s apart.
            Place((k - 1) * Host.PieceHeight + 9.5f);
            Until(() => Turned.childCount == k + 1, 0.2f);
            pieces.Add(Turned.GetChild(k).gameObject.name);
            Host.Wait(0.1f);
        }
        // Only neighbouring pieces are compared.
        Assert.All(Enumerable.Range(1, 5), i => Assert.NotEqual(pieces[i - 1], pieces[i]));
    }

    /// <summary>
    /// In the first case a score of 5 beats the saved 3, so 5 is saved. In the second a score of 2
    /// does not, so 3 stays. The panel shows the old high score in both.
    /// </summary>
    [Theory]
    [InlineData("Spike", 10, 2, 5, 3, 5)]
    [InlineData("SideSpike", 26, 0, 2, 3, 3)]
    public void ASpikeKillsAndTheGameOverPanelShowsTheScoresTwoSecondsLater(string spike, float height, int ring, int score, int high, int saved)
    {
        Play.Game(("HighScore", high));
        Game.PScore = score;
        Place(height, Host.Gap(0, ring));
        // The spike must be straight above and within 4 units, so each case hits the kind of spike
        // its name says.
        Assert.True(Physics.Raycast(Player.transform.position, Vector3.up, out RaycastHit hit, 4) && hit.collider.tag == spike);
        Until(() => Player.GameOver, 0.5f);
        Assert.False(Shows("GamePlayCanvas") && Host.Screen().Contains("<Pause>"));
        Assert.False(Game.ControllerTouchPad.activeSelf);
        Assert.Equal(score.ToString(), Game.CurrentScore.text);
        Assert.Equal(high.ToString(), Game.HighScoreT.text);
        float y = Player.transform.position.y;
        // The climber falls more than 5 units while the panel waits, and the panel appears between
        // 1.9 and 2.1 s after death.
        Host.Wait(1.9f);
        Assert.True(Player.transform.position.y < y - 5);
        Assert.False(Shows("GameOver"));
        Host.Wait(0.2f);
        Assert.True(Shows("GameOver"));
        Assert.Equal(saved, PlayerPrefs.GetInt("HighScore"));
    }

    [Theory]
    [InlineData("finish")]
    [InlineData("skip")]
    [InlineData("fail")]
    [InlineData("none")]
    [InlineData("no")]
    public void TheHitThatMatchesTheCounterOffersAContinueThatOnlyAFinishedAdGives(string viewer)
    {
        // A RandomCounter of 1 makes this first spike hit pause the game with the continue menu
        // instead of ending it.
        Play.Game(("RandomCounter", 1));
        Place(10, Host.Gap(0, 2));
        Until(() => Time.timeScale == 0, 0.5f);
        Assert.False(Player.GameOver);
        Assert.True(Shows("ContinueMenu"));
        Assert.False(Game.ControllerTouchPad.activeSelf);
        if (viewer == "no")
        {
            Tap("No");
        }
        else
        {
            // The queued ad outcome answers the Yes tap. Only a finished ad continues; every other
            // outcome, and No, leads to the main menu.
            Host.Do(new[] { "ad", viewer });
            Tap("Yes");
        }
        if (viewer != "finish")
        {
            Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
            return;
        }
        Assert.True(Shows("CountDown") && !Shows("ContinueMenu"));
        // The countdown keeps time stopped for at least 1.6 s and ends by 1.8 s. The climber's
        // collider is then off and is back on within a second.
        Host.Wait(1.6f);
        Assert.Equal(0f, Time.timeScale);
        Host.Wait(0.2f);
        Assert.False(Shows("CountDown"));
        Assert.Equal(1f, Time.timeScale);
        Assert.True(Game.ControllerTouchPad.activeSelf);
        Assert.False(Player.GetComponent<CapsuleCollider>().enabled);
        Host.Wait(1);
        Assert.True(Player.GetComponent<CapsuleCollider>().enabled);
        Assert.False(Player.GameOver);
    }

    [Fact]
    public void PauseStopsTimeResumeRestartsItRestartReloadsAndHomeGoesToTheMenu()
    {
        Play.Game();
        Tap("Pause");
        Assert.Equal(0f, Time.timeScale);
        Assert.True(Shows("PauseMenu"));
        // While paused, the Pause button cannot be tapped and the climber does not move for a
        // whole second.
        Assert.False(Host.Tap("Pause"));
        float y = Player.transform.position.y;
        Host.Wait(1);
        Assert.Equal(y, Player.transform.position.y);
        Tap("Resume");
        Assert.Equal(1f, Time.timeScale);
        Assert.False(Shows("PauseMenu"));

        Game.PScore = 4;
        GameManager before = Game;
        // Restart reloads the Game scene with a new manager, score 0 and time running. Home then
        // leaves for the menu with time running too.
        Tap("Pause", "Restart");
        Assert.Equal("Game", SceneManager.GetActiveScene().name);
        Assert.NotSame(before, Game);
        Assert.Equal(0, Game.PScore);
        Assert.Equal(1f, Time.timeScale);
        Tap("Pause", "Home");
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
        Assert.Equal(1f, Time.timeScale);
    }
}
