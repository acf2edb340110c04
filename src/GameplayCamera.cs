using UnityEngine;

/// <summary>
/// Sits beside a Camera and frames the fighters that GameplayManager hands it.
/// </summary>
public class GameplayCamera : MonoBehaviour
{
	#region private-constants
	private const float c_fMinimumOrthographicSize = 5f;
	private const float c_fViewMargin = 1f;
	#endregion



	#region public-methods
	/// <summary>
	/// Moves to the position, then sizes the view so that the whole box, with a margin, is in view
	/// from there. The box need not be centred on the position.
	/// </summary>
	public void UpdateCameraPosition(Vector3 a_v3Position, Rect a_PlayerBoundingBox)
	{
		transform.position = a_v3Position;

		float halfWidth = Mathf.Max(a_PlayerBoundingBox.xMax - a_v3Position.x, a_v3Position.x - a_PlayerBoundingBox.xMin) + c_fViewMargin;
		float halfHeight = Mathf.Max(a_PlayerBoundingBox.yMax - a_v3Position.y, a_v3Position.y - a_PlayerBoundingBox.yMin) + c_fViewMargin;

		camera.orthographicSize = Mathf.Max(c_fMinimumOrthographicSize, halfHeight, halfWidth / camera.aspect);
	}
	#endregion
}
