namespace Items
{
	/// <summary>
	/// The states of an item's per-frame state machine, from birth to destruction.
	/// </summary>
	public enum eItemState
	{
		eISBirthInactive,
		eISPlantedInactive,
		eISHeldInactive,
		eISEquipped,
		eISAirbornActive,
		eISPlantedActive,
		eISPossessionDestruct,
		eISUnpossessedDestruct
	}
}
