/*
 * Tests the zieque zapper. Hurled onto the ground it digs in, shown by its sorting layer turning
 * to Landscape, and raises two towers near the ground's ends. The towers spark in turn and hurt a
 * fighter nearby. Then it breaks down with its towers, sparks and all. Left lying, it breaks down
 * through its towers as well.
 */
using System.Linq;

using UnityEngine;
using Xunit;

using Example;
using ERCharacter;
using Items;
using Items.ZiequeZapper;

namespace Gameplay.Tests
{
	public class ItemZiequeZapperTests : SceneTest
	{
		static bool Sparking(GameObject a_Tower)
		{
			// A spark is made a child of its tower, so a tower with any child counts as sparking.
			return a_Tower.transform.childCount > 0;
		}

		[Fact]
		public void DigsInRaisesTowersAtTheLedgesThatTakeTurnsZappingThenBreaksDown()
		{
			Ground();
			CharacterBase thrower = MatchScene.Fighter("Thrower", 0, new Vector3(-8f, 1f), true);
			CharacterBase bystander = MatchScene.Fighter("Bystander", 1, new Vector3(9.5f, 1f), false);
			ItemZiequeZapper zapper = Planted<ItemZiequeZapper>(MatchScene.ZapperPrefab(), -6f);
			GameObject left = zapper.m_gOLeftTower;
			GameObject right = zapper.m_gORightTower;
			Hurl(zapper, thrower, new Vector3(0f, 3f), new Vector2(0f, -5f));

			StepUntil(() => zapper.GetComponent<SpriteRenderer>().sortingLayerName == "Landscape", 30);
			int planted = Time.frameCount;
			Step(30);
			Assert.True(zapper.transform.position.y < -0.4f);
			Assert.InRange(left.transform.position.x, -10f, -9.5f);
			Assert.InRange(right.transform.position.x, 9.5f, 10f);
			// Thirty frames after digging in, the right tower is still under the ground. It has
			// risen above 0 by the time the first spark shows.
			Assert.True(right.transform.position.y < 0f);

			StepUntil(() => Sparking(left) || Sparking(right), 100);
			Assert.True(right.transform.position.y > 0f);
			Assert.True(left.GetComponent<SpriteRenderer>().enabled);
			Assert.True(Sparking(right));
			StepUntil(() => Sparking(left), 100);
			Assert.False(Sparking(right));
			StepUntil(() => Sparking(right), 100);
			// The bystander at x = 9.5 stands by the right tower and is hurt by its sparks.
			Assert.True(bystander.m_fHealth < 100f);

			StepUntil(() => Gone(zapper), 1300);
			// It breaks down 1200 to 1230 frames, about 20 seconds, after digging in, and no tower
			// or spark object is left.
			Assert.InRange(Time.frameCount - planted, 1200, 1230);
			Assert.Contains("Break", left.GetComponent<Animator>().triggers);
			Assert.Empty(Object.FindObjectsOfType<ItemZiequeZapper_Tower>());
			Assert.Empty(Object.FindObjectsOfType<ItemZiequeZapper_Spark>());
		}

		[Fact]
		public void LeftLyingItBreaksDownThroughItsTowers()
		{
			Ground();
			ItemZiequeZapper zapper = Planted<ItemZiequeZapper>(MatchScene.ZapperPrefab(), 0f);
			StepUntil(() => zapper.m_gORightTower.GetComponent<Animator>().triggers.Contains("Break"), 600);
			Assert.Contains("Break", zapper.m_gOLeftTower.GetComponent<Animator>().triggers);
			// Once the towers get their Break trigger, the zapper is gone 16 or 17 frames later,
			// with no tower left.
			Assert.InRange(StepUntil(() => Gone(zapper), 30), 16, 17);
			Assert.Empty(Object.FindObjectsOfType<ItemZiequeZapper_Tower>());
		}
	}
}
