/*
 * Spawns items at random frames and places. Start turns the per-item appearance ratings into
 * weights and schedules the first spawn. Once the frame count reaches the scheduled tick, Update
 * instantiates a weighted-random item at a ground-checked location and schedules the next spawn.
 * Each new item receives this manager's game object.
 */
using UnityEngine;

using Items;

public class ItemManager : MonoBehaviour
{
	#region private-constants
	const float c_fYAxisGroundOffsetForSpawning = 2.5f;
	const float c_fSpawnLocationRayCastMaxDist = 10.0f;
	const float c_fSpawnLocationGroundClimbIncrement = 0.25f;
	const int c_iInitialSpawnWaitFrames = 450;
	#endregion



	#region public-fields
	public GameObject[] m_ItemArray;
	/// <summary>
	/// Must match m_ItemArray in length. Each entry is that item's relative weight, so ratings 1
	/// and 3 make the second item spawn three times as often.
	/// </summary>
	public float[] m_ItemStageAppearanceRating;

	public Vector2 m_v2StageXAxisSpawnRange = Vector2.zero;
	public Vector2 m_v2StageYAxisSpawnRange = Vector2.zero;

	public LayerMask m_LMGroundDetection;
	#endregion



	#region private-fields
	/// <summary>
	/// Holds a copy of the ratings. It stays all zero when the array lengths differ, which makes
	/// every spawn pick index 0.
	/// </summary>
	private float[] m_fItemEndProbabilityArray;

	private int m_iPreviousItemSpawnTick;
	private int m_iCurrentTick;
	private int m_iNextItemSpawnTick;

	private float m_fTotalAppearanceValue;

	private int m_iMinWaitUntilNextSpawn = 450;
	private int m_iMaxWaitUntilNextSpawn = 900;
	#endregion


	#region public-methods
	#region MonoBehaviour-loop
	void Start()
	{
		m_fItemEndProbabilityArray = new float[m_ItemArray.Length];

		m_fTotalAppearanceValue = 0f;
		if (m_ItemArray.Length == m_ItemStageAppearanceRating.Length)
		{
			if (m_ItemArray.Length > 0)
			{
				for (int appCounter = 0; appCounter < m_ItemArray.Length; appCounter++)
				{
					m_fTotalAppearanceValue += m_ItemStageAppearanceRating[appCounter];
					m_fItemEndProbabilityArray[appCounter] = m_ItemStageAppearanceRating[appCounter];
				}
			}
		}
		else
		{
			Debug.Log("Item appearance array length issues.  Time to fix that balance.");
		}

		m_iPreviousItemSpawnTick = Time.frameCount;
		// Random.Range on ints excludes its maximum, so the first spawn lands 900 to 1349 frames
		// after start.
		m_iNextItemSpawnTick = Random.Range(m_iMinWaitUntilNextSpawn + ItemManager.c_iInitialSpawnWaitFrames, m_iMaxWaitUntilNextSpawn + ItemManager.c_iInitialSpawnWaitFrames) + m_iPreviousItemSpawnTick;
		Debug.Log("Item Spawn at " + m_iNextItemSpawnTick.ToString());
	}

	void Update()
	{
		m_iCurrentTick = Time.frameCount;
		if (m_iCurrentTick >= m_iNextItemSpawnTick)
		{
			GameObject newItem = Instantiate(m_ItemArray[CalculateNextItemToSpawn()], FindSpawnLocation(), Quaternion.identity) as GameObject;
			newItem.GetComponent<ItemPrep>().ReceiveItemManager(this.gameObject);
			m_iPreviousItemSpawnTick = m_iNextItemSpawnTick;
			// Later gaps of 450 to 899 frames are counted from the scheduled tick rather than the
			// current frame, so one late spawn does not push back the ones after it.
			m_iNextItemSpawnTick = Random.Range(m_iMinWaitUntilNextSpawn, m_iMaxWaitUntilNextSpawn) + m_iPreviousItemSpawnTick;
			Debug.Log("Item Spawn at " + m_iNextItemSpawnTick.ToString());
		}
	}
	#endregion
	#endregion



	#region private-methods
	/// <summary>
	/// The ranges must contain ground within 10 units below some point, or the first loop never
	/// ends. A random point inside ground is kept, a point above ground drops to the ray's hit
	/// point, and a point with nothing below it is rerolled.
	/// </summary>
	private Vector2 FindSpawnLocation()
	{
		Vector2 Location = new Vector2(Random.Range(m_v2StageXAxisSpawnRange.x, m_v2StageXAxisSpawnRange.y), Random.Range(m_v2StageYAxisSpawnRange.x, m_v2StageYAxisSpawnRange.y));

		bool searching = true;
		while (searching)
		{
			Collider2D groundedCheck = Physics2D.OverlapPoint(Location, m_LMGroundDetection);
			if (groundedCheck != null)
			{
				searching = false;
			}
			else
			{
				RaycastHit2D downSearch = Physics2D.Raycast(Location, -Vector2.up, ItemManager.c_fSpawnLocationRayCastMaxDist, m_LMGroundDetection);
				if (downSearch.collider != null)
				{
					Location = downSearch.point;
					searching = false;
				}
				else
				{
					// this seems kind of unnecessary, but its the only idea I have for glitched spawn locations
					downSearch = Physics2D.Raycast(Location, -Vector2.up, ItemManager.c_fSpawnLocationRayCastMaxDist, m_LMGroundDetection);
					if (downSearch.collider != null)
					{
						Location = downSearch.point;
						searching = false;
					}
					else
					{
						searching = true;
						Location = new Vector2(Random.Range(m_v2StageXAxisSpawnRange.x, m_v2StageXAxisSpawnRange.y), Random.Range(m_v2StageYAxisSpawnRange.x, m_v2StageYAxisSpawnRange.y));
					}
				}
			}
		}

		// Climbs out of the ground in 0.25 steps, then lifts 2.5 more, and keeps climbing if that
		// lands inside ground too. Example: a hit at y 1.0 that still overlaps ground rises to
		// 1.25, then returns 3.75 if that point is clear.
		searching = true;
		while (searching)
		{
			if (Physics2D.OverlapPoint(Location, m_LMGroundDetection) != null)
			{
				Location.y = Location.y + ItemManager.c_fSpawnLocationGroundClimbIncrement;
				searching = true;
			}
			else
			{
				Location.y = Location.y + ItemManager.c_fYAxisGroundOffsetForSpawning;
				if (Physics2D.OverlapPoint(Location, m_LMGroundDetection) != null)
				{
					Location.y = Location.y + ItemManager.c_fSpawnLocationGroundClimbIncrement;
					searching = true;
				}
				else
				{
					searching = false;
				}
			}
		}

		return Location;
	}

	/// <summary>
	/// Subtracts each weight from the roll until the roll fits, skipping non-positive weights; the
	/// last item takes whatever is left. Example: weights 2, 0, 3 and roll 2.5 leave 0.5 after the
	/// first, skip the second and pick index 2. A zero total picks 0.
	/// </summary>
	private int CalculateNextItemToSpawn()
	{
		int itemToSpawnIndex = 0;

		if (m_fTotalAppearanceValue > 0)
		{
			float dieRoll = Random.Range(0f, m_fTotalAppearanceValue);

			bool searching = true;
			while (searching)
			{
				if (itemToSpawnIndex + 1 >= m_ItemArray.Length)
				{
					searching = false;
				}
				else
				if (m_fItemEndProbabilityArray[itemToSpawnIndex] <= 0f)
				{
					itemToSpawnIndex++;
				}
				else
				if (dieRoll <= m_fItemEndProbabilityArray[itemToSpawnIndex])
				{
					searching = false;
				}
				else
				{
					dieRoll = dieRoll - m_fItemEndProbabilityArray[itemToSpawnIndex];
					itemToSpawnIndex++;
				}
			}
		}

		return itemToSpawnIndex;
	}
	#endregion
}
