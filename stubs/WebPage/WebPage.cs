// Stand-in for the web page that hosted the web player and its highscore server: it answers the
// game's Application.ExternalCall requests and calls back the Unity3dProxy object, as the page did.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class WebPage
{
	class Entry { public string name; public float score; }

	static readonly List<Entry> scores = new List<Entry>();

	public static void Attach()
	{
		scores.Clear();
		Host.page = Call;
	}

	static void Call(string function, object[] args)
	{
		switch (function)
		{
			case "Unity3dProxy.doSubmitHighScore":
				// args: game id, score, user name
				scores.Add(new Entry { name = Convert.ToString(args[2]), score = Convert.ToSingle(args[1]) });
				Answer("onSubmitHighScore", Table());
				break;
			case "Unity3dProxy.doLoadHighScores":
				Answer("onLoadHighScores", Table());
				break;
			default:
				Debug.Log("page: no function " + function);
				break;
		}
	}

	// The kept scores, best first, in the key=value&... form the game parses, each name escaped; it
	// opens with a status pair, as Unity3dProxy puts "Retrieved: " in front of the first key.
	static string Table()
	{
		List<Entry> best = scores.OrderByDescending(e => e.score).ToList();
		string s = "status=ok&count=" + best.Count;
		for (int i = 0; i < best.Count; i++)
			s += "&pn" + i + "=" + Uri.EscapeDataString(best[i].name) + "&ps" + i + "=" + best[i].score;
		return s;
	}

	// The page answers later, through the player's SendMessage to the object named Unity3dProxy.
	static void Answer(string method, string data)
	{
		Host.Post(() =>
		{
			GameObject proxy = GameObject.Find("Unity3dProxy");
			if (proxy == null)
				Debug.Log("page: SendMessage: object Unity3dProxy not found");
			else
				proxy.SendMessage(method, data);
		});
	}
}
