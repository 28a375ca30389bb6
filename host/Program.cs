// The start: plays the part of Unity's player for the game's scripts. It registers what the
// Unity project's asset database would hold (prefabs and scenes, built from the game's own
// components with blank art), loads the first scene, runs the frame loop and turns commands
// read from standard input (or a file) into time, button messages, touches and key presses.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using UnityEngine;

public static class Program
{
    public const string FirstScene = "Start";

    // Inspector fields that point at the owner of a widget (filled from an ancestor) or that the
    // code sets at run time (left empty): never filled with a new child.
    static readonly HashSet<string> OwnerFields = new HashSet<string> {
        "FBonusGridItem.BonusScreen", "FBonusGridItem.StartingCardPanel", "FBonusCardPopup.BonusScreen",
        "FCountdownPanel.Recipient", "FNewsPanel.Recipient", "FNewsPanelItem.NewsPanel", "FPOPPanel.Recipient", "FScreen.InitialFocusObject" };
    const int ArrayLength = 4;      // bonus cards, quest tasks, tabs, boosts, prize icons
    const int GridItems = 60;       // items of the store's and the starting card's grids
    const int MaxDepth = 8;
    static readonly string[] Effects = { "FXNuke", "FXRetaliate", "StompLandEffect", "MechaStompLandEffect", "FireballImpact", "MobDeath" };

    public static int Main(string[] args)
    {
        RegisterAll();
        Start();
        TextReader input = args.Length > 0 ? File.OpenText(args[0]) : Console.In;
        bool echo = args.Length > 0 || Console.IsInputRedirected;
        string line;
        while ((line = input.ReadLine()) != null)
        {
            string[] words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
                continue;
            if (echo)
                Console.WriteLine("> " + line.Trim());
            if (words[0] == "quit")
                break;
            Command(words);
        }
        return 0;
    }

    /// <summary>Loads the first scene and runs its first frame.</summary>
    public static void Start()
    {
        Application.LoadLevel(FirstScene);
        Engine.Step();
    }

    public static void Command(string[] words)
    {
        switch (words[0])
        {
            case "wait":
                float seconds;
                if (words.Length < 2 || !float.TryParse(words[1], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out seconds))
                    goto default;
                Engine.Run(seconds);
                break;
            case "send":
                if (words.Length < 3)
                    goto default;
                GameObject target = GameObject.Find(words[1]);
                if (target == null)
                    Console.WriteLine("no object named " + words[1]);
                else if (words.Length > 3)
                {
                    string arg = string.Join(" ", words.Skip(3));
                    bool boolArg;
                    target.SendMessage(words[2], bool.TryParse(arg, out boolArg) ? (object)boolArg : arg);
                }
                else
                    target.SendMessage(words[2]);
                Engine.Step();
                break;
            case "tap":
                Tap(words, 1);
                break;
            case "tap2":
                Tap(words, 2);
                break;
            case "key":
                KeyCode key;
                if (words.Length < 2 || !Enum.TryParse(words[1], true, out key))
                    goto default;
                Engine.PressKey(key);
                Engine.Step();
                break;
            case "show":
                Console.Write(Show());
                break;
            default:
                Console.WriteLine("commands: wait SECONDS | send OBJECT METHOD [ARG] | tap [SECONDS | OBJECT] | tap2 | key KEYCODE | show | quit");
                break;
        }
    }

    /// <summary>A finger (or two) down in the middle of the screen, held for the seconds given, then up, on what lies
    /// on top there: the named widget (which UICamera.Raycast then reports), else a full-screen button (the story, a
    /// quest's "tap to continue", the countdown's "tap anywhere") when one is on, else the game's world layer.
    /// NGUI's press and click arrive in the frames in which the finger is down and up.</summary>
    static void Tap(string[] words, int fingers)
    {
        float hold = 0f;
        GameObject widget = null;
        if (words.Length > 1 && !float.TryParse(words[1], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out hold)
            && (widget = GameObject.Find(words[1])) == null)
        {
            Console.WriteLine("no object named " + words[1]);
            return;
        }
        ButtonMessage[] buttons = UnityEngine.Object.FindObjectsOfType<ButtonMessage>();
        GameObject target = widget ?? (buttons.Length > 0 ? buttons[0].gameObject : FApp.HUD.GameScreen.WorldLayer);
        Vector2[] points = new Vector2[fingers];
        for (int i = 0; i < fingers; i++)
            points[i] = new Vector2(Screen.width / 2 + 100 * i, Screen.height / 2);
        UICamera.hoveredObject = widget;
        Engine.SetTouch(TouchPhase.Began, points);
        Engine.Step();
        UICamera.Notify(target, "OnPress", true);
        for (float end = Time.realtimeSinceStartup + hold; Time.realtimeSinceStartup < end; )
        {
            Engine.SetTouch(TouchPhase.Stationary, points);
            Engine.Step();
        }
        Engine.SetTouch(TouchPhase.Ended, points);
        Engine.Step();
        UICamera.Notify(target, "OnPress", false);
        UICamera.Notify(target, "OnClick", null);
        Engine.Step();
        UICamera.hoveredObject = null;
    }

    static IEnumerable<Transform> Tree(Transform t)
    {
        yield return t;
        for (int i = 0; i < t.childCount; i++)
            foreach (Transform c in Tree(t.GetChild(i)))
                yield return c;
    }

    /// <summary>The screens, panels and other objects with buttons that are on (by the names a button's message
    /// goes to), each with the text of its active labels, and the run's state.</summary>
    static string Show()
    {
        System.Text.StringBuilder text = new System.Text.StringBuilder();
        foreach (Transform t in UnityEngine.Object.FindObjectsOfType<Transform>())
            if (t.parent == null)
                Show(t, 0, text);
        FWorld world = FApp.World;
        if (world != null && world.Floors != null && world.Hero != null)
            text.Append("World: " + world.GetGameState + ", " + world.Floors.Count + " floors, " + world.Hero.name + " on floor "
                + (world.Hero.FloorID + 1) + " at " + world.Hero.transform.position + "\n");
        return text.ToString();
    }

    static void Show(Transform t, int indent, System.Text.StringBuilder text)
    {
        if (!t.gameObject.activeInHierarchy)
            return;
        bool screen = t.GetComponent<FScreen>() != null || t.GetComponent<FPanel>() != null
            || t.GetComponents<MonoBehaviour>().Any(b => b.GetType().GetMethods().Any(m => m.Name.StartsWith("Button")));
        if (screen)
        {
            text.Append(new string(' ', indent * 2)).Append(t.name).Append('\n');
            indent++;
        }
        UILabel label = t.GetComponent<UILabel>();
        if (label != null && !string.IsNullOrEmpty(label.text))
            text.Append(new string(' ', indent * 2)).Append(t.name).Append(": ").Append(label.text.Replace("\n", " ")).Append('\n');
        for (int i = 0; i < t.childCount; i++)
            Show(t.GetChild(i), indent, text);
    }

    /// <summary>Everything the Unity project holds besides the scripts: settings, prefabs, scenes.</summary>
    public static void RegisterAll()
    {
        Engine.ResourcesPath = Path.Combine(AppContext.BaseDirectory, "Resources");
        foreach (Layers layer in Enum.GetValues(typeof(Layers)))
            Engine.LayerNames[(int)layer] = layer.ToString();
        // the physics settings' layer matrix: the hero's own colliders and the UI's do not meet him
        Physics.IgnoreLayerCollision((int)Layers.Hero, (int)Layers.Hero);
        Physics.IgnoreLayerCollision((int)Layers.Hero, (int)Layers.UI);
        foreach (XmlElement sound in Data("SoundSets").GetElementsByTagName("Sound"))
            Engine.RegisterAsset("Sounds/" + sound.GetAttribute("Name"), new AudioClip { name = sound.GetAttribute("Name") });
        RegisterPrefabs();
        RegisterScenes();
    }

    static void RegisterPrefabs()
    {
        GameObject hud = OnLayer(Build("HUD", true, typeof(FHUD)), "UI");
        FHUD h = hud.GetComponent<FHUD>();
        FGameScreen game = h.GameScreen;
        game.WorldLayer.AddComponent<FHUDWorldLayer>();
        game.HealthBar.foreground = Child(game.HealthBar.gameObject, "Foreground").transform;
        game.HealthBar.foreground.gameObject.AddComponent<UIFilledSprite>();
        ButtonMessage.Wire(game.CountdownPanel.InputButton, game.CountdownPanel.gameObject, "ButtonInput");
        ButtonMessage.Wire(h.QuestScreen.StoryPanel.gameObject, h.QuestScreen.gameObject, "ButtonContinue");
        ButtonMessage.Wire(h.QuestCompleteScreen.TapContinue.gameObject, h.QuestCompleteScreen.gameObject, "ButtonTap");
        FElevatorPanel elevatorPanel = game.ElevatorPanel;
        // the coin and token counts, which the screens look up on their labels
        foreach (UILabel label in new[] { game.CoinLabel, h.BonusCardScreen.Coins, h.BonusCardScreen.Tokens, elevatorPanel.PiggyBankCoins, elevatorPanel.BankCoinValue })
            Add(label.gameObject, typeof(FPinballText), false);
        for (int i = 0; i < ArrayLength; i++)
        {
            elevatorPanel.BonusCardPanels[i].gameObject.AddComponent<Animation>();
            elevatorPanel.BonusCards[i].Index = i;
            elevatorPanel.BonusCards[i].gameObject.AddComponent<BoxCollider>();
            elevatorPanel.BonusCards[i].transform.parent = elevatorPanel.BonusCardPanels[i].transform;
        }
        // widgets inside what the code shows and hides them with: the death screen's buttons (the lives owned on
        // Continue), the announcement's texts, the notification counts, a boost's price on its Buy button
        FKilledPanel killed = game.KilledBar;
        Into(killed.KilledByPanel.gameObject, killed.ContinueButton, killed.FinishButton);
        Into(killed.ContinueButton, killed.LifeZapText);
        Into(game.AnnounceWindow, game.AnnounceWindowTitle, game.AnnounceWindowSubTitle, game.AnnounceWindowText);
        Into(h.MainMenu.NewsNotif, h.MainMenu.NewsNotifCount);
        Into(h.MainMenu.StoreNotif, h.MainMenu.StoreNotifCount);
        Into(game.ButtonBar.StoreNotif, game.ButtonBar.StoreNotifCount);
        Into(game.ButtonBar.ExtraLifeBar.StoreNotif, game.ButtonBar.ExtraLifeBar.StoreNotifText);
        foreach (FBoostPanelEntry boost in game.BoostPanel.Boosts)
            Into(boost.Buy, boost.CostText, boost.CostIcon);
        // the loading screen's tip: its label's Start fills it once the rooms are loaded, so the screen (saved
        // off) is first switched on by the code
        UILabel tip = Child(h.LoadScreen.gameObject, "TipText").AddComponent<UILabel>();
        ((FGetTipText)Add(tip.gameObject, typeof(FGetTipText), false)).Label = tip;
        h.LoadScreen.gameObject.SetActive(false);
        AddGridItems(h.BonusCardScreen.BonusGrid);
        AddGridItems(game.StartingCardPanel.BonusGrid);
        ItemPrefab(h.StatScreen.StatGridItem, typeof(FStatScreenEntry));
        ItemPrefab(h.NewsPanel.NewsGridItemPrefab, typeof(FNewsPanelItem));
        hud.AddComponent<Woken>().Panels = Tree(hud.transform).Where(t => t.GetComponent<FPanel>() != null && !t.gameObject.activeSelf).Select(t => t.gameObject).ToArray();
        Register("Prefabs/HUD", hud);

        Register("Prefabs/Pool", BuildPool());

        GameObject world = Build("World", false, typeof(FWorld));
        world.GetComponent<FWorld>().HeroPrefabs = BuildHeroes();
        Register("Prefabs/World", world);

        GameObject camera = Build("Main Camera", false, typeof(Camera), typeof(FCamera));
        camera.tag = "MainCamera";
        Register("Prefabs/Main Camera", camera);

        // the atlas and font of each resolution (blank), as FAtlasSelector loads them
        foreach (string mode in new[] { "SD", "HD", "HD2" })
        {
            Register("UI/" + mode + "/GameAtlas", Build("GameAtlas", false, typeof(UIAtlas)));
            Register("UI/" + mode + "/GameFont", Build("GameFont", false, typeof(UIFont)));
        }

        Register("Prefabs/Misc/AudioListener", Build("AudioListener", false, typeof(AudioListener), typeof(FAudioListener)));
        Register("Prefabs/Misc/zzzzzzAudioHelper", Build("zzzzzzAudioHelper", false, typeof(AudioSource), typeof(FAudioHelper)));

        foreach (FElevator.ElevatorSide side in Enum.GetValues(typeof(FElevator.ElevatorSide)))
        {
            GameObject elevator = Build("Elevator" + side, true, typeof(FElevator));
            FElevator e = elevator.GetComponent<FElevator>();
            e.Side = side;
            e.OpenAnim = "Open";
            e.IdleAnim = "Idle";
            e.AscendAnim = "Ascend";
            e.CloseAnim = "Close";
            e.AnimationObject.AddComponent<Animation>();
            e.AnimationObject.AddComponent<ElevatorCar>();
            e.PlayerPositioningObject.transform.parent = e.AnimationObject.transform;
            // the car's door zone, across the lane the hero runs in (z 0)
            GameObject trigger = Child(e.AnimationObject, "Trigger");
            trigger.transform.localScale = new Vector3(2f, 2f, 20f);
            trigger.transform.localPosition = new Vector3(0f, 1f, 0f);
            trigger.AddComponent<BoxCollider>().isTrigger = true;
            ((FSendCollisionToParent)Add(trigger, typeof(FSendCollisionToParent), false)).ParentEnterMethod = "EnterElevator";
            Register("Prefabs/Platforms/Elevator" + side, elevator);
            // FWorld puts the room 0.75 above the floor: its floor's top is at the floor's height
            GameObject room = Build("ElevatorRoom" + side, false);
            Slab(room, side == FElevator.ElevatorSide.Left ? -8f : -1f, 9f, -0.75f);
            Register("Prefabs/Platforms/ElevatorRoom" + side, room);
        }
    }

    /// <summary>The hero prefabs named by Heroes.xml, each with the children its parts switch between.</summary>
    static GameObject[] BuildHeroes()
    {
        List<GameObject> heroes = new List<GameObject>();
        foreach (XmlElement hero in Data("Heroes").DocumentElement.ChildNodes.OfType<XmlElement>())
        {
            GameObject prefab = Build(hero.GetAttribute("prefab"), true, typeof(CharacterController), typeof(FHero));
            prefab.GetComponent<CharacterController>().center = new Vector3(0f, 1f, 0f);    // feet at his position
            FHero h = prefab.GetComponent<FHero>();
            // chosen, not known: a floor crossed in about half a minute, jumps of a few units, a quick stomp
            h.HorizontalAcceleration = 20f;
            h.DefaultInitialJumpVelocity = 8f;
            h.SecondaryJumpVelocity = 12f;
            h.StompInitialVelocity = 10f;
            h.AnimationObject.AddComponent<Animation>();
            h.AnimationObject.AddComponent<FHeroAnimObject>();
            h.StompCollider.AddComponent<CapsuleCollider>().isTrigger = true;
            h.MobCollider.AddComponent<CapsuleCollider>();
            h.MobCollider.transform.localPosition = new Vector3(0f, 1f, 0f);
            h.StompLandEffect = "StompLandEffect";
            h.MechaStompLandEffect = "MechaStompLandEffect";
            GameObject collector = Child(prefab, "Collector");
            collector.transform.localPosition = new Vector3(0f, 1f, 0f);
            collector.AddComponent<CapsuleCollider>().isTrigger = true;
            foreach (XmlElement replacement in hero.GetElementsByTagName("Replacement"))
                Child(h.AnimationObject, replacement.GetAttribute("Name"));
            heroes.Add(Register("Prefabs/Heroes/" + prefab.name, OnLayer(prefab, "Hero")));
        }
        return heroes.ToArray();
    }

    /// <summary>The object pool, holding a prefab for each name the code spawns and each prefab Loot.xml names.</summary>
    static GameObject BuildPool()
    {
        GameObject pool = Build("Pool", false, typeof(FObjectManager));
        List<FObjectManager.Entry> entries = pool.GetComponent<FObjectManager>().Prefabs;
        IEnumerable<string> loot = Data("Loot").GetElementsByTagName("Prefab").OfType<XmlElement>().Select(e => e.GetAttribute("Name"));
        string[] replacements = { "CoinHealth", "CrateMedium", "CollectableCookie", "CollectableCandy", "CollectableCupcake", "CollectablePretzel" };
        foreach (string name in Effects.Concat(new[] { "Fireball" }).Concat(loot).Concat(replacements).Distinct())
        {
            GameObject prefab = PoolPrefab(name);
            if (prefab.GetComponent<FMob>() != null)
                prefab.GetComponent<FMob>().DeathParticle = entries.Find(e => e.Name == "MobDeath").Prefab;
            // registered, as every prefab, so that it is an asset and stays out of the scene
            entries.Add(new FObjectManager.Entry { Name = name, Prefab = Register(name, prefab) });
        }
        return pool;
    }

    /// <summary>A pooled prefab: an effect, the fireball, else by the start of its name a coin, collectable, mob or crate.</summary>
    static GameObject PoolPrefab(string name)
    {
        if (Effects.Contains(name))
            return Build(name, false, typeof(ParticleSystem));
        if (name == "Fireball")
        {
            GameObject fireball = OnLayer(Build(name, false, typeof(SphereCollider), typeof(FProjectile)), "Projectile");
            fireball.GetComponent<Collider>().isTrigger = true;
            fireball.GetComponent<FProjectile>().DeathEffect = "FireballImpact";
            return fireball;
        }
        if (name.StartsWith("Coin") || name.StartsWith("Collectable"))
        {
            GameObject item = OnLayer(Build(name, false, typeof(SphereCollider), name.StartsWith("Coin") ? typeof(FCollectableCoin) : typeof(FCollectable)), "Collection");
            item.GetComponent<Collider>().isTrigger = true;
            if (name.StartsWith("Coin"))
                item.GetComponent<FCollectable>().Coins = name == "CoinSilver" ? 5 : 1;
            return item;
        }
        if (name.StartsWith("Mob"))
        {
            GameObject mob = OnLayer(Build(name, false, typeof(CharacterController), typeof(Animation), typeof(FMob), typeof(FTypeInfo)), "Mob");
            FTypeArray types = ScriptableObject.CreateInstance<FTypeArray>();
            types.SetType(FType.TypeNukeable);
            mob.GetComponent<FTypeInfo>().ProtoTypeArray = types;
            return mob;
        }
        if (name.StartsWith("Crate"))
            return OnLayer(Build(name, false, typeof(BoxCollider), typeof(FStompAffected)), "StompAffected");
        return Build(name, false);
    }

    static void RegisterScenes()
    {
        Engine.RegisterScene(FirstScene, () => { AtlasSelector(); Bootstrap(false); });
        Engine.RegisterScene("testgenerate2", () => Bootstrap(true));
        Engine.RegisterScene("RoomCompositeScene", () => Build("RoomContainer", false, typeof(FRoomComposite)).SetActive(true));
        Engine.RegisterScene("BackgroundNightSky", () => Build("BackgroundSkyCamera", false, typeof(Camera)).SetActive(true));
        foreach (string room in RoomNames())
        {
            float width = float.Parse(room.Substring(room.LastIndexOf('_') + 1), System.Globalization.CultureInfo.InvariantCulture);
            Engine.RegisterScene(room, () =>
            {
                GameObject root = new GameObject(room);
                Child(root, "PlacementStart");
                Child(root, "PlacementEnd").transform.localPosition = new Vector3(width, 0, 0);
                Slab(root, 0f, width, 0f);
            });
        }
    }

    /// <summary>The first scene's and the run scene's bootstrap object.</summary>
    static void Bootstrap(bool generate)
    {
        GameObject go = Build("Bootstrap", false, typeof(FBootstrap));
        FBootstrap bootstrap = go.GetComponent<FBootstrap>();
        bootstrap.GenerateWorld = generate;
        bootstrap.GenerateRooms = generate;
        bootstrap.GotoMainMenu = !generate;
        if (!generate)
            bootstrap.Sky = string.Empty;
        go.SetActive(true);
    }

    /// <summary>The first scene's atlas selector: SD up to 480 pixels wide, HD above (HD2 above 1024, its own default).</summary>
    static void AtlasSelector()
    {
        GameObject go = Build("AtlasSelector", true, typeof(FAtlasSelector));
        FAtlasSelector selector = go.GetComponent<FAtlasSelector>();
        selector.HDCutoffWidth = 480;
        selector.GameSDAtlas = selector.GameHDAtlas = selector.GameHD2Atlas = "GameAtlas";
        selector.GameSDFont = selector.GameHDFont = selector.GameHD2Font = "GameFont";
        go.SetActive(true);
    }

    /// <summary>Every room Floors.xml names: in Room nodes and in requirements' Room attributes.</summary>
    static IEnumerable<string> RoomNames()
    {
        XmlDocument floors = Data("Floors");
        IEnumerable<string> nodes = floors.GetElementsByTagName("Room").OfType<XmlElement>().Select(e => e.GetAttribute("Name"));
        IEnumerable<string> requirements = floors.SelectNodes("//@Room").OfType<XmlAttribute>().Select(a => a.Value);
        return nodes.Concat(requirements).Where(n => n.Length > 0).Distinct();
    }

    /// <summary>A solid floor from x to x + width, its top at that height, across the lanes of the floor.</summary>
    static void Slab(GameObject room, float x, float width, float top)
    {
        GameObject slab = Child(room, "Floor");
        slab.transform.localPosition = new Vector3(x + width / 2, top - 0.5f, 0f);
        slab.transform.localScale = new Vector3(width, 1f, 24f);
        slab.AddComponent<BoxCollider>();
    }

    static XmlDocument Data(string name)
    {
        XmlDocument doc = new XmlDocument();
        doc.LoadXml(((TextAsset)Resources.Load(name, typeof(TextAsset))).text);
        return doc;
    }

    // ---- Prefab building: the inspector's and the serializer's part ----

    static GameObject Register(string path, GameObject prefab)
    {
        Engine.RegisterPrefab(path, prefab);
        return prefab;
    }

    /// <summary>An inactive root carrying these components. With fill, their inspector fields that name
    /// components or objects get new children (see Add).</summary>
    static GameObject Build(string name, bool fill, params Type[] components)
    {
        GameObject root = new GameObject(name);
        root.SetActive(false);
        foreach (Type type in components)
            Add(root, type, fill);
        return root;
    }

    static GameObject Child(GameObject parent, string name)
    {
        GameObject child = new GameObject(name);
        child.transform.parent = parent.transform;
        return child;
    }

    static Component Add(GameObject go, Type type, bool fill, int depth = 0)
    {
        if (type == typeof(Transform))
            return go.transform;
        Component component = go.GetComponent(type) ?? go.AddComponent(type);
        if (type.Assembly == typeof(FHUD).Assembly)
            Deserialize(component, fill, depth);
        return component;
    }

    /// <summary>What Unity's serializer gives a script's fields that the prefab leaves empty: "" for
    /// strings, empty arrays and lists, new serializable objects. With fill, a field naming a component
    /// or an object gets a new child carrying it (arrays get several), so that every screen, panel and
    /// widget the scripts reference exists; an owner's field is pointed at the owner above.</summary>
    static void Deserialize(object target, bool fill, int depth)
    {
        GameObject go = (target as Component)?.gameObject;
        foreach (FieldInfo field in target.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
        {
            if ((!field.IsPublic && !field.IsDefined(typeof(SerializeField))) || field.IsInitOnly || field.IsDefined(typeof(NonSerializedAttribute)))
                continue;
            Type t = field.FieldType;
            object value = field.GetValue(target);
            if (value != null && !(value is UnityEngine.Object && (UnityEngine.Object)value == null) && !(value is Array && ((Array)value).Length == 0))
                continue;
            if (fill && go != null && depth < MaxDepth && OwnerFields.Contains(field.DeclaringType.Name + "." + field.Name))
                field.SetValue(target, Owner(go, t));
            else if (fill && go != null && depth < MaxDepth && Fillable(t))
                field.SetValue(target, New(Home(target, field.Name, go), field.Name, t, depth));
            else if (fill && go != null && depth < MaxDepth && t.IsArray && Fillable(t.GetElementType()))
            {
                Array children = Array.CreateInstance(t.GetElementType(), ArrayLength);
                for (int i = 0; i < ArrayLength; i++)
                    children.SetValue(New(Home(target, field.Name, go), field.Name + i, t.GetElementType(), depth), i);
                field.SetValue(target, children);
            }
            else if (value != null || typeof(UnityEngine.Object).IsAssignableFrom(t))
                continue;
            else if (t == typeof(string))
                field.SetValue(target, "");
            else if (t.IsArray)
                field.SetValue(target, Array.CreateInstance(t.GetElementType(), 0));
            else if ((t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) || (t.IsDefined(typeof(SerializableAttribute), false) && t.Assembly == typeof(FHUD).Assembly && t.GetConstructor(Type.EmptyTypes) != null && depth < MaxDepth))
            {
                object created = Activator.CreateInstance(t);
                if (!t.IsGenericType)
                    Deserialize(created, false, depth + 1);
                field.SetValue(target, created);
            }
        }
    }

    /// <summary>Where a field's new child goes: inside the owner's panel that names it (KilledByText in
    /// KilledByPanel), as the panels turn their own widgets on and off, else under the owner.</summary>
    static GameObject Home(object target, string fieldName, GameObject go)
    {
        foreach (FieldInfo panel in target.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
            if (panel.Name.EndsWith("Panel") && panel.Name != fieldName && fieldName.StartsWith(panel.Name.Substring(0, panel.Name.Length - 5))
                && panel.GetValue(target) is Component c && c != null)
                return c.gameObject;
        return go;
    }

    static bool Fillable(Type t)
    {
        return t == typeof(GameObject) || (typeof(Component).IsAssignableFrom(t) && !t.IsAbstract);
    }

    /// <summary>A component of that type on the object or above it (a widget's screen).</summary>
    static object Owner(GameObject go, Type t)
    {
        if (!typeof(Component).IsAssignableFrom(t))
            return null;
        for (Transform tr = go.transform; tr != null; tr = tr.parent)
            if (tr.GetComponent(t) != null)
                return tr.GetComponent(t);
        return null;
    }

    static object New(GameObject parent, string name, Type t, int depth)
    {
        GameObject child = Child(parent, name);
        if (t == typeof(GameObject))
            return child;
        // panels start hidden and are turned on by the code; story images are part of their screen
        if (typeof(FPanel).IsAssignableFrom(t) && !typeof(FStoryImagePanel).IsAssignableFrom(t))
            child.SetActive(false);
        if (typeof(FStoryImagePanel).IsAssignableFrom(t) || typeof(FAdPanel).IsAssignableFrom(t))
            Child(child, "Texture").AddComponent<UITexture>().material = (Material)Resources.Load("UI/Blank", typeof(Material));
        return Add(child, t, true, depth + 1);
    }

    static void Into(GameObject parent, params UnityEngine.Object[] widgets)
    {
        foreach (UnityEngine.Object widget in widgets)
            (widget as GameObject ?? ((Component)widget).gameObject).transform.parent = parent.transform;
    }

    static void AddGridItems(UIGrid grid)
    {
        for (int i = 0; i < GridItems; i++)
            Add(Child(grid.gameObject, "Item" + i.ToString("D2")), typeof(FBonusGridItem), true, MaxDepth - 2);
    }

    /// <summary>A grid's item prefab (a field naming a GameObject that the screen copies into its grid).</summary>
    static void ItemPrefab(GameObject item, Type type)
    {
        item.SetActive(false);
        item.transform.parent = null;
        Add(item, type, true);
        Register("Prefabs/UI/" + item.name, item);
    }

    static GameObject OnLayer(GameObject go, string layer)
    {
        foreach (Transform t in Tree(go.transform))
            t.gameObject.layer = LayerMask.NameToLayer(layer);
        return go;
    }

    /// <summary>What the elevator's animation does to its car: while the Ascend clip plays the car (and the hero's
    /// positioning object in it) rises one floor; it stays up until the Idle clip, when the elevator itself has
    /// moved to the new floor.</summary>
    public class ElevatorCar : MonoBehaviour
    {
        void Update()
        {
            Animation animation = GetComponent<Animation>();
            FElevator elevator = transform.parent.GetComponent<FElevator>();
            float y = transform.localPosition.y;
            if (animation.IsPlaying(elevator.AscendAnim))
                y = FWorld.cFloorHeight * animation[elevator.AscendAnim].normalizedTime;
            else if (animation.IsPlaying(elevator.IdleAnim))
                y = 0f;
            else if (y > 0f)
                y = FWorld.cFloorHeight;
            transform.localPosition = new Vector3(0f, y, 0f);
        }
    }

    /// <summary>What the HUD's scene gives its panels: in the game they have woken (Awake, Start) before the code
    /// first turns them on. On the HUD's root, ahead of its panels' behaviours, it switches the hidden panels on
    /// in its Start, so that theirs run in the same frame, and off again in its Update, before theirs.</summary>
    public class Woken : MonoBehaviour
    {
        public GameObject[] Panels;

        void Start()
        {
            foreach (GameObject panel in Panels)
                panel.SetActive(true);
        }

        void Update()
        {
            foreach (GameObject panel in Panels)
                panel.SetActive(false);
            Destroy(this);
        }
    }

    /// <summary>What an NGUI button message does: on a click, calls a method on a target object.</summary>
    public class ButtonMessage : MonoBehaviour
    {
        public GameObject Target;
        public string FunctionName;

        public static void Wire(GameObject button, GameObject target, string functionName)
        {
            ButtonMessage message = button.AddComponent<ButtonMessage>();
            message.Target = target;
            message.FunctionName = functionName;
        }

        void OnClick()
        {
            Target.SendMessage(FunctionName, gameObject, SendMessageOptions.DontRequireReceiver);
        }
    }
}
