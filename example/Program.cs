using System.Collections.Generic;

using UnityEngine;

using ERCharacter;
using Items;
using Items.ZiequeZapper;

namespace Example
{
	/// <summary>
	/// The start. It does the Unity host's part: builds the match, seeds Random and steps the
	/// frames. Player 1's part is played here too: it walks to each item that is ready, picks it up
	/// and on the next frame hurls it at player 2.
	/// </summary>
	public static class Program
	{
		const float c_fWalkSpeed = 0.1f;
		const float c_fReach = 0.75f;
		const float c_fHurlFlightSeconds = 0.5f;

		static ItemBase s_HeldItem;

		public static void Main(string[] a_Args)
		{
			// With no arguments the run lasts 3000 frames and seeds Random with 1, so each run
			// makes the same random draws.
			int frames = a_Args.Length > 0 ? int.Parse(a_Args[0]) : 3000;
			Random.seed = a_Args.Length > 1 ? int.Parse(a_Args[1]) : 1;

			MatchScene.Match match = MatchScene.Build();
			for (int frame = 0; frame < frames; frame++)
			{
				// Player one acts before the step, so an item picked up here is stepped once in
				// the hand before it is hurled on the next call.
				PlayPlayerOne(match);
				Engine.Step();
				if (Time.frameCount % 60 == 0) Report(match);
			}
		}

		static void PlayPlayerOne(MatchScene.Match a_Match)
		{
			CharacterBase me = a_Match.m_PlayerOne;
			// A held item is always hurled on the call after its pickup, and the return keeps a
			// hurl and a walk out of the same frame.
			if (s_HeldItem != null)
			{
				s_HeldItem.BeginToBeHurled();
				s_HeldItem.rigidbody2D.velocity = Aim(s_HeldItem.transform.position, a_Match.m_PlayerTwo.transform.position);
				Debug.Log(me.name + " hurls " + s_HeldItem.name + " at " + a_Match.m_PlayerTwo.name);
				s_HeldItem = null;
				return;
			}

			// Only the first ready item is chased, and the return at the end of the loop allows
			// one walk or one pickup per frame.
			foreach (ItemBase item in Object.FindObjectsOfType<ItemBase>())
			{
				if (!item.IsReadyToPickUp()) continue;
				float distance = item.transform.position.x - me.transform.position.x;
				// At a distance of exactly zero the fighter faces left.
				me.m_bFaceRight = distance > 0f;
				if (Mathf.Abs(distance) > c_fReach)
				{
					// Walks 0.1 units a frame on x alone until within 0.75 units of the item.
					me.transform.position = me.transform.position + Vector3.right * Mathf.Sign(distance) * c_fWalkSpeed;
				}
				else
				{
					item.PickUpItem(MatchScene.Hand(me), me.getInputID());
					Debug.Log(me.name + " picks up " + item.name);
					s_HeldItem = item;
				}
				return;
			}
		}

		/// <summary>
		/// The velocity that carries a body from one point to another in the flight time under
		/// gravity.
		/// </summary>
		public static Vector2 Aim(Vector3 a_v3From, Vector3 a_v3To)
		{
			Vector3 distance = a_v3To - a_v3From;
			// Solves dy = vy t + g t² / 2 for vy. With gravity -10, a level target and t 0.5, vy =
			// 0 + 10 × 0.5 × 0.5 = 2.5.
			return new Vector2(distance.x / c_fHurlFlightSeconds, distance.y / c_fHurlFlightSeconds - Physics2D.gravity.y * 0.5f * c_fHurlFlightSeconds);
		}

		static void Report(MatchScene.Match a_Match)
		{
			Camera camera = a_Match.m_Camera.camera;
			Debug.Log(string.Format("-- frame {0}: camera at {1}, size {2:F2}", Time.frameCount, camera.transform.position, camera.orthographicSize));

			List<string> labels = new List<string>();
			foreach (KeyValuePair<Rect, string> label in GUI.labels) labels.Add(string.Format("{0} at ({1:F1}, {2:F1})", label.Value, label.Key.x, label.Key.y));
			Debug.Log("   labels: " + string.Join(", ", labels));

			foreach (ItemPrep prep in Object.FindObjectsOfType<ItemPrep>()) Debug.Log(string.Format("   item: {0} at {1}", prep.name, prep.transform.position));
			foreach (ItemBase item in Object.FindObjectsOfType<ItemBase>()) Debug.Log(string.Format("   item: {0} at {1}{2}", item.name, item.transform.position, item.transform.parent == null ? "" : " on " + item.transform.parent.parent.name));

			foreach (ItemZiequeZapper_Tower tower in Object.FindObjectsOfType<ItemZiequeZapper_Tower>())
			{
				if (tower.renderer.enabled) Debug.Log(string.Format("   tower: {0} at {1}, {2} spark(s)", tower.name, tower.transform.position, tower.transform.childCount));
			}

			foreach (CharacterBase fighter in new CharacterBase[] { a_Match.m_PlayerOne, a_Match.m_PlayerTwo, a_Match.m_CPU })
			{
				Debug.Log(string.Format("   {0}: health {1:F1}, {2}", fighter.name, fighter.m_fHealth, fighter.m_CurrentAilment));
			}
		}
	}
}
