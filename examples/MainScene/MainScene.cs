/*
 * Builds the main scene in code and hands it to Player.LoadScene, which runs Build as its
 * callback. Build creates root objects in dependency order: camera and backdrops, the Game
 * services, menus and scenes, poolers, then the canvas with its menus, item lists, buttons and
 * binders. The static prefabs root is shared state: Build assigns it before any MakeList call,
 * because Icon parents every icon prefab under it. The small helpers below Build are its only
 * callers, and each returns the object it made so Build can wire fields across objects.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Hosting;
using UnityEngine.UI;
using Galroza.UI.Binding;
using Galroza.UI.Binding.Nodes;

/// <summary>
/// The main scene, built in code with the app's own classes and wired as the editor would wire
/// it. Item art is a blank placeholder; a fish is an object with no model.
/// </summary>
public static class MainScene
{
    /// <summary>
    /// Root for the icon prefabs made by Icon. It stays inactive, so its children are inactive in
    /// the hierarchy and their components do not run as live UI. It must be set before the first
    /// MakeList call, or Icon dereferences null.
    /// </summary>
    static GameObject prefabs;

    /// <summary>
    /// Loads the scene as the player would: built asleep, then woken. The store is the one the
    /// build is for.
    /// </summary>
    public static void Load(bool freeVersion, string serverUrl, GameSettings.PlatformType store = GameSettings.PlatformType.Android)
    {
        // The lambda captures the three arguments, so Build sees them whenever the player calls
        // it.
        Player.LoadScene(() => Build(freeVersion, serverUrl, store));
    }

    /// <summary>
    /// The steps run in an order the later ones need: background, sand and classicBackground exist
    /// before settings and gameOptions point at them, and prefabs is set before the first MakeList.
    /// </summary>
    static void Build(bool freeVersion, string serverUrl, GameSettings.PlatformType store)
    {
        GameObject cameraObject = Make("Main Camera", null);
        // The MainCamera tag is what Unity's Camera.main looks up.
        cameraObject.tag = "MainCamera";
        // A default camera looks along +z, so at z = -10 it sees objects placed at z = 0.
        cameraObject.transform.position = new Vector3(0, 0, -10);
        Camera camera = cameraObject.AddComponent<Camera>();
        cameraObject.AddComponent<FogEnabler>();

        // The full-screen backdrops are 1920 by 1080, the same as the canvas reference resolution
        // set further down.
        GameObject background = Backdrop("Background", 1920, 1080);
        background.AddComponent<AccelerometerRotate>();
        GameObject sand = Backdrop("Sand", 1920, 300);
        // Sand is a 1920 by 300 strip, unlike the two full-screen backdrops, and is the only
        // backdrop with KeepAspectRatio turned off.
        sand.GetComponent<AutoStretchSprite>().KeepAspectRatio = false;
        GameObject classicBackground = Backdrop("Classic Background", 1920, 1080);

        // Services and settings; Start runs in this order, GameSettings first.
        GameObject game = Make("Game", null);
        GameSettings settings = game.AddComponent<GameSettings>();
        settings.googleAnalytics = game.AddComponent<GoogleAnalyticsV4>();
        OnlineSettings online = game.AddComponent<OnlineSettings>();
        online.SettingsUrl = serverUrl + "fish/settings.json";
        online.ConnectionCheckUrl = serverUrl;
        Ads ads = game.AddComponent<Ads>();
        game.AddComponent<AdsInit>();
        Purchaser purchaser = game.AddComponent<Purchaser>();
        game.AddComponent<ChildLock>();
        game.AddComponent<AccelerometerProcess>();
        game.AddComponent<Vibrator>();
        game.AddComponent<AudioSource>();
        // The edition and store flags are written here, inside Build, so they are in place before
        // the components' Start runs.
        settings.FreeVersion = freeVersion;
        settings.Platform = store;
        settings.audioClick = Clip("Click");
        settings.audioSelect = Clip("Select");
        // The classic backdrop and the normal pair are listed in opposite arrays, so the
        // classic-background setting shows one set and hides the other.
        settings.enableOnClassicBackground = new[] { classicBackground };
        settings.disableOnClassicBackground = new[] { background, sand };

        MenuManager menuManager = Make("Menu Manager", null).AddComponent<MenuManager>();
        menuManager.gameObject.AddComponent<Animator>();
        menuManager.ParentalGatePlatforms = new[] { RuntimePlatform.Android, RuntimePlatform.IPhonePlayer };

        GameObject tank = Make("Tank", null);
        GameObject fishContainer = Make("Fish", tank.transform);
        GameObject particleContainer = Make("Particles", tank.transform);
        particleContainer.AddComponent<OrientationMatch>();

        GameObject scenes = Make("Scenes", null);
        SceneSettings sceneSettings = scenes.AddComponent<SceneSettings>();
        // The array length and the loop count are both 4, and they must match the four
        // SceneItemSelect items made further down, whose ids are also 0 to 3.
        sceneSettings.scenes = new GameObject[4];
        for (int i = 0; i < 4; i++)
        {
            GameObject scene = Make("Scene" + (i + 1), scenes.transform);
            SceneId sceneId = scene.AddComponent<SceneId>();
            // Ids are zero-based while names and resource paths are one-based. For example, i = 0
            // gives "Scene1", id 0 and "Scenes/Main/Scene1/Lightmap-0_comp_light".
            sceneId.id = i;
            sceneId.Normal = Make("Normal", scene.transform);
            sceneId.Classic = Make("Classic", scene.transform);
            // Resources.Load returns null when no asset is at the path, so a missing lightmap
            // leaves this field null and raises no error here.
            sceneId.lightmap = Resources.Load<Texture2D>("Scenes/Main/Scene" + (i + 1) + "/Lightmap-0_comp_light");
            sceneSettings.scenes[i] = scene;
        }
        Make("Scene Loader", null).AddComponent<SceneManager>();

        GameObject options = Make("Options", null);
        GameOptions gameOptions = options.AddComponent<GameOptions>();
        FishPooler fishPooler = options.AddComponent<FishPooler>();
        ParticlePooler particlePooler = options.AddComponent<ParticlePooler>();
        // The poolers sit on the same object as GameOptions and are also handed to it. The
        // containers they fill are the Fish and Particles children of Tank made above.
        gameOptions.fishPooler = fishPooler;
        gameOptions.particlePooler = particlePooler;
        gameOptions.backgroundMaterial = background;
        gameOptions.sandMaterial = sand;
        fishPooler.FishCountainer = fishContainer;
        particlePooler.poolContainer = particleContainer;
        particlePooler.particleCamera = camera;

        // The prefabs root is created before MakeList, which calls Icon.
        prefabs = Make("Prefabs", null);
        // It is deactivated at once, before any icon is parented under it.
        prefabs.SetActive(false);

        GameObject canvas = Make("Canvas", null);
        // Canvas sizes are written against this 1920 by 1080 reference.
        canvas.AddComponent<CanvasScaler>().referenceResolution = new Vector2(1920, 1080);
        Transform menus = Make("Menus", canvas.transform).transform;
        Transform dialogues = Make("Dialogues", canvas.transform).transform;
        // MakeMenu leaves each menu and dialogue inactive; none is shown until something opens it.
        GameObject mainMenu = MakeMenu("Main", menus);
        GameObject fishMenu = MakeMenu("Fish", menus);
        GameObject optionsMenu = MakeMenu("Options", menus);
        GameObject settingsMenu = MakeMenu("Settings", menus);
        GameObject gameMenu = MakeMenu("Game", menus);
        GameObject welcome = MakeMenu("Welcome", dialogues);
        GameObject exitMenu = MakeMenu("Exit Menu", dialogues);
        GameObject lockedMenu = MakeMenu("Locked Menu", dialogues);
        GameObject gate = MakeMenu("ParentalGate", dialogues);
        menuManager.ExitMenu = exitMenu;
        menuManager.ExitFromMenu = mainMenu;
        menuManager.FishSelectMenu = fishMenu;
        // The full edition has nothing locked, so no locked pop-up.
        menuManager.LockedDialog = freeVersion ? lockedMenu : null;

        // Each gate action is its own root object. Only the ShowDialogue and ChangeMenu actions
        // carry a target object: the locked dialogue and the settings menu.
        ParentalGateAction lockedAction = GateAction("Locked Action", ParentalGateAction.ActionType.ShowDialogue, lockedMenu);
        ParentalGateAction buyAction = GateAction("Buy Action", ParentalGateAction.ActionType.OpenBuy, null);
        ParentalGateAction rateAction = GateAction("Rate Action", ParentalGateAction.ActionType.OpenRate, null);
        ParentalGateAction facebookAction = GateAction("Facebook Action", ParentalGateAction.ActionType.OpenFB, null);
        ParentalGateAction settingsAction = GateAction("Settings Action", ParentalGateAction.ActionType.ChangeMenu, settingsMenu);

        // The five lists, in ItemType order.
        GameObject selectors = Make("Item Selectors", canvas.transform);
        ItemSelectors itemSelectors = selectors.AddComponent<ItemSelectors>();
        // Eight colours: fish use indices 0 to 7 and particles 0 to 3, so the fish count of 8 must
        // not exceed this array's length.
        Color[] fishColours = { Color.red, Color.yellow, Color.green, Color.cyan, Color.magenta, Color.blue, Color.white, Color.grey };
        // Fish is the only multi-select list; 2 of its 8 items are free.
        itemSelectors.FishSelector = MakeList<FishItemSelect>(selectors.transform, "Fish", ItemSelectHelper.ItemType.Fish, true, 2, 8, lockedAction, (item, i) =>
        {
            FishAI3D fish = item.AddComponent<FishAI3D>();
            fish.FishID = i;
            fish.rotateSpeed = 90;
            Art(item, fishColours[i]);
        });
        itemSelectors.ParticleSelector = MakeList<ParticleItemSelect>(selectors.transform, "Particles", ItemSelectHelper.ItemType.Particles, false, 2, 4, lockedAction, (item, i) =>
        {
            item.AddComponent<ParticleSystem>();
            item.AddComponent<AudioSource>();
            // Each particle item gets its own placeholder clip, named "Bubbles 0" to "Bubbles 3".
            item.AddComponent<ParticlePlayer>().audioEffect = Clip("Bubbles " + i);
            // i % 2 == 1 turns random start colours on for items 1 and 3 only.
            item.AddComponent<ParticleOptions>().randomiseStartColour = i % 2 == 1;
            Art(item, fishColours[i]);
        });
        // water[i] and sandColours[i] form a pair for background i, so both arrays need as many
        // entries as the count of 4.
        Color32[] water = { new Color32(0, 60, 120, 255), new Color32(0, 110, 110, 255), new Color32(60, 20, 110, 255), new Color32(20, 90, 40, 255) };
        Color32[] sandColours = { new Color32(194, 178, 128, 255), new Color32(170, 150, 100, 255), new Color32(120, 100, 140, 255), new Color32(90, 110, 60, 255) };
        itemSelectors.BackgroundSelector = MakeList<BackgroundItemSelect>(selectors.transform, "Backgrounds", ItemSelectHelper.ItemType.Background, false, 2, 4, lockedAction, (item, i) =>
        {
            BackgroundSettings colours = item.AddComponent<BackgroundSettings>();
            colours.colour = water[i];
            colours.sandColour = sandColours[i];
            Art(item, water[i]);
        });
        // freeItems equals count here, so no number-of-fish option is locked. Items hold 5, 10, 15
        // and 20 fish, and their text shows the same number.
        itemSelectors.NumberOfFishSelector = MakeList<NumberOfFishItemSelect>(selectors.transform, "Number Of Fish", ItemSelectHelper.ItemType.NumberFish, false, 4, 4, lockedAction, (item, i) =>
        {
            item.AddComponent<NumberOfFishSettings>().NumberOfFish = 5 * (i + 1);
            item.AddComponent<Text>().text = (5 * (i + 1)).ToString();
        });
        itemSelectors.SceneSelector = MakeList<SceneItemSelect>(selectors.transform, "Scenes", ItemSelectHelper.ItemType.Scene, false, 2, 4, lockedAction, (item, i) =>
        {
            item.AddComponent<SceneId>().id = i;
            Art(item, Color.white);
        });
        // GetChild(0) is item "Backgrounds 0", since MakeList adds items to ItemContainer in index
        // order; so water[0] with sandColours[0] is the default.
        gameOptions.defaultBackground = itemSelectors.BackgroundSelector.ItemContainer.transform.GetChild(0).GetComponent<BackgroundSettings>();

        // Main menu, the menu that Escape asks to exit from.
        MakeLabel("Title", mainMenu.transform, "TITLE");
        // Play starts the game before switching menus, and the game menu's Back button undoes the
        // two steps in reverse order.
        MakeButton("Play", mainMenu.transform, "BUTTON_PLAY", () => { gameOptions.StartGame(); menuManager.ChangeMenu(gameMenu); });
        MakeButton("Fish", mainMenu.transform, "BUTTON_FISH", () => menuManager.ChangeMenu(fishMenu));
        MakeButton("Options", mainMenu.transform, "BUTTON_OPTIONS", () => menuManager.ChangeMenu(optionsMenu));
        // Settings, Rate, Facebook and Upgrade do not act directly: each passes its gate action to
        // ShowParentalGate.
        MakeButton("Settings", mainMenu.transform, "BUTTON_SETTINGS", () => menuManager.ShowParentalGate(settingsAction));
        // A null key means MakeButton adds no LocalisedString.
        MakeButton("Rate", mainMenu.transform, null, () => menuManager.ShowParentalGate(rateAction));
        MakeButton("Facebook", mainMenu.transform, null, () => menuManager.ShowParentalGate(facebookAction));
        MakeButton("Upgrade", mainMenu.transform, "BUTTON_UPGRADE2", () => menuManager.ShowParentalGate(buyAction)).gameObject.AddComponent<FreeVersionUI>();
        // ExitGame lives on its own root object. Its fader and click event are filled in near the
        // end of Build.
        GameObject exitGame = Make("Exit Game", null);
        ExitGame exit = exitGame.AddComponent<ExitGame>();
        MakeButton("Exit", mainMenu.transform, null, exit.ExitClick).gameObject.AddComponent<EnableForPlatform>();

        // Fish menu: the lists' extras, with what the free edition offers.
        MakeButton("Back", fishMenu.transform, null, menuManager.PreviousMenu);
        // Everything under this group carries FreeVersionUI on the group itself.
        GameObject free = Make("Free Version", fishMenu.transform);
        free.AddComponent<FreeVersionUI>();
        // The three-argument Bind gives each button a Text and binds it to the named member. Here
        // that is the settings' WatchVideoString, then the purchaser's UnlockPermanently and
        // RemoveAds.
        Bind(MakeButton("Video", free.transform, null, ads.ShowRewardedAd).gameObject, settings, "WatchVideoString");
        Bind(MakeButton("Upgrade", free.transform, null, () => menuManager.ShowParentalGate(buyAction)).gameObject, purchaser, "UnlockPermanently");
        Bind(MakeButton("Remove Ads", free.transform, null, settings.OpenBuyRemoveAds).gameObject, purchaser, "RemoveAds");
        Button rateReward = MakeButton("Rate Reward", free.transform, null, settings.OpenRateReward);
        GameObject loading = Make("Loading", free.transform);
        // This object has no Text yet, so Bind adds one and binds it to UnlockUntilTime.
        Bind(Make("Unlocked Until", fishMenu.transform), settings, "UnlockUntilTime");
        // Shown only while online with ads on: an And node drives the video button's SetActive.
        GameObject binding = Make("Video Binding", fishMenu.transform);
        binding.AddComponent<AdvancedBinder>();
        // The two inputs are the online connection state and the settings' EnableAds flag; the
        // node's Output is the binder's source.
        LogicalAnd onlineAndAds = binding.AddComponent<LogicalAnd>();
        onlineAndAds.First = new BindReference(online, "InternetConnection");
        onlineAndAds.Second = new BindReference(settings, "EnableAds");
        BinderOutput show = binding.AddComponent<BinderOutput>();
        show.Source = new BindReference(onlineAndAds, "Output");
        // Find looks up the child by name, so renaming the "Video" button made above breaks this
        // lookup.
        show.Target.SetTarget(free.transform.Find("Video").gameObject, "SetActive");

        MakeButton("Back", optionsMenu.transform, null, menuManager.PreviousMenu);

        MakeButton("Back", settingsMenu.transform, null, menuManager.PreviousMenu);
        // The vibration toggle starts on and the classic one starts off. MakeToggle drops the new
        // value, so SetVibration and SetClassicBackground are called with no argument, and
        // settings keeps a reference to each toggle.
        settings.vibrationToggle = MakeToggle("Vibration", settingsMenu.transform, "SETTINGS_VIBRATION", true, settings.SetVibration);
        settings.classicBackgroundToggle = MakeToggle("Classic Background", settingsMenu.transform, "SETTINGS_CLASSIC", false, settings.SetClassicBackground);
        MakeButton("Restore Purchases", settingsMenu.transform, null, purchaser.RestorePurchases);
        MakeButton("Galroza Wings", settingsMenu.transform, null, settings.OpenGalrozaWings);
        MakeButton("Animal Guardians", settingsMenu.transform, null, settings.OpenAnimalGuardians);
        MakeButton("Neo Duo", settingsMenu.transform, null, settings.OpenNeoDuo);

        // The order mirrors Play: the game ends before the previous menu is restored.
        MakeButton("Back", gameMenu.transform, null, () => { gameOptions.EndGame(); menuManager.PreviousMenu(); });

        // Dialogues.
        MakeLabel("Text", welcome.transform, "WELCOME");
        // Every close, OK and No button in the dialogues calls ExitDialogue with false.
        MakeButton("OK", welcome.transform, null, () => menuManager.ExitDialogue(false));
        MakeLabel("Text", exitMenu.transform, "EXIT_QUESTION");
        MakeButton("Yes", exitMenu.transform, null, settings.QuitGame);
        MakeButton("No", exitMenu.transform, null, () => menuManager.ExitDialogue(false));
        MakeLabel("Text", lockedMenu.transform, "LOCKED_TEXT");
        MakeButton("Video", lockedMenu.transform, null, ads.ShowRewardedAd);
        MakeButton("Buy", lockedMenu.transform, null, () => menuManager.ShowParentalGate(buyAction));
        Button lockedRateReward = MakeButton("Rate Reward", lockedMenu.transform, null, settings.OpenRateReward);
        MakeButton("Close", lockedMenu.transform, null, () => menuManager.ExitDialogue(false));
        // Shown only while offered or loading; the binders sit on an object that stays active.
        GameObject shown = Make("Shown Binding", canvas.transform);
        // Each Bind call adds another SimpleBinder to the same holder. Here the two rate-reward
        // buttons and the loading object each get one binder.
        Bind(shown, settings, "EnableRateReward", rateReward.gameObject, "SetActive");
        Bind(shown, settings, "EnableRateReward", lockedRateReward.gameObject, "SetActive");
        Bind(shown, ads, "LoadingRewarded", loading, "SetActive");
        ParentalGate parentalGate = gate.AddComponent<ParentalGate>();
        menuManager.ParentalGate = parentalGate;
        MakeLabel("Title", gate.transform, "PARENTAL_GATE");
        parentalGate.QuestionText = Make("Question", gate.transform).AddComponent<Text>();
        // Three answer slots, each a button that also carries the Text shown by AnswersText[i].
        parentalGate.AnswersText = new Text[3];
        for (int i = 0; i < 3; i++)
        {
            // The copy gives each lambda its own value. Capturing the loop variable i directly
            // would make every answer button pass 3, its value after the loop.
            int answer = i;
            parentalGate.AnswersText[i] = MakeButton("Answer" + i, gate.transform, null, () => parentalGate.AnswerQuestion(answer)).gameObject.AddComponent<Text>();
        }
        MakeButton("Close", gate.transform, null, () => menuManager.ExitDialogue(false));

        // Escape or the exit button shows the hint; a second tap in time quits.
        GameObject hint = Make("Exit Hint", canvas.transform);
        // The CanvasRenderer carries the hint's alpha, which the show command prints.
        hint.AddComponent<CanvasRenderer>();
        exit.fader = hint.AddComponent<Fader>();
        MakeLabel("Text", hint.transform, "EXIT_HINT");
        Button.ButtonClickedEvent quit = new Button.ButtonClickedEvent();
        quit.AddListener(settings.QuitGame);
        // Player.SetField writes the named field m_OnClick on exit, giving it an event whose one
        // listener is QuitGame.
        Player.SetField(exit, "m_OnClick", quit);

        GameObject splash = Make("Splash", canvas.transform);
        splash.AddComponent<CanvasGroup>();
        splash.AddComponent<SplashScreenFade>();

        // The initial-menu object is handed both the main menu and the welcome dialogue.
        OpenInitialMenu initialMenu = Make("Initial Menu", null).AddComponent<OpenInitialMenu>();
        initialMenu.MainMenu = mainMenu;
        initialMenu.WelcomeMenu = welcome;
        Make("CRC Check", null).AddComponent<CRCUtils_Test>();
    }

    /// <summary>
    /// A null parent leaves the object at the scene root. SetParent with false keeps the local
    /// position, so a new child starts at its parent's origin.
    /// </summary>
    static GameObject Make(string name, Transform parent)
    {
        GameObject go = new GameObject(name);
        if (parent != null)
            go.transform.SetParent(parent, false);
        return go;
    }

    /// <summary>
    /// Every menu and dialogue starts inactive through this helper.
    /// </summary>
    static GameObject MakeMenu(string name, Transform parent)
    {
        GameObject menu = Make(name, parent);
        menu.SetActive(false);
        return menu;
    }

    /// <summary>
    /// The sprite covers the whole blank texture with a centred pivot at 100 pixels per unit; a
    /// 1920 by 1080 backdrop is therefore 19.2 by 10.8 world units.
    /// </summary>
    static Sprite Placeholder(string name, int width, int height)
    {
        Texture2D texture = new Texture2D(width, height);
        texture.name = name;
        return Sprite.Create(texture, new Rect(0, 0, width, height), new Vector2(0.5f, 0.5f), 100);
    }

    /// <summary>
    /// A backdrop is a root object whose sprite renderer shows a placeholder of the given size,
    /// with an AutoStretchSprite beside it.
    /// </summary>
    static GameObject Backdrop(string name, int width, int height)
    {
        GameObject go = Make(name, null);
        go.AddComponent<SpriteRenderer>().sprite = Placeholder(name, width, height);
        go.AddComponent<AutoStretchSprite>();
        return go;
    }

    /// <summary>
    /// 4410 mono samples at 44100 Hz make a 0.1 second, non-streamed clip.
    /// </summary>
    static AudioClip Clip(string name)
    {
        return AudioClip.Create(name, 4410, 1, 44100, false);
    }

    /// <summary>
    /// The item's own name names the 128 by 128 placeholder texture, and the colour tints the
    /// Image.
    /// </summary>
    static void Art(GameObject item, Color colour)
    {
        Image image = item.AddComponent<Image>();
        image.sprite = Placeholder(item.name, 128, 128);
        image.color = colour;
    }

    /// <summary>
    /// Only a LocalisedString is added here, so the Text returned is whichever Text the object has
    /// once that component is added.
    /// </summary>
    static Text MakeLabel(string name, Transform parent, string key)
    {
        GameObject go = Make(name, parent);
        go.AddComponent<LocalisedString>().key = key;
        return go.GetComponent<Text>();
    }

    /// <summary>
    /// The Image goes on before the Button. Localisation is added only when key is not null.
    /// </summary>
    static Button MakeButton(string name, Transform parent, string key, UnityAction onClick)
    {
        GameObject go = Make(name, parent);
        go.AddComponent<Image>();
        Button button = go.AddComponent<Button>();
        button.onClick.AddListener(onClick);
        if (key != null)
            go.AddComponent<LocalisedString>().key = key;
        return button;
    }

    static Toggle MakeToggle(string name, Transform parent, string key, bool isOn, UnityAction onChanged)
    {
        Toggle toggle = Make(name, parent).AddComponent<Toggle>();
        // isOn is set before the listener is added, so the starting value triggers no onChanged
        // call.
        toggle.isOn = isOn;
        // The listener ignores the new bool and calls onChanged with no argument.
        toggle.onValueChanged.AddListener(value => onChanged());
        MakeLabel("Label", toggle.transform, key);
        return toggle;
    }

    static void Bind(GameObject label, UnityEngine.Object source, string member)
    {
        // An existing Text is reused; otherwise one is added. Either way the member is bound to
        // its text property.
        Bind(label, source, member, label.GetComponent<Text>() ?? label.AddComponent<Text>(), "text");
    }

    static void Bind(GameObject holder, UnityEngine.Object source, string member, UnityEngine.Object target, string targetMember)
    {
        // The holder is where the binder component lives, and it can differ from the target. That
        // lets binders for inactive targets sit on an object that stays active.
        SimpleBinder binder = holder.AddComponent<SimpleBinder>();
        binder.Source = new BindReference(source, member);
        binder.Target.SetTarget(target, targetMember);
    }

    static ParentalGateAction GateAction(string name, ParentalGateAction.ActionType type, GameObject target)
    {
        // Each action is a separate root object holding its type and target.
        ParentalGateAction action = Make(name, null).AddComponent<ParentalGateAction>();
        action.Action = type;
        action.ActionObject = target;
        return action;
    }

    /// <summary>
    /// One list: its ItemSelect, a hidden container of items, and a grid that makes an icon per
    /// item from the icon prefab (a locked twin from the locked prefab).
    /// </summary>
    static T MakeList<T>(Transform parent, string name, ItemSelectHelper.ItemType type, bool multiselect, int freeItems, int count,
        ParentalGateAction action, Action<GameObject, int> fill) where T : ItemSelect
    {
        GameObject list = Make(name, parent);
        T select = list.AddComponent<T>();
        select.ItemSelectType = type;
        select.multiselect = multiselect;
        select.action = action;
        select.ItemContainer = Make("Items", list.transform);
        // The container is deactivated before fill runs, so the components that fill adds start
        // out inactive.
        select.ItemContainer.SetActive(false);
        for (int i = 0; i < count; i++)
            fill(Make(name + " " + i, select.ItemContainer.transform), i);

        GameObject grid = Make("Grid", list.transform);
        grid.AddComponent<GridLayoutGroup>();
        grid.AddComponent<GridLayoutScaler>();
        SelectItemCreator creator = grid.AddComponent<SelectItemCreator>();
        creator.itemSelect = select;
        creator.ItemSelectType = type;
        // freeItems is passed on as noOfFreeItems.
        creator.noOfFreeItems = freeItems;
        creator.prefab = Icon(name + " Icon", type, false);
        // freePrefab is given the locked icon.
        creator.freePrefab = Icon(name + " Locked", type, true);
        return select;
    }

    static GameObject Icon(string name, ItemSelectHelper.ItemType type, bool locked)
    {
        GameObject icon = Make(name, prefabs.transform);
        // Locked icons are grey and unlocked icons white.
        icon.AddComponent<Image>().color = locked ? Color.grey : Color.white;
        icon.AddComponent<Button>();
        if (locked)
            icon.AddComponent<SetLockedAction>().itemSelectType = type;
        else
            icon.AddComponent<SetSelectAction>().itemSelectType = type;
        GameObject preview = Make("Preview", icon.transform);
        // NumberFish items carry Text rather than Image art, so their preview is a TextPreview;
        // every other type gets an ItemPreview.
        if (type == ItemSelectHelper.ItemType.NumberFish)
            preview.AddComponent<TextPreview>().itemSelectType = type;
        else
            preview.AddComponent<ItemPreview>().itemSelectType = type;
        return icon;
    }
}
