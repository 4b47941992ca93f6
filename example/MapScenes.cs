/*
 * Registers and builds the battle scenes: numbered maps, a tutorial, a random skirmish map, a
 * performance tester and the commander map. Battle maps share Battlefield for the ground and spawn
 * areas. They then add the Tactical AI controller, the game manager with its HUD, and
 * mode-specific parts marked with EnableIfGameMode for ambush or zombie play. GameManager fills
 * every GUIManager field before GameManagerScript is added, and WeaponSelection builds the weapon
 * grid on its own layer. SpawnAreas is shared by index: the first three are team spawns, the last
 * two serve ambush, and the first two host the zombie boxes.
 */
using System.Linq;
using TacticalAI;
using TMPro;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.SceneManagement;
using static Build;

public static partial class Scenes
{
    /// <summary>
    /// The layer is resolved once from its name. WeaponSelection puts the guns and the respawn
    /// button on it and limits the selector's mask to it.
    /// </summary>
    static readonly int Weapons = LayerMask.NameToLayer("Weapons");
    static readonly Vector3[] SpawnAreas = {new Vector3(-60, 0, -60), new Vector3(60, 0, 60), new Vector3(60, 0, -60), new Vector3(-60, 0, 60)};

    static void RegisterMaps()
    {
        // Map1 to MapN take build indexes 1 to N and share one builder. The tutorial follows at N
        // + 1.
        for (var i = 1; i <= HelperFunctions.mapCount; i++) SceneManager.Register("Map" + i, i, BuildMap);
        SceneManager.Register("Tutorial", HelperFunctions.mapCount + 1, () =>
        {
            BuildMap();
            var popUps = Obj("TutorialPopUps");
            foreach (var tip in new[] {"Shoot the zombies", "Walk into a box and press Interact", "Survive the waves"})
                Text("PopUp", popUps.transform, tip, false);
            Add<CanvasTutorialPopUp>(popUps);
        });
        // These pass -1 where the maps pass a build index. The scene command reaches them by name,
        // e.g. scene RandomSkirmish.
        SceneManager.Register("RandomSkirmish", -1, BuildRandomSkirmish);
        SceneManager.Register("PerformanceTester", -1, BuildPerformanceTester);
        SceneManager.Register("CommanderMap", -1, BuildCommanderMap);
    }

    /// Ground and three spawn areas.
    static void Battlefield()
    {
        // A 200 by 200 ground box whose top face lies at y 0, on the Terrain layer.
        Box("Ground", null, new Vector3(0, -0.5f, 0), new Vector3(200, 1, 200), LayerMask.NameToLayer("Terrain"));
        // Only the first three areas are tagged SpawnArea. The fourth is used by Ambush for the
        // attackers.
        foreach (var (area, i) in SpawnAreas.Take(3).Select((a, i) => (a, i)))
        {
            var spawn = Obj("SpawnArea" + i, null, area);
            spawn.tag = "SpawnArea";
            // Six points in two rows of three. p % 3 * 3 - 3 gives an x of -3, 0 or 3, and p / 3 *
            // 3 gives a z of 0 or 3, so p = 4 sits at (0, 0, 3).
            for (var p = 0; p < 6; p++) Obj("SpawnPoint" + p, spawn.transform, new Vector3(p % 3 * 3 - 3, 0, p / 3 * 3));
        }
    }

    /// The performance tester: a battlefield where both teams fight at once, with the AI count and cycle sliders.
    static void BuildPerformanceTester()
    {
        Battlefield();
        var cam = Obj("SpectatorCamera", null, new Vector3(0, 60, -120));
        cam.tag = "MainCamera";
        // From (0, 60, -120) the spectator camera looks down at the map center.
        cam.transform.LookAt(Vector3.zero);
        Add<Camera>(cam);
        Add<ControllerScript>(Obj("AI Controller"));
        GameManager(Obj("GameManager"));
        var canvas = Obj("Canvas").transform;
        Add<PerformanceTesterScript>(Obj("PerformanceTester"), p =>
        {
            p.sliderAiCount = Slider("AiCountSlider", canvas, 2, 200);
            p.sliderAiCycle = Add<UnityEngine.UI.Slider>(Obj("AiCycleSlider", canvas), c =>
            {
                // The cycle slider ranges from 0.05 to 2, and the count slider spans 2 to 200.
                c.minValue = 0.05f;
                c.maxValue = 2f;
            });
            p.textAiCount = Text("AiCount", canvas);
            p.textAiCycle = Text("AiCycle", canvas);
            p.fpsCounter = Text("Fps", canvas);
        });
    }

    /// A battle map: ground, spawn areas, the Tactical AI controller and the game manager with its HUD.
    static void BuildMap()
    {
        Battlefield();
        Add<ControllerScript>(Obj("AI Controller"));
        GameManager(Obj("GameManager"));
        Props();
        Boxes();
        Ambush();
        Dressing();
    }

    /// The random map: SkirmishMapBuilder drops obstacles onto the ground, then starts the battle on it.
    static void BuildRandomSkirmish()
    {
        var map = Obj("Map");
        // The NavMeshSurface sits on the map root, and the same root is handed to the builder as
        // parentObj.
        Add<UnityEngine.AI.NavMeshSurface>(map);
        Box("Ground", map.transform, new Vector3(0, -0.5f, 0), new Vector3(200, 1, 200), LayerMask.NameToLayer("Terrain"));
        var builder = Obj("MapBuilder", null, new Vector3(0, 20, 0));
        foreach (var (group, names) in new[] {("Rocks", new[] {"Rock", "Boulder"}), ("Houses", new[] {"House", "Barn"})})
        {
            // Inactive, as prefabs are: the templates stay put, the builder's copies fall.
            var g = Obj(group, builder.transform, false);
            foreach (var n in names)
            {
                // The templates hang 200 units up. Rock is a 2-unit cube and the others are 6 by 4
                // by 6, each with a Rigidbody.
                var obstacle = Box(n, g.transform, new Vector3(0, 200, 0), n == "Rock" ? Vector3.one * 2 : new Vector3(6, 4, 6));
                Add<Rigidbody>(obstacle);
                // Boulder and Barn carry a convex MeshCollider next to their BoxCollider.
                if (n == "Boulder" || n == "Barn") Add<MeshCollider>(obstacle, c => c.convex = true);
            }
        }

        Obj("Fence", builder.transform);
        Add<ControllerScript>(Obj("AI Controller"));
        Add<SkirmishMapBuilder>(builder, b =>
        {
            b.area = new Vector3(120, 10, 120);
            b.minObjects = new[] {6, 3};
            b.maxObjects = new[] {12, 6};
            b.parentObj = map;
            b.splashScreen = Text("SplashScreen", Obj("Canvas").transform, "Building the battlefield").gameObject;
            b.managerFinalPosition = Obj("ManagerPosition", null, new Vector3(0, 30, 0)).transform;
            // The game manager is built inactive and handed to the builder, together with
            // ManagerPosition 30 units up as managerFinalPosition.
            b.gameManager = GameManager(Obj("GameManager", null, false));
        });
    }

    /// Attacker and defender spawns, two flags, a crewed MG42 and a crewed mortar, for ambush only.
    static void Ambush()
    {
        // Attackers take the fourth area and defenders the third. Each root is tagged with its
        // name and gets six spawn points in the same grid as Battlefield.
        foreach (var (tag, at) in new[] {("SpawnAreaAttacker", SpawnAreas[3]), ("SpawnAreaDefender", SpawnAreas[2])})
        {
            var root = Obj(tag, null, at);
            root.tag = tag;
            for (var p = 0; p < 6; p++) Obj("SpawnPoint" + p, root.transform, new Vector3(p % 3 * 3 - 3, 0, p / 3 * 3));
        }

        foreach (var (name, at) in new[] {("FlagA", new Vector3(40, 0, -35)), ("FlagB", new Vector3(65, 0, -25))})
        {
            var flag = Obj(name, null, at);
            flag.tag = "CaptureFlag";
            // Flags sit on Ignore Raycast with a 10-unit trigger sphere and a looping capture
            // sound.
            flag.layer = LayerMask.NameToLayer("Ignore Raycast");
            Audio(flag, Clip("Capturing", 1)).loop = true;
            Add<SphereCollider>(flag, c =>
            {
                c.radius = 10;
                c.isTrigger = true;
            });
            Add<TacticalAI.TargetScript>(Obj("FlagTarget", flag.transform));
            var cloth = Obj("Flag", flag.transform);
            Add<SkinnedMeshRenderer>(Obj("Cloth", cloth.transform));
            Add<CaptureFlagScript>(flag, f =>
            {
                f.matsArms = Prefabs.NationMaterials("Flag");
                f.flag = cloth.transform;
                f.miniMapMarker = Add<MeshRenderer>(Obj("MiniMapMarker", flag.transform, new Vector3(0, 20, 0))).gameObject;
            });
            Add<EnableIfGameMode>(flag, e => e.ambush = true);
        }

        // Faces from the defender area toward the attackers. (-60, 0, 60) - (60, 0, -60) = (-120,
        // 0, 120), a heading toward negative x and positive z.
        var toAttackers = Quaternion.LookRotation(SpawnAreas[3] - SpawnAreas[2]);
        var mg = Prefabs.MG42(null);
        mg.transform.position = new Vector3(50, 0, -45);
        mg.transform.rotation = toAttackers;
        Add<EnableIfGameMode>(mg, e => e.ambush = true);
        var mortar = Prefabs.Mortar(null);
        mortar.transform.position = new Vector3(70, 0, -50);
        mortar.transform.rotation = toAttackers;
        Add<EnableIfGameMode>(mortar, e => e.ambush = true);
    }

    /// Two ammo and two revive boxes, for zombie mode only.
    static void Boxes()
    {
        var effect = Prefab(() => Add<ParticleSystem>(Obj("ResupplyEffect")).gameObject);
        for (var i = 0; i < 4; i++)
        {
            // Indexes 0 and 1 are ammo boxes and 2 and 3 are revive boxes. i % 2 picks the name
            // suffix and the area, so each of the first two areas gets one of each: ammo at -6 on
            // x and revive at +6. i = 3 gives ReviveBox1 at (66, 0.5, 60).
            var ammo = i < 2;
            var box = Obj((ammo ? "AmmoBox" : "ReviveBox") + i % 2, null, SpawnAreas[i % 2] + new Vector3(ammo ? -6 : 6, 0.5f, 0));
            box.tag = ammo ? "AmmoBox" : "ReviveBox";
            Add<BoxCollider>(box, b =>
            {
                b.size = new Vector3(3, 1, 3);
                b.isTrigger = true;
            });
            var script = Add<AmmoBoxScript>(box);
            // Set writes these fields by name through reflection, so renaming a field in
            // AmmoBoxScript makes it throw.
            Set(script, "particleEffect", effect);
            Set(script, "text", Text("Text", box.transform, ammo ? "Press Interact for new weapons" : "Press Interact for reinforcements").gameObject);
            Set(script, "isAmmo", ammo);
            Add<EnableIfGameMode>(box, e => e.zombie = true);
        }
    }

    /// A loose crate and an explosive barrel near the first spawn area; the river along the west edge, beside the paths.
    static void Props()
    {
        // Only the crate gets a Rigidbody. The barrel gets the explosive script with an Explosion
        // prefab.
        Add<Rigidbody>(Box("Crate", null, SpawnAreas[0] + new Vector3(0, 0.5f, 8), Vector3.one));
        Add<TacticalAI.ExplosiveBarrelScript>(Box("Barrel", null, SpawnAreas[0] + new Vector3(6, 0.6f, 8), new Vector3(0.8f, 1.2f, 0.8f)),
            b => b.explosion = Prefabs.Explosion());
        var river = Box("River", null, new Vector3(-90, -0.2f, 0), new Vector3(10, 0.6f, 100), LayerMask.NameToLayer("Water"));
        river.tag = "Water";
        // As a trigger, the river does not block movement. It is 10 by 100 at x -90, on the Water
        // layer and tag.
        river.GetComponent<BoxCollider>().isTrigger = true;
        Add<WaterScript>(river);
    }

    /// <summary>
    /// Names are numbered from 0, so Texts("Health", p, 2) gives Health0 and Health1.
    /// </summary>
    static TextMeshProUGUI[] Texts(string name, Transform parent, int count) =>
        Enumerable.Range(0, count).Select(i => Text(name + i, parent)).ToArray();

    /// GameManagerScript with everything GUIManager shows, and the weapon selection.
    static GameObject GameManager(GameObject gm)
    {
        var t = gm.transform;
        Audio(gm);
        // Depth of field is added to the profile of a volume that lives under the manager.
        Add<PostProcessVolume>(Obj("DepthOfField", t), v => v.profile.settings.Add(new DepthOfField()));
        var gui = Add<GUIManager>(gm);
        gui.gameStartTransition = Obj("GameStartTransition", t, false);
        var ambush = Obj("AmbushStates", t, false);
        gui.ambushGameStates = ambush;
        gui.ambushIndicators = Texts("Indicator", ambush.transform, 2);
        // Indicator 0 takes team 1's color and indicator 1 takes team 2's.
        gui.ambushIndicators[0].color = HelperFunctions.TeamIdToColor(1);
        gui.ambushIndicators[1].color = HelperFunctions.TeamIdToColor(2);
        foreach (var i in gui.ambushIndicators) Animation(i.gameObject, ("Pulse", 0.3f));
        gui.ambushPointBars = new[] {Image("FlagBar", ambush.transform), Image("PointsBar", ambush.transform)};
        // Four goal texts, Goal0 to Goal3, with the two attack lines first and the two flag lines
        // after.
        gui.ambushTexts = new[] {"Attack!", "Attack!", "Take all the flags!", "Take all the flags!"}.Select((x, i) => Text("Goal" + i, ambush.transform, x)).ToArray();
        gui.captureFlag = Obj("CaptureFlag", t, false);
        gui.captureFlagFill = Image("Fill", gui.captureFlag.transform);
        gui.zombieGameStartTransition = Obj("ZombieStartTransition", t, false);
        var zombie = Obj("ZombieStates", t, false);
        gui.zombieGameStates = zombie;
        gui.zombieKillCount = Text("KillCount", zombie.transform);
        gui.zombieWave = Text("Wave", zombie.transform);
        gui.wavePassedTexts = new[] {Text("WavePassed", t, "", false), Text("WavePassedShadow", t, "", false)};
        gui.zombieBoxes = new[] {Text("AmmoResupply", t, "New weapons!", false).gameObject, Text("PlayerResupply", t, "Reinforcements!", false).gameObject};
        gui.alliedTeamNames = Texts("AlliedTeamName", gui.gameStartTransition.transform, 2);
        gui.hostileTeamNames = Texts("HostileTeamName", gui.gameStartTransition.transform, 2);
        gui.circleFullTransition = Obj("CircleTransition", t, false);
        gui.respawnMessage = Text("RespawnMessage", t, "Press any key to respawn", false).gameObject;
        gui.gameOverTransition = Obj("GameOverTransition", t, false);
        gui.gameOverText = Text("GameOverText", gui.gameOverTransition.transform, "Victory!");
        // Index 0 is the defeat set and index 1 the victory set.
        gui.gameOverStuff = new[] {Obj("DefeatStuff", t, false), Obj("VictoryStuff", t, false)};
        gui.playerSpawnTransition = Obj("SpawnTransition", t, false);
        Add<FadeInScript>(Image("Fade", gui.playerSpawnTransition.transform).gameObject);
        Add<FadeInScript>(Text("Title", gui.gameStartTransition.transform, "Battle!").gameObject);
        // Two named placeholder sprites to pick from.
        Add<RandomIcon>(Image("Icon", gui.gameStartTransition.transform).gameObject, r => r.icons = new[] {new Sprite {name = "Eagle"}, new Sprite {name = "Star"}});

        // Built active and found by this name in commander mode, which hides it.
        var player = Obj("PlayerStates", t);
        gui.playerStates = player;
        gui.healthText = Texts("Health", player.transform, 2);
        gui.clipAmmoText = Texts("ClipAmmo", player.transform, 2);
        gui.maxAmmoText = Texts("MaxAmmo", player.transform, 2);
        gui.grenadeText = Texts("Grenades", player.transform, 2);
        gui.healthColorImage = Image("HealthColor", player.transform);
        gui.healthColorImage2 = Image("HealthColor2", player.transform);
        gui.AIM = Obj("AIM", player.transform);

        var states = Obj("GameStates", t);
        gui.gameStates = states;
        gui.pointsIndicator = Texts("Points", states.transform, 2);
        foreach (var p in gui.pointsIndicator) Animation(p.gameObject, ("Pulse", 0.3f));
        // pointsBar holds the allied bar at index 0 and the hostile bar at index 1.
        gui.pointsBar = new[] {Image("AlliedBar", states.transform), Image("HostileBar", states.transform)};
        // The mini map starts shown and the big map hidden.
        gui.maps = new[] {Obj("MiniMap", t), Obj("BigMap", t, false)};
        // The minimap camera is a prefab asset, orthographic with size 40, carrying MiniMap and
        // AspectRatio.
        gui.miniMapCamera = Prefab(() =>
        {
            var cam = Obj("MiniMapCamera");
            Add<Camera>(cam, c =>
            {
                c.orthographic = true;
                c.orthographicSize = 40;
            });
            Add<MiniMap>(cam);
            Add<AspectRatio>(cam);
            return cam;
        });
        gui.pauseMenu = Obj("PauseMenu", t, false);
        Add<Animator>(gui.pauseMenu);
        gui.mats = Prefabs.NationMaterials("Arms");
        gui.matsWeapon = Prefabs.NationMaterials("Weapon");
        // WeaponHolder is a root object, not under the manager, and starts inactive.
        gui.weaponHolder = Obj("WeaponHolder", null, false);
        gui.weaponSelection = WeaponSelection(gui.weaponHolder, player);
        // Added last, after every GUIManager field above has been set.
        Add<GameManagerScript>(gm);
        return gm;
    }

    /// The selection camera looks at one object per weapon, named as SelectWeapon expects, and the respawn button.
    static GameObject WeaponSelection(GameObject holder, GameObject playerGui)
    {
        // The whole selection rig starts inactive, 20 units behind and 5 units above the first
        // spawn area.
        var selection = Obj("WeaponSelection", null, SpawnAreas[0] + new Vector3(0, 5, -20), false);
        var cam = Obj("SelectionCamera", selection.transform);
        // Its camera is also tagged MainCamera.
        cam.tag = "MainCamera";
        Add<Camera>(cam);
        Audio(cam);
        var stuff = Obj("SelectionStuff", selection.transform, false);
        var idle = Obj("IdlePlayer", selection.transform, new Vector3(4, -1, 6), false);
        Add<Animator>(idle);
        Add<RandomIdleAnimation>(idle);
        var guns = Obj("Guns", selection.transform, new Vector3(0, 0, 10));
        for (var i = 0; i < Prefabs.Weapons.Length; i++)
        {
            // Six guns per row. i % 6 * 1.5 - 3.75 spans -3.75 to 3.75, and each row drops 1.5, so
            // i = 7 sits at (-2.25, 0, 0).
            var gun = Box(Prefabs.Weapons[i], guns.transform, new Vector3(i % 6 * 1.5f - 3.75f, 1.5f - i / 6 * 1.5f, 0), new Vector3(1.2f, 0.5f, 0.2f), Weapons);
            var shown = Obj(Prefabs.Weapons[i] + "Display", holder.transform);
            Add<MeshRenderer>(shown);
            Animation(shown, ("Spin", 2f));
            // Each gun links to a spinning display object under the weapon holder, named with a
            // Display suffix.
            Add<LinkToGameObject>(gun, l => l.linkedObject = shown);
        }

        Add<WeaponSelectorScript>(cam, w =>
        {
            // The selector's mask holds only the Weapons layer, where the guns and the respawn
            // button lie.
            w.layerMask = 1 << Weapons;
            w.idlePlayer = idle;
            w.selectionStuff = stuff;
            w.respawnButton = Box("RespawnButton", stuff.transform, new Vector3(0, -3, 10), new Vector3(3, 1, 0.2f), Weapons);
            w.weaponSelectionStuff = selection;
            w.playerGUI = playerGui;
            w.selectedFadeMaterial = new Material("SelectedFade");
            w.weaponHolder = holder;
        });
        return selection;
    }
}
