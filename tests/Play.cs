using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Advertisements;
using Xunit;

// The engine's state is static, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts the host's scenes on empty prefs and finds what they hold.</summary>
static class Play
{
    public static void Start(int scene, params (string key, object value)[] prefs)
    {
        PlayerPrefs.Open(Path.GetTempFileName());
        foreach ((string key, object value) in prefs) PlayerPrefs.SetString(key, value.ToString());
        Time.timeScale = 1;
        Advertisement.nextResult = ShowResult.Finished;
        Host.Setup();
        Engine.Load(scene);
        Engine.Frame();
    }

    /// <summary>The game scene with the pad at speed 1 and spikes that kill on the first hit, unless told otherwise.</summary>
    public static void Game(params (string key, object value)[] prefs) =>
        Start(1, new (string, object)[] { ("Sensitivity", 1), ("First", 1), ("RandomCounter", 3) }.Concat(prefs).ToArray());

    public static GameObject Object(string name) => Engine.objects.First(g => g.name == name && g.activeInHierarchy);

    public static T[] All<T>() where T : Component =>
        Engine.objects.Where(g => g.activeInHierarchy).Select(g => g.GetComponent<T>()).Where(c => c != null).ToArray();

    /// <summary>Whether the screen lists this panel as open.</summary>
    public static bool Shows(string panel) => Host.Screen().Contains("\n  " + panel + ":");

    public static void Tap(params string[] names)
    {
        foreach (string name in names)
        {
            Assert.True(Host.Tap(name), "could not tap " + name);
            Engine.Frame();
        }
    }

    /// <summary>Runs frames until the condition holds, failing after this many seconds.</summary>
    public static void Until(System.Func<bool> done, float seconds)
    {
        for (int i = 0; i < seconds / Engine.step && !done(); i++) Engine.Frame();
        Assert.True(done(), "not reached in " + seconds + " s");
    }

    public static MainMenuManager Menu => MainMenuManager.MMInstance;
    public static DailyBonusScript Bonus => Menu.GetComponent<DailyBonusScript>();
    public static PlayerController Player => GameManager.Instance.SelectChar.GetComponent<PlayerController>();
    public static Transform Turned => GameManager.Instance.ControllerTouchPad.GetComponent<ETCTouchPad>().axisX.directTransform;

    /// <summary>Puts the climber at a height on the tower's axis, with the tower turned by this much.</summary>
    public static void Place(float height, float turn = 0)
    {
        Host.Swipe(turn - Turned.rotation.yaw);
        Player.transform.position = new Vector3(0, height, 0);
    }
}
