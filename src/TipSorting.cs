// Order of the loading screen tips: the level's own first, or all mixed at random.
public enum TipSorting
{
	levelTipsFirst,
	levelTipsPlusGeneralInRandomOrder,
}
