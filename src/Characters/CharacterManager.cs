using UnityEngine;

namespace ERCharManager
{
	/// <summary>
	/// Who steers a fighter slot: nobody, a player or the computer.
	/// </summary>
	public enum eCMInput
	{
		eCMINone,
		eCMIPlayer,
		eCMICPU
	}

	/// <summary>
	/// The match's four fighter slots, each a fighter and its input style, as the scene sets them.
	/// </summary>
	public class CharacterManager : MonoBehaviour
	{
		#region public-fields
		public GameObject[] m_gOCharacterArray = new GameObject[4];
		public eCMInput[] m_InputStyleArray = new eCMInput[4];
		#endregion



		#region public-methods
		public eCMInput[] getInputStyleArray()
		{
			return m_InputStyleArray;
		}

		/// <summary>
		/// Null for an empty slot.
		/// </summary>
		public GameObject getCharacterArray(int a_iSlot)
		{
			return m_gOCharacterArray[a_iSlot];
		}
		#endregion
	}
}
