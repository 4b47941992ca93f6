/*
 * Registers the prefabs under Resources paths: one soldier per nation, the zombie, and the player,
 * who holds one dead-body prefab per nation along with the weapon objects. Nations fixes the team
 * index used everywhere, and NationMaterials makes one material per nation in that same order.
 * Heavy weapons (MG42, mortar) are built on demand with crew members from the Crew helper and a
 * per-nation appearance. Bullets, shells, grenades, explosions and particle effects are nested
 * prefabs built by factories that are passed to Prefab. Weapon wires every non-shovel gun to the
 * same Kar98 component and only changes the sound clip names.
 */
using System.Linq;
using TacticalAI;
using UnityEngine;
using static Build;

/// <summary>
/// The Resources prefabs: the player with the kit and its 18 weapons, dead bodies and the soldiers of each nation.
/// </summary>
public static class Prefabs
{
    /// <summary>
    /// The position in this array is the team ID, so Germany is 0 and Japan is 4; soldiers, dead
    /// bodies and materials are all indexed this way.
    /// </summary>
    public static readonly string[] Nations = {"Germany", "USA", "Soviet", "Resistance", "Japan"};

    /// <summary>
    /// The order here is the order of the player's weapon objects, so Shovel is index 0 and Sten is
    /// index 17.
    /// </summary>
    public static readonly string[] Weapons =
    {
        "Shovel", "Colt", "Luger", "DualColt", "Kar98", "Garand", "TrenchGun", "PPSh", "MP40", "TommyGun", "FG42",
        "Springfield", "Flamer", "MG42", "BAR", "Panzershreck", "StG44", "Sten"
    };

    /// <summary>
    /// Returns one material per nation in Nations order; for example, "Arms" gives ArmsGermany,
    /// ArmsUSA, ArmsSoviet, ArmsResistance and ArmsJapan.
    /// </summary>
    public static Material[] NationMaterials(string kind) => Nations.Select(n => new Material(kind + n)).ToArray();

    public static void Register()
    {
        // A single death-marker prefab is shared by the minimap markers of every soldier.
        var marker = Prefab(() => Add<MeshRenderer>(Obj("DeathMarker")).gameObject);
        for (var team = 0; team < Nations.Length; team++)
        {
            // The copy is needed because the lambda captures a variable: with `team` captured
            // directly, a factory run after the loop would see 5 and index past the end of
            // Nations.
            var id = team;
            // Paths follow "Teams/<nation>/Soldier", for example "Teams/Soviet/Soldier".
            Resources.Register("Teams/" + Nations[team] + "/Soldier", Prefab(() => Soldier(id, marker)));
        }

        Resources.Register("ZombieAI/Zombie", Prefab(Zombie));
        // Each Select lambda gets its own t, so no copy is needed; bodies[t] is the dead body for
        // team t.
        var bodies = Enumerable.Range(0, Nations.Length).Select(t => Prefab(() => DeadBody(t)).transform).ToArray();
        Resources.Register("Player", Prefab(() => Player(bodies)));
    }

    /// A soldier of the Tactical AI: a target of its nation with health, hit boxes on ragdoll limbs and a minimap marker.
    static GameObject Soldier(int team, GameObject deathMarker)
    {
        var root = Obj("Soldier" + Nations[team]);
        root.layer = LayerMask.NameToLayer("Soldier");
        // The team ID is the nation's index in Nations.
        Add<TargetScript>(root, t => t.myTeamID = team);
        var health = Add<HealthScript>(root);
        Add<Animator>(root);
        Audio(root);
        // Each tuple gives a limb name, its height and its box size; Hips gets a 0.5 × 0.8 × 0.5
        // box and Head a 0.3 cube. The bodies are kinematic so physics does not move them, and
        // each HitBox reports to the root's HealthScript.
        foreach (var (limb, y, size) in new[] {("Hips", 1f, 0.5f), ("Head", 1.7f, 0.3f), ("LowerLeg_L", 0.4f, 0.25f)})
        {
            var part = Obj(limb, root.transform, new Vector3(0, y, 0));
            part.tag = "HitBox";
            part.layer = root.layer;
            Add<BoxCollider>(part, b => b.size = new Vector3(size, limb == "Hips" ? 0.8f : size, size));
            Add<HitBox>(part, h => h.myScript = health);
            Add<Rigidbody>(part, r => r.isKinematic = true);
        }

        // The minimap marker sits 20 units above the soldier and names the shared death marker as
        // its replacement.
        Add<MiniMapDestroyReplacer>(Add<MeshRenderer>(Obj("MiniMapMarker", root.transform, new Vector3(0, 20, 0))).gameObject,
            m => m.replacement = deathMarker);
        // Find only succeeds because the loop above has already created "Hips" as a direct child;
        // if this line ran earlier, the target transform would be null.
        root.GetComponent<TargetScript>().targetObjectTransform = root.transform.Find("Hips");
        Add<SoldierMovingFX>(Obj("Foot", root.transform));
        return root;
    }

    /// A zombie: walks by NavMeshAgent, hit boxes that pass damage on by their multiplier, and an attack trigger.
    static GameObject Zombie()
    {
        var root = Obj("Zombie");
        Add<UnityEngine.AI.NavMeshAgent>(root);
        Add<Animator>(root);
        Audio(root);
        // Every zombie gets the fixed team ID 1.
        Add<TargetScript>(root, t => t.myTeamID = 1);
        // Each ZombieHitbox carries a damage multiplier: the Hips sphere (radius 0.3) has 1 and
        // the Head sphere (radius 0.15) has 3.
        foreach (var (limb, y, radius, multiplier) in new[] {("Hips", 1f, 0.3f, 1), ("Head", 1.65f, 0.15f, 3)})
        {
            var part = Obj(limb, root.transform, new Vector3(0, y, 0));
            Add<Rigidbody>(part, r => r.isKinematic = true);
            Add<SphereCollider>(part, c => c.radius = radius);
            Add<ZombieHitbox>(part, h => h.multiplier = multiplier);
        }

        // The hand is a trigger sphere of radius 0.3, placed 0.5 forward at height 1.2 and tagged
        // "DamageZombie".
        var hand = Obj("Hand", root.transform, new Vector3(0, 1.2f, 0.5f));
        hand.tag = "DamageZombie";
        Add<SphereCollider>(hand, c =>
        {
            c.radius = 0.3f;
            c.isTrigger = true;
        });
        Add<ZombieScript>(root, z =>
        {
            // The controllers are new objects that carry only a name.
            z.animators = new[] {new RuntimeAnimatorController {name = "ZombieBroken"}, new RuntimeAnimatorController {name = "ZombieHulk"}};
            z.crawlAnimator = new RuntimeAnimatorController {name = "ZombieCrawl"};
            z.marker = Add<MeshRenderer>(Obj("Marker", root.transform, new Vector3(0, 20, 0))).gameObject;
        });
        return root;
    }

    /// A crew member of a heavy weapon: health 2, a target of the defending team, IK limbs that ragdoll.
    static GameObject Crew(string name, Transform gun, Vector3 at)
    {
        // Each crew member is a child of the gun, at the offset given by `at`.
        var crew = Obj(name, gun, at);
        crew.layer = LayerMask.NameToLayer("Soldier");
        Add<Animator>(crew);
        Audio(crew);
        Add<TargetScript>(crew);
        Add<DitzelGames.FastIK.FastIKFabric>(crew);
        // Unlike the soldier's limbs, these rigidbodies keep their default settings and are not
        // set to kinematic.
        foreach (var (limb, y) in new[] {("Body", 1f), ("Head", 1.6f)})
        {
            var part = Obj(limb, crew.transform, new Vector3(0, y, 0));
            part.layer = crew.layer;
            Add<BoxCollider>(part, b => b.size = new Vector3(0.5f, 0.6f, 0.5f));
            Add<Rigidbody>(part);
            Add<SkinnedMeshRenderer>(part);
        }

        Add<AmbushSoldierHealthScript>(crew);
        // "Body" must exist before this Find, so this line comes after the loop.
        crew.GetComponent<TargetScript>().targetObjectTransform = crew.transform.Find("Body");
        return crew;
    }

    /// <summary>
    /// Appearance is added to the gun itself; meshesUS and meshesGER point to the same array, and
    /// the crew passed in becomes its characters.
    /// </summary>
    static AmbushDefenderAppearance Appearance(GameObject gun, params GameObject[] crew)
    {
        return Add<AmbushDefenderAppearance>(gun, a =>
        {
            a.mats = NationMaterials("Heavy");
            a.matsTrans = NationMaterials("HeavyTransparent");
            a.meshesGER = new[] {new Mesh {name = "Body"}, new Mesh {name = "Head"}};
            a.meshesUS = a.meshesGER;
            a.characters = crew;
        });
    }

    /// Particles and the explosion sound, as a barrel, grenade or mortar shell leaves them.
    public static GameObject Explosion() => Prefab(() =>
    {
        var e = Obj("Explosion");
        Add<ParticleSystem>(e);
        Audio(e, Clip("Explosion", 2)).playOnAwake = true;
        return e;
    });

    /// <summary>
    /// Each call makes a new particle prefab, which ReplayParticlesOnEnable replays when it is
    /// enabled.
    /// </summary>
    static GameObject Effect(string name) => Prefab(() =>
    {
        var e = Obj(name);
        Add<ParticleSystem>(e);
        Add<ReplayParticlesOnEnable>(e);
        return e;
    });

    /// The MG42 with gunner, loader, a scrolling belt and pooled bullets.
    public static GameObject MG42(Transform parent)
    {
        var mg = Obj("MG42", parent);
        var sound = Audio(mg);
        // The offsets are nested, so without rotation or scale the bullet spawn sits at (0, 1, 0)
        // + (0, 0.1, 0.5) + (0, 0, 0.8) = (0, 1.1, 1.3) relative to the gun.
        var belt = Obj("AmmoBelt", mg.transform, new Vector3(0, 1, 0));
        Add<MeshRenderer>(belt);
        var barrel = Obj("Barrel", belt.transform, new Vector3(0, 0.1f, 0.5f));
        var spawn = Obj("BulletSpawn", barrel.transform, new Vector3(0, 0, 0.8f));
        var bullet = Prefab(() =>
        {
            var b = Obj("Bullet");
            Add<TrailRenderer>(b);
            // Each bullet does 16 damage, and each gets four separate effect prefabs for hits,
            // misses, water and blood.
            Add<BulletScript>(b, s =>
            {
                s.layerMask = Physics.DefaultRaycastLayers;
                s.damage = 16;
                s.hitEffect = Effect("HitEffect");
                s.missEffect = Effect("MissEffect");
                s.hitEffectWater = Effect("WaterEffect");
                s.bloodStream = Effect("BloodStream");
            });
            return b;
        });
        // The gunner sits 1 behind the gun and the loader sits 1 to the side of him.
        var gunner = Crew("Gunner", mg.transform, new Vector3(0, 0, -1));
        var loader = Crew("Loader", mg.transform, new Vector3(1, 0, -1));
        Add<MachineGunner>(gunner);
        Add<MG_Loader>(loader);
        Add<GermanMG42_Control>(mg, g =>
        {
            g.myGunner = gunner.GetComponent<MachineGunner>();
            g.myLoader = loader.GetComponent<MG_Loader>();
            g.myAmmoBelt = Add<AmmoBelt>(belt, a => a.gunBarrel = barrel.transform);
            g.myAmmoScroll = Add<AmmoBeltScroll>(belt);
            g.myFireFx = new[] {Add<ParticleSystem>(Obj("MuzzleFlash", spawn.transform), p => p.playOnAwake = false)};
            g.fireLoopSound = Clip("MG42Loop", 2);
            g.ceaseFireSound = Clip("MG42Cease", 0.5f);
            g.chargingHandleSound = Clip("ChargingHandle", 0.8f);
            g.bulletObject = bullet;
            g.bulletSpawn = spawn.transform;
            // The layer mask is assigned by field name through Set and holds only the "Terrain"
            // layer bit; for example, layer 8 gives 1 << 8 = 256.
            Set(g, "layerMask", (LayerMask) (1 << LayerMask.NameToLayer("Terrain")));
        });
        // Appearance is attached only after both crew members exist, because they are passed in as
        // its characters.
        Appearance(mg, gunner, loader);
        return mg;
    }

    /// The mortar with its crew, barrel end and shell.
    public static GameObject Mortar(Transform parent)
    {
        var mortar = Obj("Mortar", parent);
        Audio(mortar);
        var end = Obj("BarrelEnd", mortar.transform, new Vector3(0, 1, 0.3f));
        // An X rotation of -60 degrees tilts the barrel end's forward axis 60 degrees upward.
        end.transform.localRotation = Quaternion.Euler(-60, 0, 0);
        Add<ParticleSystem>(end, p => p.playOnAwake = false);
        var shell = Prefab(() =>
        {
            var s = Obj("MortarShell");
            Add<SphereCollider>(s, c => c.radius = 0.1f);
            Add<grenade>(s, g =>
            {
                // The shell explodes on impact and uses its own Explosion prefab.
                g.explodeOnImpact = true;
                g.explosion = Explosion();
            });
            return Add<Rigidbody>(s);
        });
        Add<MortarAction>(mortar, m =>
        {
            m.fireSound = Clip("MortarFire", 1);
            m.mortarPrefab = shell;
            m.mortarBarrelEnd = end.transform;
        });
        // Both crew members are built inline and handed to Appearance, so none of the crew is kept
        // in a variable here.
        Appearance(mortar, Crew("Loader", mortar.transform, new Vector3(0, 0, -1)), Crew("Spotter", mortar.transform, new Vector3(1, 0, -1)));
        return mortar;
    }

    /// What the player leaves when killed: the death camera, blood, a ragdoll and 5 points off the team.
    static GameObject DeadBody(int team)
    {
        var root = Obj("DeadPlayer" + Nations[team]);
        Audio(root);
        var model = Obj("Model", root.transform);
        Add<Animator>(model);
        Add<CharacterInformation>(model);
        // The limbs are kinematic rigidbodies under the model.
        foreach (var (limb, y) in new[] {("Hips", 1f), ("Head", 1.7f), ("LowerLeg_L", 0.4f)})
            Add<Rigidbody>(Obj(limb, model.transform, new Vector3(0, y, 0)), r => r.isKinematic = true);
        var script = Add<RandomDeathAnimation>(root);
        var deathCam = Prefab(() =>
        {
            var cam = Obj("DeathCamera");
            cam.tag = "MainCamera";
            Add<Camera>(cam);
            return cam;
        });
        var blood = Prefab(() =>
        {
            var b = Obj("BloodStream");
            Add<ParticleSystem>(b, p => p.playOnAwake = false);
            Audio(b);
            Add<BloodSprayScript>(b);
            return b;
        });
        // Set assigns these values by field name: the death camera, blood and body-pusher prefabs,
        // and the team index that matches this body's position in bodies.
        Set(script, "cameraObj", deathCam);
        Set(script, "bloodStream", blood);
        Set(script, "bodyPusher", Prefab(() => Obj("BodyPusher")));
        Set(script, "teamID", team);
        return root;
    }

    /// The first-person player: controller, inventory, camera with mouse look, ray firer and one weapon object per index.
    static GameObject Player(Transform[] deadBodies)
    {
        var root = Obj("Player");
        var body = Obj("Controller", root.transform);
        // With a height of 1.8 and a center at 0.9, the capsule runs from the feet (0) to 1.8.
        Add<CharacterController>(body, c =>
        {
            c.height = 1.8f;
            c.radius = 0.4f;
            c.center = new Vector3(0, 0.9f, 0);
        });
        Add<playercontroller>(body);
        Add<pushbodies>(body);
        var inventory = Add<weaponselector>(body);
        Add<TargetScript>(body);
        // The rain emitter follows the controller 10 units above it and loops.
        var rain = Add<ParticleSystem>(Obj("Rain", body.transform, new Vector3(0, 10, 0)), p => p.looping = true);
        Add<PlayerManagerScript>(root, p =>
        {
            p.deadBodies = deadBodies;
            p.matsArms = NationMaterials("Arms");
            p.matWeapon = NationMaterials("Weapon");
            p.rain = rain;
        });

        // The eye camera sits at 1.6 and is a child of the controller, so it moves with the body.
        var camObj = Obj("MainCamera", body.transform, new Vector3(0, 1.6f, 0));
        camObj.tag = "MainCamera";
        Add<Camera>(camObj, c => c.fieldOfView = 65);
        Add<camerarotate>(camObj, c => c.body = body.transform);
        var firer = Add<raycastfire>(Obj("RayFirer", camObj.transform));
        var focus = Obj("DepthOfFieldProbe", camObj.transform);
        Add<DetailsEnabler>(focus, d => d.detailString = "EFFECTS");
        Add<DynamicDeapthOfField>(focus, d => d.layerMask = Physics.DefaultRaycastLayers);
        // The weapon camera is a child of the eye camera and has a narrower field of view than it:
        // 32 against 65.
        var weaponCam = Add<Camera>(Obj("WeaponCamera", camObj.transform), c => c.fieldOfView = 32);
        var grenade = Prefab(() =>
        {
            var g = Obj("Grenade");
            Add<SphereCollider>(g, c => c.radius = 0.1f);
            Add<Rigidbody>(g);
            Add<grenade>(g, e => e.explosion = Explosion());
            return g;
        });
        // The thrower and melee objects are made with the false flag and receive the transforms
        // that every weapon needs.
        var thrower = Obj("GrenadeThrower", camObj.transform, false);
        Animation(thrower, ("throw", 1f));
        Add<grenadethrow>(thrower, g => g.grenade = grenade);
        var melee = Obj("MeleeWeapon", camObj.transform, false);
        Animation(melee, ("stab", 0.6f));
        Add<meleeattack>(melee, m => m.firer = firer);
        var shell = Prefab(() =>
        {
            var s = Obj("Shell");
            Add<BoxCollider>(s, b => b.size = new Vector3(0.02f, 0.02f, 0.05f));
            Audio(s);
            Add<BulletShellScript>(s);
            return s;
        });

        var holder = Obj("Weapons", camObj.transform, new Vector3(0.2f, -0.2f, 0.4f));
        // Weapon objects are built in the order of the Weapons array, so inventory.weapons[4] is
        // Kar98.
        inventory.weapons = Weapons.Select(name => Weapon(name, holder.transform, body.transform, camObj.transform, weaponCam, firer, thrower.transform, melee.transform, shell)).ToArray();
        return root;
    }

    static GameObject Weapon(string name, Transform holder, Transform player, Transform recoilCamera, Camera weaponCam,
        raycastfire firer, Transform thrower, Transform melee, GameObject shell)
    {
        var w = Obj(name, holder, false);
        var sound = Audio(Obj("Audio", w.transform));
        var fireSound = Audio(Obj("FireAudio", w.transform));
        var muzzle = Obj("muzzle", w.transform, new Vector3(0, 0, 0.6f), false);
        Add<MeshRenderer>(muzzle);
        Add<MeshRenderer>(Obj("Model", w.transform));
        // The shovel has no reload, recoil or shell setup: it uses four clips and a separate
        // shovel component.
        if (name == "Shovel")
        {
            var anim = Animation(w, ("ready", 0.5f), ("hide", 0.3f), ("swing1", 0.6f), ("swing2", 0.7f));
            Add<shovel>(w, s =>
            {
                s.player = player;
                s.rayfirer = firer.transform;
                s.grenadethrower = thrower;
                s.meleeweapon = melee;
                s.weaponcamera = weaponCam;
                s.myAudioSource = sound;
                s.fireAudioSource = fireSound;
                s.fireSounds = new[] {Clip("ShovelSwing", 0.4f)};
                s.readySound = Clip("ShovelReady", 0.3f);
                s.readyAnim = anim.clips[0];
                s.hideAnim = anim.clips[1];
                // Clips are read by the position in which they were listed: index 2 is "swing1"
                // and index 3 is "swing2".
                s.fireAnims = new[] {anim.clips[2], anim.clips[3]};
            });
            return w;
        }

        // Every other weapon uses these eight clips, which are mapped by index to the Kar98 fields
        // below; for example, clips[4] is the 2-second "reload".
        var a = Animation(w, ("ready", 0.5f), ("hide", 0.3f), ("fire", 0.2f), ("boltaction", 0.6f), ("reload", 2f),
            ("toreload", 0.4f), ("reloadonce", 0.5f), ("reloadlast", 0.6f));
        var smoke = Add<ParticleSystem>(Obj("MuzzleSmoke", w.transform), p => p.playOnAwake = false);
        // Every gun, whatever its name, is driven by a Kar98 component.
        Add<Kar98>(w, k =>
        {
            k.player = player;
            k.rayfirer = firer.transform;
            k.grenadethrower = thrower;
            k.meleeweapon = melee;
            k.weaponcamera = weaponCam;
            k.recoilCamera = recoilCamera;
            k.myAudioSource = sound;
            k.fireAudioSource = fireSound;
            k.emptySound = Clip("Empty", 0.2f);
            // Only the fire sounds depend on the weapon name, so "MP40" gives "MP40Shot1" and
            // "MP40Shot2"; every other clip name is shared.
            k.fireSounds = new[] {Clip(name + "Shot1", 0.8f), Clip(name + "Shot2", 0.8f)};
            k.readySound = Clip("Ready", 0.4f);
            k.reloadSound = Clip("Reload", 2f);
            k.boltactionSound = Clip("BoltAction", 0.6f);
            k.toReloadSound = Clip("ToReload", 0.4f);
            k.reloadOnceSound = Clip("ReloadOnce", 0.5f);
            k.reloadLastSound = Clip("ReloadLast", 0.6f);
            k.readyAnim = a.clips[0];
            k.hideAnim = a.clips[1];
            k.fireAnim = a.clips[2];
            k.boltactionAnim = a.clips[3];
            k.reloadAnim = a.clips[4];
            k.toReloadAnim = a.clips[5];
            k.reloadOnceAnim = a.clips[6];
            k.reloadLastAnim = a.clips[7];
            k.shell = shell;
            k.shellPos = Obj("ShellPos", w.transform).transform;
            // Shells are ejected 0.2 after firing, from the ShellPos child.
            k.shellejectdelay = 0.2f;
            k.muzzlesmoke = smoke.transform;
            k.muzzle = muzzle.transform;
            k.clipShell = Obj("ClipShell", w.transform).transform;
            k.aimposition = new Vector3(0, -0.1f, 0.3f);
            k.retractPos = new Vector3(0, -0.5f, 0);
        });
        return w;
    }
}
