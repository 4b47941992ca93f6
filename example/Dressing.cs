/*
 * Fills a battle map with dressing. This covers detail objects gated by a settings string,
 * weather, random props and team banners, lights, ambient and team-specific sounds, two gunner
 * figures, and a rocket set in front of a bunker. Most objects are bare holders whose behaviour
 * comes from the script added to them. Clips and Detail produce numbered clip arrays and
 * DetailsEnabler objects. BuildMap calls Dressing last, after the battlefield, props, boxes and
 * ambush parts exist.
 */
using System.Linq;
using UnityEngine;
using static Build;

public static partial class Scenes
{
    /// <summary>
    /// Numbering starts at 1, so Clips("Rain", 7, 30) gives Rain1 to Rain7, each 30 s long.
    /// </summary>
    static AudioClip[] Clips(string name, int count, float seconds = 2f) =>
        Enumerable.Range(1, count).Select(i => Clip(name + i, seconds)).ToArray();

    static GameObject Detail(string name, string setting, Vector3 at)
    {
        var go = Obj(name, null, at);
        Add<DetailsEnabler>(go, d => d.detailString = setting);
        return go;
    }

    /// What dresses a battle map: weather, details, random props, lights, ambience, decor and a rocket.
    static void Dressing()
    {
        var clouds = Detail("Clouds", "CLOUDS", new Vector3(0, 60, 0));
        Audio(clouds);
        // Seven looping rain systems, inactive at start, the same count as the seven rain clips
        // below.
        for (var i = 1; i <= 7; i++) Add<ParticleSystem>(Obj("Rain" + i, clouds.transform, false), p => p.looping = true);
        var cloud = Prefab(() => Add<MeshRenderer>(Obj("Cloud")).gameObject);
        Add<CloudGenerator>(clouds, c =>
        {
            c.clouds = new[] {cloud};
            c.area = new Vector3(200, 20, 200);
            c.rainSounds = Clips("Rain", 7, 30);
            c.thunders = Clips("Thunder", 2, 3);
        });

        Detail("Grass", "TERRAIN_DETAILS", Vector3.zero);
        var birds = Detail("Birds", "BIRDS", new Vector3(0, 40, 0));
        // Three birds under the Birds holder, spaced 4 units apart along x, each with a top speed
        // of 3.
        for (var i = 0; i < 3; i++) Add<MoveForward>(Obj("Bird" + i, birds.transform, new Vector3(i * 4, 0, 0)), m => m.maxSpeed = 3);
        Detail("ComicOutlines", "COMIC", Vector3.zero);

        var props = Obj("RandomProps", null, new Vector3(-40, 0, 0));
        foreach (var n in new[] {"Cart", "Fence", "Sandbags"}) Add<MeshRenderer>(Obj(n, props.transform));
        Add<EnableRandomly>(props, e =>
        {
            e.applyOnSelf = false;
            // The random choice applies to Cart, Fence and Sandbags, not to the RandomProps holder
            // itself.
            e.applyOnChilds = true;
        });
        foreach (var (name, enemy) in new[] {("TeamBanner", false), ("EnemyBanner", true)})
        {
            var banner = Obj(name, null, new Vector3(enemy ? 40 : -40, 0, 10));
            // Each banner has one child per nation. The team banner is keyed to the player's team
            // and the enemy banner to the enemy team.
            foreach (var n in Prefabs.Nations) Add<MeshRenderer>(Obj(n, banner.transform));
            Add<EnableRandomly>(banner, e =>
            {
                e.basedOnTeam = !enemy;
                e.basedOnEnemyTeam = enemy;
            });
        }

        Add<EnableRandomly>(Add<MeshRenderer>(Obj("Tree", null, new Vector3(-30, 0, 20))).gameObject, e =>
        {
            e.probability = 0.5f;
            e.rotate = true;
            // The tree is present with probability one half and gets a random yaw of up to a full
            // turn.
            e.maxRotation = 360;
        });
        var decor = Obj("Decor", null, new Vector3(20, 0, 0));
        Obj("Crates", decor.transform);
        // Barrels starts inactive and Crates active. DestroyInactiveChildren runs on their parent,
        // Decor.
        Obj("Barrels", decor.transform, false);
        Add<DestroyInactiveChildren>(decor);

        var lights = Obj("Lights");
        Add<RandomLightDirection>(lights, r => r.lights = new[] {Add<Light>(Obj("Sun", lights.transform)).transform, Add<Light>(Obj("Fill", lights.transform)).transform});
        Add<Lightflicker>(Add<Light>(Obj("Campfire", null, new Vector3(-50, 0, -40))).gameObject);

        var ambience = Obj("Ambience");
        Audio(ambience);
        Add<AmbientSound>(ambience, a =>
        {
            a.clipsBackground = new[] {Clip("Battlefield", 60)};
            a.clipsOneShot = Clips("DistantShot", 3, 1);
        });
        var wind = Obj("Wind");
        Audio(wind);
        Add<AmbientSound>(wind, a =>
        {
            a.clipsBackground = Clips("Wind", 2, 5);
            a.clipsOneShot = Clips("Crow", 2, 1);
        });
        Add<playrandomsound>(Obj("Radio", null, new Vector3(-55, 0, -55)), p => p.Sounds = Clips("RadioChatter", 3, 2));
        // TeamShout has five per-nation arrays with one clip each, assigned together through a
        // tuple.
        Add<playrandomsound>(Obj("TeamShout", null, new Vector3(-55, 0, -50)), p =>
        {
            p.basedOnTeam = true;
            p.repeatOnEnable = true;
            (p.soundsGER, p.soundsUSA, p.soundsRUS, p.soundsRES, p.soundsJAP) = (Clips("ShoutGER", 1), Clips("ShoutUSA", 1),
                Clips("ShoutRUS", 1), Clips("ShoutRES", 1), Clips("ShoutJAP", 1));
        });

        foreach (var (name, type) in new[] {("M2HB", typeof(M2HB_PintleMount_Guy)), ("FlaK38", typeof(FlaK38_Gunner))})
        {
            var gunner = Obj(name + "Gunner", null, new Vector3(name == "M2HB" ? -20 : 20, 0, -70));
            Add<Animator>(gunner);
            // The non-generic AddComponent takes the gunner type from the tuple, which Add<T>
            // cannot do.
            gunner.AddComponent(type);
        }

        var explosion = Prefab(() =>
        {
            var e = Obj("RocketExplosion");
            Add<ParticleSystem>(e);
            Add<ReplayParticlesOnEnable>(e);
            return e;
        });
        Box("Bunker", null, new Vector3(0, 1, 40), new Vector3(6, 2, 2));
        // The rocket starts 20 units short of the bunker on the same x, with a thin capsule and a
        // Rigidbody.
        var rocket = Obj("Rocket", null, new Vector3(0, 1, 20));
        Add<CapsuleCollider>(rocket, c => c.radius = 0.1f);
        Add<Rigidbody>(rocket);
        Add<rocket>(rocket, r => r.explosions = new[] {explosion});
        Add<ReplaceByObject>(Obj("Placeholder", null, new Vector3(10, 0, 10)), r => r.prefab = Prefab(() => Add<MeshRenderer>(Obj("Well")).gameObject));
    }
}
