/*
 * Randomizes how a prefab instance looks when it spawns. Awake applies an optional random yaw, and
 * the selection runs once, either in Awake or in OnEnable. The selection can show only the child
 * whose index matches a team id. Otherwise it can destroy the object on a probability roll, keep
 * one random child active, and tint the red and blue of every renderer below it. Start then
 * destroys the children that were left inactive and removes the component, unless dontDestroy is
 * set.
 */
using UnityEngine;

public class EnableRandomly : MonoBehaviour
{

    public bool applyOnSelf = true;
    public bool allowEmptyChild = true;
    public bool applyOnChilds = false;
    /// <summary>
    /// The random value is written back into this field, so any later SelectStuff call reuses the
    /// first roll.
    /// </summary>
    public float probability = -1; // if negative, a random value will be calculated.
    /// <summary>
    /// Base tint range; setRandomVariations scales it in place, so every call compounds the
    /// previous factor.
    /// </summary>
    float colorVariation = 0.055f;
    /// <summary>
    /// When true, selection runs in Awake. When false, it runs in OnEnable, so it repeats on every
    /// re-enable while the component survives.
    /// </summary>
    public bool onAwake = false;
    public bool dontDestroy = false;
    public bool basedOnTeam = false;
    public bool basedOnEnemyTeam = false;
    public bool rotate = false;
    public float minRotation;
    public float maxRotation;
    public bool doVariation = true;

    void Start()
    {
        // With dontDestroy the inactive children and this component are kept, so a later OnEnable
        // can select again.
        if (dontDestroy) return;
        // Children switched off by SelectStuff are removed here. Start runs after the Awake and
        // OnEnable selection.
        foreach (Transform child in transform)
            if (!child.gameObject.activeInHierarchy)
            {
                Destroy(child.gameObject);
            }

        if (!dontDestroy)
        {
            Destroy(this);
        }

    }

    void OnEnable()
    {
        if (onAwake) return;
        SelectStuff();

    }

    void Awake()
    {
        // Runs before the onAwake check, so the yaw is applied in either selection mode. Only the
        // Y angle is random; X and Z are reset to 0.
        if (rotate) transform.rotation = Quaternion.Euler(0, Random.Range(minRotation, maxRotation), 0);
        if (!onAwake) return;
        SelectStuff();
    }

    private void SelectStuff()
    {
        if (basedOnTeam || basedOnEnemyTeam)
        {
            // Child index is matched to the team id. For example, AlliedTeamId 1 leaves child 1
            // active and hides children 0, 2 and so on.
            int teamID = basedOnTeam ? GameManagerScript.AlliedTeamId : GameManagerScript.HostileTeamId;
            for (int i = 0; i < transform.childCount; i++)
            {
                transform.GetChild(i).gameObject.SetActive(i == teamID);
            }
            if (!dontDestroy)
            {
                Destroy(this);
            }
            // The team branch skips the probability, child and colour steps.
            return;
        }

        if (probability < 0f)
        {
            probability = Random.Range(0f, 1f);
        }

        // Keeps the object with chance equal to probability. With 0.3, any roll from 0.3 to 1
        // destroys it, which is about 70%. Destroy takes effect at frame end, so the steps below
        // still run this frame.
        if (applyOnSelf && probability < Random.Range(0f, 1f))
        {
            Destroy(gameObject);
        }

        if (applyOnChilds)
        {
            // The added empty child joins the draw, so nothing visible may be picked. Three
            // children plus the empty one give each a 1 in 4 chance.
            if (allowEmptyChild)
            {
                GameObject empty = new GameObject("EmptyChild");
                empty.transform.SetParent(transform);
            }
            // The integer overload excludes the maximum, so the result is a valid child index.
            int selected = Random.Range(0, transform.childCount);
            Transform selectedTransform = transform.GetChild(selected);

            foreach (Transform child in transform)
            {
                child.gameObject.SetActive(child == selectedTransform);
            }
        }

        if (doVariation)
            setRandomVariations();
    }

    private void setRandomVariations()
    {
        // Multiplies the range by 1 to 2, so the first call gives a range of 0.055 to 0.11.
        colorVariation *= Random.Range(1f, 2f);
        SkinnedMeshRenderer[] skinnedMeshRenderer = GetComponentsInChildren<SkinnedMeshRenderer>();
        foreach (SkinnedMeshRenderer mesh in skinnedMeshRenderer)
        {
            // Reading Renderer.material gives each renderer its own material instance, so tints
            // differ per mesh. Green and alpha stay unchanged.
            Color col = mesh.material.color;
            mesh.material.color = new Color(col.r +
                Random.Range(-colorVariation, colorVariation), col.g,
                col.b + Random.Range(-colorVariation, colorVariation), col.a);
        }
        MeshRenderer[] meshRenderer = GetComponentsInChildren<MeshRenderer>();
        foreach (MeshRenderer mesh in meshRenderer)
        {
            Color col = mesh.material.color;
            mesh.material.color = new Color(col.r +
                Random.Range(-colorVariation, colorVariation), col.g,
                col.b + Random.Range(-colorVariation, colorVariation), col.a);
        }

    }
}
