using UnityEngine;

using ProjectileBase;

namespace ERCharacter
{
	/// <summary>
	/// A fighter. Items read its input ID, facing and head mount, hurt it and give it ailments.
	/// </summary>
	public class CharacterBase : MonoBehaviour
	{
		#region private-constants
		private const float c_fStartingHealth = 100f;
		/// <summary>
		/// An ailment lasts this many frames from the last time it was applied.
		/// </summary>
		private const int c_iAilmentLengthFrames = 60;
		#endregion



		#region public-fields
		public int m_iInputID;
		public bool m_bFaceRight = true;
		public Transform m_THeadEquip;

		public float m_fHealth = c_fStartingHealth;
		public eAilment m_CurrentAilment = eAilment.eAilNA;
		#endregion



		#region private-fields
		private int m_iAilmentEndTick;
		#endregion



		#region MonoBehaviour-loop
		void Update()
		{
			if (m_CurrentAilment != eAilment.eAilNA && Time.frameCount >= m_iAilmentEndTick)
			{
				m_CurrentAilment = eAilment.eAilNA;
			}
		}
		#endregion



		#region public-methods
		public int getInputID()
		{
			return m_iInputID;
		}

		public bool getDirectionFaceRight()
		{
			return m_bFaceRight;
		}

		public Transform getHeadEquipTransform()
		{
			return m_THeadEquip;
		}

		/// <summary>
		/// Gives the ailment for a fixed number of frames from now. Applying it again extends it.
		/// </summary>
		public void AttemptApplyAilment(eAilment a_Ailment)
		{
			if (a_Ailment != eAilment.eAilNA)
			{
				m_CurrentAilment = a_Ailment;
				m_iAilmentEndTick = Time.frameCount + c_iAilmentLengthFrames;
			}
		}

		/// <summary>
		/// Health falls by the attack power scaled by the attacker's stat (100 is even), spread at
		/// random by the damage's randomize range. Then the damage's ailment may take hold.
		/// </summary>
		public bool AttemptInflictInjuryToMe(Vector3 a_v3HitOrigin, sDamage a_Damage, float a_fAttackStat, bool a_bProjectile)
		{
			float injury = a_Damage.f_sDAttackPower * a_fAttackStat / 100f;
			injury = injury * (1f + Random.Range(-a_Damage.f_sDRandomizeRange, a_Damage.f_sDRandomizeRange));
			m_fHealth = m_fHealth - injury;

			if (Random.value < a_Damage.f_sDAilmentProbability)
			{
				AttemptApplyAilment(a_Damage.eA_sDAilmentType);
			}
			return true;
		}
		#endregion
	}
}
