/*
 * Loads every AudioClip from a set of Resources folders once in Awake and hands out a uniformly
 * random clip from one category per getter call. Each folder name feeds one clip array, and each
 * getter reads one array. Adding a category therefore means adding a path, an array, a load line
 * and a getter. Callers here reach it through GameManagerScript.GetSoundDistributor:
 * SoldierMovingFX uses the walk and foley getters, and WeaponSelectorScript uses the click, map,
 * damage, laugh, foley, shout and keystroke getters.
 */
using UnityEngine;

public class SoundDistributor : MonoBehaviour
{
    /// <summary>
    /// Folder names under a Resources directory; Resources.LoadAll returns the AudioClips found at
    /// each one.
    /// </summary>
    readonly string _walkNormalPath = "WalkDirt";
    readonly string _walkGravelPath = "WalkGravel";
    readonly string _walkMetalPath = "WalkMetal";
    readonly string _walkWoodPath = "WalkWood";
    readonly string _foleyPath = "Foley";
    readonly string _shoutPathMale = "MaleShouts";
    readonly string _shoutPathFemale = "FemaleShouts";
    readonly string _damageMalePath = "MaleDamage";
    readonly string _damageFemalePath = "FemaleDamage";
    readonly string _deathMalePath = "MaleDeath";
    readonly string _deathFemalePath = "FemaleDeath";
    readonly string _bulletShellPath = "BulletShell";
    readonly string _fleshHitPath = "FleshHit";
    readonly string _nonFleshHitPath = "NonFleshHit";
    readonly string _explosionsPath = "Explosions";
    readonly string _maleAttackPath = "MaleAttack";
    readonly string _femaleAttackPath = "FemaleAttack";
    readonly string _bulletFlyByPath = "BulletFlyBy";
    readonly string _mapPath = "Map";
    readonly string _deepLaughPath = "DeepLaugh";
    readonly string _simpleClickPath = "SimpleClick";
    readonly string _keyStrokePath = "KeyStroke";
    readonly string _wooshedPath = "Whooshes";
    readonly string _maleCryPath = "MaleCry";
    readonly string _zombiePath = "Zombie";

    /// <summary>
    /// One array per folder, filled in Awake; a folder with no clips leaves its array empty.
    /// </summary>
    private AudioClip[] _walkNormal;
    private AudioClip[] _walkGravel;
    private AudioClip[] _walkMetal;
    private AudioClip[] _walkWood;
    private AudioClip[] _foley;
    private AudioClip[] _shoutMale;
    private AudioClip[] _shoutFemale;
    private AudioClip[] _damageMale;
    private AudioClip[] _damageFemale;
    private AudioClip[] _deathMale;
    private AudioClip[] _deathFemale;
    private AudioClip[] _bulletShell;
    private AudioClip[] _fleshHit;
    private AudioClip[] _nonfleshHit;
    private AudioClip[] _explosions;
    private AudioClip[] _maleAttack;
    private AudioClip[] _femaleAttack;
    private AudioClip[] _bulletFlyBy;
    private AudioClip[] _map;
    private AudioClip[] _deepLaugh;
    private AudioClip[] _simpleClick;
    private AudioClip[] _keyStroke;
    private AudioClip[] _woosh;
    private AudioClip[] _maleCry;
    private AudioClip[] _zombie;

    /// <summary>
    /// Loading in Awake rather than Start lets other components' Start methods, such as
    /// SoldierMovingFX's, call the getters in the same scene load.
    /// </summary>
    private void Awake()
    {
        _walkNormal = Resources.LoadAll<AudioClip>(_walkNormalPath);
        _walkGravel = Resources.LoadAll<AudioClip>(_walkGravelPath);
        _walkMetal = Resources.LoadAll<AudioClip>(_walkMetalPath);
        _walkWood = Resources.LoadAll<AudioClip>(_walkWoodPath);
        _foley = Resources.LoadAll<AudioClip>(_foleyPath);
        _shoutMale = Resources.LoadAll<AudioClip>(_shoutPathMale);
        _shoutFemale = Resources.LoadAll<AudioClip>(_shoutPathFemale);
        _damageMale = Resources.LoadAll<AudioClip>(_damageMalePath);
        _damageFemale = Resources.LoadAll<AudioClip>(_damageFemalePath);
        _deathMale = Resources.LoadAll<AudioClip>(_deathMalePath);
        _deathFemale = Resources.LoadAll<AudioClip>(_deathFemalePath);
        _bulletShell = Resources.LoadAll<AudioClip>(_bulletShellPath);
        _fleshHit = Resources.LoadAll<AudioClip>(_fleshHitPath);
        _nonfleshHit = Resources.LoadAll<AudioClip>(_nonFleshHitPath);
        _explosions = Resources.LoadAll<AudioClip>(_explosionsPath);
        _maleAttack = Resources.LoadAll<AudioClip>(_maleAttackPath);
        _femaleAttack = Resources.LoadAll<AudioClip>(_femaleAttackPath);
        _bulletFlyBy = Resources.LoadAll<AudioClip>(_bulletFlyByPath);
        _map = Resources.LoadAll<AudioClip>(_mapPath);
        _deepLaugh = Resources.LoadAll<AudioClip>(_deepLaughPath);
        _simpleClick = Resources.LoadAll<AudioClip>(_simpleClickPath);
        _keyStroke = Resources.LoadAll<AudioClip>(_keyStrokePath);
        _woosh = Resources.LoadAll<AudioClip>(_wooshedPath);
        _maleCry = Resources.LoadAll<AudioClip>(_maleCryPath);
        _zombie = Resources.LoadAll<AudioClip>(_zombiePath);
    }

    /// <summary>
    /// Random.Range(0, Length) gives an index from 0 to Length-1, for example 0 to 4 for five
    /// clips; on an empty array it returns 0 and the indexing throws IndexOutOfRangeException.
    /// Every getter below follows this pattern.
    /// </summary>
    public AudioClip GetWalkNormal()
    {
        return _walkNormal[Random.Range(0, _walkNormal.Length)];
    }

    public AudioClip GetWalkGravel()
    {
        return _walkGravel[Random.Range(0, _walkGravel.Length)];
    }

    public AudioClip GetWalkMetal()
    {
        return _walkMetal[Random.Range(0, _walkMetal.Length)];
    }

    public AudioClip GetWalkWood()
    {
        return _walkWood[Random.Range(0, _walkWood.Length)];
    }

    /// <summary>
    /// Foley is shared by footsteps in SoldierMovingFX and by hover feedback in
    /// WeaponSelectorScript.
    /// </summary>
    public AudioClip GetFoley()
    {
        return _foley[Random.Range(0, _foley.Length)];
    }

    public AudioClip GetShoutMale()
    {
        return _shoutMale[Random.Range(0, _shoutMale.Length)];
    }

    public AudioClip GetShoutFemale()
    {
        return _shoutFemale[Random.Range(0, _shoutFemale.Length)];
    }

    public AudioClip GetDamageMale()
    {
        return _damageMale[Random.Range(0, _damageMale.Length)];
    }

    public AudioClip GetDamageFemale()
    {
        return _damageFemale[Random.Range(0, _damageFemale.Length)];
    }

    public AudioClip GetDeathMale()
    {
        return _deathMale[Random.Range(0, _deathMale.Length)];
    }

    public AudioClip GetDeathFemale()
    {
        return _deathFemale[Random.Range(0, _deathFemale.Length)];
    }

    public AudioClip GetShell()
    {
        return _bulletShell[Random.Range(0, _bulletShell.Length)];
    }

    public AudioClip GetFleshHit()
    {
        return _fleshHit[Random.Range(0, _fleshHit.Length)];
    }

    public AudioClip GetNonFleshHit()
    {
        return _nonfleshHit[Random.Range(0, _nonfleshHit.Length)];
    }

    public AudioClip GetExplosion()
    {
        return _explosions[Random.Range(0, _explosions.Length)];
    }

    public AudioClip GetMaleAttack()
    {
        return _maleAttack[Random.Range(0, _maleAttack.Length)];
    }

    public AudioClip GetFemaleAttack()
    {
        return _femaleAttack[Random.Range(0, _femaleAttack.Length)];
    }
    
    public AudioClip GetBulletFlyBy()
    {
        return _bulletFlyBy[Random.Range(0, _bulletFlyBy.Length)];
    }

    /// <summary>
    /// WeaponSelectorScript plays this together with GetDamageMale when it resets the selection.
    /// </summary>
    public AudioClip GetMapSound()
    {
        return _map[Random.Range(0, _map.Length)];
    }

    /// <summary>
    /// WeaponSelectorScript plays this on about half of new hovers, and only while its AudioSource
    /// is silent.
    /// </summary>
    public AudioClip GetDeepLaugh()
    {
        return _deepLaugh[Random.Range(0, _deepLaugh.Length)];
    }

    /// <summary>
    /// Used by WeaponSelectorScript when highlighting a weapon and when the respawn button is
    /// clicked.
    /// </summary>
    public AudioClip GetSimpleClick()
    {
        return _simpleClick[Random.Range(0, _simpleClick.Length)];
    }

    public AudioClip GetKeyStroke()
    {
        return _keyStroke[Random.Range(0, _keyStroke.Length)];
    }

    /// <summary>
    /// Reads the array loaded from _wooshedPath.
    /// </summary>
    public AudioClip GetWosh()
    {
        return _woosh[Random.Range(0, _woosh.Length)];
    }

    public AudioClip GetMaleCry()
    {
        return _maleCry[Random.Range(0, _maleCry.Length)];
    }

    public AudioClip GetZombieSound()
    {
        return _zombie[Random.Range(0, _zombie.Length)];
    }
}
