/*
 * Gives each xunit test a freshly reset engine: the constructor captures console output, registers
 * and resets the host, sets new database and ad instances, seeds randomness and steps into the
 * Start scene. Dispose fails the test if any engine exception was counted. Helpers run text
 * commands and reach the map or a level by writing saved progress first.
 */
using System;
using System.IO;
using System.Linq;
using Firebase.Database;
using GoogleMobileAds.Api;
using TMPro;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// A fresh world for each test, built by the host's own scene builders and driven by the host's commands.
public abstract class World : IDisposable
{
    protected readonly StringWriter Output = new StringWriter();

    protected World()
    {
        Console.SetOut(Output);
        Program.Register();
        Engine.Reset();
        FirebaseDatabase.DefaultInstance = new FirebaseDatabase();
        RewardBasedVideoAd.Instance = new RewardBasedVideoAd();
        UnityPurchasing.ApprovePurchases = false;
        // A fixed seed makes random outcomes repeat between runs.
        UnityEngine.Random.InitState(7);
        Engine.LoadScene("Start");
        Engine.Step(2);
    }

    public void Dispose()
    {
        // The captured output becomes the failure message.
        Assert.True(Engine.Exceptions == 0, Output.ToString());
    }

    protected static void Run(params string[] lines)
    {
        foreach (string line in lines)
            Program.Run(line);
    }

    /// <summary>
    /// Returns the most recently created match, or null when none exists.
    /// </summary>
    protected static GameObject Find(string name) => Engine.Objects.LastOrDefault(o => o.name == name);

    protected static bool Shown(string name) => Find(name)?.activeInHierarchy == true;

    protected static string Text(string name)
    {
        GameObject go = Find(name);
        // The name must exist; otherwise go is null.
        return go.GetComponent<Text>()?.text ?? go.GetComponent<TextMeshProUGUI>().text;
    }

    // the map with the promotion closed; levels opened and made current as the saved progress says
    protected static void ToMap(int openLevels = 1, int current = 1)
    {
        for (int level = 1; level <= openLevels; level++)
            PlayerPrefs.SetInt(level.ToString(), Math.Max(1, PlayerPrefs.GetInt(level.ToString())));
        PlayerPrefs.SetInt("CurrentLevel", current);
        Run("click Play", "wait 1", "click ClosePromo");
    }

    protected static void ToLevel(int level)
    {
        ToMap(level, level);
        Engine.Step(1);
        Run("click " + level, "click Play", "wait 1");
    }

    protected static GameManager Game => GameManager.Instance;
}
