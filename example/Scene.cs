// The scene that the Unity editor held, built in code: the objects that carry the scripts in src/, with
// their public fields set and the buttons wired to their public methods. The start and the tests use it.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>
/// Holds the scene's parts so the start and the tests can reach them. Build fills the fields and
/// the buttons map, and Screen reads them back, so Screen works only after Build.
/// </summary>
public class Scene
{
    public GameManager gameManager;
    public UpgradeManager upgradeManager;
    public CanetisAmet sound;
    public Monitizer monitizer;
    public Digger digger;
    /// <summary>The buttons by the command that clicks them.</summary>
    public readonly Dictionary<string, Button> buttons = new Dictionary<string, Button>();

    public static Scene Build()
    {
        // Drops every behaviour, timer and coroutine of any earlier scene, so a second Build in
        // one run does not leave stale objects in FindObjectsOfType, Screen or the frame loop.
        Engine.Reset();
        var s = new Scene();
        new GameObject("Main Camera").AddComponent<Camera>();

        var game = new GameObject("Game");
        var gm = s.gameManager = game.AddComponent<GameManager>();
        var um = s.upgradeManager = game.AddComponent<UpgradeManager>();
        var ca = s.sound = game.AddComponent<CanetisAmet>();
        var mz = s.monitizer = game.AddComponent<Monitizer>();
        game.AddComponent<Praefatus>();
        ca.source1 = game.AddComponent<AudioSource>();
        ca.source2 = game.AddComponent<AudioSource>();
        ca.crushSound = new AudioClip { name = "crush" };
        ca.machineSound = new AudioClip { name = "machine" };

        // The box prefab: inactive, so that only its copies play.
        var box = new GameObject("Box");
        // An inactive object's behaviours are left out of the frame loop and out of
        // FindObjectsOfType, so the prefab's Cube is never counted among the boxes that stand.
        box.SetActive(false);
        var cube = box.AddComponent<Cube>();
        // The bound is inclusive, so this fills eleven fields, gold_0 to gold_10. The fields are
        // set by reflection, so a Cube without a public field of one of these names makes Set
        // throw.
        for (int i = 0; i <= 10; i++)
            Set(cube, "gold_" + i, Child("gold_" + i, box));
        // Overlap compares half the summed sizes. Against the digger's default 1-wide collider, a
        // box is touched when the two centres are less than (1.6 + 1) / 2 = 1.3 apart on every
        // axis, so a box in the next lane, 1.6 away, is not touched.
        Child("collider", box).AddComponent<Collider>().size = new Vector3(1.6f, 1.6f, 1.6f);
        gm.boxPrefab = box;

        var dig = new GameObject("Digger");
        // The digger's home position, where the tests expect it to stand again after each dig.
        dig.transform.position = new Vector3(0, 1.5f, 0);
        var d = s.digger = gm.digger = dig.AddComponent<Digger>();
        dig.AddComponent<Collider>();
        d.pipe = Child("pipe", dig).transform;
        d.particlePlayPos = Child("particlePlayPos", dig).transform;
        // Child keeps the new object's world position at the origin, so its local y first comes
        // out as -1.5. This line then places the marker 0.5 below the digger, at world y 1.0.
        d.particlePlayPos.localPosition = new Vector3(0, -0.5f, 0);
        d.crashPasrticle = new GameObject("crashPasrticle").AddComponent<ParticleSystem>();
        d.arrows = new GameObject("arrows");
        // The three arrows sit at local x -1.6, 0 and 1.6, the same spacing as the lanes that the
        // dig buttons pass as -1, 0 and 1.
        for (int i = -1; i <= 1; i++)
            Child("arrow", d.arrows).AddComponent<Arrow>().transform.localPosition = new Vector3(1.6f * i, 3, 0);

        var canvas = new GameObject("Canvas");
        um.moneyText = Text("moneyText", canvas);
        gm.maxLiterText = Text("maxLiterText", canvas);
        gm.progressBar = Child("progressBar", canvas).AddComponent<Image>();
        gm.clickerPanel = Child("clickerPanel", canvas);
        s.Wire("dig left", "digLeftButton", gm.clickerPanel, () => gm.digClicked(-1));
        s.Wire("dig middle", "digMiddleButton", gm.clickerPanel, () => gm.digClicked(0));
        s.Wire("dig right", "digRightButton", gm.clickerPanel, () => gm.digClicked(1));
        gm.upgradePanel = Child("upgradePanel", canvas);
        for (int n = 1; n <= 3; n++)
        {
            // The value is copied once per pass, so each lambda keeps its own 1, 2 or 3. A lambda
            // that captured n would read 4 from all three buttons, because the loop has finished
            // before any click.
            int type = n;
            // Wire registers the button under the command "upgrade n", and the same button goes
            // into the manager's upgrade_n_button field by reflection.
            Set(um, $"upgrade_{n}_button", s.Wire("upgrade " + n, $"upgrade_{n}_button", gm.upgradePanel, () => um.upgradeButtonClicked(type)));
            Set(um, $"upgrade_{n}_value_text", Text($"upgrade_{n}_value_text", gm.upgradePanel));
            Set(um, $"upgrade_{n}_upgrade_value_text", Text($"upgrade_{n}_upgrade_value_text", gm.upgradePanel));
        }
        um.availableSprite = new Sprite { name = "availableSprite" };
        um.unavailableSprite = new Sprite { name = "unavailableSprite" };
        // The on and off icons are children of the sound button, so whether they show also depends
        // on that button being active.
        var soundButton = s.Wire("sound", "soundButton", canvas, ca.soundOnOff).gameObject;
        ca.soundOnGo = Child("soundOnGo", soundButton);
        ca.soundOffGo = Child("soundOffGo", soundButton);

        gm.prizePanel = Child("prizePanel", canvas);
        // Hidden from the start. While it is hidden, Button.Click ignores its buttons and
        // FindObjectsOfType leaves out its texts, so the tests read null for prizeAmountText.
        gm.prizePanel.SetActive(false);
        gm.prizeDescriptionText = Text("prizeDescriptionText", gm.prizePanel);
        gm.prizeAmountText = Text("prizeAmountText", gm.prizePanel);
        s.Wire("collect", "collectButton", gm.prizePanel, () => gm.collected(1));
        gm.doubleButton = s.Wire("double", "doubleButton", gm.prizePanel, mz.ShowIncentivizedAdForDoublePrize);
        return s;
    }

    /// <summary>
    /// A new object starts at the world origin, and the parent setter keeps it there. Under the
    /// digger at y 1.5, the child's local y becomes -1.5, yet it still moves with the digger.
    /// </summary>
    static GameObject Child(string name, GameObject parent)
    {
        var g = new GameObject(name);
        g.transform.parent = parent.transform;
        return g;
    }

    static Text Text(string name, GameObject parent) => Child(name, parent).AddComponent<Text>();

    /// <summary>
    /// Public instance fields only. GetField returns null for any other name, and the call on that
    /// null then throws NullReferenceException.
    /// </summary>
    static void Set(object target, string field, object value) => target.GetType().GetField(field).SetValue(target, value);

    /// <summary>
    /// The indexer replaces an earlier button registered under the same command. Every button gets
    /// an Image, so Screen can read b.image.sprite without a null image.
    /// </summary>
    Button Wire(string command, string name, GameObject parent, Action click)
    {
        var g = Child(name, parent);
        var button = buttons[command] = g.AddComponent<Button>();
        button.image = g.AddComponent<Image>();
        button.onClick = click;
        return button;
    }

    /// <summary>The numbers of the gold markers that the box shows.</summary>
    public static int[] ShownMarkers(Cube cube) => Enumerable.Range(0, 11).Where(i => ((GameObject)typeof(Cube).GetField("gold_" + i).GetValue(cube)).activeSelf).ToArray();

    /// <summary>What the screen shows, as plain lines.</summary>
    public string Screen()
    {
        // Only texts active in the hierarchy are listed, so texts on a hidden panel drop out. Line
        // breaks become spaces so that each text fills one line.
        var lines = Object.FindObjectsOfType<Text>().Select(t => $"{t.gameObject.name}: {t.text.Replace('\n', ' ')}").ToList();
        // P0 prints the fraction as a whole percent: a fillAmount of 0.85 shows as 85 percent.
        lines.Add($"oil bar: {gameManager.progressBar.fillAmount:P0}");
        foreach (var b in Object.FindObjectsOfType<Button>())
            lines.Add($"button {b.gameObject.name}" + (b.image.sprite != null ? $" [{b.image.sprite.name}]" : "") + (b.interactable ? "" : " (disabled)"));
        lines.Add("sound icon: " + (sound.soundOnGo.activeInHierarchy ? "on" : "off"));
        var p = digger.transform.position;
        var boxes = Object.FindObjectsOfType<Cube>();
        // Counts only active Cubes, so the inactive prefab never adds to the number of boxes.
        lines.Add($"camera: digger at ({p.x:F2}, {p.y:F2}), {boxes.Length} boxes stand, {boxes.Count(b => ShownMarkers(b).Length > 0)} show gold, lane arrows {(digger.arrows.activeSelf ? "shown" : "hidden")}");
        return string.Join(Environment.NewLine, lines);
    }
}
