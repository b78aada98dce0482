// The host: plays the engine's part for the game. It builds scene 0 (menu), 1 (play) or 2 (splat) from the game's classes
// with every field set before the first Awake/OnEnable, then reads host events from standard input, one a line, and prints
// what the game did. It holds no game logic: scenes, assets and prefabs only; blank placeholder sprites stand for the art.
using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

/// <summary>
/// Keeps what BuildAssets makes in static fields. Build, which the engine calls on each scene load,
/// therefore wires every scene to the same objects until the next Start replaces them.
/// </summary>
public static class Host
{
    /// <summary>
    /// Sprite cache keyed by name, so every request for one name returns the same Sprite. Start
    /// replaces it with an empty dictionary before BuildAssets fills it again.
    /// </summary>
    static Dictionary<string, Sprite> sprites;
    /// <summary>
    /// Made in BuildAssets and handed, with ab and gb, to the Setting that Build creates in scenes
    /// 0 and 1.
    /// </summary>
    static DataBase db;
    static AccountBase ab;
    static GameBase gb;
    /// <summary>
    /// Twelve Level prefabs, built once per Start and added to GameMode's list in scene 1.
    /// </summary>
    static List<Level> levels;
    static GameObject inkDiePrefab;
    static Splatter splatterPrefab;

    /// <summary>
    /// An optional first argument picks the scene, 0 when absent. Events then run one a line until
    /// the engine reports quit or input ends.
    /// </summary>
    public static void Main(string[] args)
    {
        Engine.output = Console.WriteLine;
        Start(args.Length > 0 ? int.Parse(args[0]) : 0);
        string line;
        while (!Engine.quit && (line = Console.ReadLine()) != null)
        {
            // O, an unknown event word and Enum.Parse of an unknown key all raise
            // ArgumentException, which is printed before the loop goes on. Any other exception
            // leaves Main.
            try { Run(line); }
            catch (ArgumentException e) { Console.WriteLine(e.Message); }
        }
        // Ends the engine when input ran out before the game quit.
        if (!Engine.quit) Engine.Quit();
    }

    // A fresh engine with scene `scene` loaded as the player starts it, and its first frame run.
    public static void Start(int scene)
    {
        // Build reads the fields BuildAssets fills, so BuildAssets runs before LoadScene. Spr
        // needs the fresh dictionary, so that is made before BuildAssets.
        Engine.Reset();
        sprites = new Dictionary<string, Sprite>();
        Engine.sceneBuilder = Build;
        BuildAssets();
        Engine.LoadScene(scene);
        Engine.Frame();
    }

    public static void Run(string line)
    {
        // RemoveEmptyEntries lets words be split by any number of spaces. A blank or all-space
        // line does nothing.
        var a = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (a.Length == 0) return;
        // Numbers parse with the invariant culture, so "1.5" reads the same under any system
        // locale.
        float F(int i) => float.Parse(a[i], System.Globalization.CultureInfo.InvariantCulture);
        // An object that GameObject.Find cannot return becomes an ArgumentException naming it, and
        // Main prints that.
        GameObject O(int i) => GameObject.Find(a[i]) ?? throw new ArgumentException("no active object " + a[i]);
        switch (a[0])
        {
            case "tap":
                // An object with no Image fails the check and is tapped. One whose Image has
                // raycastTarget off is only logged.
                var image = O(1).GetComponent<Image>();
                if (image && !image.raycastTarget) Engine.Log(a[1] + " takes no taps");
                else Engine.Pointer(O(1), true, true, true);
                break;
            // "press" sets only the first flag of Engine.Pointer and "release" only the second,
            // where "tap" sets all three.
            case "press": Engine.Pointer(O(1), true, false, false); break;
            case "release": Engine.Pointer(O(1), false, true, false); break;
            // The word must be a KeyCode member name such as Space; any other word makes
            // Enum.Parse throw ArgumentException.
            case "key": Input.Key(Enum.Parse<KeyCode>(a[1])); break;
            case "click": Input.Click(F(1), F(2)); break;
            case "wait": Engine.Wait(F(1)); break;
            case "touch": Physics2D.Contact(O(1), O(2)); break;
            // Sets the local position with z always 0, e.g. "move hero 10 -5".
            case "move": O(1).transform.localPosition = new Vector3(F(2), F(3)); break;
            case "ink":
                // Every ParticleSystem that FindObjectsOfType returns collides with its own
                // GameObject at the given point.
                foreach (var ps in UnityEngine.Object.FindObjectsOfType<ParticleSystem>()) ps.Collide(ps.gameObject, new Vector3(F(1), F(2)));
                break;
            case "answer":
                // Only the word "ok" fires the positive button; any other word fires the negative
                // one. The word is passed on, but the UnityAndroidExtras shown ignores it.
                if (a[1] == "ok") UnityAndroidExtras.instance.onAlertButtonClicked(a[1]);
                else UnityAndroidExtras.instance.onAlertNegativeButtonClicked(a[1]);
                break;
            case "look": Look(); break;
            default: throw new ArgumentException("unknown event " + a[0]);
        }
    }

    /// <summary>
    /// Logs each active object's texts, image sprites, renderer sprites and faded canvas groups,
    /// then the saved progress when a Setting exists. Fill and alpha show only below 1, with at
    /// most two decimals, so 0.333 prints as 0.33. Objects that show nothing are skipped.
    /// </summary>
    static void Look()
    {
        foreach (var go in Engine.objects.Where(g => g.activeInHierarchy))
        {
            var shows = new List<string>();
            foreach (var t in go.GetComponents<Text>()) shows.Add($"text \"{t.text}\"");
            foreach (var i in go.GetComponents<Image>())
                shows.Add("sprite " + (i.sprite ? i.sprite.name : "none") + (i.fillAmount < 1 ? $" fill {i.fillAmount:0.##}" : "") + (i.color.a < 1 ? $" alpha {i.color.a:0.##}" : ""));
            foreach (var r in go.GetComponents<SpriteRenderer>()) shows.Add("sprite " + r.sprite?.name);
            foreach (var c in go.GetComponents<CanvasGroup>().Where(c => c.alpha < 1)) shows.Add($"alpha {c.alpha:0.##}");
            if (shows.Count > 0) Engine.Log(Path(go.transform) + ": " + string.Join(", ", shows));
        }
        var s = Setting.Inst;
        // Scene 2 builds no Setting, so there Look stops after the objects.
        if (!s) return;
        Engine.Log($"coins {s.ds.coin}, chosen level {s.gb.choose}");
        // One line per levelDataList entry, in list order.
        for (int i = 0; i < s.ds.levelDataList.Count; i++)
        {
            var l = s.ds.levelDataList[i];
            Engine.Log($"level {i}: time {l.time:0.##}, {(l.isLock ? "locked" : "open")}, tries {l.tryCount}");
        }
    }

    /// <summary>
    /// Full hierarchy path with the root first, e.g. "Canvas/start/play" for the play button of the
    /// start screen.
    /// </summary>
    static string Path(Transform t) => t.parent ? Path(t.parent) + "/" + t.name : t.name;

    // ---- building blocks
    static Sprite Spr(string name)
    {
        if (!sprites.TryGetValue(name, out var s)) sprites[name] = s = new Sprite { name = name };
        return s;
    }

    /// <summary>
    /// SetParent with false keeps local values, then the local position is set. A null parent
    /// leaves the object at the root. Activation state is set last, after placing.
    /// </summary>
    static GameObject Obj(string name, Transform parent = null, float x = 0, float y = 0, bool active = true)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent, false);
        go.transform.localPosition = new Vector3(x, y);
        go.SetActive(active);
        return go;
    }

    /// <summary>
    /// Every component gets a new GameObject of its own with the given name.
    /// </summary>
    static T Add<T>(string name, Transform parent = null, float x = 0, float y = 0, bool active = true) where T : Component =>
        Obj(name, parent, x, y, active).AddComponent<T>();

    static Image Img(string name, Transform parent, string sprite = null, float x = 0, float y = 0, bool active = true)
    {
        var image = Add<Image>(name, parent, x, y, active);
        image.sprite = sprite == null ? null : Spr(sprite);
        return image;
    }

    static Text Txt(string name, Transform parent, string text = "")
    {
        var t = Add<Text>(name, parent);
        t.text = text;
        return t;
    }

    static T Btn<T>(string name, Transform parent, string nameObject, int id = 0, float x = 0, float y = 0) where T : VButton
    {
        // The button's image sprite has the button's own name.
        var b = Img(name, parent, name, x, y).gameObject.AddComponent<T>();
        b.nameObject = nameObject;
        b.id = id;
        // Each button gets exactly one soundNames entry, an empty one.
        b.soundNames.Add("");
        return b;
    }

    /// <summary>
    /// Writes a non-public instance field by reflection. A private field declared in a base class
    /// is not found, and a wrong name gives null from GetField and so a NullReferenceException.
    /// </summary>
    static void Set(object o, string field, object value) =>
        o.GetType().GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(o, value);

    /// <summary>
    /// Adds two states in order, then sets stateValue. The local scale is set to 0.5 whatever the
    /// value, which is 1 on the start screen and 0 on the choose screen.
    /// </summary>
    static VStateAnimator Animator(string nameObj, Transform parent, float value)
    {
        var a = Add<VStateAnimator>("anim_" + nameObj, parent);
        a.nameObj = nameObj;
        a.stateList.Add(new VStateAnimator.State(new Vector3(0, -200), Vector3.zero, Vector3.one * 0.5f));
        a.stateList.Add(new VStateAnimator.State(Vector3.zero, Vector3.zero, Vector3.one));
        a.stateValue.Value = value;
        a.transform.localScale = Vector3.one * 0.5f;
        return a;
    }

    // ---- assets: made once per run, in no scene, kept over scene loads
    static void BuildAssets()
    {
        db = ScriptableObject.CreateInstance<DataBase>();
        db.sprList.Add(new DataBase.SpriteGroup { nameSpriteGroup = "star", sprites = new List<Sprite> { Spr("star_empty"), Spr("star_full") } });
        // Both lists get twelve entries, one per level. Level i gets star times 10 + 2i and 20 +
        // 4i, so level 3 gets 16 and 32. The lock value is 0 for level 0, -1 for odd levels and
        // 100 for the other even ones: level 4 gets 100, level 5 gets -1.
        for (int i = 0; i < 12; i++)
        {
            db.levelList.Add(new DataBase.LevelSet { timeStar = new List<float> { 10 + 2 * i, 20 + 4 * i } });
            db.lockList.Add(new DataBase.ItemLock("choose", i, i == 0 ? 0 : i % 2 == 1 ? -1 : 100));
        }
        ab = ScriptableObject.CreateInstance<AccountBase>();
        ab.accounts[0].value[4] = "https://privacy.example/policy";
        gb = ScriptableObject.CreateInstance<GameBase>();

        // Twelve prefabs, as many as the lock entries and the menu's choose buttons.
        levels = Enumerable.Range(0, 12).Select(LevelPrefab).ToList();
        // The ink prefab carries only an Image; InkSplash receives it as inkImagePrefab.
        var ink = Engine.Prefab(Obj("ink"));
        ink.AddComponent<Image>();
        inkDiePrefab = Engine.Prefab(Obj("inkDie"));
        inkDiePrefab.AddComponent<ParticleSystem>();
        var splash = inkDiePrefab.AddComponent<InkSplash>();
        splash.inkImagePrefab = ink;
        splash.colorList.AddRange(new[] { new Color(0.1f, 0.1f, 0.3f), new Color(0.3f, 0.1f, 0.4f) });
        // One Splatter prefab with three sprites serves both SplashOnTap and Shooter in scene 2.
        splatterPrefab = Engine.Prefab(Obj("splatter")).AddComponent<Splatter>();
        splatterPrefab.gameObject.AddComponent<SpriteRenderer>();
        splatterPrefab.sprites.AddRange(new[] { Spr("splat1"), Spr("splat2"), Spr("splat3") });
    }

    /// <summary>
    /// Gives the object a layer by name and an "image" child whose sprite is named after the
    /// object. A CollectObject gets a CapsuleCollider2D and every other type a CircleCollider2D.
    /// The RectTransform cast needs the engine's objects to carry one, as the canvas cast in Build
    /// does.
    /// </summary>
    static T World<T>(string name, Transform parent, string layer, float x, float y, bool trigger) where T : WorldObject
    {
        var w = Add<T>(name, parent, x, y);
        w.gameObject.layer = LayerMask.NameToLayer(layer);
        w.mainRect = (RectTransform)w.transform;
        w.image = Img("image", w.transform, name);
        var c = (Collider2D)w.gameObject.AddComponent(typeof(T) == typeof(CollectObject) ? typeof(CapsuleCollider2D) : typeof(CircleCollider2D));
        c.isTrigger = trigger;
        return w;
    }

    /// <summary>
    /// All levels share one layout and differ only in name. A non-trigger hero with a Rigidbody2D
    /// sits at the centre, with trigger collectibles 0 and 1 at x -200 and 200. A trigger portal
    /// sits 300 above with three ink images, and a non-trigger enemy 300 below.
    /// </summary>
    static Level LevelPrefab(int n)
    {
        var level = Engine.Prefab(Obj("Level" + n)).AddComponent<Level>();
        var t = level.transform;
        var hero = World<HeroObject>("hero", t, "Default", 0, 0, false);
        hero.rigid = hero.gameObject.AddComponent<Rigidbody2D>();
        hero.collider = hero.GetComponent<CircleCollider2D>();
        for (int id = 0; id < 2; id++)
        {
            var item = World<CollectObject>("collect" + id, t, "collect", id == 0 ? -200 : 200, 0, true);
            item.id = id;
            item.collider = item.GetComponent<CapsuleCollider2D>();
            // Each collectible's ink effect child starts hidden.
            item.inkEffectObj = Img("inkEffect", item.transform, "ink", active: false).gameObject;
        }
        var portal = World<PortalObject>("portal", t, "portal", 0, 300, true);
        portal.collider = portal.GetComponent<CircleCollider2D>();
        for (int i = 0; i < 3; i++) portal.inkImageList.Add(Img("portalInk" + i, portal.transform, "ink"));
        var enemy = World<EnemyObject>("enemy", t, "enemy", 0, -300, false);
        enemy.collider = enemy.GetComponent<CircleCollider2D>();
        return level;
    }

    // ---- scenes
    static void Build(int index)
    {
        // Scene 2 has no canvas and no Setting. It holds a camera at z -10, a target circle of
        // radius 1 at (2, 0) on the "splatter" layer, and SplashOnTap and Shooter sharing one
        // Splatter prefab.
        if (index == 2)
        {
            var cam = Add<Camera>("Main Camera");
            cam.transform.localPosition = new Vector3(0, 0, -10);
            var target = Add<CircleCollider2D>("target", null, 2, 0);
            target.radius = 1;
            target.gameObject.layer = LayerMask.NameToLayer("splatter");
            var tap = Add<SplashOnTap>("SplashOnTap");
            tap.splatter = splatterPrefab;
            // The mask holds only the target's layer: layer n becomes bit 1 << n, so layer 8 gives
            // 256. Both private splatterLayer fields get this same mask.
            Set(tap, "splatterLayer", (LayerMask)(1 << target.gameObject.layer));
            var shooter = Obj("Shooter");
            shooter.AddComponent<LineRenderer>();
            var s = shooter.AddComponent<Shooter>();
            s.splatter = splatterPrefab;
            Set(s, "splatterLayer", (LayerMask)(1 << target.gameObject.layer));
            return;
        }
        // Every index other than 2 gets a Setting. Index 0 builds the menu and every other index
        // the play screen; both get the popup and the toast.
        var setting = Add<Setting>("Setting");
        (setting.ab, setting.db, setting.gb, setting.isScene) = (ab, db, gb, true);
        var canvas = Obj("Canvas").transform;
        ((RectTransform)canvas).sizeDelta = new Vector2(1080, 1920);
        if (index == 0) Menu(canvas); else Play(canvas);
        Popup(canvas);
        var toast = Add<CanvasGroup>("Toast", canvas).gameObject.AddComponent<VToast>();
        toast.uiText = Txt("text", toast.transform);
    }

    static void Popup(Transform canvas)
    {
        // The popup starts inactive. VAdsPopup.Init finds it through
        // Resources.FindObjectsOfTypeAll, which includes inactive objects, and then shows it.
        var popup = Add<VAdsPopup>("Popup", canvas, active: false);
        popup.messageText = Txt("message", popup.transform);
        popup.okButton = Btn<VButton>("popup_ok", popup.transform, "popup_ok");
        popup.okText = Txt("text", popup.okButton.transform);
        popup.closeButton = Btn<VButton>("popup_close", popup.transform, "popup_close");
    }

    static void Menu(Transform canvas)
    {
        var game = Add<Game>("Game", canvas);
        game.mainCanvasRect = (RectTransform)canvas;
        // The screens are kept in this order, and the code below reaches them by index: 0 start, 1
        // choose, 2 play. Only the start screen begins active.
        foreach (var name in new[] { "start", "choose", "play" })
            game.screenCanvasGroup.Add(Add<CanvasGroup>(name, canvas, active: name == "start"));
        var start = game.screenCanvasGroup[0].transform;
        var title = Txt("title", Animator("start", start, 1).transform, "Rotate the level");
        title.gameObject.AddComponent<LocalizeText>().text_ru = "Поверни[enter]уровень";
        // Each of these buttons has its own name as nameObject.
        foreach (var name in new[] { "play", "more", "policy" }) Btn<VButton>(name, start, name);
        foreach (var type in new[] { VButtonSwitch.ButtonType.sound, VButtonSwitch.ButtonType.music })
        {
            // Each switch starts on its "_off" sprite, e.g. "sound_off". Its sprite list holds the
            // off sprite first, then the on one.
            var sw = Img(type.ToString(), start, type + "_off").gameObject.AddComponent<VButtonSwitch>();
            sw.gameObject.AddComponent<Button>();
            sw.type = type;
            sw.spriteList.AddRange(new[] { Spr(type + "_off"), Spr(type + "_on") });
        }
        Img("cheatBtn", start, "cheat");
        // The start and choose screens each get an ads image whose Button calls game.btnShowAds.
        foreach (var screen in new[] { start, game.screenCanvasGroup[1].transform })
            Img("ads", screen, "ads").gameObject.AddComponent<Button>().onClick.AddListener(game.btnShowAds);
        var policy = Img("PolicyLink", start, "policy_link").gameObject.AddComponent<PolicyLink>();
        policy.gameObject.AddComponent<Button>().onClick.AddListener(policy.PrivacyPolicyURL);

        var choose = Animator("choose", game.screenCanvasGroup[1].transform, 0).transform;
        // Twelve level buttons in four columns at x = -300 + 200 * (i % 4) and y = 400 - 250 * (i
        // / 4) with whole-number division, so button 5 sits at (-100, 150). All share nameObject
        // "choose" and differ by id, and game.levelList gets them in id order.
        for (int i = 0; i < 12; i++)
        {
            var b = Btn<VButtonLock>("choose" + i, choose, "choose", i, -300 + 200 * (i % 4), 400 - 250 * (i / 4));
            b.lockImage = Img("lock", b.transform, "lock");
            var number = Txt("number", b.transform);
            // Three empty star images hang under each button's number text, and a cost text under
            // its coin.
            for (int j = 0; j < 3; j++) Img("star" + j, number.transform, "star_empty");
            b.coinObj = Img("coin", b.transform, "coin").gameObject;
            b.costText = Txt("cost", b.coinObj.transform);
            game.levelList.Add(b.transform);
        }
        Btn<VButton>("back_choose", game.screenCanvasGroup[1].transform, "back_choose");
        Btn<VButton>("back_play", game.screenCanvasGroup[2].transform, "back_play");

        // The load screen starts inactive and targets scene 1.
        var load = Add<LoadScreen>("LoadScreen", canvas, active: false);
        (load.isScene, load.indexScene) = (true, 1);
        load.loadProgressImage = Img("progress", load.transform, "progress");
        Add<AdmobController>("AdmobController");
        Add<AndroidExtras>("AndroidExtras");
        Add<EventSystem>("EventSystem").gameObject.AddComponent<DragCorrector>();
    }

    static void Play(Transform canvas)
    {
        // Level, hero and ink objects go under three separate containers on the canvas, and
        // GameMode receives all twelve level prefabs.
        var mode = Add<GameMode>("GameMode", canvas);
        mode.levelTrans = Obj("Level", canvas).transform;
        mode.heroPath = Obj("Heroes", canvas).transform;
        mode.pathInk = Obj("Ink", canvas).transform;
        mode.levels.AddRange(levels);
        mode.inkDiePrefab = inkDiePrefab;
        mode.inkSprites.AddRange(new[] { Spr("ink1"), Spr("ink2") });
        mode.timerImageSlider = Img("timer", canvas, "timer");
        mode.star1Image = Img("star1", canvas, "star_full");
        mode.star2Image = Img("star2", canvas, "star_full");
        // Two rotation buttons share nameObject "rotation" and differ by id, 0 and 1.
        for (int id = 0; id < 2; id++) Btn<VButton>("rotation" + id, canvas, "rotation", id);
        Btn<VButton>("pause", canvas, "pause");
        Btn<VButton>("restart", canvas, "restart");

        // The pause panel starts inactive, and each icon list gets one sprite. The close button
        // carries both a VButton and a Button; the next button has only a Button, with a lock
        // image on it.
        var pause = mode.pause = Add<Pause>("Pause", canvas, active: false);
        pause.backgroundImage = Img("background", pause.transform, "background");
        var pad = Obj("pad", pause.transform).transform;
        pause.mainPadRect = (RectTransform)pad;
        pause.backAnimaTrans = Img("back_anima", pad, "back_anima").transform;
        pause.iconAnimaImage = Img("icon", pad);
        pause.icon0pauseSprites.Add(Spr("icon_pause"));
        pause.icon1loseSprites.Add(Spr("icon_lose"));
        pause.icon2winSprites.Add(Spr("icon_win"));
        pause.pauseText = Txt("title", pad);
        Btn<VButton>("menu", pad, "menu");
        pause.closeBtn = Btn<VButton>("close_pause", pad, "close_pause").gameObject.AddComponent<Button>();
        pause.nextBtn = Img("next", pad, "next").gameObject.AddComponent<Button>();
        pause.lockNextImage = Img("lock", pause.nextBtn.transform, "lock");
    }
}
