/*
 * Tests the item spawner and the prep that turns into an item. Spawns steps the engine one frame
 * at a time and records each ItemPrep the first time it appears. The spawn timing tests read those
 * frame numbers as seconds at 60 frames each. The other tests check that the spawn point settles
 * on the ground whatever its y range, how preps are picked by rating, and how a prep's three
 * fragments fly in before the item replaces it.
 */
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using Xunit;

using Example;
using Items;

namespace Gameplay.Tests
{
	public class ItemManagerTests : SceneTest
	{
		/// <summary>Steps the frames and returns each new prep with the frame that spawned it.</summary>
		static List<KeyValuePair<int, ItemPrep>> Spawns(int a_iFrames)
		{
			List<KeyValuePair<int, ItemPrep>> spawns = new List<KeyValuePair<int, ItemPrep>>();
			for (int frame = 0; frame < a_iFrames; frame++)
			{
				Engine.Step();
				foreach (ItemPrep prep in Object.FindObjectsOfType<ItemPrep>())
				{
					// A prep already in the list is matched by reference, so each prep is recorded
					// once, at the first frame it is seen.
					if (!spawns.Any(spawn => spawn.Value == prep)) spawns.Add(new KeyValuePair<int, ItemPrep>(Time.frameCount - 1, prep));
				}
			}
			return spawns;
		}

		[Fact]
		public void SpawnsOnTimeAboveTheGround()
		{
			Ground();
			MatchScene.Spawner(new Vector2(-5f, 5f), new Vector2(1f, 6f), new[] { MatchScene.Prep(MatchScene.MaskPrefab()) }, new[] { 1f });
			List<KeyValuePair<int, ItemPrep>> spawns = Spawns(2250);

			// The first spawn comes between frame 900 and frame 1349, 15 to 22.5 seconds in. The
			// next comes 450 to 899 frames, 7.5 to 15 seconds, after it.
			Assert.InRange(spawns[0].Key, 900, 1349);
			Assert.InRange(spawns[1].Key - spawns[0].Key, 450, 899);
			// The spawn y range of 1 to 6 does not decide the height: the prep stands at 2.5, on
			// the ground.
			Assert.Equal(2.5f, spawns[0].Value.transform.position.y);
		}

		[Fact]
		public void PicksByRatingAndFallsBackToTheFirstItem()
		{
			GameObject[] preps = { MatchScene.Prep(MatchScene.MaskPrefab()), MatchScene.Prep(MatchScene.ZapperPrefab()) };
			Ground();
			MatchScene.Spawner(new Vector2(-5f, 5f), new Vector2(1f, 6f), preps, new[] { 0f, 1f });
			// 3200 frames hold at least three spawns even at the slowest timing: 1349 + 2 × 899 =
			// 3147.
			List<KeyValuePair<int, ItemPrep>> rated = Spawns(3200);

			Engine.Clear();
			preps = new[] { MatchScene.Prep(MatchScene.MaskPrefab()), MatchScene.Prep(MatchScene.ZapperPrefab()) };
			Ground();
			MatchScene.Spawner(new Vector2(-5f, 5f), new Vector2(1f, 6f), preps, new[] { 0f });
			List<KeyValuePair<int, ItemPrep>> mismatched = Spawns(3200);

			Assert.True(rated.Count >= 3);
			Assert.All(rated, spawn => Assert.Equal("Zieque Zapper Prep(Clone)", spawn.Value.name));
			Assert.True(mismatched.Count >= 3);
			// With one rating for two preps, only the first prep, the mask, is spawned. With
			// ratings 0 and 1, only the zapper is spawned.
			Assert.All(mismatched, spawn => Assert.Equal("Mystic Mask Prep(Clone)", spawn.Value.name));
		}

		[Theory]
		[InlineData(-1f)]
		[InlineData(5f)]
		public void SpawnPointSettlesOnTheGround(float a_fY)
		{
			Ground();
			MatchScene.Spawner(new Vector2(2f, 2f), new Vector2(a_fY, a_fY), new[] { MatchScene.Prep(MatchScene.MaskPrefab()) }, new[] { 1f });
			// 1350 frames cover the latest first spawn, at frame 1349. A y of -1 below the ground
			// and a y of 5 above it both end at 2.5.
			StepUntil(() => Object.FindObjectsOfType<ItemPrep>().Length > 0, 1350);

			Assert.Equal(new Vector3(2f, 2.5f), Object.FindObjectsOfType<ItemPrep>()[0].transform.position);
		}

		[Fact]
		public void PrepFliesItsFragmentsInThenTurnsIntoTheItem()
		{
			ItemPrep prep = Spawn<ItemPrep>(MatchScene.Prep(MatchScene.MaskPrefab()), new Vector3(1f, 3f));
			Step(16);
			Assert.Equal(-50f, prep.m_TFragment1.localPosition.y, 3);
			Assert.Equal(50f, prep.m_TFragment2.localPosition.y, 3);

			Step(30);
			// Fragments come in one after another: the first is home after 46 frames, while the
			// second and third are still out.
			Assert.Equal(Vector3.zero, prep.m_TFragment1.localPosition);
			Assert.Equal(25f, prep.m_TFragment2.localPosition.y, 3);
			Assert.Equal(50f, prep.m_TFragment3.localPosition.y, 3);

			Step(45);
			Assert.Equal(Vector3.zero, prep.m_TFragment3.localPosition);
			// The third fragment is home after 91 frames, but the mask does not exist yet.
			Assert.Empty(Object.FindObjectsOfType<ItemMysticMask>());

			Step(30);
			Assert.True(Gone(prep));
			// After 121 frames the prep is gone and a single mask stands where the prep was.
			Assert.Equal(new Vector3(1f, 3f), Object.FindObjectsOfType<ItemMysticMask>().Single().transform.position);
		}
	}
}
