/*
 * Tests an item's life on the stage: it settles on what lies under it, rides a moving platform,
 * falls when that goes, and breaks after its life span. It is also carried at a fighter's hand,
 * gets a new life span when dropped, and moves under physics when hurled. Other tests check the
 * damage a thrown item does to the fighter it hits, and which fighters it may hurt.
 */
using UnityEngine;
using Xunit;

using Example;
using ERCharacter;
using Items;

namespace Gameplay.Tests
{
	public class ItemBaseTests : SceneTest
	{
		[Fact]
		public void PlantsRidesAPlatformFallsWhenItGoesAndBreaksAfterItsLifeSpan()
		{
			Ground();
			GameObject platform = MatchScene.Block("Platform", "Platform", new Vector3(0f, 2f), new Vector2(4f, 0.5f));
			ItemZiequeZapper zapper = Spawn<ItemZiequeZapper>(MatchScene.ZapperPrefab(), new Vector3(0f, 4f));
			ItemMysticMask riding = Spawn<ItemMysticMask>(MatchScene.MaskPrefab(), new Vector3(-1.5f, 4f));
			// StepUntil returns the number of frames it stepped, as the later checks use it; 60
			// frames is the most allowed for both items to settle.
			StepUntil(() => zapper.IsReadyToPickUp() && riding.IsReadyToPickUp(), 60);
			Assert.InRange(zapper.transform.position.y, 2.5f, 2.75f);

			for (int frame = 0; frame < 10; frame++)
			{
				platform.transform.position = platform.transform.position + Vector3.right * 0.1f;
				Step(1);
			}
			// Ten moves of 0.1 carry the platform 1 unit right, and the zapper that began at x = 0
			// follows it to x = 1.
			Assert.Equal(1f, zapper.transform.position.x, 3);

			Object.Destroy(platform);
			Step(2);
			// Two frames after the platform goes, both items are falling again, so neither can be
			// picked up.
			Assert.False(zapper.IsReadyToPickUp() || riding.IsReadyToPickUp());
			StepUntil(() => zapper.IsReadyToPickUp() && riding.IsReadyToPickUp(), 60);
			Assert.InRange(zapper.transform.position.y, 0.25f, 0.5f);
			Assert.InRange(riding.transform.position.y, 0.25f, 0.5f);

			ItemMysticMask mask = Spawn<ItemMysticMask>(MatchScene.MaskPrefab(), new Vector3(-3f, 1f));
			int broken = StepUntil(() => mask.GetComponent<Animator>().triggers.Contains("Breaking"), 700);
			// Breaking comes 600 to 602 frames after the spawn, which is about 10 seconds at the
			// stub's fixed 1/60 s frame. The item is gone 24 or 25 frames later.
			Assert.InRange(broken, 600, 602);
			Assert.InRange(StepUntil(() => Gone(mask), 30), 24, 25);
		}

		[Fact]
		public void CarriedAtTheHandDroppedWithANewLifeSpanAndHurledByPhysics()
		{
			GameObject ground = Ground();
			CharacterBase holder = MatchScene.Fighter("Holder", 0, new Vector3(-2f, 1f), false);
			ItemMysticMask mask = Planted<ItemMysticMask>(MatchScene.MaskPrefab(), 0f);
			// 500 frames use up most of the mask's roughly 600-frame life span before it is picked
			// up.
			Step(500);

			mask.PickUpItem(MatchScene.Hand(holder), holder.getInputID());
			Step(1);
			Assert.Equal(MatchScene.Hand(holder).position, mask.transform.position);
			Assert.Equal("Character", mask.GetComponent<SpriteRenderer>().sortingLayerName);
			Assert.Equal(-1, mask.GetComponent<SpriteRenderer>().sortingOrder);
			Assert.False(mask.GetComponent<Animator>().GetBool("Facing Right"));
			// The ground that it lay on moving on leaves it at the hand.
			ground.transform.position += Vector3.right;
			Step(1);
			Assert.Equal(MatchScene.Hand(holder).position, mask.transform.position);

			mask.DropItem();
			StepUntil(mask.IsReadyToPickUp, 60);
			Step(300);
			// The mask has now lived well over 800 frames: 500 before pickup, the settle time,
			// then 300. It still stands, so dropping it must have started a new life span.
			Assert.False(Gone(mask));

			mask.PickUpItem(MatchScene.Hand(holder), holder.getInputID());
			mask.BeginToBeHurled();
			mask.rigidbody2D.velocity = new Vector2(6f, 6f);
			Vector3 start = mask.transform.position;
			Step(10);
			// At 6 units a second, 10 frames of 1/60 s move it 6 × 10 / 60 = 1 unit in x. After
			// those frames gravity has cut the upward speed only to 6 - 9.81 / 6 ≈ 4.4, so it is
			// still rising.
			Assert.Equal(start.x + 1f, mask.transform.position.x, 3);
			Assert.True(mask.transform.position.y > start.y);
		}

		[Fact]
		public void AThrownItemHurtsTheFighterItHitsOnce()
		{
			CharacterBase thrower, target;
			ItemZiequeZapper zapper = ThrowingScene<ItemZiequeZapper>(MatchScene.ZapperPrefab(), out thrower, out target);

			// About 20 units a second: 3.75 x (20 / 20 + 0.25) = 4.6875, spread by 1/32.
			Hurl(zapper, thrower, new Vector3(1.6f, 1f), new Vector2(20f, 0f));
			Step(2);
			// The range 4.68 × 0.9687 to 4.69 × 1.0313 brackets 4.6875 spread by 1/32 either way.
			Assert.InRange(target.m_fHealth, 100f - 4.69f * 1.0313f, 100f - 4.68f * 0.9687f);

			float afterHit = target.m_fHealth;
			Step(20);
			// Twenty more frames leave the health unchanged, so one throw deals one hit.
			Assert.Equal(afterHit, target.m_fHealth);
		}

		[Fact]
		public void ASlowThrowHurtsByTheFloorOfItsMass()
		{
			CharacterBase thrower, target;
			ItemZiequeZapper zapper = ThrowingScene<ItemZiequeZapper>(MatchScene.ZapperPrefab(), out thrower, out target);
			zapper.rigidbody2D.mass = 2f;

			// Mass 2 x 3.75 x the floor of 0.5.
			Hurl(zapper, thrower, new Vector3(1.99f, 1f), new Vector2(1f, 0f));
			Step(1);
			// The expected loss is 3.75, with the same 1/32 spread.
			Assert.InRange(target.m_fHealth, 100f - 3.75f * 1.0313f, 100f - 3.75f * 0.9687f);
		}

		[Fact]
		public void NeverTheOwnerNorByAnUnownedItemButByADroppedOne()
		{
			Ground();
			CharacterBase owner = MatchScene.Fighter("Owner", 0, new Vector3(3f, 1f), true);
			CharacterBase other = MatchScene.Fighter("Other", 1, new Vector3(-5f, 1f), true);
			ItemZiequeZapper hurled = Planted<ItemZiequeZapper>(MatchScene.ZapperPrefab(), 8f);
			Hurl(hurled, owner, new Vector3(1.6f, 1f), new Vector2(20f, 0f));

			Spawn<ItemZiequeZapper>(MatchScene.ZapperPrefab(), new Vector3(-5f, 3f));
			Step(40);
			// Neither the hurled zapper's own thrower nor the fighter under the freshly spawned,
			// unowned zapper loses health.
			Assert.Equal(100f, owner.m_fHealth);
			Assert.Equal(100f, other.m_fHealth);

			ItemZiequeZapper dropped = Planted<ItemZiequeZapper>(MatchScene.ZapperPrefab(), -8f);
			dropped.PickUpItem(MatchScene.Hand(owner), owner.getInputID());
			dropped.transform.position = new Vector3(-5f, 3f);
			dropped.DropItem();
			Step(40);
			// The same fall from (-5, 3) hurts once the item was picked up and dropped by a
			// fighter.
			Assert.True(other.m_fHealth < 100f);
		}
	}
}
