/*
 * Builds the list of loading-screen tips for a level. The level's own tip set comes first, then
 * the general tips, each group shuffled, and all of them are translated and prefixed. Depending on
 * sorting, the whole list may be shuffled again. The tip property then returns the tips one by one
 * in a repeating cycle.
 */
using UnityEngine;
using System;
using System.Collections.Generic;


[Serializable]
public class TipSet{
	public List<string> tipIDs;
	public string levelName = "general";
}

public class Tips : MonoBehaviour
{
	private List<string> allTips;

	public TipSet generalTips = new TipSet();
	public List<TipSet> levelTipSets = new List<TipSet>();
	private Translator translator;

	public void GetTipsForLevel(string levelName)
	{
		translator = Languages.GetTranslator("tips");
		allTips = new List<string>();

		//Get the ids to match our levels

		List<string> levelChosenTips = new List<string>();
		foreach(var set in levelTipSets)
		{
			// If several sets share the level name, the last one found wins.
			if(set.levelName == levelName)
			{
				levelChosenTips = Shuffle(set.tipIDs);
			}
		}

		List<string> shuffled = Shuffle(generalTips.tipIDs);

		if(levelChosenTips.Count > 0)
		{
			allTips.AddRange(levelChosenTips);
		}

		if(shuffled.Count > 0)
		{
			allTips.AddRange(shuffled);
		}

		for(int i = 0; i < allTips.Count; ++i)
		{
			// Every tip is stored already translated, with the translation of "TIP" put in front
			// of it.
			allTips[i] = translator.Translate("TIP") + translator.Translate(allTips[i]);
		}

		if(sorting == TipSorting.levelTipsPlusGeneralInRandomOrder){
			allTips = Shuffle(allTips);
		}
	}

	List<string> Shuffle(List<string> list)
	{
		// Empty lists are returned as is, not copied.
		if(list.Count == 0) return list;

		List<string> shuffled = new List<string>();
		int count = list.Count;
		for(int i = 0; i < count; ++i)
			shuffled.Add(Utils.PickRandomAndRemove(list));
		return shuffled; 
	}

	/// <summary>
	/// Starting at -1 makes the first read return index 0, and the modulo wraps back to 0 after the
	/// last tip.
	/// </summary>
	int tipIndex = -1;
	public string tip {
		get {
			tipIndex++; 
			tipIndex %= allTips.Count;
			return allTips[tipIndex];
		}
	}

	public TipSorting sorting = TipSorting.levelTipsFirst;
}
