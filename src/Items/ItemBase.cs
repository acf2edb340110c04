/*
 * Base behaviour for items, run as a per-frame state machine: Update dispatches on m_ItemState to
 * a virtual handler, and subclasses override the handlers and public hooks. An item starts
 * airborne and inactive, plants on touching a Platform or Landscape, and can be picked up, dropped
 * or hurled. It destroys itself after sitting unowned too long. A thrown, owned item that touches
 * a character builds damage from its speed and mass and hands it to that character.
 */
using UnityEngine;

using ProjectileBase;

namespace Items
{
	public class ItemBase : MonoBehaviour
	{
		#region protected-constants
		/// <summary>
		/// Radius of the ground probe in StillGroundedUpdate. The hit handlers also reuse it as the
		/// vertical force factor.
		/// </summary>
		protected const float c_fItemGroundCheckRadius = 0.125f;
		/// <summary>
		/// Owner id meaning no player holds or threw the item. Character contacts deal damage only
		/// when the owner differs from it.
		/// </summary>
		protected const int c_iOwnerlessID = -1;
		protected const int c_iParticleRenderSortingOrder = 3;
		#endregion // protected-constants

		#region private-constants
		/// <summary>
		/// Caps on squared speed: 1111.1111 is about 33.3 units per second, and 100 is 10 units per
		/// second, where the damage formula changes.
		/// </summary>
		private const float c_fMaxAccelThrowDamage = 1111.1111f;
		private const float c_fLowerAccelThrowCap = 100.0f;
		private const float c_fWeightDamageMultiplier = 3.75f;
		#endregion // private-constants




		#region public-fields
		public AudioClip m_SFXImpact;

		/// <summary>
		/// Frames an inactive item may sit, counted from birth or the last drop, before it starts
		/// to self-destruct.
		/// </summary>
		public int m_iMaximumInactiveLifeSpan = 600;

		public Transform m_TItemGroundCheck;
		public LayerMask m_LMGroundedCheck;

		public int m_iItemRenderSortingOrder;
		#endregion // public-fields



		#region protected-fields
		protected GameObject m_gOItemManager;

		protected eItemState m_ItemState;

		/// <summary>
		/// These ticks come from Time.frameCount, so every timer here counts rendered frames, not
		/// seconds.
		/// </summary>
		protected int m_iBirthTick;
		protected int m_iInactiveBeginTick;
		protected int m_iCurrentTick;

		protected int m_iPossessedSelfDestructBeginTick;
		protected int m_iPossessedDestructTickCount;

		protected int m_iUnpossessedDestructBeginTick;
		protected int m_iUnpossessedDestructTickCount;

		/// <summary>
		/// Set on pickup and reset to ownerless whenever the item plants.
		/// </summary>
		protected int m_iOwnerPlayer = c_iOwnerlessID;

		/// <summary>
		/// Last object touched. A character equal to it is not hit again, so a throw cannot damage
		/// the same character twice in a row.
		/// </summary>
		protected GameObject m_gOPreviousHit;

		protected Animator m_Animator;
		protected ParticleSystem m_ParticleSystem;

		/// <summary>
		/// Platform the item rides on. LateUpdate moves the item by how far this transform has
		/// moved since the stored previous position.
		/// </summary>
		protected Transform m_CurrentPlatform = null;
		protected Vector3 m_PlatformPrevFramePos = Vector3.zero;
		protected Vector3 m_PlatformDelta = Vector3.zero;
		#endregion // protected-fields



		#region MonoBehaviour-loop
		/// <summary>
		/// Requires a ParticleSystem on the same object, used without a null check. Its particles
		/// draw on the Item layer at order 3 and start playing.
		/// </summary>
		void Start()
		{
			m_Animator = GetComponent<Animator>();
			m_ParticleSystem = GetComponent<ParticleSystem>();

			m_iBirthTick = Time.frameCount;
			m_iInactiveBeginTick = m_iBirthTick;
			m_iCurrentTick = m_iBirthTick;

			m_iOwnerPlayer = ItemBase.c_iOwnerlessID;

			m_ItemState = eItemState.eISBirthInactive;

			m_ParticleSystem.renderer.sortingLayerName = "Item";
			m_ParticleSystem.renderer.sortingOrder = ItemBase.c_iParticleRenderSortingOrder;
			m_ParticleSystem.Play();
		}

		// Update is called once per frame
		void Update()
		{
			m_iCurrentTick = Time.frameCount;

			switch (m_ItemState)
			{
				case eItemState.eISBirthInactive:
					ProcessBirthInactive();
				break;
				
				case eItemState.eISPlantedInactive:
					ProcessPlantedInactive();
				break;
				
				case eItemState.eISHeldInactive:
					ProcessHeldInactive();
				break;
				
				case eItemState.eISEquipped:
					ProcessEquipped();
				break;
				
				case eItemState.eISAirbornActive:
					ProcessAirbornActive();
				break;
				
				case eItemState.eISPlantedActive:
					ProcessPlantedActive();
				break;
				
				case eItemState.eISPossessionDestruct:
					ProcessPossessedDestruct();
				break;

				case eItemState.eISUnpossessedDestruct:
					ProcessUnpossessedDestruct();
				break;
				
				default:
					Debug.Log("Unexpected Item state.  Look into this!");
				break;
			}
		}


		/// <summary>
		/// Runs after every Update of the frame. Example: a platform that moved from x 2.0 to 2.5
		/// since the last frame shifts the item by 0.5, so a planted, kinematic item rides along
		/// without physics.
		/// </summary>
		void LateUpdate()
		{
			if (m_CurrentPlatform != null)
			{
				m_PlatformDelta = m_CurrentPlatform.position - m_PlatformPrevFramePos;
				
				transform.position += m_PlatformDelta;
				
				m_PlatformPrevFramePos = m_CurrentPlatform.position;
			}
		}
		#endregion // MonoBehaviour-loop





		#region protected-methods
		#region item-update-loop
		/// <summary>
		/// Every self-destruct path ends here; it is virtual, so subclasses can change what removal
		/// does.
		/// </summary>
		protected virtual void DestroyMe()
		{
			Destroy(this.gameObject);
		}






		/// <summary>
		/// The item manager passes its own game object here right after instantiating the item.
		/// </summary>
		public void ReceiveItemManager(GameObject a_gOItemManager)
		{
			m_gOItemManager = a_gOItemManager;
		}






		/// <summary>
		/// Uses m_iInactiveBeginTick, which a drop resets. With the default 600, an item born at
		/// frame 1000 starts to self-destruct at frame 1600.
		/// </summary>
		protected virtual void ProcessBirthInactive()
		{
			if (m_iCurrentTick >= m_iInactiveBeginTick + m_iMaximumInactiveLifeSpan)
			{
				m_ItemState = eItemState.eISUnpossessedDestruct;
				m_iUnpossessedDestructBeginTick = m_iCurrentTick;
			}
		}
		#endregion // item-update-loop





		#region item-collision-checks
		/// <summary>
		/// Platform and Landscape contacts plant the item: it stops, straightens, turns its
		/// colliders into triggers and becomes kinematic, so physics no longer moves it. Only a
		/// Platform is recorded to follow. Planting clears the owner, so later character contacts
		/// do no damage. Every contact updates m_gOPreviousHit.
		/// </summary>
		protected virtual void CollisionEnter2DBirthInactive(Collision2D a_CollidedObject)
		{
			string tagName = a_CollidedObject.gameObject.tag.ToString();
			if(tagName != null)
			{
				switch(tagName)
				{
					case "Platform":
						m_ItemState = eItemState.eISPlantedInactive;
						gameObject.rigidbody2D.velocity = Vector2.zero;
						transform.rotation = Quaternion.identity;
						m_ParticleSystem.Play();

						BoxCollider2D bc2dBC = gameObject.GetComponent<BoxCollider2D>();
						if(bc2dBC != null)
						{
							bc2dBC.isTrigger = true;
						}

						CircleCollider2D cc2dCC = gameObject.GetComponent<CircleCollider2D>();
						if(cc2dCC != null)
						{
							cc2dCC.isTrigger = true;
						}

						this.rigidbody2D.isKinematic = true;

						// Storing the platform's current position makes the first LateUpdate delta
						// zero, so the item does not jump.
						m_CurrentPlatform = a_CollidedObject.transform;
						m_PlatformDelta = Vector3.zero;
						m_PlatformPrevFramePos = m_CurrentPlatform.position;
						m_iOwnerPlayer = ItemBase.c_iOwnerlessID;
						m_gOPreviousHit = a_CollidedObject.gameObject;
					break;
					case "Landscape":
						m_ItemState = eItemState.eISPlantedInactive;
						gameObject.rigidbody2D.velocity = Vector2.zero;
						transform.rotation = Quaternion.identity;
						m_ParticleSystem.Play();

						BoxCollider2D bc2dBCLand = gameObject.GetComponent<BoxCollider2D>();
						if(bc2dBCLand != null)
						{
							bc2dBCLand.isTrigger = true;
						}
						
						CircleCollider2D cc2dCCLand = gameObject.GetComponent<CircleCollider2D>();
						if(cc2dCCLand != null)
						{
							cc2dCCLand.isTrigger = true;
						}

						this.rigidbody2D.isKinematic = true;

						m_CurrentPlatform = null;
						m_PlatformDelta = Vector3.zero;
						m_PlatformPrevFramePos = Vector3.zero;
						m_iOwnerPlayer = ItemBase.c_iOwnerlessID;
						m_gOPreviousHit = a_CollidedObject.gameObject;
					break;
					case "Character":
						if(m_iOwnerPlayer != ItemBase.c_iOwnerlessID)
						{
							if(a_CollidedObject.gameObject != m_gOPreviousHit)
							{
								sDamage dmg = new sDamage();
								dmg.Initialize();

								dmg.v3_sDLocalPosition = Vector3.zero;
								dmg.f_sDHitBoxWidth = 1.0f;
								dmg.f_sDHitBoxHeight = 1.0f;

								dmg.eEl_sDElementType = eElement.eElementNA;


								// Every damage field scales with the thrown power. Example: power
								// 4.6875 gives an x force of about 234.4, a y force of about 0.59
								// and a dizzy power of about 14.1.
								dmg.f_sDAttackPower = CalculateThrownAttackPower();

								dmg.f_sDXAxisAtkForce = dmg.f_sDAttackPower * 50.0f;
								dmg.f_sDYAxisAtkForce = dmg.f_sDAttackPower * ItemBase.c_fItemGroundCheckRadius;
								dmg.f_sDDizzyPower = dmg.f_sDAttackPower * 3.0f;
								dmg.f_sDStunForce = dmg.f_sDAttackPower * 1.0f;
								dmg.f_sDBlockedStunForce = dmg.f_sDAttackPower * 0.01f;
								dmg.f_sDBlockedElementalDrain = dmg.f_sDAttackPower * 0.3333f;
								dmg.eA_sDAilmentType = eAilment.eAilNA;
								dmg.f_sDAilmentProbability = 0f;

								dmg.f_sDRandomizeRange = 0.03125f;


								a_CollidedObject.gameObject.GetComponent<ERCharacter.CharacterBase>().AttemptInflictInjuryToMe(transform.position, dmg, ItemBase.c_fLowerAccelThrowCap, false);

								audio.Stop();
								audio.clip = m_SFXImpact;
								audio.Play();

								m_gOPreviousHit = a_CollidedObject.gameObject;
							}
						}
					break;
					default:
						m_gOPreviousHit = a_CollidedObject.gameObject;
					break;
				}
			}
			else
			{
				m_gOPreviousHit = a_CollidedObject.gameObject;
			}
		}






		/// <summary>
		/// Gives the same outcomes as the collision handler, for contacts reported while the item's
		/// colliders are triggers.
		/// </summary>
		protected virtual void TriggerEnter2DBirthInactive(Collider2D a_CollidedObject)
		{
			string tagName = a_CollidedObject.gameObject.tag.ToString();
			if(tagName != null)
			{
				switch(tagName)
				{
					case "Platform":
						m_ItemState = eItemState.eISPlantedInactive;
						gameObject.rigidbody2D.velocity = Vector2.zero;
						transform.rotation = Quaternion.identity;
						m_ParticleSystem.Play();

						BoxCollider2D bc2dBC = gameObject.GetComponent<BoxCollider2D>();
						if(bc2dBC != null)
						{
							bc2dBC.isTrigger = true;
						}

						CircleCollider2D cc2dCC = gameObject.GetComponent<CircleCollider2D>();
						if(cc2dCC != null)
						{
							cc2dCC.isTrigger = true;
						}
						this.rigidbody2D.isKinematic = true;

						

						m_CurrentPlatform = a_CollidedObject.transform;
						m_PlatformDelta = Vector3.zero;
						m_PlatformPrevFramePos = m_CurrentPlatform.position;
						m_gOPreviousHit = a_CollidedObject.gameObject;
						m_iOwnerPlayer = ItemBase.c_iOwnerlessID;
					break;
					case "Landscape":
						m_ItemState = eItemState.eISPlantedInactive;
						gameObject.rigidbody2D.velocity = Vector2.zero;
						transform.rotation = Quaternion.identity;
						m_ParticleSystem.Play();
						
						BoxCollider2D bc2dBCLand = gameObject.GetComponent<BoxCollider2D>();
						if(bc2dBCLand != null)
						{
							bc2dBCLand.isTrigger = true;
						}
						
						CircleCollider2D cc2dCCLand = gameObject.GetComponent<CircleCollider2D>();
						if(cc2dCCLand != null)
						{
							cc2dCCLand.isTrigger = true;
						}
						this.rigidbody2D.isKinematic = true;
						

						m_CurrentPlatform = null;
						m_PlatformDelta = Vector3.zero;
						m_PlatformPrevFramePos = Vector3.zero;
						m_gOPreviousHit = a_CollidedObject.gameObject;
						m_iOwnerPlayer = ItemBase.c_iOwnerlessID;
					break;
					case "Character":
						if(m_iOwnerPlayer != ItemBase.c_iOwnerlessID)
						{
							if(a_CollidedObject.gameObject != m_gOPreviousHit)
							{
								sDamage dmg = new sDamage();
								dmg.Initialize();
								
								dmg.v3_sDLocalPosition = Vector3.zero;
								dmg.f_sDHitBoxWidth = 1.0f;
								dmg.f_sDHitBoxHeight = 1.0f;
								
								dmg.eEl_sDElementType = eElement.eElementNA;
								
								
								dmg.f_sDAttackPower = CalculateThrownAttackPower();
								
								dmg.f_sDXAxisAtkForce = dmg.f_sDAttackPower * 50.0f;
								dmg.f_sDYAxisAtkForce = dmg.f_sDAttackPower * ItemBase.c_fItemGroundCheckRadius;
								dmg.f_sDDizzyPower = dmg.f_sDAttackPower * 3.0f;
								dmg.f_sDStunForce = dmg.f_sDAttackPower * 1.0f;
								dmg.f_sDBlockedStunForce = dmg.f_sDAttackPower * 0.01f;
								dmg.f_sDBlockedElementalDrain = dmg.f_sDAttackPower * 0.3333f;
								dmg.eA_sDAilmentType = eAilment.eAilNA;
								dmg.f_sDAilmentProbability = 0f;
								
								dmg.f_sDRandomizeRange = 0.03125f;
								

								a_CollidedObject.gameObject.GetComponent<ERCharacter.CharacterBase>().AttemptInflictInjuryToMe(transform.position, dmg, ItemBase.c_fLowerAccelThrowCap, false);

								audio.Stop();
								audio.clip = m_SFXImpact;
								audio.Play();

								m_gOPreviousHit = a_CollidedObject.gameObject;
							}
						}
					break;
					default:
						m_gOPreviousHit = a_CollidedObject.gameObject;
					break;
				}
			}
			else
			{
				m_gOPreviousHit = a_CollidedObject.gameObject;
			}
		}





		/// <summary>
		/// Uses the squared velocity magnitude, capped at 1111.1111. Above 100 the result is mass
		/// times 3.75 times (speed / 20 + 0.25): a mass-1 item at speed 20 gives 3.75 times 1.25 =
		/// 4.6875, and at the cap about 7.19. At 100 or below the speed factor is at most 0.3 and
		/// is raised to 0.5, so the result is mass times 1.875.
		/// </summary>
		protected float CalculateThrownAttackPower()
		{
			// This seems to scale well to a max on the throw at around two stages, so be sure to use this elsewhere if it becomes useful.
			float accelSquared = rigidbody2D.velocity.sqrMagnitude;
			if (accelSquared > ItemBase.c_fMaxAccelThrowDamage)
			{
				Debug.Log("Item throw speed exceeded cap with an accel of " + accelSquared.ToString());
				accelSquared = ItemBase.c_fMaxAccelThrowDamage;
			}
			if (accelSquared > ItemBase.c_fLowerAccelThrowCap)
			{
				return rigidbody2D.mass * ItemBase.c_fWeightDamageMultiplier * (Mathf.Sqrt(accelSquared) / 20f + 0.25f);
			}
			else
			{
				float calculatedSpeedFactor = Mathf.Sqrt(accelSquared) * 3f / ItemBase.c_fLowerAccelThrowCap;
				if (calculatedSpeedFactor < 0.5f)
				{
					calculatedSpeedFactor = 0.5f;
				}
				return rigidbody2D.mass * ItemBase.c_fWeightDamageMultiplier * calculatedSpeedFactor;
			}
		}
		#endregion // item-collision-checks






		#region item-ProcessStates
		/// <summary>
		/// Shares the inactive timer with the birth state, so planting does not restart the
		/// countdown; then checks the item is still on ground.
		/// </summary>
		protected virtual void ProcessPlantedInactive()
		{
			if (m_iCurrentTick >= m_iInactiveBeginTick + m_iMaximumInactiveLifeSpan)
			{
				m_ItemState = eItemState.eISUnpossessedDestruct;
				m_iUnpossessedDestructBeginTick = m_iCurrentTick;
			}

			StillGroundedUpdate();
		}

		/// <summary>
		/// Needs m_TItemGroundCheck to be set. The probe is a 0.125-radius circle on the
		/// grounded-check layers.
		/// </summary>
		protected void StillGroundedUpdate()
		{
			Collider2D GroundCheck = Physics2D.OverlapCircle(m_TItemGroundCheck.position, ItemBase.c_fItemGroundCheckRadius, m_LMGroundedCheck);

			// With nothing below, undoes planting: the colliders become solid, the body dynamic
			// and the state returns to birth so the item falls. The inactive timer keeps running.
			if (GroundCheck == null)
			{
				m_CurrentPlatform = null;
				m_PlatformDelta = Vector3.zero;
				m_PlatformPrevFramePos = Vector3.zero;
				m_ItemState = eItemState.eISBirthInactive;
				m_ParticleSystem.Play();
				BoxCollider2D bc2dBC = gameObject.GetComponent<BoxCollider2D>();
				if(bc2dBC != null)
				{
					bc2dBC.isTrigger = false;
				}

				CircleCollider2D cc2dCC = gameObject.GetComponent<CircleCollider2D>();
				if(cc2dCC != null)
				{
					cc2dCC.isTrigger = false;
				}

				rigidbody2D.isKinematic = false;
			}
			else
			{
				// Re-anchoring when the ground object changes keeps LateUpdate from applying the
				// distance between the old and new platforms as a one-frame jump.
				if(m_CurrentPlatform != GroundCheck.transform)
				{
					m_CurrentPlatform = GroundCheck.transform;
					m_PlatformPrevFramePos = m_CurrentPlatform.position;
				}
			}
		}

		protected virtual void ProcessHeldInactive()
		{
			
		}
		
		protected virtual void ProcessSelfActive()
		{
			
		}

		protected virtual void ProcessEquipped()
		{
			
		}
		
		protected virtual void ProcessAirbornActive()
		{
			
		}
		
		protected virtual void ProcessPlantedActive()
		{
			
		}

		/// <summary>
		/// A tick count of zero or less destroys the item on its first frame in this state;
		/// otherwise it waits until the begin tick plus the count.
		/// </summary>
		protected virtual void ProcessPossessedDestruct()
		{
			if (m_iPossessedDestructTickCount <= 0)
			{
				DestroyMe();
			}
			else
			{
				if (m_iCurrentTick >= m_iPossessedSelfDestructBeginTick + m_iPossessedDestructTickCount)
				{
					DestroyMe();
				}
			}
		}

		/// <summary>
		/// Entered when the inactive lifespan runs out. The same zero-or-less rule as the possessed
		/// case decides whether removal is immediate.
		/// </summary>
		protected virtual void ProcessUnpossessedDestruct()
		{
			if (m_iUnpossessedDestructTickCount <= 0)
			{
				DestroyMe();
			}
			else
			{
				if (m_iCurrentTick >= m_iUnpossessedDestructBeginTick + m_iUnpossessedDestructTickCount)
				{
					DestroyMe();
				}
			}
		}
		#endregion // item-ProcessStates
		#endregion // protected-methods





		#region public-methods
		/// <summary>
		/// Only a planted, inactive item reports ready; held, airborne and destructing items do
		/// not.
		/// </summary>
		public virtual bool IsReadyToPickUp()
		{
			if (m_ItemState == eItemState.eISPlantedInactive)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Does not check the state itself. Attaches the item at the origin of a_Parent and clears
		/// the platform so LateUpdate stops moving it. Stops and clears the particles and draws the
		/// sprite on the Character layer at order -1. Always returns true.
		/// </summary>
		public virtual bool PickUpItem(Transform a_Parent, int a_ItemOwnerID)
		{
			m_ItemState = eItemState.eISHeldInactive;
			m_iOwnerPlayer = a_ItemOwnerID;
			m_CurrentPlatform = null;

			m_ParticleSystem.Stop();
			m_ParticleSystem.Clear();

			transform.parent = a_Parent;
			transform.localPosition = Vector3.zero;
			transform.localRotation = Quaternion.identity;
			transform.localScale = Vector3.one;

			gameObject.GetComponent<SpriteRenderer>().sortingLayerName = "Character";
			gameObject.GetComponent<SpriteRenderer>().sortingOrder = -1;
			
			return true;
		}


		/// <summary>
		/// Restarts the inactive lifespan from the current frame and puts the sprite back on the
		/// Item layer at its configured order. The colliders and body are left as they are.
		/// </summary>
		public virtual void DropItem()
		{
			m_ItemState = eItemState.eISBirthInactive;
			m_ParticleSystem.Play();
			m_iInactiveBeginTick = m_iCurrentTick;

			transform.parent = null;
			transform.localScale = Vector3.one;

			gameObject.GetComponent<SpriteRenderer>().sortingLayerName = "Item";
			gameObject.GetComponent<SpriteRenderer>().sortingOrder = m_iItemRenderSortingOrder;
		}


		public virtual bool IsUsableWhileHeld()
		{
			return false;
		}

		public virtual void UseWhileHeld()
		{
			
		}


		/// <summary>
		/// Detaches from the holder and enters the airborne active state, whose base handler does
		/// nothing. The owner id set on pickup is kept.
		/// </summary>
		public virtual void BeginToBeHurled()
		{
			m_ItemState = eItemState.eISAirbornActive;

			transform.parent = null;
			transform.localScale = Vector3.one;

			gameObject.GetComponent<SpriteRenderer>().sortingLayerName = "Item";
			gameObject.GetComponent<SpriteRenderer>().sortingOrder = m_iItemRenderSortingOrder;
		}
		#endregion // public-methods
	}
}
