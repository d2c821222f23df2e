/*
 * Holds the level and tournament lists set up in the inspector, and exposes them through static
 * accessors once Start has stored the instance. Until then, any static accessor use would
 * dereference a null instance. It also keeps one static TournamentStandings that collects points
 * across the races of a cup and stays sorted by score.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class Levels : MonoBehaviour {

	[Serializable]
	public class LevelData {		
		public Texture2D mainMenuThumb;
		public Texture2D loadingScreenBackground;
		public string screenID;
		public string levelName;
		/// <summary>
		/// The rank sets the display order. Lower values come first because all sorts the list by
		/// rank.
		/// </summary>
		public int rank = 100;
		public string screenName {
			get { return translator.Translate(screenID); }
		}
		private Translator _translator;
		/// <summary>
		/// The translator is fetched on first use instead of at load time, since these objects are
		/// created by serialization and have no initialization hook here.
		/// </summary>
		private Translator translator {
			get { 
				if (_translator == null) { _translator = Languages.GetTranslator("levels"); }
				return _translator; 
			}
		}
	}

	[Serializable]
	public class TournamentData {
		public Texture2D cupImage;
		public string cupNameID;
		public List<int> indices = new List<int>(3);
	}

	public List<LevelData> levelData;
	public List<TournamentData> tournamentData;

	private static Levels instance;
	public static TournamentStandings standings = new TournamentStandings();

	void Start() {
		instance = this;
	}

	public static List<LevelData> all {
		get {
			// The shared list is sorted in place on every read, so indices into Levels.all refer
			// to this sorted order.
			instance.levelData.Sort(new SortRank());
			return instance.levelData;
		}
	}

	public static List<TournamentData> tournaments {
		get {
			return instance.tournamentData;
		}
	}

	class SortRank : IComparer<LevelData>
	{
	    public int Compare(LevelData lhs, LevelData rhs)
	    {
	    	// Ascending by rank; equal ranks compare as 0 and may end up in any relative order.
	    	return lhs.rank != rhs.rank ? lhs.rank > rhs.rank ? 1 : -1 : 0;
	    }
	}

	public class TournamentStandings {
		public class Standing {
			public VehicleIdentity id;
			public int score;
			public Texture2D icon;
			public string name;
			public bool player;

			public Standing(VehicleIdentity id, int score, Texture2D ic, string nm, bool isPlayer) {
				this.id = id;
				this.score = score;
				icon = ic;
				name = nm;
				player = isPlayer;
			}
		}
		
		public List<Standing> standings = new List<Standing>();
		
		static int CompareStandingsByScore(Standing a, Standing b) {
			// The arguments are swapped so that higher scores sort first.
			return b.score.CompareTo(a.score);
		}
		
		/// <summary>
		/// Adds the amount to an existing entry for this vehicle, or creates one with the given
		/// icon and name. It then re-sorts, so index 0 is always the leader.
		/// </summary>
		public void Score(VehicleIdentity id, int amount, Texture2D icon, string name, bool isPlayer) {
			bool found = false;
			foreach (Standing standing in standings) {
				if (standing.id == id) {
					found = true;
					standing.score += amount;
					break;
				}
			}
			if (!found)
				standings.Add(new Standing(id, amount, icon, name, isPlayer));
			standings.Sort(CompareStandingsByScore);
		}

		public void Clear() {
			standings.Clear();
		}

		/// <summary>
		/// Returns null for any rank outside 0 to Count - 1.
		/// </summary>
		public Standing GetByRank(int rank) {
			if (rank < 0 || standings.Count <= rank)
				return null;
			return standings[rank];
		}

		public int GetRank(VehicleIdentity vi) {
			for (int i = 0; i < standings.Count; i++)
				if (standings[i].id == vi)
					return i;
			return -1;
		}
	}
}
