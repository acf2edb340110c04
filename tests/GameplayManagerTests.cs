/*
 * Tests the gameplay camera and its player labels over a match of two human fighters and one CPU
 * fighter. Match builds the fighters and the character manager and returns the camera of the
 * gameplay built on them; one frame is stepped before any check. The camera is expected to follow
 * only the humans. Label rectangles are read back from GUI.labels in screen pixels, using the 800
 * by 600 screen of the engine stub.
 */
using System.Linq;

using UnityEngine;
using Xunit;

using Example;
using ERCharacter;
using ERCharManager;

namespace Gameplay.Tests
{
	public class GameplayManagerTests : SceneTest
	{
		/// <summary>
		/// Fighters 0 and 1 get player input and fighter 2 gets CPU input, in the same order as the
		/// input array, so only the first two count as humans.
		/// </summary>
		static GameplayCamera Match(Vector3 a_v3PlayerOne, Vector3 a_v3PlayerTwo, Vector3 a_v3CPU, out CharacterBase[] a_Fighters)
		{
			a_Fighters = new CharacterBase[]
			{
				MatchScene.Fighter("Player 1", 0, a_v3PlayerOne, true),
				MatchScene.Fighter("Player 2", 1, a_v3PlayerTwo, false),
				MatchScene.Fighter("CPU", 2, a_v3CPU, false)
			};
			CharacterManager manager = MatchScene.Manager(a_Fighters, new eCMInput[] { eCMInput.eCMIPlayer, eCMInput.eCMIPlayer, eCMInput.eCMICPU });
			return MatchScene.Gameplay(manager).m_Camera;
		}

		[Fact]
		public void CameraStandsAtTheMeanOfTheHumansWithBothInView()
		{
			CharacterBase[] fighters;
			GameplayCamera camera = Match(new Vector3(16f, 2f), new Vector3(-14f, 0f), new Vector3(40f, -20f), out fighters);
			Step(1);

			// The mean of the humans, ((16 + -14) / 2, (2 + 0) / 2), gives (1, 1). The CPU at (40,
			// -20) plays no part, and the camera stands back at z = -10.
			Assert.Equal(new Vector3(1f, 1f, -10f), camera.transform.position);
			foreach (CharacterBase human in fighters.Take(2))
			{
				Vector3 viewport = camera.camera.WorldToViewportPoint(human.transform.position);
				Assert.InRange(viewport.x, 0f, 1f);
				Assert.InRange(viewport.y, 0f, 1f);
			}
			// Sized to the humans' box alone: the farthest one stands near the edge of the view.
			Assert.True(camera.camera.WorldToViewportPoint(fighters[0].transform.position).x > 0.9f);
			// The CPU at x = 40 lies past the right edge, so it takes no part in sizing the view.
			Assert.True(camera.camera.WorldToViewportPoint(fighters[2].transform.position).x > 1f);

			// With no human in the match, the camera keeps its place.
			Engine.Clear();
			GameplayCamera idle = MatchScene.Gameplay(MatchScene.Manager(new[] { fighters[2] }, new[] { eCMInput.eCMICPU })).m_Camera;
			Step(1);
			Assert.Equal(Vector3.zero, idle.transform.position);
		}

		[Fact]
		public void LabelsTheHumansAndPinsOneAboveTheTopLimit()
		{
			CharacterBase[] fighters;
			GameplayCamera camera = Match(new Vector3(-4f, 0f), new Vector3(6f, 20f), new Vector3(1f, 5f), out fighters);
			Step(1);

			Assert.Equal(new[] { "1P", "2P" }, GUI.labels.Select(label => label.Value));
			Rect playerOne = GUI.labels[0].Key;
			Vector3 viewport = camera.camera.WorldToViewportPoint(fighters[0].transform.position);
			// The 24-pixel label is centred on the fighter: its viewport x times the 800-pixel
			// width, less half of 24.
			Assert.Equal(viewport.x * 800f - 12f, playerOne.x, 3);
			// Viewport y counts up from the bottom while GUI rects count down from the top, hence
			// 1 - y. The label then sits 48 pixels higher.
			Assert.Equal((1f - viewport.y) * 600f - 48f, playerOne.y, 3);
			Assert.Equal(24f, playerOne.width);
			Assert.Equal(24f, playerOne.height);

			// Player 2 at y = 20 projects above 0.9 of the view. Its label is held at 0.1 × 600 -
			// 48 = 12, as if the fighter stood at viewport y 0.9.
			Assert.True(camera.camera.WorldToViewportPoint(fighters[1].transform.position).y > 0.9f);
			Assert.Equal(0.1f * 600f - 48f, GUI.labels[1].Key.y, 3);
		}
	}
}
