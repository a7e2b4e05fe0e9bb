using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

// The tests share saved prefs, the scene and the singletons: they run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test starts from cleared prefs and a fresh scene, the start's own, with what it prints captured.</summary>
public abstract class GameTest : IDisposable
{
    /// <summary>
    /// The real console is kept so that Dispose can put it back after the test.
    /// </summary>
    readonly TextWriter console = Console.Out;
    readonly StringWriter output = new StringWriter();
    protected Scene scene;

    protected GameTest()
    {
        Console.SetOut(output);
        // Writes an empty prefs file before the scene starts, so every saved value begins at its
        // default.
        PlayerPrefs.DeleteAll();
        scene = Start();
    }

    public void Dispose() => Console.SetOut(console);

    /// <summary>
    /// Resets the engine but not the prefs, so a second call within a test acts as a restart that
    /// keeps what was saved.
    /// </summary>
    protected static Scene Start()
    {
        var s = Scene.Build();
        // The stub runs Awake and Start only on a frame, so this one frame brings the scene to its
        // first shown state.
        Engine.Frame();
        return s;
    }

    protected string Printed => output.ToString();

    protected static void Wait(double seconds)
    {
        // Uses the frame time in force at the call, rounded to whole frames. Wait(5) at 60 frames
        // a second runs 300 frames, and Wait(1/6 - 1/120) at 120 frames a second runs 19.
        for (int i = 0; i < Math.Round(seconds / Engine.frameTime); i++)
            Engine.Frame();
    }

    protected void Click(string command)
    {
        // Goes through Button.Click, so a hidden or non-interactable button does nothing, though
        // the frame still runs.
        scene.buttons[command].Click();
        Engine.Frame();
    }

    protected static void Press(KeyCode key)
    {
        // Engine.Frame clears the keys at its end, so GetKeyDown sees the key only during this one
        // frame.
        Engine.Press(key);
        Engine.Frame();
    }

    /// <summary>
    /// Gives null when no active Text has that name, for example while the prize panel is hidden.
    /// </summary>
    protected static string Shown(string name) => Object.FindObjectsOfType<Text>().FirstOrDefault(t => t.gameObject.name == name)?.text;

    /// <summary>
    /// Strips trailing spaces and dollar signs, so "25 $" reads as 25. A leading dollar sign, as in
    /// "$100", would make the parse throw.
    /// </summary>
    protected static double Amount(string name) => double.Parse(Shown(name).TrimEnd(' ', '$'), NumberStyles.Number);

    protected void DigAndReturn()
    {
        Click("dig middle");
        // Five seconds covers the whole dig: the dig test finds the digger back home after 1 + 4
        // seconds.
        Wait(5);
    }

    /// <summary>
    /// Stores the time that many seconds before now, written with the current culture's
    /// DateTime.ToString.
    /// </summary>
    protected static void SetTimeAway(double seconds) => PlayerPrefs.SetString("PUKO_LAST_VUNE", DateTime.Now.AddSeconds(-seconds).ToString());
}

public class Jobs : GameTest
{
    [Fact]
    public void StartShowsTheBoxesTheUpgradesAndTheServices()
    {
        Assert.Equal(300, Object.FindObjectsOfType<Cube>().Length);
        Assert.Equal(new[] { "0 $", "15 lt", "15 lt", "$100", "30 m", "$100", "+$120 / h", "$100" },
            new[] { "moneyText", "maxLiterText", "upgrade_1_value_text", "upgrade_1_upgrade_value_text", "upgrade_2_value_text",
                "upgrade_2_upgrade_value_text", "upgrade_3_value_text", "upgrade_3_upgrade_value_text" }.Select(Shown));
        Assert.Equal("unavailableSprite", scene.upgradeManager.upgrade_1_button.image.sprite.name);
        Assert.True(scene.gameManager.doubleButton.interactable);
        Assert.Contains("analytics started", Printed);
        Assert.Contains("banner shown at the bottom", Printed);
        // The second start reads the prefs saved by the first, and the line about given consent
        // may appear only once across both starts.
        Start();
        Assert.Single(Printed.Split('\n'), l => l.Contains("consent given"));
    }

    [Fact]
    public void StartRegistersForPush()
    {
        Assert.Contains("OneSignal: registered for push (YOUR_ONESIGNAL_APP_ID)", Printed);
        Assert.Equal(OneSignal.OSInFocusDisplayOption.Notification, OneSignal.inFocusDisplayType);
    }

    [Theory]
    [InlineData("dig left", -1.6f)]
    [InlineData("dig middle", 0f)]
    [InlineData("dig right", 1.6f)]
    public void DigCrushesItsColumnComesBackAndOffersAPrize(string command, float x)
    {
        Click(command);
        // Right after the first click, both panels and the lane arrows are hidden.
        Assert.False(scene.gameManager.upgradePanel.activeSelf || scene.gameManager.clickerPanel.activeSelf || scene.digger.arrows.activeSelf);
        // A second dig during a dig, clicked without a frame, must not move the digger: the x
        // checked below is still the first command's lane.
        scene.buttons["dig left"].Click();
        Wait(1);
        // After one second of digging, the oil bar is below 20 percent.
        Assert.True(scene.gameManager.progressBar.fillAmount < 0.2f);
        Assert.Equal(x, scene.digger.transform.position.x);
        var crushed = Object.FindObjectsOfType<Cube>();
        // The one box that stood in row 0 of the chosen lane is gone, and every other box remains.
        Assert.Equal(299, crushed.Length);
        Assert.DoesNotContain(crushed, c => c.posOfCube == 0 && Math.Abs(c.transform.position.x - x) < 0.01f);
        Assert.Contains("sound: machine played", Printed);
        Assert.Contains("sound: crush played", Printed);
        Assert.Contains("particles", Printed);
        Wait(4);
        // Four seconds later the digger is home, the panels and arrows show again and all 300
        // boxes stand.
        Assert.Equal(new Vector3(0, 1.5f, 0), scene.digger.transform.position);
        Assert.True(scene.gameManager.upgradePanel.activeSelf && scene.gameManager.clickerPanel.activeSelf && scene.digger.arrows.activeSelf);
        Assert.Equal(300, Object.FindObjectsOfType<Cube>().Length);
        Assert.Equal("Nice Digging!\nYou earned", Shown("prizeDescriptionText"));
        Assert.InRange(Amount("prizeAmountText"), 25, 67);
    }

    [Fact]
    public void CollectPaysThePrizeAndShowsInterstitialsOnACooldown()
    {
        DigAndReturn();
        var prize = Shown("prizeAmountText");
        Click("collect");
        Assert.Equal(prize, Shown("moneyText"));
        // Collect hides the prize panel, so the second click below hits an inactive button and
        // leaves the money as it was.
        Assert.Null(Shown("prizeAmountText"));
        Click("collect");
        Assert.Equal(prize, Shown("moneyText"));
        Assert.DoesNotContain("interstitial", Printed);
        // Fifty seconds of waiting, then two more digs with collects, together must show exactly
        // one interstitial.
        Wait(50);
        DigAndReturn();
        Click("collect");
        DigAndReturn();
        Click("collect");
        Assert.Single(Printed.Split('\n'), l => l.Contains("interstitial ad played"));
    }

    [Fact]
    public void DoublePaysTwiceOnceAndFetchesTheNextAd()
    {
        DigAndReturn();
        var prize = Amount("prizeAmountText");
        Click("double");
        Assert.Contains("rewarded ad played", Printed);
        // Allows one unit either way around twice the prize, to cover rounding in the shown
        // amounts.
        Assert.InRange(Amount("moneyText"), 2 * prize - 1, 2 * prize + 1);
        Assert.Null(Shown("prizeAmountText"));
        Assert.True(scene.monitizer.isIncentivizedAvailable());
        var money = Shown("moneyText");
        // Calling the success handler a second time must leave the money unchanged.
        scene.monitizer.onIncentivizedAdSuccess();
        Assert.Equal(money, Shown("moneyText"));
    }

    [Fact]
    public void UpgradeBuysALevelThatIsKeptOverARestart()
    {
        // Key M gives 100 money, as the next line checks.
        Press(KeyCode.M);
        Assert.Equal("100 $", Shown("moneyText"));
        Assert.Equal("availableSprite", scene.upgradeManager.upgrade_1_button.image.sprite.name);
        Click("upgrade 1");
        Assert.Equal(new[] { "0 $", "18 lt", "18 lt", "$250" }, new[] { "moneyText", "maxLiterText", "upgrade_1_value_text", "upgrade_1_upgrade_value_text" }.Select(Shown));
        Click("upgrade 2");
        Assert.Equal("30 m", Shown("upgrade_2_value_text"));
        Press(KeyCode.M);
        // The rebuilt scene reads the saved prefs: money, tank level and depth are kept.
        scene = Start();
        Assert.Equal(new[] { "100 $", "18 lt", "30 m" }, new[] { "moneyText", "upgrade_1_value_text", "upgrade_2_value_text" }.Select(Shown));
    }

    [Fact]
    public void SoundOffSilencesTheMachineAndTheCrushAndIsKept()
    {
        Click("sound");
        Assert.True(scene.sound.soundOffGo.activeSelf && !scene.sound.soundOnGo.activeSelf);
        DigAndReturn();
        Assert.Contains("particles", Printed);
        Assert.DoesNotContain("sound: machine", Printed);
        Assert.DoesNotContain("sound: crush", Printed);
        Assert.True(Start().sound.soundOffGo.activeSelf);
    }

    [Fact]
    public void KeyDClearsEverySavedValueAndTheMoney()
    {
        Press(KeyCode.M);
        Click("upgrade 1");
        Click("sound");
        Press(KeyCode.D);
        Assert.Equal(new[] { "0 $", "15 lt", "$100" }, new[] { "moneyText", "upgrade_1_value_text", "upgrade_1_upgrade_value_text" }.Select(Shown));
        // The "-" default comes back only when the key is missing, so key D must have deleted the
        // saved keys.
        Assert.Equal("-", PlayerPrefs.GetString("SOUND_ON", "-"));
        Assert.Equal("-", PlayerPrefs.GetString("GDPR_OK", "-"));
    }

    [Fact]
    public void TimeAwayPaysAnIdlePrize()
    {
        Engine.Send("OnApplicationQuit");
        // Quitting saves the current time, which reads back within two seconds of now.
        Assert.InRange((DateTime.Now - scene.gameManager.PUKO_LAST_VUNE).TotalSeconds, 0, 2);
        SetTimeAway(86400);
        scene = Start();
        Assert.Equal("While you were away\nYou earned", Shown("prizeDescriptionText"));
        Assert.Equal("762 $", Shown("prizeAmountText"));
        Click("collect");
        Assert.Equal("762 $", Shown("moneyText"));
    }
}

public class Rules : GameTest
{
    [Fact]
    public void ShowASecretShowsAtMostOneMarkerThatTheRowAllows()
    {
        // Rows 0 to 4 may show only markers 1 to 6, and deeper rows also 8 to 10, so markers 0 and
        // 7 are never allowed to show.
        var shallow = new[] { 1, 2, 3, 4, 5, 6 };
        var deep = new[] { 1, 2, 3, 4, 5, 6, 8, 9, 10 };
        for (int round = 0; round < 10; round++)
        {
            var cubes = Object.FindObjectsOfType<Cube>();
            foreach (var cube in cubes)
            {
                cube.showASecret();
                var shown = Scene.ShownMarkers(cube);
                Assert.True(shown.Length <= 1);
                Assert.All(shown, i => Assert.Contains(i, cube.posOfCube <= 4 ? shallow : deep));
            }
            // Every round needs at least one box that shows gold and at least one that shows
            // nothing.
            Assert.Contains(cubes, c => Scene.ShownMarkers(c).Length > 0);
            Assert.Contains(cubes, c => Scene.ShownMarkers(c).Length == 0);
        }
    }

    [Theory]
    [InlineData(1, "$100", "15 lt", "$100", "30 m", "$100", "+$120 / h")]
    [InlineData(2, "$250", "18 lt", "$190", "40 m", "$200", "+$160 / h")]
    public void UpgradePricesAndValuesFollowTheLevel(int level, params string[] shown)
    {
        var um = scene.upgradeManager;
        // The levels are set directly, and earnMoney(99) is called so that the shown texts are
        // refreshed from them.
        um.UPGRADE_1_LEVEL = um.UPGRADE_2_LEVEL = um.UPGRADE_3_LEVEL = level;
        um.earnMoney(99);
        Assert.Equal(shown, Enumerable.Range(1, 3).SelectMany(n => new[] { $"upgrade_{n}_upgrade_value_text", $"upgrade_{n}_value_text" }).Select(Shown));
        // Ninety-nine money is below the price shown for upgrade 3, so the level and the money
        // must stay as they were.
        Click("upgrade 3");
        Assert.Equal(level, um.UPGRADE_3_LEVEL);
        Assert.Equal("99 $", Shown("moneyText"));
    }

    [Theory]
    [InlineData(6, 762)]
    [InlineData(7, 960)]
    [InlineData(9, 960)]
    [InlineData(10, 4600)]
    public void IdleIncomeIsFlatUpToLevelNineThenThePrice(int level, double perDay)
    {
        scene.upgradeManager.UPGRADE_3_LEVEL = level;
        // Income a second times 86400, rounded: at level 6 it comes to 762 a day.
        Assert.Equal(perDay, Math.Round(scene.upgradeManager.getIdleWinningForOneSecond() * 86400), 6);
    }

    [Theory]
    [InlineData(3, false, null)]
    [InlineData(6, true, null)]
    [InlineData(3 * 3600, true, null)]
    [InlineData(4 * 3600, true, "127 $")]
    [InlineData(3 * 86400, true, "762 $")]
    public void IdlePrizeNeedsFiveSecondsPaysOverAHundredAndStopsAtADay(int secondsAway, bool counted, string offered)
    {
        SetTimeAway(secondsAway);
        scene = Start();
        // The "lastPrize" line is printed only when the time away counts.
        Assert.Equal(counted, Printed.Contains("lastPrize"));
        Assert.Equal(offered, Shown("prizeAmountText"));
    }

    [Fact]
    public void PauseAndQuitSaveTheTimeAwayThatReadsAsNeverSetWhenMissingOrUnreadable()
    {
        // With no saved time, the property reads as DateTime.MinValue.
        Assert.Equal(DateTime.MinValue, scene.gameManager.PUKO_LAST_VUNE);
        // Only a pause with true saves the time. A resume with false leaves it unset.
        Engine.Send("OnApplicationPause", false);
        Assert.Equal(DateTime.MinValue, scene.gameManager.PUKO_LAST_VUNE);
        Engine.Send("OnApplicationPause", true);
        Assert.InRange((DateTime.Now - scene.gameManager.PUKO_LAST_VUNE).TotalSeconds, 0, 2);
        // A value that does not parse as a date also reads as DateTime.MinValue, and the restart
        // then pays no idle prize.
        PlayerPrefs.SetString("PUKO_LAST_VUNE", "yesterday");
        Assert.Equal(DateTime.MinValue, scene.gameManager.PUKO_LAST_VUNE);
        scene = Start();
        Assert.DoesNotContain("lastPrize", Printed);
    }

    [Theory]
    [InlineData(1, 1, 0.015f, 60)]
    [InlineData(2, 1, 0.010f, 60)]
    [InlineData(3, 3, 0.005f, 120)]
    public void OilDrainsByTheAverageOfTheTwoLevelsAtAnyFrameRate(int level1, int level2, float perSixtieth, int framesASecond)
    {
        scene.upgradeManager.UPGRADE_1_LEVEL = level1;
        scene.upgradeManager.UPGRADE_2_LEVEL = level2;
        // Set after Start. Engine.Reset in the next Build puts back 1/60.
        Engine.frameTime = 1f / framesASecond;
        Click("dig middle");
        // At 60 frames a second, the click's frame plus Wait's 9 frames make 10 frames of 1/60. At
        // 120, the click's frame plus 19 frames make 20 frames of 1/120. Either way 1/6 second
        // passes, so the drain equals 10 sixtieths.
        Wait(1 / 6.0 - Engine.frameTime);
        Assert.Equal(1 - 10 * perSixtieth, scene.gameManager.progressBar.fillAmount, 4);
    }

    [Fact]
    public void MoneyIsSavedWithoutItsFraction()
    {
        // 25.9 is saved as "25": the fraction is dropped, not rounded up.
        scene.upgradeManager.earnMoney(25.9);
        Assert.Equal("25", PlayerPrefs.GetString("MONEY", ""));
        Assert.Equal(25, Start().upgradeManager.MONEY);
    }
}
