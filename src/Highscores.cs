/*
 * Holds the highscore table and talks to the hosting web page through Application.ExternalCall.
 * RetreiveScores and SubmitScore send requests, and the page's replies come back as
 * OnHighscoresRetrieved and OnHighscoreSubmitted. Both replies rebuild results from a string of
 * key=value pairs joined by '&', and the static status strings record the last request or reply.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class Highscores : MonoBehaviour {
	Vector2 scroll;
	public bool loadHighscoresOnStart; 		
		
	/// <summary>
	/// One table row; a Result with a null name shows empty strings, which HighscoreInterface uses
	/// for padding rows.
	/// </summary>
	public class Result {
		public float score;
		public string name;
		public int rank = -1;
		
		public Result() {
		}
		
		public string screenRank {
			get { return name==null?string.Empty:rank.ToString(); }
		}
		
		public string screenScore {
			get { return name==null?string.Empty:score.ToString(); }
		}
		
		public string screenName {
			get { return name==null?string.Empty:name; }
		}
		
		/// <summary>
		/// Reads the keys pn and ps with the index appended, so row 0 reads pn0 and ps0 and gets
		/// rank 1; a missing key or an unparsable score throws.
		/// </summary>
		public Result(Dictionary<string, string> d, int count) {
 			string n = "pn"+count;
			string s = "ps"+count;
			name = d[n];
			score = float.Parse(d[s]);
			rank = count + 1;
		}
		
		public Result(int r, float s, string n) {
			rank = r;
			score = s;
			name = n;
		}
	}
	
	public List<Result> results = new List<Result>();
	
	public static string leaderBoardStatusText = "no highscores";
	public static string submitStatusText = string.Empty;
	
	public void OnHighscoresRetrieved(string data) {
		leaderBoardStatusText = "HIGHSCORE LIST CALLBACK - message - '" + data + "'";
		UploadScores(data);
	}
	
	public void OnHighscoreSubmitted(string data) {
		submitStatusText = "HIGHSCORE SUBMISSION CALLBACK - message = '" + data + "'";
		UploadScores(data);
	}
	
	void Start () {
		if(loadHighscoresOnStart) {
			RetreiveScores();
		}
	}
		
	public void RetreiveScores() {
		leaderBoardStatusText = "Retrieving highscores from External for game '"+Unity3dProxy.gameIdToLoad+"'";
		Application.ExternalCall("Unity3dProxy.doLoadHighScores",Unity3dProxy.gameIdToLoad);
	}
	
	/// <summary>
	/// Parses "key=value" pairs joined by '&amp;', each key and value unescaped after the split. A
	/// pair without '=' throws and a repeated key throws on Add; both are caught by the caller.
	/// </summary>
	Dictionary<string, string> CreateDictionary(string s) {
		Dictionary<string, string> r = new Dictionary<string, string>();
		string[] topLevelSplit = s.Split('&');
		foreach(string pair in topLevelSplit) { 
			string[] kv = pair.Split('=');
			string key = WWW.UnEscapeURL(kv[0]).Trim();
			string val = WWW.UnEscapeURL(kv[1]).Trim();
			r.Add(key, val);
		}
		return r;
	}
	
	void UploadScores(string xml) {
		// results is replaced before parsing, so a failure leaves only the rows read before it.
		// Example: count=2&pn0=A&ps0=50&pn1=B&ps1=40 gives A ranked 1 and B ranked 2.
		results = new List<Result>(100);
		try { 
			Dictionary<string, string> d = CreateDictionary(xml);
			int count = int.Parse(d["count"]);
			for(int i=0;i<count;i++) {
				results.Add(new Result(d, i));
			}
		} catch(Exception e) {
			Debug.LogWarning("Error while parsing highscore table: "+e);
		}	
	}

	/// <summary>
	/// Splits the text at '&lt;', '&gt;' and '/', then returns the value, quotes removed, of the
	/// first piece whose name before '=' contains tms; returns &lt;nokey&gt; when no piece matches.
	/// </summary>
	string GetKey(string xml) {
		string[] k = xml.Split('<', '>', '/');
		foreach(string kv in k) {
			if(kv.Contains("=")) {
				string[] split = kv.Split('=');
				Debug.Log(split[0]);
				if(split[0].Contains("tms")) {
					string r = split[1].Trim();
					r = r.Replace("\"","");
					return r;
				}
			}			
		}
		return "<nokey>";
	}
	
	int submitScore;
	int submitLevel;
	
	/// <summary>
	/// Keeps score and level for UploadKey; only the score goes to the page here, with the game id
	/// and user name from Unity3dProxy.
	/// </summary>
	public void SubmitScore(int score, int level) {
		submitStatusText = "Submitting '"+score+"' of username '"+Unity3dProxy.userNameToSend+" to External...";
		submitScore = score;
		submitLevel = level;
		Application.ExternalCall("Unity3dProxy.doSubmitHighScore",Unity3dProxy.gameIdToLoad, submitScore, Unity3dProxy.userNameToSend);
	}

	/// <summary>
	/// Sends the stored level and score, with the key taken from data by GetKey.
	/// </summary>
	void UploadKey(string data) {
		Application.ExternalCall("SubmitScore",submitLevel.ToString(),submitScore.ToString(),GetKey(data),string.Empty);
	}
}
