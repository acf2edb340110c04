/*
 * Keeps the gameplay camera on the player-controlled characters and draws a numbered tag above
 * each one. Update averages the positions of slots whose input style is player, bounds them with a
 * rectangle and passes both to the camera. OnGUI projects the same characters to the viewport and
 * labels them. A slot counts only while its input style is player.
 */
using UnityEngine;

using ERCharManager;

public class GameplayManager : MonoBehaviour
{

	#region private-constants
	private const float c_fLabelTopLimit = 0.9f;
	private const float c_fLabelBottomLimit = 0.0125f;
	private const float c_fLabelWidth = 24f;
	private const float c_fLabelHeight = 24f;
	private const float c_fLabelYAxisShift = 48f;
	private const float c_fLabelLeftLimit = 0.05f;
	private const float c_fLabelRightLimit = 0.95f;
	private const float c_fLabelXAxisShift = 12f;
	#endregion


	#region public-fields
	public CharacterManager m_CharacterManager;

	public GameplayCamera m_Camera;
	#endregion




	#region public-methods
	#region monobehaviour-loop
	/// <summary>
	/// Forces one garbage collection as the scene starts, before any gameplay frame runs.
	/// </summary>
	void Start ()
	{
		System.GC.Collect ();
	}

	void Update ()
	{
		UpdateCameraPosition ();
	}

	void OnGUI ()
	{
		GUI.depth = 0;

		// Only the first four slots are labelled, so the input-style array must hold at least four
		// entries.
		eCMInput[] InputStyleArray = m_CharacterManager.getInputStyleArray ();
		for(int characterCounter = 0; characterCounter < 4; characterCounter++)
		{
			GameObject characterObject = m_CharacterManager.getCharacterArray(characterCounter);
			if(characterObject != null && InputStyleArray[characterCounter] == eCMInput.eCMIPlayer)
			{
				string label = string.Format("{0:n0}P", characterCounter + 1);
				// Viewport coordinates run from 0 to 1 with y upward. Below they become screen
				// pixels with y downward, as GUI expects, clamped to the limits so a character off
				// screen keeps its tag at the edge.
				Vector3 screenPos = m_Camera.camera.WorldToViewportPoint(characterObject.transform.position);


				if(screenPos.x < c_fLabelLeftLimit)
				{
					screenPos.x = c_fLabelLeftLimit * Screen.width;
				} else
				if(screenPos.x > c_fLabelRightLimit)
				{
					screenPos.x = c_fLabelRightLimit * Screen.width;
				} else
				{
					screenPos.x = screenPos.x * Screen.width;
				}

				if(screenPos.y < c_fLabelBottomLimit)
				{
					screenPos.y = (1f - c_fLabelBottomLimit) * Screen.height;
				} else
				if(screenPos.y > c_fLabelTopLimit)
				{
					screenPos.y = (1f - c_fLabelTopLimit) * Screen.height;
				} else
				{
					// Flips y into GUI space: viewport y 0.5 on a 600-pixel-high screen gives 300.
					// A character below the bottom limit is pinned at 0.9875 of the height.
					screenPos.y = (-screenPos.y + 1f) * Screen.height;
				}

				// Shifts the 24x24 box 12 pixels left and 48 up, so the tag sits above the
				// character rather than over it.
				GUI.Label(new Rect(screenPos.x - GameplayManager.c_fLabelXAxisShift, screenPos.y - GameplayManager.c_fLabelYAxisShift, c_fLabelWidth, c_fLabelHeight), label);
			}
		}
	}
	#endregion // monobehaviour-loop
	#endregion // public-methods



	#region private-methods
	/// <summary>
	/// Every player slot needs a non-null character, since positions are read here without a null
	/// check. Example: players at (0,0) and (4,-2) give a camera target of (2,-1,-10) and a box
	/// spanning x 0..4 and y -2..0.
	/// </summary>
	void UpdateCameraPosition ()
	{
		bool isActivePlayersPresent = false;

		eCMInput[] inputStyleArray = m_CharacterManager.getInputStyleArray ();
		for (int inputCounter = 0; inputCounter < inputStyleArray.Length; inputCounter++)
		{
			if (inputStyleArray[inputCounter] == eCMInput.eCMIPlayer)
			{
				isActivePlayersPresent = true;
			}
		}

		Rect playerBoundingBox = new Rect (0f, 0f, 0f, 0f);
		Vector3 camPos = Vector3.zero;
		int numActivePlayers = 0;

		if(isActivePlayersPresent)
		{
			for (int characterCounter = 0; characterCounter < inputStyleArray.Length; characterCounter++)
			{
				if (inputStyleArray[characterCounter] == eCMInput.eCMIPlayer)
				{
					numActivePlayers++;

					GameObject characterObject = m_CharacterManager.getCharacterArray(characterCounter);

					camPos = new Vector3(camPos.x + characterObject.transform.position.x, camPos.y + characterObject.transform.position.y, -10f);

					if (numActivePlayers == 1)
					{
						// The first player seeds a zero-size box. Rect's min and max setters below
						// move one edge and keep the opposite one, so the box only grows.
						playerBoundingBox = new Rect(characterObject.transform.position.x, characterObject.transform.position.y, 0f, 0f);
					}
					else
					{
						if (playerBoundingBox.xMin > characterObject.transform.position.x)
						{
							playerBoundingBox.xMin = characterObject.transform.position.x;
						}
						
						if (playerBoundingBox.yMin > characterObject.transform.position.y)
						{
							playerBoundingBox.yMin = characterObject.transform.position.y;
						}
						
						if (playerBoundingBox.xMax < characterObject.transform.position.x)
						{
							playerBoundingBox.xMax = characterObject.transform.position.x;
						}
						
						if (playerBoundingBox.yMax < characterObject.transform.position.y)
						{
							playerBoundingBox.yMax = characterObject.transform.position.y;
						}
					}
				}
			}
		}

		// With no player slots nothing is sent, which also avoids dividing by a zero count.
		if(isActivePlayersPresent)
		{
			camPos = new Vector3 (camPos.x / numActivePlayers, camPos.y / numActivePlayers, -10f);

			m_Camera.UpdateCameraPosition(camPos, playerBoundingBox);
		}
	}
	#endregion
}
