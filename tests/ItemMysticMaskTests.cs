/*
 * Tests the mystic mask when hurled. On hitting a rival it sticks to the rival's head transform
 * and gives the mystify ailment until it breaks. It dissolves at once on a stage tagged Landscape
 * or Platform, and it never sticks to its own thrower.
 */
using UnityEngine;
using Xunit;

using Example;
using ERCharacter;
using ProjectileBase;

namespace Gameplay.Tests
{
	public class ItemMysticMaskTests : SceneTest
	{
		[Fact]
		public void SticksToTheRivalsHeadAndMystifiesUntilItBreaks()
		{
			CharacterBase thrower, rival;
			ItemMysticMask mask = ThrowingScene<ItemMysticMask>(MatchScene.MaskPrefab(), out thrower, out rival);
			Hurl(mask, thrower, new Vector3(1.5f, 1.5f), new Vector2(10f, 0f));

			StepUntil(() => mask.transform.parent != null, 10);
			Assert.Equal(rival.getHeadEquipTransform(), mask.transform.parent);
			Assert.Equal(rival.getHeadEquipTransform().position, mask.transform.position);
			Assert.Equal(eAilment.eAilMystify, rival.m_CurrentAilment);

			// 898 frames after sticking there is no Breaking trigger yet, but by 900 frames, 15
			// seconds at 60 frames a second, there is.
			Step(898);
			Assert.DoesNotContain("Breaking", mask.GetComponent<Animator>().triggers);
			Assert.Equal(eAilment.eAilMystify, rival.m_CurrentAilment);
			Step(2);
			Assert.Contains("Breaking", mask.GetComponent<Animator>().triggers);
			Assert.InRange(StepUntil(() => Gone(mask), 20), 11, 13);
			// The ailment clears within 100 frames of the break.
			StepUntil(() => rival.m_CurrentAilment == eAilment.eAilNA, 100);
		}

		[Theory]
		[InlineData("Landscape")]
		[InlineData("Platform")]
		public void DissolvesWhenHurledOntoTheStage(string a_Tag)
		{
			MatchScene.Block("Stage", a_Tag, new Vector3(0f, -1f), new Vector2(20f, 2f));
			CharacterBase thrower = MatchScene.Fighter("Thrower", 0, new Vector3(-6f, 1f), true);
			ItemMysticMask mask = Planted<ItemMysticMask>(MatchScene.MaskPrefab(), -4f);
			Hurl(mask, thrower, new Vector3(0f, 2f), new Vector2(0f, -5f));

			StepUntil(() => mask.GetComponent<Animator>().triggers.Contains("Breaking"), 30);
			// The collider is switched off as the mask starts to break, so nothing more can touch
			// it while it dissolves.
			Assert.False(mask.GetComponent<CircleCollider2D>().enabled);
			Assert.InRange(StepUntil(() => Gone(mask), 30), 23, 25);
		}

		[Fact]
		public void NeverMasksItsThrower()
		{
			Ground();
			CharacterBase thrower = MatchScene.Fighter("Thrower", 0, new Vector3(3f, 1f), true);
			ItemMysticMask mask = Planted<ItemMysticMask>(MatchScene.MaskPrefab(), -4f);
			Hurl(mask, thrower, new Vector3(1.5f, 1.5f), new Vector2(10f, 0f));

			Step(15);
			Assert.Null(mask.transform.parent);
			// Fifteen frames after the throw the mask is still loose, and the thrower has no
			// ailment.
			Assert.Equal(eAilment.eAilNA, thrower.m_CurrentAilment);
		}
	}
}
