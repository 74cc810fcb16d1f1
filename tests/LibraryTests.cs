using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Galroza.UI.Binding;
using Galroza.UI.Binding.Nodes;
using Galroza.Utils;
using UnityEngine;
using UnityEngine.Hosting;
using UnityEngine.UI;
using Xunit;

public class LibraryTests : SceneTest
{
    public enum Slot { A, B, C }

    public class Store : MonoBehaviour
    {
        public Dictionary<Slot, Bindable<int>> Counts = new Dictionary<Slot, Bindable<int>> { [Slot.A] = new Bindable<int>(), [Slot.B] = new Bindable<int>() };
        public Bindable<DateTime> When = new Bindable<DateTime>();
    }

    public class FogProbe : MonoBehaviour
    {
        public bool fogSeen;
        void OnPreRender() { fogSeen = RenderSettings.fog; }
    }

    public class Lone : MonoSingleton<Lone> { }

    const string Kiosk = "AndroidJavaObject.Call: com.wroclawstudio.kioskmode.KioskActivity.context.";

    [Fact]
    public void ScreenHelpersFitTheScreenFollowTheDeviceAndFadeTheSplash()
    {
        Player.SetScreen(3840, 2160);
        Player.SetAcceleration(new Vector3(-Mathf.Sin(30 * Mathf.Deg2Rad), -Mathf.Cos(30 * Mathf.Deg2Rad), 0));
        Player.SetOrientation(DeviceOrientation.LandscapeLeft);
        Load();
        FogProbe probe = Find("Main Camera").AddComponent<FogProbe>();
        CanvasGroup splash = Find<CanvasGroup>("Canvas/Splash");
        CanvasRenderer hint = Find<CanvasRenderer>("Canvas/Exit Hint");

        Player.RunSeconds(1);
        Assert.Equal(1, splash.alpha);
        Assert.True(hint.GetAlpha() > 0.9f);
        Assert.True(probe.fogSeen);
        Assert.False(RenderSettings.fog);
        Assert.Equal(30, Find("Background").transform.eulerAngles.z, 1);
        Assert.Equal(180, Find("Tank/Particles").transform.eulerAngles.z, 1);
        // Cells scale by 2160 / 1080; the spacing gives the growth back.
        GridLayoutGroup grid = Find<GridLayoutGroup>("Canvas/Item Selectors/Fish/Grid");
        Assert.Equal(new Vector2(200, 200), grid.cellSize);
        Assert.Equal(new Vector2(-100, -100), grid.spacing);
        Assert.Equal("Aquarium", TextAt("Canvas/Menus/Main/Title"));
        Assert.True(Find("Canvas/Menus/Main/Exit").activeSelf);
        Assert.True(Find("Canvas/Menus/Main/Upgrade").activeSelf);

        // Sand fills the view (10 units high) exactly; the background covers it.
        Vector3 sand = Find("Sand").transform.localScale, back = Find("Background").transform.localScale;
        Assert.Equal(10f / 1080 * 1920 / 19.2f, sand.x, 3);
        Assert.Equal(10f / 3, sand.y, 3);
        Assert.True(back.x * 19.2f >= 17.7f && back.y * 10.8f >= 9.99f);
        Player.SetScreen(1080, 1920);
        Player.Step();
        Assert.Equal(10f / 1920 * 1080 / 19.2f, Find("Sand").transform.localScale.x, 3);

        Player.RunSeconds(2.5f);
        Assert.InRange(splash.alpha, 0.01f, 0.99f);
        Player.RunSeconds(1.5f);
        Assert.Null(Player.Find("Canvas/Splash"));
        Assert.True(hint.GetAlpha() < 0.05f);
        hint.GetComponent<Fader>().FadeIn();
        Player.RunSeconds(1);
        Assert.True(hint.GetAlpha() > 0.9f);
        Player.RunSeconds(2);
        Assert.True(hint.GetAlpha() < 0.05f);

        Assert.False(Logged(Kiosk));
        Press("Canvas/Menus/Main/Play");
        Assert.True(Logged(Kiosk + "startLock"));
        ChildLock.Instance.TurnImmersiveModeOff();
        Assert.True(Logged(Kiosk + "stopLock"));
        Assert.False(Logged("Exception:"));
    }

    // The start's options reach the scene, show prints what the helpers changed, and a bad
    // value prints the usage.
    [Fact]
    public void TheStartTakesItsScreenAndStoreAndRefusesABadValue()
    {
        TextWriter console = Console.Out;
        StringWriter output = new StringWriter();
        Console.SetOut(output);
        Console.SetIn(new StringReader("wait 1\ncall GameSettings.RateGame\nshow Canvas/Item Selectors/Fish/Grid\nshow Background\n"));
        string prefs = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        try
        {
            Assert.Equal(0, Program.Main(new[] { "--prefs", prefs, "--server", SettingsServer.Url, "--store", "iOS", "--screen", "1080x2160" }));
            Assert.Equal(2, Program.Main(new[] { "--platform", "Nope" }));
        }
        finally
        {
            Console.SetOut(console);
            Directory.Delete(prefs, true);
        }
        Assert.Contains("Application.OpenURL: itms-apps://itunes.apple.com/app/galroza-learning/id1113097603", output.ToString());
        Assert.Contains("Grid [active] at (0.00, 0.00, 0.00) cell (200.00, 200.00) spacing (-100.00, -100.00)", output.ToString());
        Assert.Matches(@"Background \[active\] at \(0.00, 0.00, 0.00\) scale \(\d", output.ToString());
        Assert.Contains("options: [--full]", output.ToString());
    }

    // A fade ends exactly at its target: fully shown, then fully hidden.
    [Fact]
    public void FaderFadesAllTheWayToItsTarget()
    {
        Load();
        CanvasRenderer hint = Find<CanvasRenderer>("Canvas/Exit Hint");
        Player.RunSeconds(1);
        Assert.Equal(1, hint.GetAlpha());
        Player.RunSeconds(4);
        Assert.Equal(0, hint.GetAlpha());
    }

    [Fact]
    public void AutoStretchSpriteKeepsTheSpritesProportions()
    {
        Load();
        // The background keeps its aspect ratio: both axes scale alike.
        Vector3 scale = Find("Background").transform.localScale;
        Assert.Equal(scale.x, scale.y, 3);
    }

    [Fact]
    public void LoadingAContentSceneUnloadsThePreviousOneAndRaisesItsEvents()
    {
        Load();
        SceneManager loader = SceneManager.Instance;
        int begun = 0, initial = 0, loaded = 0;
        loader.OnBeginSceneLoading.AddListener(() => begun++);
        loader.OnInitialSceneLoaded.AddListener(() => initial++);
        loader.OnSceneLoaded.AddListener(() => loaded++);

        loader.BeginLoadScene(1);
        Assert.Equal(1, begun);
        Assert.True(loader.IsSceneLoading);
        Assert.True(Player.StepUntil(() => !loader.IsSceneLoading, 10));
        Assert.Equal((1, 0), (initial, loaded));
        Assert.True(Logged("SceneManager: scene 1 loading (Additive)"));

        loader.BeginLoadScene(2);
        Assert.True(Logged("SceneManager: scene 1 unloaded"));
        Assert.True(loader.IsSceneLoading);
        Assert.True(Player.StepUntil(() => !loader.IsSceneLoading, 10));
        Assert.Equal((2, 1, 1), (begun, initial, loaded));
        Assert.False(UnityEngine.SceneManagement.SceneManager.IsLoaded(1));
        Assert.True(UnityEngine.SceneManagement.SceneManager.IsLoaded(2));
    }

    [Fact]
    public void BindersPushValuesAndNodesCompute()
    {
        Load();
        Press("Canvas/Menus/Main/Fish");
        Player.RunSeconds(0.2f);
        GameSettings settings = GameSettings.Instance;
        settings.UnlockUntilTime.Value = "Unlocked until noon";
        Assert.Equal("Unlocked until noon", TextAt("Canvas/Menus/Fish/Unlocked Until"));
        GameObject video = Find("Canvas/Menus/Fish/Free Version/Video");
        Assert.True(video.activeSelf);
        settings.EnableAds.Value = false;
        Assert.False(video.activeSelf);
        AdvancedBinder binder = Find<AdvancedBinder>("Canvas/Menus/Fish/Video Binding");
        binder.enabled = false;
        settings.EnableAds.Value = true;
        Assert.False(video.activeSelf);
        binder.enabled = true;
        Assert.True(video.activeSelf);

        ConstantValue a = null, b = null;
        ConstantColour red = null;
        ConstantEnum day = null;
        Equality eq = null;
        IntToTimeSpan span = null;
        LogicalAnd and = null;
        LogicalAndMultiple all = null;
        LogicalAnyOf any = null;
        ConditionalString pick = null;
        DateStringFormatter date = null;
        Store store = null;
        Text label = null;
        Player.LoadScene(() =>
        {
            GameObject go = new GameObject("Nodes");
            store = go.AddComponent<Store>();
            store.When.Value = new DateTime(2024, 5, 1);
            a = go.AddComponent<ConstantValue>();
            Player.SetField(a, "intValue", 90);
            Player.SetField(a, "boolValue", true);
            Player.SetField(a, "stringValue", "{0:yyyy}/{1:MM}");
            b = go.AddComponent<ConstantValue>();
            red = go.AddComponent<ConstantColour>();
            Player.SetField(red, "value", Color.red);
            day = go.AddComponent<ConstantEnum>();
            Player.SetField(day, "enumValue", 3);
            Player.SetField(day, "assemblyQualifiedTypeName", typeof(DayOfWeek).AssemblyQualifiedName);
            eq = go.AddComponent<Equality>();
            eq.First = new BindReference(a, "IntOutput");
            eq.Second = new BindReference(b, "IntOutput");
            span = go.AddComponent<IntToTimeSpan>();
            span.Input = new BindReference(store, "Counts", (int)Slot.B);
            and = go.AddComponent<LogicalAnd>();
            and.First = new BindReference(a, "BoolOutput");
            and.Second = new BindReference(b, "BoolOutput");
            all = go.AddComponent<LogicalAndMultiple>();
            all.First = new BindReference(a, "BoolOutput");
            any = go.AddComponent<LogicalAnyOf>();
            any.First = new BindReference(b, "BoolOutput");
            any.Second = new BindReference(a, "BoolOutput");
            pick = go.AddComponent<ConditionalString>();
            pick.Input = new BindReference(a, "BoolOutput");
            pick.IfTrue = new BindReference(day, "Output");
            pick.IfFalse = new BindReference(a, "StringOutput");
            date = go.AddComponent<DateStringFormatter>();
            date.String = new BindReference(a, "StringOutput");
            date.dateTime2 = new BindReference(store, "When");
            go.AddComponent<DebugLogNode>().First = new BindReference(a, "IntOutput");
            BinderOutput output = go.AddComponent<BinderOutput>();
            output.Source = new BindReference(eq, "Output");
            label = new GameObject("Label").AddComponent<Text>();
            output.Target.SetTarget(label, "text");
        });

        Assert.Equal(Color.red, red.Output.Value);
        Assert.Equal("False", label.text);
        b.IntValue = 90;
        Assert.True(eq.Output.Value);
        Assert.Equal("True", label.text);
        Assert.False(and.Output.Value);
        Assert.True(all.Output.Value);
        Assert.True(any.Output.Value);
        Assert.Equal("Wednesday", pick.Output.Value);
        Assert.Equal("0001/05", date.Output.Value);
        store.Counts.Populate(new Dictionary<Slot, int> { [Slot.B] = 150 });
        Assert.Equal(TimeSpan.FromSeconds(150), span.Output.Value);
        Assert.Equal(0, store.Counts[Slot.A].Value);
        Assert.Equal(1, CountLogged("Warning: Nodes - this object has seen a binding change"));
        a.IntValue = 45;
        Assert.Equal(2, CountLogged("Warning: Nodes - this object has seen a binding change"));
        Assert.False(Logged("Exception:"));
    }

    [Fact]
    public void CrcAndHashesMatchTheirReferenceValues()
    {
        Load();
        Assert.DoesNotContain(Log, line => line.StartsWith("Fail"));
        byte[] abc = Encoding.ASCII.GetBytes("abc");
        Assert.Equal(0xCADBBE3Du, CRCUtils.Generate(abc));
        Assert.Equal(CRCUtils.Generate(abc), CRCUtils.Generate("abc", CRCUtils.Case.AsIs));
        Assert.Equal("900150983CD24FB0D6963F7D28E17F72", CRCUtils.GenerateHashFromData(abc));
        string file = Path.GetTempFileName();
        File.WriteAllText(file, "abc");
        Assert.Equal("900150983CD24FB0D6963F7D28E17F72", CRCUtils.GenerateHashFromFile(file));
        byte[] bytes = { 0xC3, 0xA9, 0xFF, 0x00, 0x0A };
        File.WriteAllBytes(file, bytes);
        Assert.Equal(CRCUtils.GenerateHashFromData(bytes), CRCUtils.GenerateHashFromFile(file));
        File.Delete(file);
    }

    [Fact]
    public void FailedDevelopmentAssertLogsAndBreaks()
    {
        // The app's own build checks through NotInvalid down to True.
        Transform fish = new GameObject("Fish").transform;
        HLAssert.NotInvalid(fish, "fish position");
        Assert.Empty(Log);
        fish.position = new Vector3(float.NaN, 0, 0);
        HLAssert.NotInvalid(fish, "fish position");
        Assert.Equal(new[] { "Error: fish position", "Warning: Debug.Break" }, Log);
    }

    [Fact]
    public void EveryKeyUsedHasEnglishTextAndTheTestLanguageSwitches()
    {
        MainScene.Load(true, SettingsServer.Url);
        GameSettings.Instance.enableTestLanguage = true;
        GameSettings.Instance.testLanguage = LanguageCode.DE;
        Player.Step();
        Assert.Equal(LanguageCode.DE, Language.CurrentLanguage());
        Assert.Equal("TITLE", TextAt("Canvas/Menus/Main/Title"));

        Restart();
        Assert.Equal("Aquarium", TextAt("Canvas/Menus/Main/Title"));
        List<string> keys = new List<string> { "BUTTON_VIDEO", "BUTTON_UPGRADE", "BUTTON_UPGRADE2", "BUTTON_REMOVEADS", "UNLOCKED_UNTIL" };
        void Walk(Transform t)
        {
            LocalisedString text = t.GetComponent<LocalisedString>();
            if (text != null)
                keys.Add(text.key);
            for (int i = 0; i < t.childCount; i++)
                Walk(t.GetChild(i));
        }
        Walk(Find("Canvas").transform);
        Assert.Equal(5 + 13, keys.Count);
        Assert.All(keys, key => Assert.NotEqual(key, Language.Get(key)));
    }

    [Fact]
    public void ASingletonKeepsItsFirstInstanceAndDestroysDuplicates()
    {
        IEnumerator wait = MonoSingleton<Lone>.WaitOnInstance();
        Assert.True(wait.MoveNext());
        Load();
        GameSettings first = GameSettings.Instance;
        GameSettings duplicate = new GameObject("Duplicate").AddComponent<GameSettings>();
        Player.Step();
        Assert.Same(first, GameSettings.Instance);
        Assert.True(duplicate == null);
        Assert.True(Logged("Error: Can only have one instance of singleton type GameSettings - Deleting this one :: Duplicate"));
        Assert.True(wait.MoveNext());
        Lone lone = new GameObject("Lone").AddComponent<Lone>();
        Assert.False(wait.MoveNext());
        Assert.Same(lone, Lone.Instance);
    }

    [Fact]
    public void FullEditionHasNoAdsNoLocksAndEverythingSelectable()
    {
        Load(false);
        Player.RunSeconds(3);
        Assert.False(Find("Canvas/Menus/Main/Upgrade").activeSelf);
        Assert.Equal(8, Find("Canvas/Item Selectors/Fish/Grid").transform.childCount);
        Press("Canvas/Item Selectors/Fish/Grid/7");
        Assert.Equal("0,7", PlayerPrefs.GetString("selectedFishies"));
        Press("Canvas/Menus/Main/Play");
        Assert.False(Logged("Advertisement.Show"));
        Player.RunSeconds(0.2f);
        Press("Canvas/Menus/Game/Back");
        Player.RunSeconds(0.2f);
        Press("Canvas/Menus/Main/Fish");
        Player.RunSeconds(0.2f);
        Assert.False(Find("Canvas/Menus/Fish/Free Version").activeSelf);
        Assert.False(Logged("Exception:"));
        // Nothing is locked, so no locked pop-up either.
        Assert.False(Find("Canvas/Dialogues/Locked Menu").activeSelf);
    }

    [Fact]
    public void BindReferenceReadsDictionaryEntriesAndConvertsValues()
    {
        Store store = new GameObject("Store").AddComponent<Store>();
        store.Counts[Slot.B].Value = 7;
        BindReference entry = new BindReference(store, "Counts", (int)Slot.B);
        Assert.Equal((typeof(int), typeof(Slot)), (entry.ValueType, entry.KeyType));
        Assert.Equal(7, entry.GetValue<int>());
        Assert.Equal("7", entry.GetValue<string>());
        Assert.Equal(0, new BindReference(store, "Counts", (int)Slot.C).GetValue<int>());
        Assert.Throws<InvalidCastException>(() => entry.GetValue<long>());
        BindReference unset = new BindReference();
        Assert.Equal((0, "", null), (unset.GetValue<int>(), unset.GetValue<string>(), unset.GetValue<object>()));

        // A value bound to a string member is written as its ToString.
        Text label = store.gameObject.AddComponent<Text>();
        BindTarget target = new BindTarget();
        target.SetTarget(label, "text");
        target.SetValue(42);
        Assert.Equal("42", label.text);
        target.SetTarget(null, "text");
        Assert.False(target.IsSet);

        // A null value reads as empty text; a listener follows a new target after its old one went.
        ConstantValue first = store.gameObject.AddComponent<ConstantValue>();
        ConstantValue second = store.gameObject.AddComponent<ConstantValue>();
        Assert.Equal("", new BindReference(first, "nullOutput").GetValue<string>());
        BindReference source = new BindReference(first, "IntOutput");
        int changes = 0;
        source.OnValueChanged += () => changes++;
        source.StartListening();
        UnityEngine.Object.Destroy(first);
        Player.Step();
        source.SetTarget(second, "IntOutput");
        second.IntValue = 5;
        Assert.Equal((1, 5), (changes, source.GetValue<int>()));
    }

    [Fact]
    public void StringCrcsFollowCaseAndSeed()
    {
        const string s = "StringWithVariableCase";
        uint asIs = CRCUtils.Generate(s, CRCUtils.Case.AsIs);
        Assert.Equal(0x1B3C8F03u, asIs);
        Assert.Equal(CRCUtils.Generate(s.ToUpper(), CRCUtils.Case.AsIs), CRCUtils.Generate(s));
        Assert.Equal(CRCUtils.Generate(s.ToLower(), CRCUtils.Case.AsIs), CRCUtils.Generate(s, CRCUtils.Case.Lower));
        Assert.NotEqual(asIs, CRCUtils.Generate(s));
        Assert.Equal((int)CRCUtils.Generate(s), CRCUtils.GenerateInt(s));
        Assert.Equal(CRCUtils.GenerateInt(s), CRCUtils.GenerateInt(s, -1));
        Assert.NotEqual(CRCUtils.GenerateInt(s), CRCUtils.GenerateInt(s, 12345));
        Assert.Equal((int)CRCUtils.Generate(s, 12345u), CRCUtils.GenerateInt(s, 12345));
        Assert.Equal(0u, CRCUtils.Generate(null, CRCUtils.Case.AsIs));
        Assert.Equal(0u, CRCUtils.Generate(""));
        Assert.Equal(0u, CRCUtils.Generate(new byte[0]));
    }
}
