// Replacement for the first-person kit's weapon inventory: owned weapons, switching, ammo, grenades and the HUD.
using System.Collections;
using UnityEngine;

public class weaponselector : MonoBehaviour
{
    /// One entry per weapon index of WeaponSelectorScript.
    public bool[] HaveWeapons = new bool[18];
    public GameObject[] weapons = new GameObject[18];
    public int currentammo;
    public int grenade = 3;
    public float lastGrenade = -10f;
    public bool canswitch = true;
    public float switchtime = 0.5f;
    private int _current = -1;
    private readonly int[] _reserve = new int[18];

    /// Shows the primary weapon (or else the first owned one) once the loadout is known.
    void Update()
    {
        if (_current < 0)
        {
            var primary = PlayerPrefs.GetInt("PRIMARY_WEAPON", 1);
            _current = Owned(primary) ? primary : Other(-1);
            for (var i = 0; i < weapons.Length; i++)
                if (weapons[i])
                    weapons[i].SetActive(i == _current);
        }

        if (Input.GetButtonDown("Switch") && canswitch)
        {
            var next = Other(_current);
            if (next >= 0) StartCoroutine(Switch(next));
        }

        ShowAmmo();
    }

    bool Owned(int i)
    {
        return i >= 0 && i < HaveWeapons.Length && HaveWeapons[i] && weapons[i];
    }

    int Other(int current)
    {
        for (var i = 0; i < HaveWeapons.Length; i++)
            if (i != current && Owned(i))
                return i;
        return -1;
    }

    IEnumerator Switch(int next)
    {
        canswitch = false;
        weapons[_current].SendMessage("doRetract", SendMessageOptions.DontRequireReceiver);
        yield return new WaitForSeconds(switchtime);
        weapons[_current].SetActive(false);
        _current = next;
        weapons[next].SetActive(true);
        weapons[next].SendMessage("doNormal", SendMessageOptions.DontRequireReceiver);
        canswitch = true;
    }

    /// The reserve belongs to the weapon that is current when it is handed over.
    public void InitCurrentWeaponAmmo(int ammo)
    {
        _reserve[_current] = ammo;
    }

    public void UpdateCurrentWeaponAmmo(int ammo)
    {
        _reserve[_current] = ammo;
    }

    public void showAIM(bool show)
    {
        var gui = GameManagerScript.GetGUIManager();
        if (gui && gui.AIM) gui.AIM.SetActive(show);
    }

    void ShowAmmo()
    {
        var gui = GameManagerScript.GetGUIManager();
        if (!gui) return;
        var reserve = _current < 0 ? 0 : _reserve[_current];
        foreach (var t in gui.maxAmmoText) t.SetText(reserve < 0 ? "-" : reserve.ToString());
        foreach (var t in gui.clipAmmoText) t.SetText(reserve < 0 ? "-" : currentammo.ToString());
        foreach (var t in gui.grenadeText) t.SetText(grenade.ToString());
    }
}
