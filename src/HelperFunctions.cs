/*
 * Static helpers and shared constants: a recursive search for active children, a difficulty label
 * from the stored zombie count, and team id lookups for allied status, display name and color.
 */
using UnityEngine;

public class HelperFunctions : MonoBehaviour {
	public static float timeUntilDestroyPrefab = 210f;
	public static float timeUntilDestroyBody = 30f;
	public static int mapCount = 20;
	public static string VERSION = "1.05";

	/// <summary>
	/// Depth-first search that skips inactive children together with their subtrees and returns the
	/// first match, or null.
	/// </summary>
	public static Transform FindDeepChild(Transform parent, string aName)
	{
		foreach(Transform child in parent)
		{
			if(child.gameObject.activeInHierarchy)
			{
				if(child.name == aName )
					return child;
				Transform result = FindDeepChild(child, aName);
				if (result != null)
					return result;
			}
		}
		return null;
	}
	
	public static string GetZombieDifficulty()
	{
		// Each limit includes its own value, so 45 gives Normal, while 100 or more gives
		// Impossible.
		var c = PlayerPrefs.GetInt("ZOMBIE_COUNT", 45);
		if (c <= 10)
			return "No challenge";
		if (c <= 20)
			return "Very easy";
		if (c <= 30)
			return "Easy";
		if (c <= 45)
			return "Normal";
		if (c <= 60)
			return "Hard";
		if (c <= 80)
			return "Very hard";
		if (c < 100)
			return "Insane";
		return "Impossible";
	}

	public static bool IsPlayerTeam(int teamID)
	{
		return GameManagerScript.AlliedTeamId == teamID;
	}

	/// <summary>
	/// Any id other than 0 to 3 falls through to Yellow.
	/// </summary>
	public static string TeamIdToString(int teamID)
	{
		switch (teamID)
		{
			case 0:
				return "Black";
			case 1:
				return "Green";
			case 2:
				return "Red";
			case 3:
				return "Blue";
			default:
				return "Yellow";
		}
	}

	public static Color TeamIdToColor(int teamID)
	{
		switch (teamID)
		{
			case 0:
				return new Color(0.3f, 0.3f, 0.3f);
			case 1:
				return new Color(0.27f, 0.75f, 0.24f);
			case 2:
				return new Color(0.8f, 0.28f, 0.28f);
			case 3:
				return new Color(0.37f, 0.62f, 0.79f);
			default:
				return new Color(0.79f, 0.71f, 0.37f);
		}
	}
}
