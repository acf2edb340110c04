using UnityEngine;

using ERCharacter;
using ERCharManager;
using Items;
using Items.ZiequeZapper;

namespace Example
{
	/// <summary>
	/// Builds in code what Unity would load from the match scene and the item prefabs. Art and
	/// sound are blank placeholders.
	/// </summary>
	public static class MatchScene
	{
		public const int c_iGroundLayer = 8;
		public const int c_iItemLayer = 9;
		public const int c_iCharacterLayer = 10;
		public const int c_iGroundMask = 1 << c_iGroundLayer;

		/// <summary>
		/// The fighters, the camera and the spawner of a built match.
		/// </summary>
		public class Match
		{
			public CharacterBase m_PlayerOne;
			public CharacterBase m_PlayerTwo;
			public CharacterBase m_CPU;
			public GameplayCamera m_Camera;
			public ItemManager m_ItemManager;
		}

		/// <summary>
		/// The whole match: ground with a platform over its left end, two players and a CPU fighter
		/// near the right ledge, the camera, and a spawner of masks and zappers.
		/// </summary>
		public static Match Build()
		{
			Match match = new Match();
			Block("Ground", "Landscape", new Vector3(0f, -1f), new Vector2(30f, 2f));
			Block("Platform", "Platform", new Vector3(-11f, 3.5f), new Vector2(5f, 0.5f));
			match.m_PlayerOne = Fighter("Player 1", 0, new Vector3(-6f, 1f), true);
			match.m_PlayerTwo = Fighter("Player 2", 1, new Vector3(4f, 1f), false);
			match.m_CPU = Fighter("CPU", 2, new Vector3(14.3f, 1f), false);
			match.m_Camera = Gameplay(Manager(new CharacterBase[] { match.m_PlayerOne, match.m_PlayerTwo, match.m_CPU }, new eCMInput[] { eCMInput.eCMIPlayer, eCMInput.eCMIPlayer, eCMInput.eCMICPU })).m_Camera;
			match.m_ItemManager = Spawner(new Vector2(-6f, 12f), new Vector2(2f, 6f), new GameObject[] { Prep(MaskPrefab()), Prep(ZapperPrefab()) }, new float[] { 1f, 1f });
			return match;
		}

		/// <summary>
		/// A solid block of Landscape or Platform on the ground layer.
		/// </summary>
		public static GameObject Block(string a_Name, string a_Tag, Vector3 a_v3Center, Vector2 a_v2Size)
		{
			GameObject block = new GameObject(a_Name);
			block.tag = a_Tag;
			block.layer = c_iGroundLayer;
			block.transform.position = a_v3Center;
			block.AddComponent<BoxCollider2D>().size = a_v2Size;
			return block;
		}

		/// <summary>
		/// A fighter 1 wide and 2 tall, centred on the position, with a hand at its side and a head
		/// mount on top.
		/// </summary>
		public static CharacterBase Fighter(string a_Name, int a_iInputID, Vector3 a_v3Position, bool a_bFaceRight)
		{
			GameObject fighter = new GameObject(a_Name);
			fighter.tag = "Character";
			fighter.layer = c_iCharacterLayer;
			fighter.transform.position = a_v3Position;
			fighter.AddComponent<BoxCollider2D>().size = new Vector2(1f, 2f);
			fighter.AddComponent<Rigidbody2D>().isKinematic = true;

			CharacterBase character = fighter.AddComponent<CharacterBase>();
			character.m_iInputID = a_iInputID;
			character.m_bFaceRight = a_bFaceRight;
			character.m_THeadEquip = Child(fighter, "Head", new Vector3(0f, 1.2f)).transform;
			Child(fighter, "Hand", new Vector3(0.6f, 0f));
			return character;
		}

		public static Transform Hand(CharacterBase a_Fighter)
		{
			return a_Fighter.transform.GetChild(1);
		}

		/// <summary>
		/// The fighters fill the slots in order, each with its input style.
		/// </summary>
		public static CharacterManager Manager(CharacterBase[] a_Fighters, eCMInput[] a_InputStyles)
		{
			CharacterManager manager = new GameObject("Character Manager").AddComponent<CharacterManager>();
			for (int slot = 0; slot < a_Fighters.Length; slot++)
			{
				manager.m_gOCharacterArray[slot] = a_Fighters[slot].gameObject;
				manager.m_InputStyleArray[slot] = a_InputStyles[slot];
			}
			return manager;
		}

		/// <summary>
		/// A camera and the GameplayManager that steers it and labels the players.
		/// </summary>
		public static GameplayManager Gameplay(CharacterManager a_Manager)
		{
			GameObject camera = new GameObject("Main Camera");
			camera.AddComponent<Camera>();
			GameplayManager gameplay = new GameObject("Gameplay Manager").AddComponent<GameplayManager>();
			gameplay.m_CharacterManager = a_Manager;
			gameplay.m_Camera = camera.AddComponent<GameplayCamera>();
			return gameplay;
		}

		public static ItemManager Spawner(Vector2 a_v2XRange, Vector2 a_v2YRange, GameObject[] a_Preps, float[] a_Ratings)
		{
			ItemManager spawner = new GameObject("Item Manager").AddComponent<ItemManager>();
			spawner.m_ItemArray = a_Preps;
			spawner.m_ItemStageAppearanceRating = a_Ratings;
			spawner.m_v2StageXAxisSpawnRange = a_v2XRange;
			spawner.m_v2StageYAxisSpawnRange = a_v2YRange;
			spawner.m_LMGroundDetection = c_iGroundMask;
			return spawner;
		}

		/// <summary>
		/// The spawn effect's prefab: three fragments that turn into the real item.
		/// </summary>
		public static GameObject Prep(GameObject a_RealItem)
		{
			GameObject prep = new GameObject(a_RealItem.name + " Prep");
			ItemPrep itemPrep = prep.AddComponent<ItemPrep>();
			itemPrep.m_gOMyRealItem = a_RealItem;
			itemPrep.m_TFragment1 = Child(prep, "Fragment 1", Vector3.zero).transform;
			itemPrep.m_TFragment2 = Child(prep, "Fragment 2", Vector3.zero).transform;
			itemPrep.m_TFragment3 = Child(prep, "Fragment 3", Vector3.zero).transform;
			Engine.MarkPrefab(prep);
			return prep;
		}

		public static GameObject MaskPrefab()
		{
			GameObject mask = Item("Mystic Mask");
			mask.AddComponent<CircleCollider2D>().radius = 0.5f;
			ItemMysticMask item = mask.AddComponent<ItemMysticMask>();
			Setup(item);
			item.m_SFXDissolve = new AudioClip("Dissolve");
			item.m_SFXAttaching = new AudioClip("Attaching");
			Engine.MarkPrefab(mask);
			return mask;
		}

		/// <summary>
		/// The zapper with its two hidden towers, each holding the spark prefab.
		/// </summary>
		public static GameObject ZapperPrefab()
		{
			GameObject spark = new GameObject("Zieque Spark");
			spark.tag = "Projectile";
			spark.layer = c_iItemLayer;
			CircleCollider2D sparkCollider = spark.AddComponent<CircleCollider2D>();
			sparkCollider.radius = 0.25f;
			sparkCollider.isTrigger = true;
			spark.AddComponent<SpriteRenderer>();
			spark.AddComponent<ItemZiequeZapper_Spark>();
			Engine.MarkPrefab(spark);

			GameObject zapper = Item("Zieque Zapper");
			zapper.AddComponent<BoxCollider2D>().size = Vector2.one;
			ItemZiequeZapper item = zapper.AddComponent<ItemZiequeZapper>();
			Setup(item);
			item.m_SFXDigging = new AudioClip("Digging");
			item.m_gOLeftTower = Tower(zapper, "Left Tower", spark);
			item.m_gORightTower = Tower(zapper, "Right Tower", spark);
			Engine.MarkPrefab(zapper);
			return zapper;
		}

		static GameObject Tower(GameObject a_Zapper, string a_Name, GameObject a_Spark)
		{
			GameObject tower = Child(a_Zapper, a_Name, Vector3.zero);
			tower.tag = "Item";
			tower.layer = c_iItemLayer;
			BoxCollider2D towerCollider = tower.AddComponent<BoxCollider2D>();
			towerCollider.size = new Vector2(0.5f, 1f);
			towerCollider.enabled = false;
			tower.AddComponent<SpriteRenderer>().enabled = false;
			tower.AddComponent<Animator>();
			tower.AddComponent<AudioSource>();
			ItemZiequeZapper_Tower itemTower = tower.AddComponent<ItemZiequeZapper_Tower>();
			itemTower.m_gOSpark = a_Spark;
			itemTower.m_SFXDiggingOut = new AudioClip("Digging Out");
			return tower;
		}

		static GameObject Item(string a_Name)
		{
			GameObject item = new GameObject(a_Name);
			item.tag = "Item";
			item.layer = c_iItemLayer;
			item.AddComponent<Rigidbody2D>();
			item.AddComponent<SpriteRenderer>();
			item.AddComponent<Animator>();
			item.AddComponent<ParticleSystem>();
			item.AddComponent<AudioSource>();
			return item;
		}

		static void Setup(ItemBase a_Item)
		{
			a_Item.m_SFXImpact = new AudioClip("Impact");
			a_Item.m_TItemGroundCheck = Child(a_Item.gameObject, "Ground Check", new Vector3(0f, -0.5f)).transform;
			a_Item.m_LMGroundedCheck = c_iGroundMask;
			a_Item.m_iItemRenderSortingOrder = 2;
		}

		static GameObject Child(GameObject a_Parent, string a_Name, Vector3 a_v3LocalPosition)
		{
			GameObject child = new GameObject(a_Name);
			child.transform.parent = a_Parent.transform;
			child.transform.localPosition = a_v3LocalPosition;
			return child;
		}
	}
}
