/*
 * These tests exercise the item lists under Canvas/Item Selectors: Fish, Particles, Backgrounds,
 * Number Of Fish and Scenes. Each list's grid holds one icon per item, plus a locked twin for each
 * paid item. The helpers find the active icon by its index name, tap it through its Button, and
 * read its green colour as the chosen state. Choices are saved to PlayerPrefs under
 * ItemSelectHelper.PrefKeys and passed on to the poolers and the scene. Other tests cover the
 * parental gate on locked items and on outside links, the fish that Play spawns, and the
 * particles, sound and vibration that a touch sets off.
 */
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Hosting;
using UnityEngine.UI;
using Xunit;

public class SelectionTests : SceneTest
{
    const string Lists = "Canvas/Item Selectors/";

    static Transform[] Icons(string list)
    {
        // These are the grid's direct children, inactive locked twins included.
        return Find(Lists + list + "/Grid").transform.Cast<Transform>().ToArray();
    }

    // The shown icon of item i (of a locked pair, the twin that is active).
    static GameObject Icon(string list, int i)
    {
        // Single throws on zero or on two active icons with one name, so every lookup also checks
        // that exactly one twin is shown.
        return Icons(list).Single(t => t.name == i.ToString() && t.gameObject.activeSelf).gameObject;
    }

    static void Tap(string list, int i)
    {
        // Unlike Press, this invokes the button directly with no active-in-hierarchy check, then
        // runs a frame.
        Icon(list, i).GetComponent<Button>().onClick.Invoke();
        Player.Step();
    }

    static bool Chosen(string list, int i)
    {
        // The only sign of selection read here is a pure green Image colour.
        return Icon(list, i).GetComponent<Image>().color == Color.green;
    }

    static string Saved(ItemSelectHelper.ItemType type)
    {
        // The enum value indexes PrefKeys, so the order of its entries must match ItemType.
        return PlayerPrefs.GetString(ItemSelectHelper.PrefKeys[(int)type]);
    }

    static void Unlock()
    {
        // An unlock time one hour ahead unlocks the paid items, as the later tests show.
        PlayerPrefs.SetString("unlockTime", DateTime.Now.AddHours(1).ToString());
    }

    static Transform[] StartPlay(int fish)
    {
        // Launch pop-ups and fades can delay Main, so this waits until it is shown.
        Player.StepUntil(() => Find("Canvas/Menus/Main").activeInHierarchy);
        Press("Canvas/Menus/Main/Play");
        // StepUntil reports success, so a timeout fails the test rather than returning too few
        // fish.
        Assert.True(Player.StepUntil(() => Find("Tank/Fish").transform.childCount == fish && Find("Tank/Particles").transform.childCount == 1));
        Player.Step();
        return Find("Tank/Fish").transform.Cast<Transform>().ToArray();
    }

    [Fact]
    public void ListsMakeAnIconPerItemWithLockedTwinsAndRestoreSelections()
    {
        MainScene.Load(true, SettingsServer.Url);
        // This is set before the first frames build the grid. With maxItems at 3 the grid holds 4
        // icons, as asserted below.
        Find<SelectItemCreator>(Lists + "Particles/Grid").maxItems = 3;
        Player.Step(3);
        // 8 fish, 2 free: 6 locked twins, shown while locked.
        Transform[] fish = Icons("Fish");
        // 14 icons are 8 items plus 6 locked twins for items 2 to 7.
        Assert.Equal(14, fish.Length);
        for (int i = 2; i < 8; i++)
        {
            Assert.NotNull(Icon("Fish", i).GetComponent<SetLockedAction>());
            Assert.Equal(2, fish.Count(t => t.name == i.ToString()));
        }
        Assert.Equal(4, Icons("Particles").Length);
        Assert.Equal(new[] { "0", "1", "2", "3" }, Icons("Number Of Fish").Select(t => t.name));
        Image art = Find<Image>(Lists + "Fish/Items/Fish 1");
        Image preview = Icon("Fish", 1).transform.Find("Preview").GetComponent<Image>();
        // The icon preview reuses the item's art sprite object as its override.
        Assert.Same(art.sprite, preview.overrideSprite);
        Assert.Equal(art.color, preview.color);
        Assert.Equal("15", Icon("Number Of Fish", 2).transform.Find("Preview").GetComponent<Text>().text);
        Assert.True(Chosen("Fish", 0));

        // Unlocked, the saved free and paid choices come back on the unlocked twins.
        PlayerPrefs.SetString("selectedFishies", "1,3");
        Unlock();
        Restart();
        Player.Step(3);
        Assert.Null(Icon("Fish", 3).GetComponent<SetLockedAction>());
        Assert.Equal(new[] { false, true, false, true }, Enumerable.Range(0, 4).Select(i => Chosen("Fish", i)));
        Assert.Equal(new[] { "Fish 1", "Fish 3" }, FishPooler.Instance.selectedFish.Select(f => f.name));
        Assert.False(Logged("Exception:"));
    }

    [Fact]
    public void ChosenFishAreSavedAndHandedToThePooler()
    {
        Unlock();
        Load();
        Player.Step(3);
        // The saved string goes "0,1", then "1" once 0 is deselected, then "1,3".
        Tap("Fish", 1);
        Tap("Fish", 0);
        Tap("Fish", 3);
        Assert.Equal("1,3", Saved(ItemSelectHelper.ItemType.Fish));
        Assert.Equal(new[] { "Fish 1", "Fish 3" }, FishPooler.Instance.selectedFish.Select(f => f.name));
        Assert.True(Logged("AudioSource.PlayOneShot: Select"));
    }

    [Fact]
    public void SingleChoicesReachParticlesBackgroundFishCountAndScene()
    {
        // With the classic background pref at 1, the Classic child is the one shown in each scene.
        PlayerPrefs.SetInt("classicBackground", 1);
        Load();
        Player.Step(3);
        Tap("Particles", 1);
        Assert.Same(Find<ParticlePlayer>(Lists + "Particles/Items/Particles 1"), ParticlePooler.Instance.particlePrefab);
        Assert.Equal("1", Saved(ItemSelectHelper.ItemType.Particles));

        Color32 water = new Color32(0, 110, 110, 255), sand = new Color32(170, 150, 100, 255);
        Tap("Backgrounds", 1);
        // The colour moves toward its target over time: it differs right after the tap and matches
        // after 1 s.
        Assert.NotEqual(water, (Color32)Find<Renderer>("Background").material.color);
        Player.RunSeconds(1);
        Assert.Equal(water, (Color32)Find<Renderer>("Background").material.color);
        Assert.Equal(sand, (Color32)Find<Renderer>("Sand").material.color);
        Assert.Equal(water, (Color32)RenderSettings.fogColor);

        Tap("Number Of Fish", 2);
        Assert.Equal(15, FishPooler.Instance.NumberOfFish);

        // Clearing the lightmaps lets the test see that choosing a scene installs exactly one.
        LightmapSettings.lightmaps = new LightmapData[0];
        Tap("Scenes", 1);
        // Range(1, 4) covers Scene1 to Scene4, and choosing index 1 turns on Scene2.
        Assert.Equal(new[] { false, true, false, false }, Enumerable.Range(1, 4).Select(i => Find("Scenes/Scene" + i).activeSelf));
        Assert.True(Find("Scenes/Scene2/Classic").activeSelf);
        Assert.False(Find("Scenes/Scene2/Normal").activeSelf);
        Assert.True(Find("Scenes/Scene1/Normal").activeSelf);
        Assert.NotNull(Assert.Single(LightmapSettings.lightmaps).lightmapFar);
        Assert.Equal("1", Saved(ItemSelectHelper.ItemType.Scene));
    }

    [Fact]
    public void LockedItemsAndButtonsPassTheParentalGate()
    {
        Load();
        Player.Step(3);
        const string gate = "Canvas/Dialogues/ParentalGate";
        // The path reaches the shown twin of item 2, the locked one.
        Press(Lists + "Fish/Grid/2");
        Assert.True(Find(gate).activeSelf);
        string question = TextAt(gate + "/Question");
        // The first of the three answers that is not the right one.
        string wrong = Enumerable.Range(0, 3).Select(i => gate + "/Answer" + i).First(p => p != RightAnswerPath());
        Press(wrong);
        Assert.True(Logged("AudioSource.PlayOneShot: Click pitch 0.50"));
        // A wrong answer plays Click at pitch 0.5 and asks a new question.
        Assert.NotEqual(question, TextAt(gate + "/Question"));
        Press(RightAnswerPath());
        Assert.False(Find(gate).activeSelf);
        Assert.True(Find("Canvas/Dialogues/Locked Menu").activeSelf);
        Press("Canvas/Dialogues/Locked Menu/Close");

        // Each button's action is logged only after the gate is passed.
        foreach (var (button, logged) in new[] {
            ("Rate", "Application.OpenURL: market://details?id=com.SolnoRix.GalrozaFishFree"),
            ("Facebook", "Application.OpenURL: fb://"),
            ("Upgrade", "Analytics: event Open Buy Game / Buy Game") })
        {
            Press("Canvas/Menus/Main/" + button);
            Assert.False(Logged(logged));
            Press(RightAnswerPath());
            Assert.True(Logged(logged), logged);
            Assert.False(Find(gate).activeSelf);
        }
        Press("Canvas/Menus/Main/Settings");
        Press(RightAnswerPath());
        // The Settings menu may need several frames to appear, so this allows up to 30.
        Assert.True(Player.StepUntil(() => Find("Canvas/Menus/Settings").activeSelf, 30));
        Assert.False(Logged("Exception:"));
    }

    [Fact]
    public void PlayMakesTheChosenFishEachAtItsOwnDepthAndBackRemovesThem()
    {
        PlayerPrefs.SetString("selectedFishies", "0,1");
        Load();
        Player.RunSeconds(3);
        // 5 fish of 2 kinds: 2 of each and 1 more of either, at 5 depths from StartZ to EndZ.
        Transform[] fish = StartPlay(5);
        Assert.True(Logged("Advertisement.Show: video"));
        Assert.All(new[] { 0, 1 }, id => Assert.InRange(fish.Count(f => f.GetComponent<FishAI3D>().FishID == id), 2, 3));
        // Five depths evenly spaced 9.6 apart: 11.6 + 4 × 9.6 = 50, compared after rounding to one
        // decimal.
        Assert.Equal(new[] { 11.6f, 21.2f, 30.8f, 40.4f, 50f }, fish.Select(f => (float)Math.Round(f.position.z, 1)).OrderBy(z => z));

        Assert.True(Player.StepUntil(() => Find("Canvas/Menus/Game").activeSelf));
        Press("Canvas/Menus/Game/Back");
        // Back removes every fish and particle system from the tank.
        Assert.Equal(0, Find("Tank/Fish").transform.childCount);
        Assert.Equal(0, Find("Tank/Particles").transform.childCount);
        Assert.False(Logged("Exception:"));
    }

    [Fact]
    public void FishSwimAtTheirDepthAndMayFollowAClickOrTouch()
    {
        Load();
        Transform[] fish = StartPlay(5);
        Vector3[] start = fish.Select(f => f.position).ToArray();
        Player.RunSeconds(2.1f);
        for (int i = 0; i < fish.Length; i++)
        {
            Assert.True(Vector3.Distance(start[i], fish[i].position) > 1);
            // Fish swim in their plane, so z stays exact.
            Assert.Equal(start[i].z, fish[i].position.z);
            Assert.True(Quaternion.Angle(Quaternion.identity, fish[i].rotation) > 0.1f);
        }

        // The follow target is private, so it is read by reflection.
        FieldInfo target = typeof(FishAI3D).GetField("screenMoveTarget", BindingFlags.NonPublic | BindingFlags.Instance);
        // This counts the fish whose target equals the screen point with z set to 0.
        Func<Vector2, int> following = p => fish.Count(f => (Vector3)target.GetValue(f.GetComponent<FishAI3D>()) == new Vector3(p.x, p.y, 0));
        Player.Click(new Vector2(100, 900));
        Player.Step();
        // Between 1 and 4 of the 5 fish follow, never none or all.
        Assert.InRange(following(new Vector2(100, 900)), 1, 4);
        Player.RunSeconds(2.1f);
        Player.Touch(new Vector2(1800, 100));
        Player.Step();
        Assert.InRange(following(new Vector2(1800, 100)), 1, 4);
    }

    [Fact]
    public void TouchEmitsParticlesSoundAndVibrationThrottled()
    {
        Load();
        StartPlay(5);
        ParticleSystem particles = Find("Tank/Particles").transform.GetChild(0).GetComponent<ParticleSystem>();
        Player.RunSeconds(2.1f);
        Player.Touch(new Vector2(1440, 810));
        Player.Step();
        // 10 particles where touched (world 4.44, 2.5), one sound at a pitch from 0.5 to 1.5.
        Assert.Equal(10, particles.particleCount);
        Assert.All(particles.emitted, p => Assert.True(Math.Abs(p.position.x - 4.444f) < 0.01f && Math.Abs(p.position.y - 2.5f) < 0.01f));
        // Single fails on a second Bubbles sound. The pitch is the last word, parsed in the
        // invariant culture.
        string sound = Assert.Single(Log, l => l.StartsWith("AudioSource.PlayOneShot: Bubbles 0"));
        float pitch = float.Parse(sound.Split(' ').Last(), System.Globalization.CultureInfo.InvariantCulture);
        // A pitch other than exactly 1 shows that it was randomised.
        Assert.True(pitch >= 0.5f && pitch <= 1.5f && pitch != 1f, sound);
        Assert.Equal(1, CountLogged("Vibration: 100 ms"));

        // Within 2 s a touch adds no particles or sound; vibration waits 0.1 s.
        Player.Touch(new Vector2(960, 540));
        Player.Step();
        // With these 6 frames the second vibration comes after its 0.1 s wait but still within the
        // 2 s particle throttle.
        Player.Step(6);
        Player.Touch(new Vector2(960, 540));
        Player.Step();
        Assert.Equal(10, particles.particleCount);
        Assert.Equal(1, CountLogged("AudioSource.PlayOneShot: Bubbles"));
        Assert.Equal(2, CountLogged("Vibration: 100 ms"));

        Find<Toggle>("Canvas/Menus/Settings/Vibration").isOn = false;
        // The frames let the toggle take effect and clear the vibration wait before the touch.
        Player.Step(6);
        Player.Touch(new Vector2(960, 540));
        Player.Step();
        Assert.Equal(2, CountLogged("Vibration: 100 ms"));
    }

    [Fact]
    public void SingleSelectKeepsOneAndSwapsWhileEmptyFishFallBackToTheDefault()
    {
        Load();
        Player.Step(3);
        Tap("Particles", 1);
        // Tapping a single-select item that is already chosen keeps it chosen.
        Tap("Particles", 1);
        Assert.False(Chosen("Particles", 0));
        Assert.True(Chosen("Particles", 1));
        Assert.Equal("1", Saved(ItemSelectHelper.ItemType.Particles));

        Tap("Fish", 1);
        Assert.Equal("0,1", Saved(ItemSelectHelper.ItemType.Fish));
        Tap("Fish", 0);
        // With items 0 and 1 deselected the list is empty, so it falls back to item 0 and saves
        // "0".
        Tap("Fish", 1);
        Assert.Equal("0", Saved(ItemSelectHelper.ItemType.Fish));
        Assert.True(Chosen("Fish", 0));
        Assert.Equal("Fish 0", Assert.Single(FishPooler.Instance.selectedFish).name);
    }

    [Fact]
    public void BadOrLockedSavedSelectionsFallBackToTheFirstItem()
    {
        // "x" is not a number, so the whole value is rejected and item 0 is chosen, which gives 5
        // fish.
        PlayerPrefs.SetString("selectedNoOfFish", "2,x");
        // A paid fish saved during an unlock that has since run out.
        PlayerPrefs.SetString("selectedFishies", "3");
        Load();
        Player.Step(3);
        Assert.True(Chosen("Number Of Fish", 0));
        Assert.False(Chosen("Number Of Fish", 2));
        Assert.Equal(5, FishPooler.Instance.NumberOfFish);
        Assert.True(Chosen("Fish", 0));
        Assert.Equal("0", Saved(ItemSelectHelper.ItemType.Fish));
        Assert.False(Logged("Exception:"));
    }

    [Fact]
    public void OffTheGatePlatformsALockedItemActsAtOnce()
    {
        // On this platform a locked item skips the gate and shows Locked Menu at once, and
        // Settings opens directly.
        Player.Platform = RuntimePlatform.WindowsPlayer;
        Load();
        Player.Step(3);
        Tap("Fish", 2);
        Assert.False(Find("Canvas/Dialogues/ParentalGate").activeSelf);
        Assert.True(Find("Canvas/Dialogues/Locked Menu").activeSelf);
        Press("Canvas/Dialogues/Locked Menu/Close");
        Press("Canvas/Menus/Main/Settings");
        Assert.True(Player.StepUntil(() => Find("Canvas/Menus/Settings").activeSelf));
    }
}
