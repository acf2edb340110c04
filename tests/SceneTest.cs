using System;

using UnityEngine;
using Xunit;

using Example;
using ERCharacter;
using Items;

// The engine is one static scene, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Gameplay.Tests
{
	/// <summary>
	/// Each test starts from an empty scene and a seeded Random, and builds what it needs as the
	/// example does.
	/// </summary>
	public abstract class SceneTest
	{
		protected SceneTest()
		{
			Engine.Clear();
			UnityEngine.Random.seed = 7;
		}

		protected static void Step(int frames)
		{
			for (int frame = 0; frame < frames; frame++) Engine.Step();
		}

		/// <summary>Steps until the condition holds and returns the frames stepped; fails past the limit.</summary>
		protected static int StepUntil(Func<bool> condition, int maxFrames)
		{
			for (int frame = 1; frame <= maxFrames; frame++)
			{
				Engine.Step();
				if (condition()) return frame;
			}
			throw new Xunit.Sdk.XunitException("not reached in " + maxFrames + " frames");
		}

		/// <summary>Landscape 20 wide with its top at y = 0 and its ledges at x = -10 and 10.</summary>
		protected static GameObject Ground()
		{
			return MatchScene.Block("Ground", "Landscape", new Vector3(0f, -1f), new Vector2(20f, 2f));
		}

		protected static T Spawn<T>(GameObject a_Prefab, Vector3 a_v3Position) where T : Component
		{
			return ((GameObject)UnityEngine.Object.Instantiate(a_Prefab, a_v3Position, Quaternion.identity)).GetComponent<T>();
		}

		/// <summary>An item dropped just above the ground and left to plant.</summary>
		protected static T Planted<T>(GameObject a_Prefab, float a_fX) where T : ItemBase
		{
			T item = Spawn<T>(a_Prefab, new Vector3(a_fX, 1f));
			StepUntil(item.IsReadyToPickUp, 60);
			return item;
		}

		/// <summary>Ground, a thrower, a target standing at x = 3 and an item lying at x = -4.</summary>
		protected static T ThrowingScene<T>(GameObject a_Prefab, out CharacterBase a_Thrower, out CharacterBase a_Target) where T : ItemBase
		{
			Ground();
			a_Thrower = MatchScene.Fighter("Thrower", 0, new Vector3(-6f, 1f), true);
			a_Target = MatchScene.Fighter("Target", 1, new Vector3(3f, 1f), false);
			return Planted<T>(a_Prefab, -4f);
		}

		/// <summary>The thrower picks the item up and hurls it from a point with a velocity.</summary>
		protected static void Hurl(ItemBase a_Item, CharacterBase a_Thrower, Vector3 a_v3From, Vector2 a_v2Velocity)
		{
			a_Item.PickUpItem(MatchScene.Hand(a_Thrower), a_Thrower.getInputID());
			a_Item.BeginToBeHurled();
			a_Item.transform.position = a_v3From;
			a_Item.rigidbody2D.velocity = a_v2Velocity;
		}

		protected static bool Gone(Component a_Component)
		{
			return a_Component == null;
		}
	}
}
