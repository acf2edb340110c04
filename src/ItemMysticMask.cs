/*
 * A throwable mask item built on ItemBase's state machine. It lies on the ground, can be picked up
 * and held, and is then hurled; on striking a character other than its owner it attaches to that
 * character's head and applies the mystify ailment. The Process* overrides run per state, while
 * the collision and trigger callbacks dispatch on m_ItemState and act only while airborne. Lying
 * unclaimed past m_iMaximumInactiveLifeSpan, or striking Landscape or Platform in flight, starts
 * unpossessed destruction; wearing it until c_iWearingLengthFrames elapse starts possessed
 * destruction. All timing compares frame counts against m_iCurrentTick.
 */
using UnityEngine;
using Items;

public class ItemMysticMask : ItemBase
{
	//Constants
	private const int	c_iWearingLengthFrames			= 900; //15 seconds
	/// <summary>
	/// Start copies this into m_iPossessedDestructTickCount, the break length used once the mask
	/// breaks while worn.
	/// </summary>
	private const int	c_iWornDestuctionLengthFrames	= 12;
	/// <summary>
	/// Start copies this into m_iUnpossessedDestructTickCount, the break length used when the mask
	/// breaks without a wearer.
	/// </summary>
	private const int	c_iBrokenDestructionLengthFrames	= 24;
	public AudioClip m_SFXDissolve;
	public AudioClip m_SFXAttaching;

	/// <summary>
	/// Set by AttachToVictim, and zero until then; only ProcessEquipped reads it.
	/// </summary>
	private int			m_iBeginWornTick;



//--------------------------

// PUBLIC METHODS

//--------------------------

	// Use this for initialization
	void Start () 
	{
		// Later code assumes both components sit on this same GameObject.
		m_Animator					= GetComponent<Animator>();
		m_ParticleSystem			= GetComponent<ParticleSystem>();

		// Every tick starts at the spawn frame, so the inactive lifespan counts from creation.
		m_iBirthTick 				= Time.frameCount;
		m_iInactiveBeginTick		= m_iBirthTick;
		m_iCurrentTick				= m_iBirthTick;

		// Stays ownerless until PickUpItem records the picker's ID, which the Character checks
		// later compare against.
		m_iOwnerPlayer				= c_iOwnerlessID;

		m_iBeginWornTick			= 0;
		m_iPossessedSelfDestructBeginTick 	= 0;
		m_iUnpossessedDestructBeginTick		= 0;

		m_iPossessedDestructTickCount	= c_iWornDestuctionLengthFrames;
		m_iUnpossessedDestructTickCount	= c_iBrokenDestructionLengthFrames;

		m_ItemState					= eItemState.eISBirthInactive;

		// Draws the ground particles on the Item layer, the same layer the sprite returns to when
		// dropped or hurled.
		m_ParticleSystem.renderer.sortingLayerName	= "Item";
		m_ParticleSystem.renderer.sortingOrder		= c_iParticleRenderSortingOrder;

		m_ParticleSystem.Play();
	}


	//State machine actions that need to be continuously updated
	protected override void ProcessBirthInactive()
	{
		//Check if dead
		if(m_iCurrentTick >= (m_iInactiveBeginTick + m_iMaximumInactiveLifeSpan))
		{
			// Example: with m_iInactiveBeginTick at 100 and a lifespan of 600, this branch fires
			// at tick 700. Particles are stopped and cleared so no glow lingers during the break
			// animation.
			m_ItemState = eItemState.eISUnpossessedDestruct;
			m_iUnpossessedDestructBeginTick = m_iCurrentTick;
			m_Animator.SetTrigger("Breaking");

			m_ParticleSystem.Stop();
			m_ParticleSystem.Clear();
			
			audio.Stop();
			audio.clip = m_SFXDissolve;
			audio.Play();
		}
	}
	

	protected override void ProcessPlantedInactive()
	{
		//Check if dead
		if(m_iCurrentTick >= (m_iInactiveBeginTick + m_iMaximumInactiveLifeSpan))
		{
			m_ItemState = eItemState.eISUnpossessedDestruct;
			m_iUnpossessedDestructBeginTick = m_iCurrentTick;
			m_Animator.SetTrigger("Breaking");

			m_ParticleSystem.Stop();
			m_ParticleSystem.Clear();

			audio.Stop();
			audio.clip = m_SFXDissolve;
			audio.Play();
		}

		// Runs after the lifespan check, so it still runs on the frame destruction begins.
		StillGroundedUpdate();
	}


	/// <summary>
	/// Assumes the parent given to PickUpItem is a child of the character, since the facing is read
	/// from transform.parent.parent's CharacterBase.
	/// </summary>
	protected override void ProcessHeldInactive()
	{
		//Face the same direction that the character is facing
		m_Animator.SetBool("Facing Right", transform.parent.parent.GetComponent<ERCharacter.CharacterBase>().getDirectionFaceRight());
	}


	/// <summary>
	/// Example: attached at tick 1000, the mask starts breaking at 1900. The transition does not
	/// return early, so facing and the ailment are still applied on that frame. The ailment is
	/// reapplied every frame, which keeps the victim mystified while the mask is worn.
	/// </summary>
	protected override void ProcessEquipped()
	{
		//Check to see if it's time to self-destruct into ice sparkles!
		if(m_iCurrentTick >= (m_iBeginWornTick + c_iWearingLengthFrames))
		{
			m_ItemState = eItemState.eISPossessionDestruct;
			m_Animator.SetTrigger("Breaking");
			m_iPossessedSelfDestructBeginTick = m_iCurrentTick;

			audio.Stop();
			audio.clip = m_SFXDissolve;
			audio.Play();
		}

		//Enforce facing direction
		bool	bFaceRight	= transform.parent.parent.GetComponent<ERCharacter.CharacterBase>().getDirectionFaceRight();
		m_Animator.SetBool("Facing Right", bFaceRight);

		//Reflect
		if(bFaceRight)
		{
			// Mirrors the sprite by the sign of x while Abs keeps its size; the two-argument
			// Vector3 constructor sets z to zero.
			transform.localScale = new Vector3(Mathf.Abs(transform.localScale.x), transform.localScale.y);
		}
		else
		{
			transform.localScale = new Vector3(-Mathf.Abs(transform.localScale.x), transform.localScale.y);
		}

		//Remain on victim's head
		transform.parent.parent.GetComponent<ERCharacter.CharacterBase>().AttemptApplyAilment(ProjectileBase.eAilment.eAilMystify);
	}


	//This item was just picked up from the ground by itemOwnerID who it will teleport to
	//Return true if the item can even be picked up now
	public override bool PickUpItem(Transform a_Parent, int a_ItemOwnerID)
	{
		// Always returns true. The item snaps to the parent's origin at unit scale, and sorting
		// order -1 on the Character layer draws it behind sprites with higher orders.
		m_ItemState		= eItemState.eISHeldInactive;
		m_iOwnerPlayer	= a_ItemOwnerID;
		m_CurrentPlatform = null;
		
		m_Animator.SetBool("Active", true);

		m_ParticleSystem.Stop();
		m_ParticleSystem.Clear();

		transform.parent		= a_Parent;
		transform.localPosition = Vector3.zero;
		transform.localRotation = Quaternion.identity;
		transform.localScale	= Vector3.one;
		
		gameObject.GetComponent<SpriteRenderer>().sortingLayerName	= "Character";
		gameObject.GetComponent<SpriteRenderer>().sortingOrder		= -1;

		// Sets the facing at once so the held sprite is correct before ProcessHeldInactive first
		// runs.
		m_Animator.SetBool("Facing Right", transform.parent.parent.GetComponent<ERCharacter.CharacterBase>().getDirectionFaceRight());
		return(true);
	}
	
	//This item is getting dropped
	public override void DropItem()
	{
		// Restarting m_iInactiveBeginTick gives a dropped mask a fresh ground lifespan.
		m_ItemState				= eItemState.eISBirthInactive;
		m_iInactiveBeginTick	= m_iCurrentTick;
		
		m_ParticleSystem.Play();

		m_Animator.SetBool("Active", false);
		transform.parent 		= null;
		transform.localScale	= Vector3.one;

		//Turn the collider back on or else it will be dropped in a counteracting directional force
		gameObject.GetComponent<CircleCollider2D>().enabled		= true;
		gameObject.GetComponent<CircleCollider2D>().isTrigger	= false;
		
		// Hands the body back to physics so it falls.
		rigidbody2D.isKinematic = false;
		
		//Keep sorting layer
		gameObject.GetComponent<SpriteRenderer>().sortingLayerName = "Item";
		gameObject.GetComponent<SpriteRenderer>().sortingOrder = m_iItemRenderSortingOrder;
	}
	
	//This item is being dropped intentionally by the player
	//Confim that the item is in this state and prepare to switch to an active form
	public override void BeginToBeHurled()
	{
		// Airborne is the only state in which the collision and trigger handlers react to tags.
		// Unlike DropItem, this leaves the particles and the Active animator flag untouched.
		m_ItemState			= eItemState.eISAirbornActive;
		transform.parent	= null;
		
		//Turn the collider back on or else it will be hurled in a counteracting directional force
		gameObject.GetComponent<CircleCollider2D>().enabled		= true;
		gameObject.GetComponent<CircleCollider2D>().isTrigger	= false;
		
		rigidbody2D.isKinematic = false;
		
		//Keep sorting layer
		gameObject.GetComponent<SpriteRenderer>().sortingLayerName = "Item";
		gameObject.GetComponent<SpriteRenderer>().sortingOrder = m_iItemRenderSortingOrder;
	}




	//==========================
	//	Collider and Trigger
	//==========================
	public void OnCollisionEnter2D(Collision2D a_CollidedObject)
	{
		// Only BirthInactive, which is delegated to the base helper, and AirbornActive do anything
		// here; the other listed states ignore contacts.
		switch(m_ItemState)
		{
		case eItemState.eISBirthInactive:
			CollisionEnter2DBirthInactive(a_CollidedObject);
			break;
			
		case eItemState.eISHeldInactive:
			break;
			
		case eItemState.eISEquipped:
			break;
			
		case eItemState.eISAirbornActive:

			switch(a_CollidedObject.gameObject.tag)
			{
			//---------
			// TELLURIUM
			//---------
			case "Landscape":	//Dissolve if Tellurium
				// Freezing the body and disabling the collider stops the mask where it hit, so it
				// cannot strike anything else while the break animation plays.
				m_ItemState = eItemState.eISUnpossessedDestruct;
				m_iUnpossessedDestructBeginTick = m_iCurrentTick;
				m_Animator.SetTrigger("Breaking");

				rigidbody2D.isKinematic = true;
				transform.gameObject.GetComponent<CircleCollider2D>().enabled = false;
				
				audio.Stop();
				audio.clip = m_SFXDissolve;
				audio.Play();
				break;
				
			//---------
			// ARGON
			//---------
			case "Platform":	//Dissolve if Argon
				m_ItemState = eItemState.eISUnpossessedDestruct;
				m_iUnpossessedDestructBeginTick = m_iCurrentTick;
				m_Animator.SetTrigger("Breaking");

				rigidbody2D.isKinematic = true;
				transform.gameObject.GetComponent<CircleCollider2D>().enabled = false;
				
				audio.Stop();
				audio.clip = m_SFXDissolve;
				audio.Play();
				break;
				
			//---------
			// OXYGEN
			//---------
			case "Character":	//Attach if Oxygen
				// Attaches only to a character other than the thrower, compared by input ID, that
				// is also not the object recorded in m_gOPreviousHit.
				if(		m_iOwnerPlayer != a_CollidedObject.gameObject.GetComponent<ERCharacter.CharacterBase>().getInputID()
				   &&	a_CollidedObject.gameObject != m_gOPreviousHit	)
				{
					// The parent must be set first, because AttachToVictim zeroes local position
					// and rotation relative to it.
					transform.parent = a_CollidedObject.gameObject.GetComponent<ERCharacter.CharacterBase>().getHeadEquipTransform();
					AttachToVictim();
					
					//Instant mystify
					a_CollidedObject.gameObject.GetComponent<ERCharacter.CharacterBase>().AttemptApplyAilment(ProjectileBase.eAilment.eAilMystify);
				}
				break;

			default:
				// Records any object whose tag is not handled above. The trigger handler has no
				// default case, so triggers never change this value.
				m_gOPreviousHit = a_CollidedObject.gameObject; //Update last collider
				break;
			}
			break;
			
		case eItemState.eISPlantedActive:
			break;
			
		case eItemState.eISPossessionDestruct:
			break;
			
		case eItemState.eISUnpossessedDestruct:
			break;
			
		default:
			Debug.Log("Unexpected Item state.  Look into this!");
			break;
		}
	}



	/// <summary>
	/// Handles trigger colliders with the same tag rules as OnCollisionEnter2D, except that it has
	/// no default case for other tags.
	/// </summary>
	public void OnTriggerEnter2D(Collider2D a_CollidedObject)
	{
		switch(m_ItemState)
		{
		case eItemState.eISBirthInactive:
			TriggerEnter2DBirthInactive(a_CollidedObject);
			break;
			
		case eItemState.eISPlantedInactive:
			break;
			
		case eItemState.eISHeldInactive:
			break;
			
		case eItemState.eISEquipped:
			break;
			
		case eItemState.eISAirbornActive:
		
			switch(a_CollidedObject.gameObject.tag)
			{
				//---------
				// TELLURIUM
				//---------
			case "Landscape":	//Dissolve if Tellurium
				m_ItemState = eItemState.eISUnpossessedDestruct;
				m_iUnpossessedDestructBeginTick = m_iCurrentTick;
				m_Animator.SetTrigger("Breaking");

				rigidbody2D.isKinematic = true;
				transform.gameObject.GetComponent<CircleCollider2D>().enabled = false;
				
				audio.Stop();
				audio.clip = m_SFXDissolve;
				audio.Play();
				break;
				
				//---------
				// ARGON
				//---------
			case "Platform":	//Dissolve if Argon
				m_ItemState = eItemState.eISUnpossessedDestruct;
					m_iUnpossessedDestructBeginTick = m_iCurrentTick;
					m_Animator.SetTrigger("Breaking");

					rigidbody2D.isKinematic = true;
					transform.gameObject.GetComponent<CircleCollider2D>().enabled = false;
					
					audio.Stop();
				audio.clip = m_SFXDissolve;
					audio.Play();
				break;
				
				//---------
				// OXYGEN
				//---------
			case "Character":	//Attach if Oxygen
				if(		m_iOwnerPlayer != a_CollidedObject.gameObject.GetComponent<ERCharacter.CharacterBase>().getInputID()
				   	&&	a_CollidedObject.gameObject != m_gOPreviousHit	)
				{
					// Same ordering as in the collision handler: parent first, then
					// AttachToVictim.
					transform.parent = a_CollidedObject.gameObject.GetComponent<ERCharacter.CharacterBase>().getHeadEquipTransform();
					AttachToVictim();
					
					//Instant mystify
					a_CollidedObject.gameObject.GetComponent<ERCharacter.CharacterBase>().AttemptApplyAilment(ProjectileBase.eAilment.eAilMystify);
				}
				break;
			}
			break;
			
		case eItemState.eISPlantedActive:
			break;
			
		case eItemState.eISPossessionDestruct:
			break;
			
		case eItemState.eISUnpossessedDestruct:
			break;
			
		default:
			Debug.Log("Unexpected Item state.  Look into this!");
			break;
		}
	}


	//============
	// Private
	//============

	private void AttachToVictim()
	{
		//Newly attached to a victim, start self-destruction timing
		m_ItemState	= eItemState.eISEquipped;
		// Starts the wear timer that ProcessEquipped checks, and the state change hands per-frame
		// updates to that method.
		m_iBeginWornTick = m_iCurrentTick;

		transform.localScale = Vector3.one;

		m_Animator.SetTrigger("Attaching");
		rigidbody2D.isKinematic = true;
		// With the body kinematic and the collider off, the mask follows the head transform and no
		// longer receives contacts.
		transform.gameObject.GetComponent<CircleCollider2D>().enabled = false;

		audio.Stop();
		audio.clip = m_SFXAttaching;
		audio.Play();
		
		transform.localRotation = Quaternion.identity; //Reset rotation to face upward.
		transform.localPosition = Vector3.zero;
		
		gameObject.GetComponent<SpriteRenderer>().sortingLayerName = "Character";
		// Order 5 on the Character layer, compared with -1 while held, draws the worn mask above
		// sprites with lower orders.
		gameObject.GetComponent<SpriteRenderer>().sortingOrder = 5;
	}
}
