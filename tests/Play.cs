/*
 * Shared base for the player-style tests. Start resets static state through reflection and the
 * preference and ad flags, then starts the host on a scene. Run feeds event strings to the host
 * one by one, in order. The remaining helpers read scene objects, the engine log and the "data"
 * save, so they reflect whatever Start and Run produced.
 */
using System.Collections;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Advertisements;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Runs the host as a player would: a fresh engine, a scene, then host events.
public abstract class Play
{
    protected static void Start(int scene = 0)
    {
        ((IList)typeof(VSound).GetField("clips", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
        // Tests switch these off (the popup test sets adsOff), so every Start turns them back on.
        VPreferences.soundEnabled.Value = VPreferences.musicEnabled.Value = true;
        Advertisement.adsOff = false;
        Host.Start(scene);
    }

    protected static void Run(params string[] events)
    {
        foreach (var e in events) Host.Run(e);
    }

    protected static GameObject Find(string name) => GameObject.Find(name);
    protected static T Find<T>(string name) => GameObject.Find(name).GetComponent<T>();
    protected static bool Logged(string line) => Engine.log.Contains(line);
    /// <summary>
    /// Matches by prefix, so "sound: die" counts every line that begins that way.
    /// </summary>
    protected static int Count(string prefix) => Engine.log.Count(l => l.StartsWith(prefix));
    protected static DataSave Saved => (DataSave)PlayerPrefsSerializer.Load("data");
    protected static string Title => Find<UnityEngine.UI.Text>("title").text;

    protected static void NoExceptions() => Assert.DoesNotContain(Engine.log, l => l.StartsWith("exception"));

    // Menu to level n (already open) in scene 1.
    protected static void ToLevel(int n) => Run("tap play", "wait 1", "tap choose" + n, "wait 1");

    /// <summary>
    /// Collects both pickups, enters the portal, then waits past the completion overlay's delay.
    /// </summary>
    protected static void Win() => Run("touch hero collect0", "touch hero collect1", "touch hero portal", "wait 1.1");
}
