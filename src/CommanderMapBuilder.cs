/*
 * Generates a random Commander-mode battlefield, then walks the player through a chain of setup
 * phases before a match. Awake scales counts to the saved map size, drops random obstacles above
 * the ground, and runs physics at ten times speed so they settle. Each phase is a MEC coroutine
 * that starts the next when it ends: freeze obstacles and bake the NavMesh, place enemy spawns,
 * let the player click spawns, place enemy heavy weapons, then let the player place and aim
 * heavies. StartMatch turns the markers into tagged spawn-point groups. The phases share the four
 * marker lists, the two remaining counters and rotationY.
 */
using System;
using System.Collections.Generic;
using MEC;
using TMPro;
using UnityEngine;
using UnityEngine.AI;

public class CommanderMapBuilder : MonoBehaviour
{
	/// <summary>
	/// Number of spawn markers the player still has to place; it also sets how many enemy spawns
	/// are generated. Awake raises it by the map size, placing lowers it and removing raises it.
	/// </summary>
	private int _spawnAreas = 6;

	/// <summary>
	/// Heavy weapons still to place, counted the same way as _spawnAreas; it also sets how many
	/// enemy heavies are generated.
	/// </summary>
	private int _heavyWeapons = 4;

	public int[] minObjects;

	public int[] maxObjects;

	/// <summary>
	/// One list per obstacle group; group i is filled from the children of this object's child i.
	/// </summary>
	public List<GameObject>[] objects;

	public Renderer ground;

	public Material[] mats;

	public GameObject spawnPoint;

	public GameObject playerSpawnHolder;

	public GameObject buildingMapFinishedHolder;

	public GameObject spawnHolder;

	public GameObject heavyWeaponHolder;

	public GameObject[] heavyWeapons;

	public GameObject spawnRestrictionIndicator;

	public AudioClip[] clips;

	public AudioClip[] clipsRemove;

	private List<Transform> playerSpawns;

	private List<Transform> enemySpawns;

	private List<Transform> playerHeavy;

	private List<Transform> enemyHeavy;

	private int alliedTeamId;

	private int hostileTeamId;

	private int rotationY;

	/// <summary>
	/// Index 0 holds the camera's culling mask as set in the scene, index 1 holds -1 (every layer);
	/// Update's "Map" button switches between them.
	/// </summary>
	private LayerMask[] layerMasks;

	/// <summary>
	/// -1 means no choice, so GetHeavyBasedOnIndex picks any prefab at random.
	/// </summary>
	private int heavySelectionIndex = -1;

	public GameObject battleButtonHolder;

	public GameObject gameStartTransition;

	private void Awake()
    {
		layerMasks = new LayerMask[]
		{
			Camera.main.cullingMask,
			-1
		};
		Cursor.lockState = CursorLockMode.None;
		Cursor.visible = true;
		// Each map-size step adds 2 spawns and 2 heavies, raises each group's object range by 2 to
		// 5, and enlarges the ground and camera view; for example, size 1 gives 8 spawn areas and
		// 6 heavies.
		int mapSize = PlayerPrefs.GetInt("COMMANDER_MODE_SIZE", 0);
		_heavyWeapons += mapSize * 2;
		_spawnAreas += mapSize * 2;
		maxObjects[0] += mapSize * 5;
		maxObjects[1] += mapSize * 5;
		minObjects[0] += mapSize * 2;
		minObjects[1] += mapSize * 2;
		ground.transform.localScale += new Vector3(mapSize * 5, mapSize * 5, mapSize * 5);
		Camera.main.orthographicSize += mapSize * 21;
		// One of 0, 90, 180 or 270 degrees. The enemy zone and the restriction box are both turned
		// by this around the origin, so the enemy side varies between maps.
		rotationY = 90 * UnityEngine.Random.Range(0, 4);
		alliedTeamId = PlayerPrefs.GetInt("TEAM_ID", 0);
		hostileTeamId = PlayerPrefs.GetInt("ENEMY_ID", 1);
		playerSpawns = new List<Transform>();
		enemySpawns = new List<Transform>();
		playerHeavy = new List<Transform>();
		enemyHeavy = new List<Transform>();
		// Physics runs ten times faster so the dropped obstacles settle quickly; FinishMap and
		// OnDestroy set it back to 1.
		Time.timeScale = 10f;
		ground.gameObject.transform.eulerAngles = new Vector3(0f, 90 * UnityEngine.Random.Range(0, 4), 0f);
		ground.material = mats[UnityEngine.Random.Range(0, mats.Length)];
		Bounds bounds = ground.bounds;
		Transform parent = new GameObject("GeneratedMapStuff").transform;
		parent.parent = ground.transform;
		objects = new List<GameObject>[2];
		for (int i = 0; i < objects.Length; i++)
		{
			Transform child = transform.GetChild(i);
			objects[i] = new List<GameObject>();
			// The integer Random.Range excludes its upper bound, so a group gets from
			// minObjects[i] to maxObjects[i] - 1 objects.
			int count = UnityEngine.Random.Range(minObjects[i], maxObjects[i]);
			for (int j = 0; j < count; j++)
			{
				GameObject obstacle = child.GetChild(UnityEngine.Random.Range(0, child.childCount)).gameObject;
				float x = UnityEngine.Random.Range(bounds.min.x + 3f, bounds.max.x - 3f);
				// Objects start at different heights so they don't spawn inside each other: group
				// 0 starts 2 above the ground's bottom, group 1 starts 25 higher, and each object
				// is one unit above the previous one; for example, i = 1, j = 3 gives min.y + 30.
				float y = bounds.min.y + 2f + i * 25 + j;
				float z = UnityEngine.Random.Range(bounds.min.z + 3f, bounds.max.z - 3f);
				Vector3 position = new Vector3(x, y, z);
				obstacle = Instantiate(obstacle, position, obstacle.transform.rotation);
				obstacle.transform.parent = parent;
				// Group 0 objects all get mass 1; in group 1 only the first object (j = 0) gets 1
				// and the rest get 0.
				obstacle.GetComponent<Rigidbody>().mass = j * i == 0 ? 1 : 0;
				objects[i].Add(obstacle);
			}
		}
		// CancelWith ties the coroutine to this GameObject so it stops if the builder is
		// destroyed.
		Timing.RunCoroutine(FinishMap().CancelWith(gameObject));
	}

	private void Update()
	{
		if (Camera.main == null)
		{
			return;
		}
		Transform cameraTransform = Camera.main.transform;
		if (Input.GetMouseButton(2))
		{
			// Holding the middle button orbits the camera around the world origin, using the
			// combined mouse movement.
			cameraTransform.RotateAround(Vector3.zero, Vector3.up, (Input.GetAxis("Mouse X") + Input.GetAxis("Mouse Y")) * 6f);
		}
		if (Math.Abs(Input.mouseScrollDelta.y) > 0.1)
		{
			// Scrolling zooms the orthographic camera; the result is held between 10 and 100.
			Camera.main.orthographicSize -= Input.mouseScrollDelta.y * 1.35f;
			Camera.main.orthographicSize = Mathf.Clamp(Camera.main.orthographicSize, 10f, 100f);
		}
		if (Input.GetButtonDown("Map"))
		{
			Camera.main.cullingMask = Camera.main.cullingMask == -1 ? (int)layerMasks[0] : (-1);
		}
	}

	private void OnDestroy()
	{
		// Restores normal time, since Awake sets the time scale to 10 and the scene may close
		// before FinishMap resets it.
		Time.timeScale = 1f;
	}

	private void BakeNavMesh()
	{
		ground.GetComponent<NavMeshSurface>().BuildNavMesh();
	}

	private IEnumerator<float> FinishMap()
	{
		// Gives the dropped obstacles time to fall and settle before they are frozen.
		yield return Timing.WaitForSeconds(25f);
		foreach (List<GameObject> group in objects)
		{
			foreach (GameObject item in group)
			{
				// Objects that ended up more than 2 units below the ground's origin are taken to
				// have fallen off the map. Destroy is deferred to the end of the frame, so the
				// list being iterated does not change.
				if (item.transform.position.y < ground.transform.position.y - 2f)
				{
					Destroy(item);
					continue;
				}
				// The Rigidbody is made kinematic before colliders go non-convex, because Unity
				// supports non-convex MeshColliders only on kinematic or static bodies.
				item.GetComponent<Rigidbody>().isKinematic = true;
				foreach (MeshCollider meshCollider in item.GetComponentsInChildren<MeshCollider>())
				{
					meshCollider.convex = false;
				}
			}
		}
		Time.timeScale = 1f;
		buildingMapFinishedHolder.SetActive(true);
		// The NavMesh is baked only after obstacles are frozen, so it matches their final layout;
		// GenerateSpawnPoints samples this mesh later.
		BakeNavMesh();
		Timing.RunCoroutine(SetEnemySpawns().CancelWith(gameObject));
	}

	private IEnumerator<float> SetEnemySpawns()
    {
		yield return Timing.WaitForSeconds(3.45f);
		GameObject rotationPoint = new GameObject("RotationPoint");
		Bounds bounds = ground.bounds;
		float maxZ = bounds.max.z;
		float minZ = bounds.min.z;
		float maxX = bounds.max.x;
		float minX = bounds.min.x;
		// The enemy zone is the far third of the ground along z; for a ground 60 deep, thresholdZ
		// is 20 and z is drawn from maxZ - 24 up to maxZ.
		float thresholdZ = Mathf.Abs(maxZ - minZ) / 3f;
		for (int i = 0; i < _spawnAreas; i++)
        {
			rotationPoint.transform.position = new Vector3(UnityEngine.Random.Range(minX + 4f, maxX - 4f), 1f, UnityEngine.Random.Range(maxZ - thresholdZ - 4f, maxZ));
			// The point is first drawn in the unrotated zone, then swung around the origin by
			// rotationY, so this object's transform does the rotation.
			rotationPoint.transform.RotateAround(Vector3.zero, Vector3.up, rotationY);
			Vector3 position = rotationPoint.transform.position;
			GameObject spawn;
			// Casting down from 50 units above places the spawn on whatever surface is there, such
			// as an obstacle top; if nothing is hit, the unsnapped position and rotation are used.
			if (Physics.Raycast(new Vector3(position.x, position.y + 50f, position.z), Vector3.down, out var hitInfo))
			{
				spawn = Instantiate(spawnPoint, hitInfo.point, Quaternion.LookRotation(Vector3.left, hitInfo.normal));
			}
			else
			{
				spawn = Instantiate(spawnPoint, position, rotationPoint.transform.rotation);
			}
			spawn.GetComponent<CommanderSpawnPointScript>().SetUp(hostileTeamId);
			enemySpawns.Add(spawn.transform);
			yield return Timing.WaitForSeconds(UnityEngine.Random.Range(0f, 0.4f));
		}
		Destroy(rotationPoint);
		yield return Timing.WaitForSeconds(1f);
		// Moves, scales and rotates the indicator like the enemy zone so it covers that band; its
		// renderer bounds later mark where the player may not build.
		spawnRestrictionIndicator.transform.position = bounds.center + new Vector3(0f, 0f, thresholdZ);
		spawnRestrictionIndicator.transform.localScale = new Vector3(maxX - minX + 2f, 5f, thresholdZ + 3f);
		spawnRestrictionIndicator.transform.RotateAround(Vector3.zero, Vector3.up, rotationY);
		Timing.RunCoroutine(SetPlayerSpawns().CancelWith(gameObject));
	}

	private IEnumerator<float> SetPlayerSpawns()
	{
		TriggerSpawnRestriction();
		playerSpawnHolder.SetActive(true);
		// Read once, after the indicator is placed. Because rotationY is a multiple of 90 degrees,
		// these axis-aligned bounds fit the turned box.
		Bounds restrictedAreaBounds = spawnRestrictionIndicator.GetComponent<MeshRenderer>().bounds;
		// Waits for any key or click to dismiss the intro panel; yielding NegativeInfinity waits
		// one frame in MEC.
		while (!Input.anyKeyDown)
        {
			yield return float.NegativeInfinity;
		}
		// Skips one more frame so the click that dismissed the panel is not also read as a spawn
		// placement.
		yield return float.NegativeInfinity;
		playerSpawnHolder.GetComponent<Animation>().Play("MoveGUIOut");
		playerSpawnHolder.GetComponent<AudioSource>().Play();
		spawnHolder.SetActive(true);
		// The loop ends as soon as the last spawn is placed, so no more changes are possible after
		// the final click.
		while (_spawnAreas > 0)
		{
			if (Input.GetMouseButtonDown(0))
			{
				Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
				if (Physics.Raycast(ray, out var hitInfo))
				{
					// The hit is tested at height 0, so only x and z decide whether it lies in the
					// enemy band.
					if (restrictedAreaBounds.Contains(new Vector3(hitInfo.point.x, 0f, hitInfo.point.z)))
					{
						TriggerSpawnRestriction();
					}
					else
					{
						SetPlayerSpawnAt(hitInfo);
					}
				}
			}
			else if (Input.GetMouseButtonDown(1))
			{
				// Placed markers are moved to layer 0 just for this raycast so they can be hit and
				// removed, then back to layer 2 (Ignore Raycast) so later left clicks pass through
				// them to the ground.
				foreach (Transform playerSpawn in playerSpawns)
				{
					playerSpawn.gameObject.layer = 0;
				}
				Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
				if (Physics.Raycast(ray, out var hitInfo) && playerSpawns.Contains(hitInfo.collider.transform))
				{
					RemovePlayerSpawn(hitInfo.collider.transform);
				}
				foreach (Transform playerSpawn in playerSpawns)
				{
					playerSpawn.gameObject.layer = 2;
				}
			}
			yield return float.NegativeInfinity;
		}
		spawnHolder.SetActive(false);
		Destroy(playerSpawnHolder);
		Timing.RunCoroutine(SpawnEnemyHeavyWeapons().CancelWith(gameObject));
	}

	private void TriggerSpawnRestriction()
	{
		spawnRestrictionIndicator.GetComponent<Animation>().Stop();
		spawnRestrictionIndicator.GetComponent<Animation>().Play();
		spawnRestrictionIndicator.GetComponent<AudioSource>().Play();
	}

	private IEnumerator<float> SetPlayerHeavy()
    {
		// Uses the same restriction box as spawn placement; the test below matches
		// SetPlayerSpawns.
		Bounds bounds = spawnRestrictionIndicator.GetComponent<MeshRenderer>().bounds;
		while (_heavyWeapons > 0)
		{
			if (Input.GetMouseButtonDown(0))
			{
				Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
				if (Physics.Raycast(ray, out var hitInfo))
				{
					if (bounds.Contains(new Vector3(hitInfo.point.x, 0f, hitInfo.point.z)))
					{
						spawnRestrictionIndicator.GetComponent<Animation>().Stop();
						spawnRestrictionIndicator.GetComponent<Animation>().Play();
						spawnRestrictionIndicator.GetComponent<AudioSource>().Play();
					}
					else
					{
						// After a heavy is placed it enters an aiming step: each frame it turns to
						// face the cursor's ground point, until the next left click confirms it or
						// a right click removes it.
						SetPlayerHeavyAt(hitInfo);
						// Waits a frame so the placing click does not end the aiming loop at once.
						yield return Timing.WaitForOneFrame;
						while (!Input.GetMouseButtonDown(0) && !Input.GetMouseButtonDown(1))
						{
							yield return Timing.WaitForOneFrame;
							Ray aimRay = Camera.main.ScreenPointToRay(Input.mousePosition);
							if (Physics.Raycast(aimRay, out var aimHit))
							{
								Vector3 aimPoint = new Vector3(aimHit.point.x, 0f, aimHit.point.z);
								playerHeavy[playerHeavy.Count - 1].LookAt(aimPoint);
								// Plays the rotate sound only while the mouse is actually moving.
								if (Input.GetAxis("Mouse X") + Input.GetAxis("Mouse Y") > 0.05f)
								{
									heavyWeaponHolder.GetComponent<AudioSource>().Play();
								}
							}
							if (Input.GetMouseButtonDown(1))
							{
								// Removing restores the counter, and the while test then sees the
								// same right click and leaves the aiming loop.
								RemovePlayerHeavy(playerHeavy[playerHeavy.Count - 1]);
							}
						}
					}
				}
			}
			else if (Input.GetMouseButtonDown(1))
			{
				// Same layer swap as in SetPlayerSpawns so right clicks can hit placed heavies.
				foreach (Transform item in playerHeavy)
				{
					item.gameObject.layer = 0;
				}
				Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
				if (Physics.Raycast(ray, out var hitInfo) && playerHeavy.Contains(hitInfo.collider.transform))
				{
					RemovePlayerHeavy(hitInfo.collider.transform);
				}
				foreach (Transform item in playerHeavy)
				{
					item.gameObject.layer = 2;
				}
			}
			yield return Timing.WaitForOneFrame;
		}
		// Reached once every heavy is placed; the battle button then lets the player call
		// StartMatch.
		heavyWeaponHolder.SetActive(false);
		heavyWeaponHolder.GetComponent<Animation>().Play("MoveGUIOut");
		heavyWeaponHolder.GetComponent<AudioSource>().Play();
		battleButtonHolder.SetActive(true);
	}

	private IEnumerator<float> SpawnEnemyHeavyWeapons()
    {
		yield return Timing.WaitForSeconds(0.1f);
		GameObject rotationPoint = new GameObject("RotationPoint");
		Bounds bounds = ground.bounds;
		float maxZ = bounds.max.z;
		float minZ = bounds.min.z;
		float maxX = bounds.max.x;
		float minX = bounds.min.x;
		float thresholdZ = Mathf.Abs(maxZ - minZ) / 3f;
		for (int i = 0; i < _heavyWeapons; i++) {
			// Enemy heavies use the same rotated far-third zone and surface snap as the enemy
			// spawns.
			var randomPosition = new Vector3(UnityEngine.Random.Range(minX + 4f, maxX - 4f), 1f, UnityEngine.Random.Range(maxZ - thresholdZ - 4f, maxZ));
			rotationPoint.transform.position = randomPosition;
			rotationPoint.transform.RotateAround(Vector3.zero, Vector3.up, rotationY);
			Vector3 position = rotationPoint.transform.position;
			GameObject heavy;
			if (Physics.Raycast(new Vector3(position.x, position.y + 50f, position.z), Vector3.down, out var hitInfo))
			{
				heavy = Instantiate(heavyWeapons[UnityEngine.Random.Range(0, heavyWeapons.Length)], hitInfo.point, Quaternion.LookRotation(Vector3.left, hitInfo.normal));
			}
			else
			{
				heavy = Instantiate(heavyWeapons[UnityEngine.Random.Range(0, heavyWeapons.Length)], position, rotationPoint.transform.rotation);
			}
			// Each enemy heavy turns toward a random player spawn, replacing the rotation from the
			// raycast. playerSpawns must not be empty here, which holds because SetPlayerSpawns
			// only finishes once every spawn area is placed.
			heavy.transform.LookAt(playerSpawns[UnityEngine.Random.Range(0, playerSpawns.Count)]);
			heavy.GetComponent<AmbushDefenderAppearance>().SetUp(hostileTeamId);
			enemyHeavy.Add(heavy.transform);
			yield return Timing.WaitForSeconds(UnityEngine.Random.Range(0f, 0.8f));
		}
		Destroy(rotationPoint);
		yield return Timing.WaitForSeconds(1f);
		heavyWeaponHolder.SetActive(true);
		Timing.RunCoroutine(SetPlayerHeavy().CancelWith(gameObject));
	}

	/// <summary>
	/// Called with a selection index; choosing the current index again clears it back to -1.
	/// </summary>
	public void SetSelectionIndex(int index)
    {
		heavySelectionIndex = heavySelectionIndex == index ? (-1) : index;
	}

	/// <summary>
	/// The integer Random.Range excludes its upper bound: case 0 picks index 0 to 3, case 2 picks 4
	/// or 5. Cases 1 and 4 need at least 9 prefabs in heavyWeapons.
	/// </summary>
	private GameObject GetHeavyBasedOnIndex()
    {
		switch (heavySelectionIndex)
		{
			case 0:
				return heavyWeapons[UnityEngine.Random.Range(0, 4)];
			case 1:
				return heavyWeapons[7];
			case 2:
				return heavyWeapons[UnityEngine.Random.Range(4, 6)];
			case 3:
				return heavyWeapons[6];
			case 4:
				return heavyWeapons[8];
			default:
				return heavyWeapons[UnityEngine.Random.Range(0, heavyWeapons.Length)];
		}
	}

	private void SetPlayerSpawnAt(RaycastHit hit)
	{
		GetComponent<AudioSource>().PlayOneShot(clips[UnityEngine.Random.Range(0, clips.Length)], 0.85f);
		_spawnAreas--;
		// The marker is tilted to match the surface normal it was clicked on.
		GameObject spawn = Instantiate(spawnPoint, hit.point, Quaternion.FromToRotation(Vector3.up, hit.normal));
		playerSpawns.Add(spawn.transform);
		spawn.GetComponent<CommanderSpawnPointScript>().SetUp(alliedTeamId);
		UpdateSpawnAreaCount();
	}

	private void SetPlayerHeavyAt(RaycastHit hit)
	{
		GameObject heavyBasedOnIndex = GetHeavyBasedOnIndex();
		GetComponent<AudioSource>().PlayOneShot(clips[UnityEngine.Random.Range(0, clips.Length)], 0.85f);
		_heavyWeapons--;
		GameObject heavy = Instantiate(heavyBasedOnIndex, hit.point, Quaternion.FromToRotation(Vector3.up, hit.normal));
		playerHeavy.Add(heavy.transform);
		heavy.GetComponent<AmbushDefenderAppearance>().SetUp(alliedTeamId);
		UpdateHeavyCount();
	}

	/// <summary>
	/// The inverse of SetPlayerSpawnAt: it drops the marker from the list, gives the count back and
	/// refreshes the labels.
	/// </summary>
	private void RemovePlayerSpawn(Transform spawn)
	{
		GetComponent<AudioSource>().PlayOneShot(clipsRemove[UnityEngine.Random.Range(0, clipsRemove.Length)], 0.85f);
		playerSpawns.Remove(spawn);
		_spawnAreas++;
		Destroy(spawn.gameObject);
		UpdateSpawnAreaCount();
	}

	private void RemovePlayerHeavy(Transform heavy)
	{
		GetComponent<AudioSource>().PlayOneShot(clipsRemove[UnityEngine.Random.Range(0, clipsRemove.Length)], 0.85f);
		playerHeavy.Remove(heavy);
		_heavyWeapons++;
		Destroy(heavy.gameObject);
		UpdateHeavyCount();
	}

	/// <summary>
	/// Two labels show the same remaining count, and each plays its animation on every change.
	/// </summary>
	private void UpdateSpawnAreaCount()
	{
		GameObject indicator = HelperFunctions.FindDeepChild(spawnHolder.transform, "SpawnRemainingIndicator").gameObject;
		indicator.GetComponent<TextMeshProUGUI>().SetText(_spawnAreas.ToString());
		indicator.GetComponent<Animation>().Play();
		GameObject indicator2 = HelperFunctions.FindDeepChild(spawnHolder.transform, "SpawnRemainingIndicator2").gameObject;
		indicator2.GetComponent<TextMeshProUGUI>().SetText(_spawnAreas.ToString());
		indicator2.GetComponent<Animation>().Play();
	}

	private void UpdateHeavyCount()
	{
		GameObject indicator = HelperFunctions.FindDeepChild(heavyWeaponHolder.transform, "HeavyRemainingIndicator").gameObject;
		indicator.GetComponent<TextMeshProUGUI>().SetText(_heavyWeapons.ToString());
		indicator.GetComponent<Animation>().Play();
		GameObject indicator2 = HelperFunctions.FindDeepChild(heavyWeaponHolder.transform, "HeavyRemainingIndicator2").gameObject;
		indicator2.GetComponent<TextMeshProUGUI>().SetText(_heavyWeapons.ToString());
		indicator2.GetComponent<Animation>().Play();
	}

	public void StartMatch()
	{
		Timing.RunCoroutine(WaitAndStartGame().CancelWith(gameObject));
	}

	private IEnumerator<float> WaitAndStartGame()
    {
		// Markers are turned into spawn-point groups first; GenerateSpawnPoints destroys the
		// markers, so the two spawn lists hold only destroyed transforms afterward.
		GenerateSpawnPoints(playerSpawns, "SpawnAreaDefender");
		GenerateSpawnPoints(enemySpawns, "SpawnAreaAttacker");
		yield return Timing.WaitForSeconds(0.05f);
		gameStartTransition.SetActive(true);
		yield return Timing.WaitForSeconds(2f);
		// Teams are spawned two seconds after the transition starts; the heavies are replaced
		// after that.
		GameManagerScript.GetGameStateManager().SpawnCommandTeams();
		GenerateHeavyWeapons(playerHeavy, true);
		GenerateHeavyWeapons(enemyHeavy, false);
	}

	private void GenerateHeavyWeapons(List<Transform> holder, bool playerTeam)
    {
		// For the player's heavies the allied ID is the replacer and the hostile ID the one
		// replaced; for enemy heavies the two are swapped.
		int replacingTeamId = !playerTeam ? alliedTeamId : hostileTeamId;
		int teamIdOfTheReplacer = playerTeam ? alliedTeamId : hostileTeamId;
		foreach (Transform item in holder)
        {
			item.GetComponent<AmbushDefenderAppearance>().Replace(teamIdOfTheReplacer, replacingTeamId);
        }
	}

	private void GenerateSpawnPoints(List<Transform> holder, string tagString)
    {
		// Each marker gives 7 points, so 8 markers give 56. Each point is placed within 2 units of
		// the marker in x and z, moved to the nearest NavMesh spot within 3 units and raised 1.25;
		// if none is found, it sits on the marker.
		int pointsPerMarker = 7;
		GameObject spawnArea = new GameObject("PlayerSpawnArea");
		// Both teams' groups share one object name; only the tag tells them apart.
		spawnArea.tag = tagString;
		foreach (Transform item in holder)
        {
			for (int i = 0; i < pointsPerMarker; i++)
			{
				GameObject point = new GameObject("SpawnPoint");
				point.transform.parent = spawnArea.transform;
				if (NavMesh.SamplePosition(item.transform.position + new Vector3(UnityEngine.Random.Range(-2f, 2f), 0f, UnityEngine.Random.Range(-2f, 2f)), out var hit, 3f, NavMesh.AllAreas))
				{
					point.transform.position = hit.position + Vector3.up * 1.25f;
				}
				else
				{
					point.transform.position = item.transform.position;
				}
			}
		}
		foreach (Transform item in holder)
		{
			Destroy(item.gameObject);
		}
	}
}
