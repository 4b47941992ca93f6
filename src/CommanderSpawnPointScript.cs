/*
 * Sets the flag and bubble materials from one team index used in both material arrays.
 */
using UnityEngine;

public class CommanderSpawnPointScript : MonoBehaviour
{
	public SkinnedMeshRenderer flag;

	public MeshRenderer bubble;

	public Material[] matsFlag;

	public Material[] mats;

	public void SetUp(int teamID)
	{
		flag.material = matsFlag[teamID];
		bubble.material = mats[teamID];
	}
}
