// The host's scenes, built in code: "Intro" (GameManager, EventManager and ThirdPartyManager, kept across loads, and the
// loading gauge) and the game scene (every other component of src/). Art is blank placeholders made by
// a reflection fill; what the game logic relies on is wired by hand.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using CreativeSpore.SuperTilemapEditor;
using EZObjectPools;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Builds the program's two scenes in code instead of loading them from assets. Register names the
/// physics layers, sets which layers ignore each other, and registers one factory per scene. On
/// each load, Build clears the shared-component map and runs the scene's builder, which creates
/// root objects (tracked in roots), wires the fields the game logic reads, and records key
/// components with Share. Then every MonoBehaviour from the game's assembly has its still-empty
/// public fields filled by reflection. Make hands out shared components before creating anything
/// new, so Share must run inside the builder, ahead of that fill. Get searches the tracked roots,
/// inactive objects included.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// Scene names, used both as the keys for RegisterScene and as the LoadScene target set in
    /// BuildIntro.
    /// </summary>
    public const string Intro = "Intro", Game = "Game";
    /// <summary>
    /// Layers 8 to 17 follow the order of the names array in Layers, since layer Character + i gets
    /// names[i]; for example "Skill" is index 8, so it becomes layer 16, matching SkillLayer.
    /// </summary>
    public const int Character = 8, MonsterLayer = 9, WeaponLayer = 10, EnemyWeapon = 11, Dead = 12, Wall = 13,
        Item = 14, Detect = 15, SkillLayer = 16, EnemySkill = 17;

    /// <summary>
    /// The game's assembly; Build and Make fill only components whose type comes from it, so engine
    /// components such as AudioSource or Animator are left as they are.
    /// </summary>
    static readonly Assembly game = typeof(GameManager).Assembly;
    /// <summary>
    /// Every parentless object created through Go, in creation order; Get and Build walk these
    /// roots, and objects that have since been destroyed are pruned before each walk.
    /// </summary>
    static readonly List<GameObject> roots = new List<GameObject>();
    /// <summary>
    /// Maps a component type to the single instance registered with Share in the current build, so
    /// Make can return it for any field of that exact type. It is cleared at the start of each
    /// Build so components from a scene that has already been torn down are not handed out.
    /// </summary>
    static readonly Dictionary<Type, Component> shared = new Dictionary<Type, Component>();
    // Runtime state, not inspector data: left empty.
    static readonly HashSet<string> keepEmpty = new HashSet<string> { "NearEnemys", "Enemys", "myRenderer" };
    // Array sizes the code indexes; any other art array gets 10 (map types 0..9).
    static readonly Dictionary<string, int> sizes = new Dictionary<string, int>
    {
        { "BGMs", 2 }, { "Eq_Helmet", 21 }, { "Eq_Tails", 21 }, { "Auras", 9 }, { "AuraLock", 8 }, { "AuraEq", 8 },
        { "AuraUnEq", 8 }, { "auras", 8 }, { "p_Stars", 5 }, { "Stars", 5 }, { "statues", 4 }, { "sideBuffs", 3 },
        { "sidebuffT", 3 }, { "Taps", 3 }, { "Desces", 7 }, { "gages", 7 }, { "locks", 7 }, { "rewardLabel", 7 },
        { "cells", 7 }, { "lv", 8 }, { "sel", 8 }, { "sel0", 8 }, { "icon", 8 }, { "lvLock", 5 }, { "upFx", 4 },
        { "currentUp", 4 }, { "currentCost", 4 }, { "catupLabel", 4 }, { "SkillIcons", 4 }, { "skills0", 4 },
        { "skills1", 4 }, { "skills2", 4 }, { "skills3", 4 }, { "skillicon", 4 }, { "Cool", 4 }, { "CoolFlash", 4 },
        { "CoolLabel", 4 }, { "GemToCoinLabel", 3 }, { "upfx1", 3 }, { "upfx2", 3 }, { "buffLock", 3 },
        { "buffTime", 3 }, { "buffLock2", 3 }, { "buffTime2", 3 }, { "rewardtype", 4 }, { "donelist", 10 },
        { "gradients", 4 }, { "rankers", 10 }, { "BackLight", 1 }
    };

    /// <summary>Sets the project's layers and collision matrix and registers both scenes. With a server,
    /// the duel client and the receipt check point at it.</summary>
    public static void Register(Servers.LocalServer server)
    {
        // The layer setup runs once per Register call, while each scene factory runs again on
        // every load and rebuilds its scene from nothing.
        Layers();
        // The lambdas capture server, so both scenes point at the same local server, or at none
        // when it is null.
        SceneManager.RegisterScene(Intro, () => Build(() => BuildIntro(server)));
        SceneManager.RegisterScene(Game, () => Build(() => BuildGame(server)));
    }

    /// <summary>A component of the loaded scenes, inactive objects and pool templates included.</summary>
    public static T Get<T>() where T : Component
    {
        // Unity's overloaded == treats destroyed objects as null, so roots from an unloaded scene
        // drop out here.
        roots.RemoveAll(r => r == null);
        foreach (GameObject r in roots)
        {
            // Passing true includes inactive objects, which lets Get find popups, skills and pool
            // templates that are created inactive.
            T[] found = r.GetComponentsInChildren<T>(true);
            // The match under the earliest-created root wins, so when several roots hold a T,
            // creation order decides which one is returned.
            if (found.Length > 0) return found[0];
        }
        return null;
    }

    static void Layers()
    {
        string[] names = { "Character", "Monster", "Weapon", "EnemyWeapon", "Dead", "Wall", "Item", "Detect", "Skill", "EnemySkill" };
        // Character + i gives layers 8 to 17 in the same order as the layer constants.
        for (int i = 0; i < names.Length; i++) LayerMask.SetLayerName(Character + i, names[i]);
        for (int l = 0; l < 32; l++)
        {
            // Dead ignores all 32 layers, itself included, so a dead body collides with nothing.
            Physics2D.IgnoreLayerCollision(Dead, l);
            // Detect keeps only MonsterLayer, so the hero's detect trigger reports monsters, the
            // boss and the rival, all of which sit on that layer.
            if (l != MonsterLayer) Physics2D.IgnoreLayerCollision(Detect, l);
        }
        int[] hits = { WeaponLayer, EnemyWeapon, SkillLayer, EnemySkill };
        foreach (int a in hits)
            foreach (int b in hits) Physics2D.IgnoreLayerCollision(a, b);
        // The hero's own weapon and skills skip the hero, while enemy attacks skip monsters and
        // items.
        Physics2D.IgnoreLayerCollision(WeaponLayer, Character);
        Physics2D.IgnoreLayerCollision(SkillLayer, Character);
        Physics2D.IgnoreLayerCollision(EnemyWeapon, MonsterLayer);
        Physics2D.IgnoreLayerCollision(EnemySkill, MonsterLayer);
        Physics2D.IgnoreLayerCollision(EnemyWeapon, Item);
        Physics2D.IgnoreLayerCollision(EnemySkill, Item);
    }

    static void Build(Action build)
    {
        // This must happen before build runs, because the builder's Share calls refill the map for
        // the new scene.
        shared.Clear();
        build();
        roots.RemoveAll(r => r == null);
        var all = new List<MonoBehaviour>();
        // All components are collected before any filling starts. Objects that Fill creates are
        // children and are never added to roots, and Make fills the game components it creates on
        // its own.
        foreach (GameObject r in roots.ToArray()) all.AddRange(r.GetComponentsInChildren<MonoBehaviour>(true));
        foreach (MonoBehaviour mb in all)
            if (mb.GetType().Assembly == game) Fill(mb);
    }

    // ---- Intro ----
    static void BuildIntro(Servers.LocalServer server)
    {
        // Its AudioSources go on separate child objects, so the game has two independent sources.
        GameObject go = Go("GameManager");
        GameManager gm = go.AddComponent<GameManager>();
        go.AddComponent<EventManager>();
        gm.audios = Go("audios", go.transform).AddComponent<AudioSource>();
        gm.BGMaudios = Go("BGM", go.transform).AddComponent<AudioSource>();
        gm.Grade_helmet = Grades();
        gm.Grade_Tail = Grades();
        // ThirdPartyManager goes on the same object as GameManager and EventManager.
        ThirdPartyManager tp = go.AddComponent<ThirdPartyManager>();
        if (server != null)
        {
            // With a server, the receipt check uses the server's receipt URL and the debug-build
            // flag is switched on.
            tp.DevUrl = server.ReceiptUrl;
            Debug.isDebugBuild = true;
        }
        // The loading gauge's LoadScene is given the game scene as its target.
        Go("Loading").AddComponent<LoadScene>().SceneName = Game;
    }

    // Costume grades 0..4 for indices 1..20; index 0 is "none".
    static int[] Grades()
    {
        int[] g = new int[21];
        // Worked values: indices 1 to 6 give grade 0, 7 to 11 give 1, 12 to 15 give 2, 16 to 18
        // give 3, and 19 to 20 give 4. Index 0 keeps the array's default value of 0.
        for (int i = 1; i < g.Length; i++) g[i] = i < 7 ? 0 : i < 12 ? 1 : i < 16 ? 2 : i < 19 ? 3 : 4;
        return g;
    }

    // ---- Game ----
    static void BuildGame(Servers.LocalServer server)
    {
        // The hero
        GameObject hero = Go("Hero", null, "Player", Character);
        hero.AddComponent<Rigidbody2D>();
        Circle(hero, 0.3f, false);
        hero.AddComponent<AudioSource>();
        // Sharing the hero means every filled field typed MyCharacter points to this object rather
        // than to a fresh empty one.
        MyCharacter mc = Share(hero.AddComponent<MyCharacter>());
        mc.MTT = hero.AddComponent<MoveToTarget>();
        mc.Chabody = Go("Chabody", hero.transform).transform;
        mc.Body = Go("Body", mc.Chabody).transform;
        mc.Anim = mc.Body.gameObject.AddComponent<Animator>();
        mc.wpBody = Go("wpBody", hero.transform).transform;
        GameObject weapon = Go("Weapon", mc.wpBody, "Weapon", WeaponLayer);
        // Passing mc makes the hero's swing fire SwordSound; the rival and monster weapons pass
        // null and stay silent.
        mc.Anim_Weapon = Weapon(weapon, 1f, mc);
        mc.Eq_Weapon = weapon.AddComponent<SpriteRenderer>();
        GameObject detect = Go("Detect", hero.transform, "Untagged", Detect);
        // The detect circle is a trigger with radius 3 on the Detect layer, which per Layers meets
        // only MonsterLayer.
        Circle(detect, 3f, true);
        DetectOther d = detect.AddComponent<DetectOther>();
        d.TargetTag = "Enemy";
        d.MC = mc;
        // One Tileset per map type, indices 0 to 9, the same range the reflection fill assumes for
        // art arrays.
        mc.maps = new Tileset[10];
        for (int i = 0; i < mc.maps.Length; i++) mc.maps[i] = new Tileset();
        mc.PetObj = new GameObject[10];
        for (int i = 0; i < mc.PetObj.Length; i++)
        {
            // Ten inactive pet roots on layer 0, each with its own Rigidbody2D and a Pets
            // component.
            mc.PetObj[i] = Go("Pet" + i, null, "Untagged", 0, false);
            mc.PetObj[i].AddComponent<Rigidbody2D>();
            mc.PetObj[i].AddComponent<Pets>();
        }

        // The duel rival, shown by PvPTargetOn
        GameObject rival = Go("Rival", null, "Enemy", MonsterLayer, false);
        rival.AddComponent<Rigidbody2D>();
        Circle(rival, 0.3f, false);
        rival.AddComponent<AudioSource>();
        EnemyCharacter ec = Share(rival.AddComponent<EnemyCharacter>());
        ec.Chabody = Go("Chabody", rival.transform).transform;
        ec.Body = Go("Body", ec.Chabody).transform;
        ec.Anim = ec.Body.gameObject.AddComponent<Animator>();
        ec.wpBody = Go("wpBody", rival.transform).transform;
        GameObject rivalWeapon = Go("Weapon", ec.wpBody, "Weapon", EnemyWeapon);
        ec.Anim_Weapon = Weapon(rivalWeapon, 1f, null);
        ec.Eq_Weapon = rivalWeapon.AddComponent<SpriteRenderer>();
        // The rival's skills go on EnemySkill, which Layers keeps away from monsters and items.
        ec.SkillObj = Skills(rival.transform, rivalWeapon, true);
        mc.EC = ec;
        mc.PVP_Target = rival.transform;

        // Pools found by name, and the monsters
        Pool("BoneGenerator", Template("Bone"), 5);
        // The clone template gets a sprite child before being pooled, so every copy carries one.
        GameObject clone = Template("Clone");
        Go("sprite", clone.transform).AddComponent<SpriteRenderer>();
        Pool("CloneGenerator", clone, 10);
        // Bullets are EnemyWeapon triggers, so by the collision matrix they cannot hit monsters or
        // items.
        GameObject bullet = Template("Bullet", "Weapon", EnemyWeapon);
        bullet.AddComponent<Rigidbody2D>();
        Circle(bullet, 0.15f, true);
        Pool("BulletGenerator", bullet, 5);
        Generator gr = Share(Go("Generator").AddComponent<Generator>());
        // The monster pool starts at 8 copies and the boss pool at 1.
        gr.MonsterPool = Pool("MonsterPool", MonsterTemplate(), 8);
        gr.BossPool = Pool("BossPool", BossTemplate(), 1);

        // The screen
        GameObject canvas = Go("Canvas");
        Transform ct = canvas.transform;
        // Sharing UIManager lets popups and other components reach the real screen manager through
        // their filled fields.
        UIManager um = Share(canvas.AddComponent<UIManager>());
        um.coinObj = Go("coinObj", ct).transform;
        um.ExpObj = Go("ExpObj", ct).transform;
        um.tuto = Go("tuto", ct, "Untagged", 0, false);
        // Each click on the tutorial object advances the tutorial.
        um.tuto.AddComponent<Button>().onClick.AddListener(um.AddTutoNum);
        um.BossButton = Go("BossButton", ct);
        um.BossButton.AddComponent<Button>().onClick.AddListener(um.GenBoss);
        // The upgrade menu: weapon, armor and hood cells, and the close button the tutorial points at last.
        um.upgradeMenu = Rect("upgradeMenu", ct);
        Transform[] cells = new Transform[3];
        for (int i = 0; i < cells.Length; i++)
        {
            UpgradeCell up = Go("UpgradeCell" + i, um.upgradeMenu).AddComponent<UpgradeCell>();
            // Cell indices 0 to 2 select the weapon, armor and hood upgrades.
            up.UpgradeNum = i;
            up.gameObject.AddComponent<Button>().onClick.AddListener(up.Upgrade);
            cells[i] = up.transform;
        }
        um.backDown = Go("backDown", ct);
        Button close = um.backDown.AddComponent<Button>();
        close.onClick.AddListener(um.CloseUpgrade);
        // Click listeners run in the order they were added, so the menu closes first and then the
        // tutorial is set to step 13.
        close.onClick.AddListener(() => um.AddTutoNum(13));
        // Order matters here: two plain targets, then the first upgrade cell, then the close
        // button that the tutorial points at last.
        um.tutotarget = new[] { Go("tutotarget0", ct).transform, Go("tutotarget1", ct).transform, cells[0], um.backDown.transform };
        um.Pointer = Rect("Pointer", ct, false);
        // Every popup is an inactive canvas child named after its type and registered with Share.
        um.StorePanel = Popup<Popup_Store>(ct).gameObject;
        um.Panel_Reward = Popup<Popup_Reward>(ct).gameObject;
        um.rereObj = Popup<Popup_Reconnect>(ct).gameObject;
        um.DailyReward = Popup<Popup_daily>(ct).gameObject;
        Popup_pvpResult result = Popup<Popup_pvpResult>(ct);
        // The result popup's panel is its own object.
        result.panel = result.gameObject;
        um.pvpResultPanel = result.gameObject;
        um.PVPRewardPanel = Popup<Popup_PVPReward>(ct).gameObject;
        mc.DeadPanel = Popup<PanelDead>(ct).gameObject;
        mc.ascendPanel = Popup<Popup_Ascend>(ct).gameObject;
        Popup<Popup_Achieve>(ct);
        Popup<Popup_Setting>(ct);
        Popup<Popup_Pvp>(ct);
        Popup_Pet pet = Popup<Popup_Pet>(ct);
        // Ten pet cells with PetNum 0 to 9, one for each pet slot.
        for (int i = 0; i < 10; i++) Go("PetCell" + i, pet.transform).AddComponent<PetCell>().PetNum = i;
        Popup_Mastery mastery = Popup<Popup_Mastery>(ct);
        mastery.Taps = new GameObject[3];
        mastery.MV = new Mastery_Value[3];
        for (int i = 0; i < 3; i++)
        {
            mastery.Taps[i] = Go("Tap" + i, mastery.transform, "Untagged", 0, false);
            mastery.MV[i] = mastery.Taps[i].AddComponent<Mastery_Value>();
            // Casting i gives the mastery types with values 0, 1 and 2, one per tab.
            mastery.MV[i].Type = (m_type)i;
        }
        Popup_Costume costume = Popup<Popup_Costume>(ct);
        GameObject cell = Template("CostumeCell");
        cell.AddComponent<CostumeCell>();
        // All three costume pools copy the same cell template, start at size 0, and sit under the
        // costume popup rather than at the root.
        costume.cellpool1 = Pool("HelmetCells", cell, 0, costume.transform);
        costume.cellpool2 = Pool("TailCells", cell, 0, costume.transform);
        costume.cellpool3 = Pool("AuraCells", cell, 0, costume.transform);
        Label(ct, "atk");
        Label(ct, "def");
        Go("Community", ct).AddComponent<OpenURL>().url = "https://cafe.example/cattower";
        Go("Review", ct).AddComponent<Review>();

        // Rewards and floating numbers
        GetCoin gc = Share(Go("GetCoin").AddComponent<GetCoin>());
        // Coin and exp copies carry CoinMove, and each generator's target is the matching UI
        // anchor created above.
        gc.pool = Pool("CoinPool", Template("Coin", typeof(CoinMove)), 20);
        gc.target = um.coinObj;
        GetExp ge = Share(Go("GetExp").AddComponent<GetExp>());
        ge.pool = Pool("ExpPool", Template("Exp", typeof(CoinMove)), 10);
        ge.target = um.ExpObj;
        Share(Go("HUDGen").AddComponent<HUDGen>()).pool = Pool("HUDPool", Template("HUD", typeof(Text)), 20);

        // Skills, lift, fade, services, camera
        SkillManager sm = Share(Go("SkillManager", ct).AddComponent<SkillManager>());
        // The hero's skills use the SkillLayer and the hero's weapon.
        sm.SkillObj = Skills(hero.transform, weapon, false);
        Lift lift = Share(Go("Lift").AddComponent<Lift>());
        lift.Chabody = mc.Chabody;
        GameObject pot = Template("Pot", "Untagged", Item);
        pot.AddComponent<SpriteRenderer>();
        Circle(pot, 0.4f, false);
        pot.AddComponent<Object_Item>();
        // Potions are Item-layer circles, which per Layers enemy attacks pass through.
        lift.potPool = Pool("PotPool", pot, 10);
        Fade fade = Share(Go("Fade", ct).AddComponent<Fade>());
        Go("LoadingImage", fade.transform).AddComponent<RandomImage>();
        PVPManager pm = Share(Go("PVPManager").AddComponent<PVPManager>());
        // Without a server, serverUrl keeps whatever the component already holds.
        if (server != null) pm.serverUrl = server.DuelUrl;
        Follow cam = Go("Main Camera").AddComponent<Follow>();
        cam.Target = hero.transform;
        // The camera follows the hero at speed 5.
        cam.Speed = 5;
    }

    static GameObject MonsterTemplate()
    {
        GameObject m = Template("Monster", "Enemy", MonsterLayer);
        m.AddComponent<Rigidbody2D>();
        Circle(m, 0.3f, false);
        Monster mon = m.AddComponent<Monster>();
        mon.Body = Go("Body", m.transform).transform;
        // Monster weapons sit on EnemyWeapon under Body, so they turn with the body's facing.
        mon.Weapon = Go("Weapon", mon.Body, "Weapon", EnemyWeapon);
        mon.wpAnim = Weapon(mon.Weapon, 1f, null);
        mon.Arrow = Go("Arrow", mon.Body).transform;
        Shoot shoot = mon.Arrow.gameObject.AddComponent<Shoot>();
        shoot.MS = mon;
        shoot.shootpos = Go("shootpos", mon.Arrow).transform;
        // The shot origin sits 0.5 units along the arrow's local x axis.
        shoot.shootpos.localPosition = new Vector3(0.5f, 0, 0);
        return m;
    }

    static GameObject BossTemplate()
    {
        GameObject b = Template("Boss", "Enemy", MonsterLayer);
        b.AddComponent<Rigidbody2D>();
        Circle(b, 0.5f, false);
        Boss boss = b.AddComponent<Boss>();
        boss.Body = Go("Body", b.transform).transform;
        // The boss weapon is tagged WeaponBoss and has a reach of 1.3 instead of 1.
        boss.Weapon = Go("Weapon", boss.Body, "WeaponBoss", EnemyWeapon);
        boss.wpAnim = Weapon(boss.Weapon, 1.3f, null);
        return b;
    }

    // Whirl, grab hole, dash and heal (SkillManager's and EnemyCharacter's slots 0..3), hidden until used.
    static List<GameObject> Skills(Transform owner, GameObject weapon, bool rival)
    {
        int layer = rival ? EnemySkill : SkillLayer;
        // All four skills start inactive on the owner's skill layer.
        GameObject whirl = Go("Whirl", owner, "Skill", layer, false), hole = Go("Hole", owner, "Skill", layer, false);
        GameObject dash = Go("Dash", owner, "Skill", layer, false), heal = Go("Heal", owner, "Skill", layer, false);
        Skill_Whirl w = whirl.AddComponent<Skill_Whirl>();
        w.Weapon = weapon;
        w.col = Circle(whirl, 1.5f, true);
        w.isRival = rival;
        // The hole's collider is not stored; Skill_Hole only gets the rival flag.
        Circle(hole, 2f, true);
        hole.AddComponent<Skill_Hole>().isRival = rival;
        Skill_Dash s = dash.AddComponent<Skill_Dash>();
        s.Weapon = weapon;
        s.col = Circle(dash, 1f, true);
        s.isRival = rival;
        Skill_Heal h = heal.AddComponent<Skill_Heal>();
        h.col = Circle(heal, 2f, true);
        h.isRival = rival;
        return new List<GameObject> { whirl, hole, dash, heal };
    }

    // ---- helpers ----
    static GameObject Go(string name, Transform parent = null, string tag = "Untagged", int layer = 0, bool active = true)
    {
        GameObject go = new GameObject(name);
        go.tag = tag;
        go.layer = layer;
        // The object is deactivated before it is parented, so an inactive object is never active
        // under its parent.
        if (!active) go.SetActive(false);
        // Parenting with false keeps local values, so children start at the parent's origin. Only
        // parentless objects are tracked in roots.
        if (parent != null) go.transform.SetParent(parent, false);
        else roots.Add(go);
        return go;
    }

    static RectTransform Rect(string name, Transform parent, bool active = true)
    {
        // A RectTransform has to be requested at construction. These UI children are not tracked
        // in roots.
        GameObject go = new GameObject(name, typeof(RectTransform));
        if (!active) go.SetActive(false);
        go.transform.SetParent(parent, false);
        return (RectTransform)go.transform;
    }

    // A prefab: an inactive root that pools copy.
    static GameObject Template(string name, string tag = "Untagged", int layer = 0)
    {
        // An inactive root, so Get and Build still reach it, and pools copy it.
        return Go(name, null, tag, layer, false);
    }

    static GameObject Template(string name, Type component)
    {
        GameObject go = Template(name);
        go.AddComponent(component);
        return go;
    }

    static EZObjectPool Pool(string name, GameObject template, int size, Transform parent = null)
    {
        EZObjectPool pool = Go(name, parent).AddComponent<EZObjectPool>();
        pool.Template = template;
        pool.PoolSize = size;
        // AutoResize is turned on for every pool, including the size-0 costume pools.
        pool.AutoResize = true;
        return pool;
    }

    static T Popup<T>(Transform canvas) where T : Component
    {
        // The popup is an inactive canvas child named after T and recorded as the shared T.
        return Share(Go(typeof(T).Name, canvas, "Untagged", 0, false).AddComponent<T>());
    }

    static T Share<T>(T c) where T : Component
    {
        // Keyed by the static type T, so a later Share of the same type replaces the earlier one.
        shared[typeof(T)] = c;
        return c;
    }

    static Collider2D Circle(GameObject go, float radius, bool trigger)
    {
        // The collider is returned so callers can store it in their col fields.
        Collider2D c = go.AddComponent<Collider2D>();
        c.radius = radius;
        c.isTrigger = trigger;
        return c;
    }

    // A weapon: trigger circle, Animator and the swing stand-in.
    static Animator Weapon(GameObject go, float reach, MyCharacter hero)
    {
        Swing s = go.AddComponent<Swing>();
        s.col = Circle(go, reach, true);
        s.anim = go.AddComponent<Animator>();
        // A null hero means the swing plays no sword sound.
        s.hero = hero;
        return s.anim;
    }

    static void Label(Transform parent, string id)
    {
        GameObject go = Go("Label_" + id, parent);
        go.AddComponent<Text>();
        // Localization gets the id, for example "atk" on Label_atk.
        go.AddComponent<Localization>().id = id;
    }

    // Gives every still empty inspector field of a component a blank placeholder.
    static void Fill(Component c)
    {
        // Only public instance fields are visited; private fields stay as they are.
        foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
        {
            // NonSerialized and readonly fields are skipped, along with the runtime-state names
            // listed in keepEmpty.
            if (f.IsNotSerialized || f.IsInitOnly || keepEmpty.Contains(f.Name)) continue;
            Type t = f.FieldType;
            object v = f.GetValue(c);
            if (typeof(UnityEngine.Object).IsAssignableFrom(t))
            {
                // Casting to UnityEngine.Object uses Unity's == operator, so a destroyed reference
                // also counts as empty.
                if ((UnityEngine.Object)v == null) f.SetValue(c, Make(t, f.Name, c.transform));
            }
            else if (t.IsArray && typeof(UnityEngine.Object).IsAssignableFrom(t.GetElementType()))
            {
                // An array that is null or empty gets Size(name) elements named after the field
                // plus an index, for example Stars0 to Stars4.
                if (v == null || ((Array)v).Length == 0)
                {
                    Array a = Array.CreateInstance(t.GetElementType(), Size(f.Name));
                    for (int i = 0; i < a.Length; i++) a.SetValue(Make(t.GetElementType(), f.Name + i, c.transform), i);
                    f.SetValue(c, a);
                }
            }
            else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)
                && typeof(UnityEngine.Object).IsAssignableFrom(t.GetGenericArguments()[0]))
            {
                // A null list is created, while a list that already has items is kept. Setting it
                // back covers the case where the list was just created.
                IList list = (IList)v ?? (IList)Activator.CreateInstance(t);
                if (list.Count == 0)
                    for (int i = 0; i < Size(f.Name); i++) list.Add(Make(t.GetGenericArguments()[0], f.Name + i, c.transform));
                f.SetValue(c, list);
            }
        }
    }

    static int Size(string field)
    {
        int n;
        // For example "Auras" gives 9, and a name not in the table gives 10.
        return sizes.TryGetValue(field, out n) ? n : 10;
    }

    static object Make(Type t, string name, Transform parent)
    {
        Component known;
        // The lookup needs an exact type match, so a field declared as a base type does not
        // receive a shared component.
        if (shared.TryGetValue(t, out known)) return known;
        // GameObject fields get a new child of the component's object.
        if (t == typeof(GameObject)) return Go(name, parent);
        if (!typeof(Component).IsAssignableFrom(t))
        {
            // Non-component Unity objects are created directly, non-public constructors allowed,
            // and named after the field.
            UnityEngine.Object asset = (UnityEngine.Object)Activator.CreateInstance(t, true);
            asset.name = name;
            return asset;
        }
        GameObject go = t == typeof(RectTransform) ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
        go.transform.SetParent(parent, false);
        // A Transform field receives the new child's own transform.
        if (typeof(Transform).IsAssignableFrom(t)) return go.transform;
        Component c = go.AddComponent(t);
        // New components from the game's assembly are filled in turn, so their own fields get
        // objects too.
        if (t.Assembly == game) Fill(c);
        return c;
    }
}
