using UnityEngine;
using Items;

namespace Items
{
/// <summary>
/// Spawn effect: three fragments fly inward in turn, then after 120 frames this object is replaced
/// by the real item.
/// </summary>
public class ItemPrep : MonoBehaviour {

	//------------
	// Constants
	//------------
	private const int	c_iLifeSpanFrames				= 120;//2 sec

	//Fragment 1
	private const int	c_iFragment1BeginMovingFrame	= 0;
	
	//Fragment 2
	private const int	c_iFragment2BeginMovingFrame		= 30;

	//Fragment 3
	private const int	c_iFragment3BeginMovingFrame		= 60;

	//Common
	private const int	c_iFragmentMovementLengthFrames	= 30;
	
	/// <summary>
	/// Each fragment starts this far from the center in local units.
	/// </summary>
	private const float	c_fFragmentTravelDistance		= 100f;


	//------------
	// Public
	//------------
	public GameObject		m_gOMyRealItem; //Unity doesn't allow for Script references yet


	//------------
	// Private
	//------------
	private int				m_iCurrentTick;
	private int				m_iBirthTick;
	
	

	//Start() is called to make a new Item on the correct game plane


	//Update() is continuously called until  lifespan has elapsed and the fragments reach their destination
	//We are one massive state machine
	
	//UpdateFragment
	//Create a offset position for the flying icicles
	private Vector3 m_v3LocalOffsetFrag1	= Vector3.zero;
	private Vector3 m_v3LocalOffsetFrag2	= Vector3.zero;
	private Vector3 m_v3LocalOffsetFrag3	= Vector3.zero;

	public Transform	m_TFragment1;
	public Transform	m_TFragment2;
	public Transform	m_TFragment3;
	
	
	private	GameObject	m_ItemManager;
	
	void Start () 
	{
		m_iBirthTick = Time.frameCount;
		m_iCurrentTick = m_iBirthTick;
		
		//set up target positions
		m_v3LocalOffsetFrag1 = new Vector3(Mathf.Sin(0 / 3 * 2		* Mathf.PI) * -c_fFragmentTravelDistance, Mathf.Cos(0 / 3 * 2		* Mathf.PI) * -c_fFragmentTravelDistance);
		// Fragments sit 120 degrees apart on a circle; fragment 1 starts straight below (0, -100),
		// fragment 2 at about (-86.6, 50).
		m_v3LocalOffsetFrag2 = new Vector3(Mathf.Sin(1f / 3 * 2		* Mathf.PI) * -c_fFragmentTravelDistance,  Mathf.Cos(1f / 3 * 2		* Mathf.PI) * -c_fFragmentTravelDistance);
		m_v3LocalOffsetFrag3 = new Vector3(Mathf.Sin(2f / 3 * 2		* Mathf.PI) * -c_fFragmentTravelDistance,  Mathf.Cos(2f / 3 * 2		* Mathf.PI) * -c_fFragmentTravelDistance);
		
		
		//Set the fragments starting position
		m_TFragment1.localPosition	= m_v3LocalOffsetFrag1;
		m_TFragment2.localPosition	= m_v3LocalOffsetFrag2;
		m_TFragment3.localPosition	= m_v3LocalOffsetFrag3;
	}
	
	// Update is called once per frame
	void Update () 
	{
		m_iCurrentTick = Time.frameCount;
		
		//End whole item prepping process 
		if(m_iCurrentTick >= (m_iBirthTick + c_iLifeSpanFrames))
		{
			// Destroy only takes effect at frame end, so the fragment moves below still run this
			// frame.
			SwapThisIntoRealItem();
		}

		//Movement animation for the fragments
		// (1)
		if(m_iCurrentTick >= (m_iBirthTick + c_iFragment1BeginMovingFrame))
		{
			//Move if not done moving
			if(m_iCurrentTick < (m_iBirthTick + c_iFragment1BeginMovingFrame + c_iFragmentMovementLengthFrames))
			{
				//Move the icicle towards its final destination on the parent
				m_TFragment1.localPosition = Vector3.Lerp(m_v3LocalOffsetFrag1, Vector3.zero, (float)(m_iCurrentTick - m_iBirthTick) / c_iFragmentMovementLengthFrames);
			}
			//If done moving, move to the exact correct position; break out of the LERP
			else
			{
				// Snaps to the exact center since the lerp stops one step short, with t at most
				// 29/30.
				m_TFragment1.localPosition = Vector3.zero;
			}
		}

		// (2)
		if(m_iCurrentTick >= (m_iBirthTick + c_iFragment2BeginMovingFrame))
		{
			//Move if not done moving
			if(m_iCurrentTick < (m_iBirthTick + c_iFragment2BeginMovingFrame + c_iFragmentMovementLengthFrames))
			{
				//Move the icicle towards its final destination on the parent
				m_TFragment2.localPosition = Vector3.Lerp(m_v3LocalOffsetFrag2, Vector3.zero, (float)(m_iCurrentTick - m_iBirthTick - c_iFragment2BeginMovingFrame) / c_iFragmentMovementLengthFrames);
			}
			//If done moving, move to the exact correct position; break out of the LERP
			else
			{
				m_TFragment2.localPosition = Vector3.zero;
			}
		}

		// (3)
		if(m_iCurrentTick >= (m_iBirthTick + c_iFragment3BeginMovingFrame))
		{
			//Move if not done moving
			if(m_iCurrentTick < (m_iBirthTick + c_iFragment3BeginMovingFrame + c_iFragmentMovementLengthFrames))
			{
				//Move the icicle towards its final destination on the parent
				m_TFragment3.localPosition = Vector3.Lerp(m_v3LocalOffsetFrag3, Vector3.zero, (float)(m_iCurrentTick - m_iBirthTick - c_iFragment3BeginMovingFrame) / c_iFragmentMovementLengthFrames);
			}
			//If done moving, move to the exact correct position; break out of the LERP
			else
			{
				m_TFragment3.localPosition = Vector3.zero;
			}
		}
		
	}
	
	
	//Remember the ItemManager so the real item can be registered with it later
	public void ReceiveItemManager(GameObject a_ItemManager)
	{
		// Must be called before the lifespan ends, or the real item receives a null manager.
		m_ItemManager = a_ItemManager;
	}



	//This deletes this gameobject.  It duplicates itself into the prefab of the correct type of ice item and then selfdestructs
	private void SwapThisIntoRealItem()
	{
		//Instantiate the real ice item
		GameObject gO = Instantiate(m_gOMyRealItem, transform.position, Quaternion.identity) as GameObject;

		//Register with ItemManager
		gO.GetComponent<ItemBase>().ReceiveItemManager(m_ItemManager);
		

		//Self destrct
		Destroy(gameObject);
	}

}
} //End: namespace Items
