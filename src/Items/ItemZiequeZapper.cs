/*
 * Runs a throwable item that, once it lands on ground or a platform, sinks into it, pushes two
 * child towers outward along the surface and raises them. The towers then take turns charging and
 * firing an upward spark. ProcessPlantedActive steps through the digging phases by comparing
 * m_iCurrentTick with the planted frame, then sets one tower charging. Each tower's Update charges
 * for a fixed number of frames and fires a spark parented to it. When the spark dies it tells its
 * tower, which passes the charge to the other tower. Breakdown runs from the zapper to both
 * towers, and a tower that finishes its breakdown destroys the zapper. Pickup, drop and hurl set
 * the item state that the contact handlers switch on, and airborne contacts either plant the item
 * or damage characters.
 */
using ERCharacter;
using UnityEngine;
using Items.ZiequeZapper;

namespace Items
{
    /// <summary>
    /// Uses ItemBase's state enum, tick counters, ground-check fields, impact clip and
    /// platform-tracking fields. Apart from setting m_iCurrentTick in Start, this class only reads
    /// that counter.
    /// </summary>
    public class ItemZiequeZapper : ItemBase
    {
        // Handle Ziequeki-Niisagi tower creating logics
        public GameObject m_gOLeftTower;
        public GameObject m_gORightTower;

        //Local Variables
        private const int c_iNumFramesDigging = 23;
        private const int c_iNumFramesSideDiggingWait = 16;
        /// <summary>
        /// Counted from m_iPlantedFrame. Once the towers have risen, the item breaks down when
        /// m_iCurrentTick reaches planting plus 1200.
        /// </summary>
        private const int c_iPlantedLifeSpan = 1200;
        /// <summary>
        /// Final stretch of planted life in which a dying spark no longer starts the other tower
        /// charging; PlantedTowerDeathCheck tests it.
        /// </summary>
        private const int c_iPlantedReceivedLastSparkFrames = 120;
        /// <summary>
        /// The body sinks this far along its own down. The towers rise 0.7 of it, which is 0.7
        /// units.
        /// </summary>
        private const float c_fDigDepth = 1.0f;
        /// <summary>
        /// Serves as both the step size of the tower walk and the spacing of its ground probes.
        /// </summary>
        private const float c_fTowerPositioningIncrement = 0.25f;
        private const float c_fUpwardDigMultiplier = 0.7f;
        private const int c_iDestructionLengthFrames = 20;

        // Invidual State related local variables
        private bool m_bPlantedDiggingDownComplete = false;
        private bool m_bPlantedDiggingUpComplete = false;
        private bool m_bDiggingSidewaysComplete = false;
        /// <summary>
        /// Set only when the item plants on a Platform-tagged object. It enables the checks that
        /// break the item when the platform is gone or no longer under it.
        /// </summary>
        private bool m_bPlatformReading = false;


        /// <summary>
        /// Start points of the position lerps: the body's sinking and each tower's rise.
        /// </summary>
        private Vector3 m_v3PlantedPos = Vector3.zero;
        private Vector3 m_v3LeftTowerDigStartPos = Vector3.zero;
        private Vector3 m_v3RightTowerDigStartPos = Vector3.zero;

        public AudioClip m_SFXDigging;
        /// <summary>
        /// Taken from Time.frameCount at planting and compared with m_iCurrentTick in every phase
        /// test.
        /// </summary>
        private int m_iPlantedFrame = 0;
        /// <summary>
        /// Starts true and is not reassigned in this class, so the right tower is the one that
        /// charges first.
        /// </summary>
        private bool m_bRightBased = true;

        /// <summary>
        /// Puts the item in BirthInactive with no owner. Every tick counter starts at the current
        /// frame count, so the inactive lifespan runs from spawn.
        /// </summary>
        void Start ()
        {
            m_Animator = GetComponent<Animator>();
            m_ParticleSystem = GetComponent<ParticleSystem>();
            // Base Item class related Initialization
            m_iBirthTick = Time.frameCount;
            m_iInactiveBeginTick = m_iBirthTick;
            m_iCurrentTick = m_iBirthTick;
            m_iOwnerPlayer = c_iOwnerlessID;

            m_bPlantedDiggingDownComplete = false;
            m_bDiggingSidewaysComplete = false;
            m_bPlatformReading = false;

            // Both destruction counters get the same 20-tick length. Their begin ticks stay zero
            // until a destruction starts.
            m_iPossessedDestructTickCount = c_iDestructionLengthFrames;
            m_iPossessedSelfDestructBeginTick = 0;
            m_iUnpossessedDestructTickCount = c_iDestructionLengthFrames;
            m_iUnpossessedDestructBeginTick = 0;

            // Individually added property Initialization
            m_ItemState = eItemState.eISBirthInactive;

            // Draws the particles in the Item layer at the base class's particle order.
            m_ParticleSystem.renderer.sortingLayerName = "Item";
            m_ParticleSystem.renderer.sortingOrder = c_iParticleRenderSortingOrder;
            m_ParticleSystem.Play();
        }

        /// <summary>
        /// Returns true once at most 120 ticks of planted life remain, which stops the towers
        /// handing over the charge near the end. Example: planted at 500, it is true from tick
        /// 1580, because 1580 + 120 = 500 + 1200. It is false in every state other than
        /// PlantedActive.
        /// </summary>
        public bool PlantedTowerDeathCheck()
        {
            if (m_ItemState == eItemState.eISPlantedActive)
            {
                if (m_iCurrentTick + c_iPlantedReceivedLastSparkFrames >= m_iPlantedFrame + c_iPlantedLifeSpan)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            return false;
        }

        #region Local Support Methods

        /// <summary>
        /// Starts the unpossessed destruction: it switches state, triggers the body's Break
        /// animation, clears its particles and tells both towers to break down. The zapper itself
        /// is destroyed only when a tower reports back through ReceiveChildTowerBreakdown.
        /// </summary>
        private void BreakingDownBeginning()
        {
            m_iUnpossessedDestructBeginTick = m_iCurrentTick;
            m_ItemState = eItemState.eISUnpossessedDestruct;
            m_Animator.SetTrigger("Break");
            m_ParticleSystem.Stop();
            m_ParticleSystem.Clear();
            m_gOLeftTower.GetComponent<ItemZiequeZapper_Tower>().BeginBreakingDown();
            m_gORightTower.GetComponent<ItemZiequeZapper_Tower>().BeginBreakingDown();
        }

        /// <summary>
        /// Called by a tower when its breakdown time is over. Destroying the zapper also destroys
        /// its child towers and any sparks parented to them, as Unity destroys children with their
        /// parent.
        /// </summary>
        public void ReceiveChildTowerBreakdown()
        {
            Destroy(gameObject);
        }

        #endregion

        #region Update

        /// <summary>
        /// Breaks the unclaimed item down once m_iMaximumInactiveLifeSpan ticks have passed since
        /// m_iInactiveBeginTick, which Start and DropItem set.
        /// </summary>
        protected override void ProcessBirthInactive()
        {
            if (m_iCurrentTick >= m_iInactiveBeginTick + m_iMaximumInactiveLifeSpan)
            {
                BreakingDownBeginning();
            }
        }

        /// <summary>
        /// Uses the same inactive timeout as BirthInactive, and still runs the grounded update on
        /// every tick.
        /// </summary>
        protected override void ProcessPlantedInactive()
        {
            if (m_iCurrentTick >= m_iInactiveBeginTick + m_iMaximumInactiveLifeSpan)
            {
                BreakingDownBeginning();
            }
            StillGroundedUpdate();
        }


        /// <summary>
        /// Does nothing per tick while airborne; landing is handled by the collision and trigger
        /// callbacks.
        /// </summary>
        protected override void ProcessAirbornActive()
        {
        }

        /// <summary>
        /// Advances the planted sequence by one tick. Example with planting at frame 1000: ticks up
        /// to 1023 sink the body, 1024 places the towers and hides the body, and 1040 enables the
        /// towers. From 1041 to 1062 they rise, at 1063 charging begins, and from 2200 the item
        /// breaks down.
        /// </summary>
        protected override void ProcessPlantedActive() 
        {
            // On a platform, once the body has sunk, the item breaks down if the ground probe
            // above m_TItemGroundCheck finds nothing. It breaks down at once if m_CurrentPlatform
            // has been cleared. The rest of the method still runs in that tick.
            if (m_bPlatformReading == true)
            {
                if (m_CurrentPlatform != null)
                {
                    if (m_bPlantedDiggingDownComplete == true)
                    {
                        Collider2D nowColliders = Physics2D.OverlapCircle(m_TItemGroundCheck.position + transform.up * 0.53125f, c_fItemGroundCheckRadius, m_LMGroundedCheck);
                        if (nowColliders == null)
                        {
                            BreakingDownBeginning();
                        }
                    }
                }
                else
                {
                    BreakingDownBeginning();
                }
            }
           
            // The phases are tested from the latest back, so exactly one phase branch runs per
            // tick.
            if(m_bPlantedDiggingUpComplete)
            {
                if(m_iCurrentTick >= m_iPlantedFrame + c_iPlantedLifeSpan)
                {
                    BreakingDownBeginning();
                }
            }
            else if (m_bDiggingSidewaysComplete == true )
            {
                // The rise ends 23 + 16 + 23 = 62 ticks after planting, and this branch runs on
                // the tick after that.
                if(m_iCurrentTick > m_iPlantedFrame + c_iNumFramesDigging + c_iNumFramesSideDiggingWait + c_iNumFramesDigging)
                {
                    // Initialize clears each tower's charging and breakdown flags and records its
                    // side. ReceiveSparkDeathNotice later uses that side to pick the other tower.
                    m_gORightTower.GetComponent<ItemZiequeZapper_Tower>().Initialize(true);
                    m_gOLeftTower.GetComponent<ItemZiequeZapper_Tower>().Initialize(false);
                    if(m_bRightBased == true)
                    {
                        m_gORightTower.GetComponent<ItemZiequeZapper_Tower>().BeginCharging();
                    }
                    else
                    {
                        m_gOLeftTower.GetComponent<ItemZiequeZapper_Tower>().BeginCharging();
                    }
                    m_bPlantedDiggingUpComplete = true;
                }
                else
                {
                    // The fraction runs from 2/23 on the first rising tick to 1 at 62 ticks.
                    // Example: 50 ticks after planting gives 11/23, about 0.33 units above the dig
                    // start. Both towers share the fraction, so they rise together.
                    m_gOLeftTower.transform.position = Vector3.Lerp(m_v3LeftTowerDigStartPos,
                        m_v3LeftTowerDigStartPos + transform.up * c_fDigDepth * c_fUpwardDigMultiplier,
                        (float)(m_iCurrentTick - m_iPlantedFrame - c_iNumFramesDigging - c_iNumFramesSideDiggingWait) / c_iNumFramesDigging);

                    m_gORightTower.transform.position = Vector3.Lerp(m_v3RightTowerDigStartPos, 
                        m_v3RightTowerDigStartPos + transform.up * c_fDigDepth * c_fUpwardDigMultiplier, 
                        (float)(m_iCurrentTick - m_iPlantedFrame - c_iNumFramesDigging - c_iNumFramesSideDiggingWait) / c_iNumFramesDigging);
                }
            }
            else if (m_bPlantedDiggingDownComplete == true)
            {
                // Waits 16 more ticks after the body has sunk. The towers' colliders and sprites
                // are enabled here. The flag set here sends later ticks to the rising branch, so
                // this branch runs once.
                if (m_iCurrentTick > m_iPlantedFrame + c_iNumFramesDigging + c_iNumFramesSideDiggingWait)
                {
                    m_gOLeftTower.GetComponent<BoxCollider2D>().enabled = true;
                    m_gOLeftTower.GetComponent<SpriteRenderer>().enabled = true;
                    m_gORightTower.GetComponent<BoxCollider2D>().enabled = true;
                    m_gORightTower.GetComponent<SpriteRenderer>().enabled = true;
                    m_gOLeftTower.GetComponent<ItemZiequeZapper_Tower>().PlayDiggingOutSFX();
                    m_gORightTower.GetComponent<ItemZiequeZapper_Tower>().PlayDiggingOutSFX();
                    m_bDiggingSidewaysComplete = true;
                }
            }
            else
            {
                // Sinks the body for the first 23 ticks. On the tick after that it decides between
                // falling back to airborne and setting up the towers.
                if (m_iCurrentTick > m_iPlantedFrame + c_iNumFramesDigging)
                {
                    // If there is no ground under the sunken body, the item is released to fall
                    // again.
                    Collider2D nowColliders = Physics2D.OverlapCircle(m_TItemGroundCheck.position + transform.up * 0.53125f, c_fItemGroundCheckRadius, m_LMGroundedCheck);
                    if (nowColliders == null)
                    {
                        // Transition to Airborn
                        GetComponent<SpriteRenderer>().sortingOrder = m_iItemRenderSortingOrder;
                        GetComponent<SpriteRenderer>().sortingLayerName = "Item";
                        gameObject.GetComponent<BoxCollider2D>().enabled = true;
                        rigidbody2D.isKinematic = false;
                        // Rotate
                        gameObject.transform.rotation = Quaternion.identity;
                        
                        // Clears every planting field, so a later landing starts the sequence from
                        // the beginning.
                        m_bPlatformReading = false;
                        m_CurrentPlatform = null;
                        m_v3PlantedPos = Vector3.zero;
                        m_iPlantedFrame = 0;
                        m_bPlantedDiggingDownComplete = false;
                        m_bDiggingSidewaysComplete = false;
                        m_bPlantedDiggingUpComplete = false;

                        m_ItemState = eItemState.eISAirbornActive;
                    }
                    else
                    {
                        // Walks the left tower outward in 0.25-unit steps along the item's left.
                        // It keeps stepping while the two points 0.25 and 0.5 beyond it are inside
                        // ground and the same two points one unit up are both free. Example: with
                        // ground ending 0.8 units to the left and nothing above, it moves to -0.25
                        // and then -0.5. It stops there because the probe at -1.0 is outside
                        // ground.
                        bool loopBreaker = true;
                        while ( loopBreaker )
                        {
                            Collider2D groundLeftCheck = Physics2D.OverlapPoint(m_gOLeftTower.transform.position - transform.right * c_fTowerPositioningIncrement, m_LMGroundedCheck);
                            Collider2D groundLeftLowerCheck = Physics2D.OverlapPoint(m_gOLeftTower.transform.position - transform.right * c_fTowerPositioningIncrement * 2, m_LMGroundedCheck);

                            if(groundLeftCheck != null &&  groundLeftLowerCheck != null)
                            {
                                groundLeftCheck = Physics2D.OverlapPoint(m_gOLeftTower.transform.position - transform.right * c_fTowerPositioningIncrement + transform.up, m_LMGroundedCheck);
                                groundLeftLowerCheck = Physics2D.OverlapPoint(m_gOLeftTower.transform.position - transform.right * c_fTowerPositioningIncrement * 2 + transform.up, m_LMGroundedCheck);

                                if (groundLeftCheck == null && groundLeftLowerCheck == null)
                                {
                                    m_gOLeftTower.transform.position = m_gOLeftTower.transform.position - transform.right * c_fTowerPositioningIncrement;
                                }
                                else
                                {
                                    loopBreaker = false;
                                }
                            }
                            else
                            {
                                loopBreaker = false;
                            }
                        }
                        // Recorded after the walk, so the rise starts from the tower's final spot.
                        m_v3LeftTowerDigStartPos = m_gOLeftTower.transform.position;

                        // Runs the same walk mirrored to the item's right.
                        loopBreaker = true;
                        while (loopBreaker)
                        {
                            Collider2D groundRightCheck = Physics2D.OverlapPoint(m_gORightTower.transform.position + transform.right * c_fTowerPositioningIncrement, m_LMGroundedCheck);
                            Collider2D groundRightLowerCheck = Physics2D.OverlapPoint(m_gORightTower.transform.position + transform.right * c_fTowerPositioningIncrement * 2, m_LMGroundedCheck);

                            if (groundRightCheck != null && groundRightLowerCheck != null)
                            {
                                groundRightCheck = Physics2D.OverlapPoint(m_gORightTower.transform.position + transform.right * c_fTowerPositioningIncrement + transform.up, m_LMGroundedCheck);
                                groundRightLowerCheck = Physics2D.OverlapPoint(m_gORightTower.transform.position + transform.right * c_fTowerPositioningIncrement * 2 + transform.up, m_LMGroundedCheck);

                                if (groundRightCheck == null && groundRightLowerCheck == null )
                                {
                                    m_gORightTower.transform.position = m_gORightTower.transform.position + transform.right * c_fTowerPositioningIncrement;
                                }
                                else
                                {
                                    loopBreaker = false;
                                }
                            }
                            else
                            {
                                loopBreaker = false;
                            }
                        }
                        m_v3RightTowerDigStartPos = m_gORightTower.transform.position;

                        // Once the towers take over, the body is hidden and loses its collider.
                        // The towers go into the Landscape layer at order -1, so higher-ordered
                        // sprites in that layer draw over them.
                        gameObject.GetComponent<BoxCollider2D>().enabled = false;
                        GetComponent<SpriteRenderer>().enabled = false;
                        m_gOLeftTower.GetComponent<SpriteRenderer>().sortingOrder = -1;
                        m_gOLeftTower.GetComponent<SpriteRenderer>().sortingLayerName = "Landscape";
                        m_gORightTower.GetComponent<SpriteRenderer>().sortingOrder = -1;
                        m_gORightTower.GetComponent<SpriteRenderer>().sortingLayerName = "Landscape";

                        // Setting this flag moves the next ticks to the 16-tick wait before the
                        // towers appear.
                        m_bPlantedDiggingDownComplete = true;

                        m_Animator.SetTrigger("Planted");
                        m_gOLeftTower.GetComponent<Animator>().SetTrigger("Planted");
                        m_gORightTower.GetComponent<Animator>().SetTrigger("Planted");
                    }
                }
                else
                {
                    // The fraction goes from 0 to 1 over 23 ticks. Example: 10 ticks after
                    // planting puts the body 10/23 of a unit, about 0.43, below the planted spot
                    // along its own down.
                    transform.position = Vector3.Lerp(m_v3PlantedPos, m_v3PlantedPos - transform.up * c_fDigDepth, 
                        (float)(m_iCurrentTick - m_iPlantedFrame) / c_iNumFramesDigging);
                }
            }

            StillGroundedUpdate();
        }

        #endregion

        #region Item States Transitions
        /// <summary>
        /// Attaches the item to a_Parent at its local origin and draws it at order -1 in the
        /// Character layer. It records the owner, whom the airborne damage check later skips.
        /// Returns true on every call.
        /// </summary>
        public override bool PickUpItem(Transform a_Parent, int a_ItemOwnerID)
        {
            //Set to HeldInactive
            m_ItemState = eItemState.eISHeldInactive;

            // Update owner data
            m_iOwnerPlayer = a_ItemOwnerID;
            m_CurrentPlatform = null;

            // Particle Effects
            m_ParticleSystem.Stop();
            m_ParticleSystem.Clear();

            // Animations
            m_Animator.SetBool("Active", true);

            // Local Managements
            transform.parent = a_Parent;
            transform.localRotation = Quaternion.identity;
            transform.localPosition = Vector3.zero;
            GetComponent<SpriteRenderer>().sortingLayerName = "Character";
            GetComponent<SpriteRenderer>().sortingOrder = -1;

            return (true);
        }

        
        /// <summary>
        /// Returns the item to BirthInactive and restarts its inactive lifespan from the current
        /// tick. After detaching from the holder it re-enables solid collision and dynamic physics.
        /// </summary>
        public override void DropItem()
        {
            //Set to BirthInactive
            m_ItemState = eItemState.eISBirthInactive;
            m_iInactiveBeginTick = m_iCurrentTick;

            // Particle Effects
            m_ParticleSystem.Play();

            // Animations
            m_Animator.SetBool("Active", false);
            
            // Local Managements
            transform.parent = null;
            // Resetting the scale after detaching drops any scale inherited while the item was
            // held.
            transform.localScale = Vector3.one;
            gameObject.GetComponent<BoxCollider2D>().enabled = true;
            gameObject.GetComponent<BoxCollider2D>().isTrigger = false;
            rigidbody2D.isKinematic = false;
            GetComponent<SpriteRenderer>().sortingLayerName = "Item";
            GetComponent<SpriteRenderer>().sortingOrder = m_iItemRenderSortingOrder;
        }
        
        /// <summary>
        /// Enters AirbornActive, the state in which the contact handlers below plant the item or
        /// damage characters. No velocity is applied here.
        /// </summary>
        public override void BeginToBeHurled()
        {
            //Set to AirbornActive
            m_ItemState = eItemState.eISAirbornActive;

            // Local Managements
            transform.parent = null;

            gameObject.GetComponent<BoxCollider2D>().enabled = true;
            gameObject.GetComponent<BoxCollider2D>().isTrigger = false;
            rigidbody2D.isKinematic = false;
            GetComponent<SpriteRenderer>().sortingLayerName = "Item";
            GetComponent<SpriteRenderer>().sortingOrder = m_iItemRenderSortingOrder;
        }

        #endregion

        #region Collision Detection

        /// <summary>
        /// Dispatches solid contacts by item state. In AirbornActive, a Landscape or Platform
        /// contact plants the item, and a Character contact deals thrown damage.
        /// </summary>
        public void OnCollisionEnter2D(Collision2D a_CollidedObject)
        {
            switch (m_ItemState)
            {
                case eItemState.eISBirthInactive:
                    CollisionEnter2DBirthInactive(a_CollidedObject);
                    break;
                case eItemState.eISHeldInactive:
                    break;
                case eItemState.eISEquipped:
                    Debug.Log("Zieque's Zapper is equipped.  This is not right and should be fixed!");
                    break;
                case eItemState.eISAirbornActive:
                    switch (a_CollidedObject.gameObject.tag.ToString())
                    {
                        case "Landscape":
                            TransitionFromActiveAirbornToPlanted(a_CollidedObject.transform);
                            break;
                        case "Platform":
                            TransitionFromActiveAirbornToPlanted(a_CollidedObject.transform);
                            // Set after the transition, which does not touch these fields.
                            // Planting on a platform differs from planting on landscape only in
                            // this tracking, which starts from a zero delta at the platform's
                            // current position.
                            m_CurrentPlatform = a_CollidedObject.transform;
                            m_PlatformDelta = Vector3.zero;
                            m_PlatformPrevFramePos = m_CurrentPlatform.position;
                            m_bPlatformReading = true;
                            break;
                        case "Character":
                            // Skips the owner's own character and the last object hit, so one
                            // throw damages a given character once unless the item touches
                            // something else in between.
                            if (m_iOwnerPlayer != a_CollidedObject.gameObject.GetComponent<CharacterBase>().getInputID()
                                && a_CollidedObject.gameObject != m_gOPreviousHit)
                            {
                                ProjectileBase.sDamage l_TDamageData = new ProjectileBase.sDamage();

                                l_TDamageData.Initialize();
                                l_TDamageData.v3_sDLocalPosition = Vector3.zero;
                                l_TDamageData.f_sDHitBoxWidth = 1.0f;
                                l_TDamageData.f_sDHitBoxHeight = 1.0f;
                                l_TDamageData.eEl_sDElementType = ProjectileBase.eElement.eElementNA;
                                // Every force scales off the thrown attack power. For a power of
                                // 2, the X force is 100, dizzy 6, stun 2, blocked stun 0.02 and
                                // blocked drain about 0.67.
                                l_TDamageData.f_sDAttackPower = CalculateThrownAttackPower();
                                l_TDamageData.f_sDXAxisAtkForce = l_TDamageData.f_sDAttackPower * 50.0f;
                                l_TDamageData.f_sDYAxisAtkForce = l_TDamageData.f_sDAttackPower * c_fItemGroundCheckRadius;
                                l_TDamageData.f_sDDizzyPower = l_TDamageData.f_sDAttackPower * 3.0f;
                                l_TDamageData.f_sDStunForce = l_TDamageData.f_sDAttackPower * 1.0f;
                                l_TDamageData.f_sDBlockedStunForce = l_TDamageData.f_sDAttackPower * 0.01f;
                                l_TDamageData.f_sDBlockedElementalDrain = l_TDamageData.f_sDAttackPower * 0.3333f;
                                l_TDamageData.eA_sDAilmentType = ProjectileBase.eAilment.eAilNA;
                                l_TDamageData.f_sDAilmentProbability = 0.0f;
                                l_TDamageData.f_sDRandomizeRange = 0.03125f;

                                a_CollidedObject.gameObject.GetComponent<CharacterBase>().AttemptInflictInjuryToMe(transform.position, l_TDamageData, 100.0f, false);

                                audio.Stop();
                                audio.clip = m_SFXImpact;
                                audio.Play();
                                m_gOPreviousHit = a_CollidedObject.gameObject;
                            }
                            break;
                        default:
                            // Any other tag becomes the previous hit, which lets the same
                            // character be hit again afterwards.
                            m_gOPreviousHit = a_CollidedObject.gameObject;
                            break;

                    }
                    break;
                case eItemState.eISPlantedActive:
                    break;
                case eItemState.eISUnpossessedDestruct:
                    break;
                default:
                    Debug.Log("Unexpected Item state.  Look into this!");
                    break;
            }
        }


        /// <summary>
        /// Mirrors OnCollisionEnter2D for trigger contacts and adds a PlantedInactive case. Tags
        /// other than the three listed are ignored here and do not change m_gOPreviousHit.
        /// </summary>
        public void OnTriggerEnter2D(Collider2D a_CollidedObject)
        {
            switch (m_ItemState)
            {
                case eItemState.eISBirthInactive:
                    TriggerEnter2DBirthInactive(a_CollidedObject);
                    break;
                case eItemState.eISPlantedInactive:
                    break;
                case eItemState.eISHeldInactive:
                    break;
                case eItemState.eISEquipped:
                    Debug.Log("Zieque's Zapper is equipped.  This is not right and should be fixed!");
                    break;
                case eItemState.eISAirbornActive:
                    switch (a_CollidedObject.gameObject.tag.ToString())
                    {
                        case "Landscape":
                            TransitionFromActiveAirbornToPlanted(a_CollidedObject.transform);
                            break;
                        case "Platform":
                            TransitionFromActiveAirbornToPlanted(a_CollidedObject.transform);
                            m_CurrentPlatform = a_CollidedObject.transform;
                            m_PlatformDelta = Vector3.zero;
                            m_PlatformPrevFramePos = m_CurrentPlatform.position;
                            m_bPlatformReading = true;
                            break;
                        case "Character":
                            if (m_iOwnerPlayer != a_CollidedObject.gameObject.GetComponent<CharacterBase>().getInputID()
                                && a_CollidedObject.gameObject !=  m_gOPreviousHit)
                            {
                                ProjectileBase.sDamage l_TDamageData = new ProjectileBase.sDamage();

                                l_TDamageData.Initialize();
                                l_TDamageData.v3_sDLocalPosition = Vector3.zero;
                                l_TDamageData.f_sDHitBoxWidth = 1.0f;
                                l_TDamageData.f_sDHitBoxHeight = 1.0f;
                                l_TDamageData.eEl_sDElementType = ProjectileBase.eElement.eElementNA;
                                l_TDamageData.f_sDAttackPower = CalculateThrownAttackPower();
                                l_TDamageData.f_sDXAxisAtkForce = l_TDamageData.f_sDAttackPower * 50.0f;
                                l_TDamageData.f_sDYAxisAtkForce = l_TDamageData.f_sDAttackPower * c_fItemGroundCheckRadius;
                                l_TDamageData.f_sDDizzyPower = l_TDamageData.f_sDAttackPower * 3.0f;
                                l_TDamageData.f_sDStunForce = l_TDamageData.f_sDAttackPower * 1.0f;
                                l_TDamageData.f_sDBlockedStunForce = l_TDamageData.f_sDAttackPower * 0.01f;
                                l_TDamageData.f_sDBlockedElementalDrain = l_TDamageData.f_sDAttackPower * 0.3333f;
                                l_TDamageData.eA_sDAilmentType = ProjectileBase.eAilment.eAilNA;
                                l_TDamageData.f_sDAilmentProbability = 0.0f;
                                l_TDamageData.f_sDRandomizeRange = 0.03125f;

                                audio.Stop();
                                audio.clip = m_SFXImpact;
                                audio.Play();
                                a_CollidedObject.gameObject.GetComponent<CharacterBase>().AttemptInflictInjuryToMe(transform.position, l_TDamageData, 100.0f, false);
                                m_gOPreviousHit = a_CollidedObject.gameObject;
                            }
                            break;
                    }
                    break;
                case eItemState.eISPlantedActive:
                    break;
                case eItemState.eISUnpossessedDestruct:
                    break;
                default:
                    Debug.Log("Unexpected Item state.  Look into this!");
                    break;
            }
        }
        #endregion

        /// <summary>
        /// Aligns the item to the surface it touched and puts it on that surface. It then makes the
        /// item a kinematic, collider-less Landscape sprite and starts the planted sequence from
        /// the current frame.
        /// </summary>
        private void TransitionFromActiveAirbornToPlanted(Transform a_TObject)
        {
            transform.rotation = Quaternion.identity;
            // First guess: the angle between the two objects' position vectors as seen from the
            // world origin. The sign of their cross product's z turns it into a 0 to 360 rotation.
            float l_fFacingAngle = Vector2.Angle(transform.position, a_TObject.position);
            Vector3 perp = Vector3.Cross(transform.position, a_TObject.position);

            if (perp.z > 0)
            {
                l_fFacingAngle = 360 - l_fFacingAngle;
            }
            transform.Rotate(Vector3.forward * l_fFacingAngle);

           // The ray goes one unit straight down in world space. Without a hit, the first guess
           // and the current position stay.
           RaycastHit2D hit = Physics2D.Raycast(transform.position, Vector3.down, 1.0f, m_LMGroundedCheck);

            if (hit.collider != null)
            {
                // 57.29578 converts radians to degrees. Subtracting or adding 180 gives the
                // rotation whose up matches the hit normal. Example: a flat normal (0, 1) gives
                // 180, so rotation 0; a normal (-0.707, 0.707) gives -135, so rotation 45, whose
                // up is that normal.
                float l_fAngle = 57.29578f * Mathf.Atan2(hit.normal.x, -hit.normal.y);
                if (l_fAngle >= 180)
                {
                    transform.rotation = Quaternion.Euler(0, 0, l_fAngle - 180);
                }
                else
                {
                    transform.rotation = Quaternion.Euler(0, 0, l_fAngle + 180);
                }
                // Places the item half a unit out from the hit point along its new up, so the dig
                // starts from a spot relative to the surface.
                transform.position = new Vector3(hit.point.x, hit.point.y, 0) + transform.up * 0.5f;
            }

            audio.Stop();
            audio.clip = m_SFXDigging;
            audio.Play();

            GetComponent<SpriteRenderer>().sortingOrder = -1;
            GetComponent<SpriteRenderer>().sortingLayerName = "Landscape";
            gameObject.GetComponent<BoxCollider2D>().enabled = false;
            rigidbody2D.isKinematic = true;
            m_v3PlantedPos = transform.position;
            // The phase timer starts from the frame count, not from m_iCurrentTick.
            m_iPlantedFrame = Time.frameCount;

            // Clearing all three flags makes ProcessPlantedActive begin with the sinking branch.
            m_bPlantedDiggingDownComplete = false;
            m_bDiggingSidewaysComplete = false;
            m_bPlantedDiggingUpComplete = false;

            m_ItemState = eItemState.eISPlantedActive;

            // Marks the surface as the last object hit, so a character touched next counts as a
            // fresh hit.
            m_gOPreviousHit = a_TObject.gameObject;
        }
    }
}

namespace Items.ZiequeZapper
{
    /// <summary>
    /// One of the zapper's two towers, a child of the zapper. Once risen it charges, fires a spark
    /// upward and waits for it; when the spark dies the charge passes to the other tower.
    /// </summary>
    public class ItemZiequeZapper_Tower : MonoBehaviour
    {
        //Local Variables
        private const int c_iNumFramesCharging = 30;
        // Shorter than the zapper's own destruction, so the tower's report ends it.
        private const int c_iNumFramesBreakingDown = 16;
        /// <summary>
        /// Gap left between the top of the tower box and the spark's spawn point.
        /// </summary>
        private const float c_fSparkClearance = 0.25f;

        /// <summary>
        /// Prefab instantiated for each shot in FireSpark. It needs ItemZiequeZapper_Spark so that
        /// its death continues the charge hand-off.
        /// </summary>
        public GameObject m_gOSpark;
        public AudioClip m_SFXDiggingOut;

        // Tower state
        private bool m_bRightTower = false;
        private bool m_bCharging = false;
        private bool m_bBreakingDown = false;
        private int m_iChargingBeginFrame = 0;
        private int m_iBreakingDownBeginFrame = 0;

        /// <summary>
        /// Called on both towers before either charges. It clears any earlier charge or breakdown.
        /// </summary>
        public void Initialize(bool a_bRightTower)
        {
            m_bRightTower = a_bRightTower;
            m_bCharging = false;
            m_bBreakingDown = false;
        }

        /// <summary>
        /// Breakdown takes priority over charging. Once 16 frames have passed since
        /// BeginBreakingDown, this tower reports to the zapper.
        /// </summary>
        void Update()
        {
            if (m_bBreakingDown == true)
            {
                if (Time.frameCount >= m_iBreakingDownBeginFrame + c_iNumFramesBreakingDown)
                {
                    transform.parent.GetComponent<ItemZiequeZapper>().ReceiveChildTowerBreakdown();
                }
            }
            else if (m_bCharging == true)
            {
                // Fires once 30 frames have passed since BeginCharging. The flag is cleared first,
                // so each charge yields one spark.
                if (Time.frameCount >= m_iChargingBeginFrame + c_iNumFramesCharging)
                {
                    m_bCharging = false;
                    FireSpark();
                }
            }
        }

        /// <summary>
        /// Restarts the 30-frame countdown from the current frame, even if the tower is already
        /// charging.
        /// </summary>
        public void BeginCharging()
        {
            m_bCharging = true;
            m_iChargingBeginFrame = Time.frameCount;
            GetComponent<Animator>().SetTrigger("Charging");
        }

        /// <summary>
        /// The spark starts just above the tower's box, facing along the tower's up, so that it
        /// does not start on the ground it would die on. It stays a child of this tower.
        /// </summary>
        private void FireSpark()
        {
            BoxCollider2D l_TowerBox = GetComponent<BoxCollider2D>();
            // Finds the top centre of the box in local space, which is the offset plus half the
            // height. Example: offset (0, 0.1) and height 1 give local (0, 0.6), which is
            // converted to world and then moved 0.25 along up.
            Vector3 l_v3SparkPos = transform.TransformPoint(new Vector3(l_TowerBox.offset.x, l_TowerBox.offset.y + l_TowerBox.size.y * 0.5f)) + transform.up * c_fSparkClearance;

            // Spawned with the tower's rotation, so the spark's up, which it travels along, is the
            // tower's up.
            GameObject l_gOSpark = Instantiate(m_gOSpark, l_v3SparkPos, transform.rotation) as GameObject;
            // Parenting lets KillThisSpark reach this tower through transform.parent.
            l_gOSpark.transform.parent = transform;
        }

        /// <summary>
        /// The spark has died, so the other tower charges, unless the zapper is in its last planted
        /// frames or this tower is breaking down.
        /// </summary>
        public void ReceiveSparkDeathNotice()
        {
            // Right spark deaths charge the left tower and left spark deaths the right, so the
            // charge passes back and forth.
            ItemZiequeZapper l_Zapper = transform.parent.GetComponent<ItemZiequeZapper>();
            if (l_Zapper.PlantedTowerDeathCheck() == false && m_bBreakingDown == false)
            {
                if (m_bRightTower == true)
                {
                    l_Zapper.m_gOLeftTower.GetComponent<ItemZiequeZapper_Tower>().BeginCharging();
                }
                else
                {
                    l_Zapper.m_gORightTower.GetComponent<ItemZiequeZapper_Tower>().BeginCharging();
                }
            }
        }

        /// <summary>
        /// Cancels a pending shot and starts the 16-frame breakdown that Update times. A spark
        /// already flying is not removed here, but when it dies the m_bBreakingDown check stops it
        /// from passing the charge on.
        /// </summary>
        public void BeginBreakingDown()
        {
            m_bBreakingDown = true;
            m_bCharging = false;
            m_iBreakingDownBeginFrame = Time.frameCount;
            GetComponent<Animator>().SetTrigger("Break");
        }

        /// <summary>
        /// Interrupts whatever the tower's AudioSource was playing.
        /// </summary>
        public void PlayDiggingOutSFX()
        {
            audio.Stop();
            audio.clip = m_SFXDiggingOut;
            audio.Play();
        }
    }

    /// <summary>
    /// Moves along its own up at a fixed speed and damages characters it touches. It dies after its
    /// lifespan or on touching Landscape, and reports its death to its parent tower.
    /// </summary>
    public class ItemZiequeZapper_Spark : MonoBehaviour
    {
        //Local Variables
        private const int c_iMaxLifeSpanFrames = 60;
        /// <summary>
        /// Passed as the attacker's stat to AttemptInflictInjuryToMe on each hit.
        /// </summary>
        private const float c_fItemAttackStat = 100.0f;
        private const float c_fSparkMovingSpeedPerSec = 30.0f;

        // Data stored for spark itself
        private ProjectileBase.sDamage m_DamageData;

        // Frame Processing
        private int m_iBirthFrame;
        private int m_iCurrentFrame;


        /// <summary>
        /// Builds electric damage of power 3 with a 50% paralysis chance and a small upward force.
        /// The birth frame recorded here starts the lifespan.
        /// </summary>
        void Start()
        {
            //Create damage data to be provided to collided characters
            m_DamageData.Initialize();
            m_DamageData.v3_sDLocalPosition = Vector3.zero;
            m_DamageData.f_sDHitBoxWidth = 1.0f;
            m_DamageData.f_sDHitBoxHeight = 1.0f;
            m_DamageData.eEl_sDElementType = ProjectileBase.eElement.eElementElectric;
            m_DamageData.f_sDAttackPower = 3.0f;
            m_DamageData.f_sDXAxisAtkForce = 0.0f;
            m_DamageData.f_sDYAxisAtkForce = 0.5f;
            m_DamageData.f_sDDizzyPower = 0.0f;
            m_DamageData.f_sDStunForce = 1.0f;
            m_DamageData.f_sDBlockedStunForce = 1.0f;
            m_DamageData.f_sDBlockedElementalDrain = 1.0f;
            m_DamageData.eA_sDAilmentType = ProjectileBase.eAilment.eAilParalyze;
            m_DamageData.f_sDAilmentProbability = 0.5f;
            m_DamageData.f_sDRandomizeRange = 0.125f;

            m_iBirthFrame = Time.frameCount;
        }

        void Update()
        {
            // Handle current frame
            m_iCurrentFrame = Time.frameCount;

            // Spark itself moving
            transform.position = transform.position + transform.up * (c_fSparkMovingSpeedPerSec * Time.deltaTime);

            if (m_iCurrentFrame >= m_iBirthFrame + c_iMaxLifeSpanFrames)
            {
                KillThisSpark();
            }
        }

        /// <summary>
        /// Notifies only when the spark is still parented to a tower, then destroys it. Both the
        /// lifespan check and a Landscape contact reach this method.
        /// </summary>
        private void KillThisSpark()
        {
            if (transform.parent != null)
            {
                if (transform.parent.GetComponent<ItemZiequeZapper_Tower>() != null)
                {
                    transform.parent.GetComponent<ItemZiequeZapper_Tower>().ReceiveSparkDeathNotice();
                }
            }
            Destroy(gameObject);
        }

        #region Collision Detection

        /// <summary>
        /// Hurts a character on every new contact, with no guard against repeats. Other tags are
        /// ignored, and only Landscape ends the spark early.
        /// </summary>
        public void OnCollisionEnter2D(Collision2D a_CollidedObject)
        {
            switch (a_CollidedObject.gameObject.tag.ToString())
            {
                case "Character":
                    a_CollidedObject.gameObject.GetComponent<CharacterBase>().AttemptInflictInjuryToMe(transform.position, m_DamageData, c_fItemAttackStat, true);
                    break;
                case "Projectile":
                    Debug.Log("Collision with another projectile.");
                    break;
                case "Platform":
                    break;
                case "Landscape":
                    KillThisSpark();
                    break;
                case "Item":
                    break;
                case "Item Container":
                    break;
                default:
                    Debug.Log("Unknown or unnamed tag of collision");
                    break;
            }
        }


        /// <summary>
        /// Handles trigger contacts exactly as OnCollisionEnter2D handles solid ones.
        /// </summary>
        public void OnTriggerEnter2D(Collider2D a_CollidedObject)
        {
            switch (a_CollidedObject.gameObject.tag.ToString())
            {
                case "Character":
                    a_CollidedObject.gameObject.GetComponent<CharacterBase>().AttemptInflictInjuryToMe(transform.position, m_DamageData, c_fItemAttackStat, true);
                    break;
                case "Projectile":
                    Debug.Log("Collision with another projectile.");
                    break;
                case "Platform":
                    break;
                case "Landscape":
                    KillThisSpark();
                    break;
                case "Item":
                    break;
                case "Item Container":
                    break;
                default:
                    Debug.Log("Unknown or unnamed tag of collision");
                    break;
            }
        }

        #endregion
    }
}
