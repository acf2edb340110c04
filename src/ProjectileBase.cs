using UnityEngine;

namespace ProjectileBase
{
	public enum eElement
	{
		eElementNA,
		eElementElectric
	}

	public enum eAilment
	{
		eAilNA,
		eAilMystify,
		eAilParalyze
	}

	/// <summary>
	/// What an attack hands to the fighter that it hits.
	/// </summary>
	public struct sDamage
	{
		public Vector3 v3_sDLocalPosition;
		public float f_sDHitBoxWidth;
		public float f_sDHitBoxHeight;
		public eElement eEl_sDElementType;
		public float f_sDAttackPower;
		public float f_sDXAxisAtkForce;
		public float f_sDYAxisAtkForce;
		public float f_sDDizzyPower;
		public float f_sDStunForce;
		public float f_sDBlockedStunForce;
		public float f_sDBlockedElementalDrain;
		public eAilment eA_sDAilmentType;
		/// <summary>
		/// From 0 (never) to 1 (always).
		/// </summary>
		public float f_sDAilmentProbability;
		/// <summary>
		/// The injury is spread at random by up to this fraction either way.
		/// </summary>
		public float f_sDRandomizeRange;

		public void Initialize()
		{
			v3_sDLocalPosition = Vector3.zero;
			f_sDHitBoxWidth = 0f;
			f_sDHitBoxHeight = 0f;
			eEl_sDElementType = eElement.eElementNA;
			f_sDAttackPower = 0f;
			f_sDXAxisAtkForce = 0f;
			f_sDYAxisAtkForce = 0f;
			f_sDDizzyPower = 0f;
			f_sDStunForce = 0f;
			f_sDBlockedStunForce = 0f;
			f_sDBlockedElementalDrain = 0f;
			eA_sDAilmentType = eAilment.eAilNA;
			f_sDAilmentProbability = 0f;
			f_sDRandomizeRange = 0f;
		}
	}
}
