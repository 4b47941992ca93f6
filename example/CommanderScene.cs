/*
 * Builds the commander-mode scene, whose pieces CommanderMapBuilder receives through its fields: a
 * top-down orthographic camera, a navigable ground plane, inactive tree and rock templates, UI
 * holders, a spawn point and heavy-weapon prefabs. Holder and Heavy are shared factories for the
 * repeated UI panels and the placeable weapons. MakeCommandFighter marks a crewed weapon prefab so
 * it can serve as the fighter that replaces a placed heavy weapon. The game manager is built the
 * same way as on battle maps, and then its player HUD is switched off.
 */
using System.Linq;
using TacticalAI;
using UnityEngine;
using UnityEngine.AI;
using static Build;

public static partial class Scenes
{
    static GameObject Holder(string name, Transform canvas, params string[] counters)
    {
        // The holder starts inactive under the canvas, and its MoveGUIOut animation and sound
        // travel with it.
        var holder = Obj(name, canvas, false);
        Animation(holder, ("MoveGUIOut", 0.5f));
        Audio(holder, Clip(name + "Sound", 0.3f));
        // Each counter name becomes a text child with its own Pulse animation, so SpawnHolder gets
        // two remaining-spawn indicators.
        foreach (var c in counters) Animation(Text(c, holder.transform).gameObject, ("Pulse", 0.3f));
        return holder;
    }

    /// A heavy weapon to place: its command-mode look, and the prefab that fights in its place.
    static GameObject Heavy(string name, GameObject fighter) => Prefab(() =>
    {
        // Placed weapons sit on the Ignore Raycast layer with a 2 x 1.5 x 2 collider.
        var heavy = Box(name, null, Vector3.zero, new Vector3(2, 1.5f, 2), LayerMask.NameToLayer("Ignore Raycast"));
        Add<AmbushDefenderAppearance>(heavy, a =>
        {
            a.isCommandMode = true;
            a.replacement = fighter;
            // An empty array rather than null, so it can be iterated without a null check.
            a.characters = new GameObject[0];
            a.mats = Prefabs.NationMaterials("Heavy");
            a.matsTrans = Prefabs.NationMaterials("HeavyTransparent");
        });
        return heavy;
    });

    /// Commander mode: an orthographic camera over a generated map, the builder with its holders and prefabs,
    /// and the game manager in commander mode.
    static void BuildCommanderMap()
    {
        var cam = Obj("MainCamera", null, new Vector3(0, 100, 0));
        cam.tag = "MainCamera";
        // Pitched 90 degrees from 100 units up, the camera looks straight down. An orthographic
        // size of 60 shows 120 units from the top edge to the bottom edge.
        cam.transform.rotation = Quaternion.Euler(90, 0, 0);
        Add<Camera>(cam, c =>
        {
            c.orthographic = true;
            c.orthographicSize = 60;
            // Every layer except UI is drawn.
            c.cullingMask = ~(1 << LayerMask.NameToLayer("UI"));
        });

        var plane = new Mesh {name = "Plane", bounds = new Bounds(Vector3.zero, new Vector3(10, 0.1f, 10))};
        var ground = Obj("Ground");
        ground.layer = LayerMask.NameToLayer("Terrain");
        // The mesh bounds of 10 by 10, scaled by 10, give a 100 by 100 footprint. The filter and
        // the collider share the one mesh.
        ground.transform.localScale = new Vector3(10, 1, 10);
        Add<MeshFilter>(ground, f => f.sharedMesh = plane);
        Add<MeshCollider>(ground, c => c.sharedMesh = plane);
        var groundRenderer = Add<MeshRenderer>(ground);
        Add<NavMeshSurface>(ground);

        var canvas = Obj("Canvas").transform;
        var builder = Obj("MapBuilder");
        foreach (var (group, names) in new[] {("Trees", new[] {"Tree", "Bush"}), ("Rocks", new[] {"Rock", "Ruin"})})
        {
            // The templates are parked 500 units below the ground and inactive. Each one gets a
            // CommanderObjectSetUp with a scale range of 1 to 2.
            var g = Obj(group, builder.transform, new Vector3(0, -500, 0), false);
            foreach (var n in names)
                Add<CommanderObjectSetUp>(Box(n, g.transform, Vector3.zero, new Vector3(1, 2, 1)), s =>
                {
                    s.minScale = 1;
                    s.maxScale = 2;
                });
        }

        Audio(builder);
        var spawnPoint = Prefab(() =>
        {
            var s = Box("SpawnPoint", null, Vector3.zero, new Vector3(3, 1, 3), LayerMask.NameToLayer("Ignore Raycast"));
            Add<CommanderSpawnPointScript>(s, c =>
            {
                c.flag = Add<SkinnedMeshRenderer>(Obj("Flag", s.transform));
                c.bubble = Add<MeshRenderer>(Obj("Bubble", s.transform));
                c.matsFlag = Prefabs.NationMaterials("Flag");
                c.mats = Prefabs.NationMaterials("Bubble");
            });
            return s;
        });
        var mg = Prefab(() => MakeCommandFighter(Prefabs.MG42(null)));
        var mortar = Prefab(() => MakeCommandFighter(Prefabs.Mortar(null)));
        var restriction = Obj("SpawnRestriction");
        Add<MeshRenderer>(restriction);
        Animation(restriction, ("Flash", 0.5f)).playAutomatically = false;
        Audio(restriction, Clip("Restricted", 0.4f));

        Add<ControllerScript>(Obj("AI Controller"));
        var gm = GameManager(Obj("GameManager"));
        // GameManager builds PlayerStates active, so commander mode hides this player HUD here.
        gm.transform.Find("PlayerStates").gameObject.SetActive(false);
        Add<CommanderMapBuilder>(builder, b =>
        {
            b.minObjects = new[] {4, 2};
            b.maxObjects = new[] {8, 5};
            b.ground = groundRenderer;
            b.mats = new[] {new Material("Grass"), new Material("Sand")};
            b.spawnPoint = spawnPoint;
            b.playerSpawnHolder = Holder("PlayerSpawnHolder", canvas);
            Text("Intro", b.playerSpawnHolder.transform, "Place your spawns. Press any key.");
            b.buildingMapFinishedHolder = Obj("MapFinished", canvas, false);
            b.spawnHolder = Holder("SpawnHolder", canvas, "SpawnRemainingIndicator", "SpawnRemainingIndicator2");
            b.heavyWeaponHolder = Holder("HeavyWeaponHolder", canvas, "HeavyRemainingIndicator", "HeavyRemainingIndicator2");
            // The nine entries share two fighter prefabs. MG42A to D, HeavyMG and Flak fight as
            // the MG42, while MortarA, MortarB and Artillery fight as the mortar.
            b.heavyWeapons = new[]
            {
                Heavy("MG42A", mg), Heavy("MG42B", mg), Heavy("MG42C", mg), Heavy("MG42D", mg), Heavy("MortarA", mortar),
                Heavy("MortarB", mortar), Heavy("HeavyMG", mg), Heavy("Flak", mg), Heavy("Artillery", mortar)
            };
            b.spawnRestrictionIndicator = restriction;
            b.clips = new[] {Clip("Place1", 0.3f), Clip("Place2", 0.3f)};
            b.clipsRemove = new[] {Clip("Remove1", 0.3f)};
            b.battleButtonHolder = Obj("BattleButton", canvas, false);
            b.gameStartTransition = Obj("CommanderStartTransition", canvas, false);
        });
    }

    /// The fighting version keeps the team it is given when it replaces a placed weapon.
    static GameObject MakeCommandFighter(GameObject heavy)
    {
        // The given object needs an AmbushDefenderAppearance. Without one, GetComponent returns
        // null and this line throws.
        heavy.GetComponent<AmbushDefenderAppearance>().isCommandMode = true;
        return heavy;
    }
}
