/*
 * Sorts vehicles by sortRank, lowest first, and stores each vehicle's menu data: names translated
 * through the "vehicles" translator, icons, the levels that must be finished to unlock it, and the
 * stat bars shown in menus.
 */
using UnityEngine;
using System.Collections.Generic;

public class CarInterfaceComparer : IComparer<CarInterface>
{
	public int Compare(CarInterface a, CarInterface b)
	{
		return a.sortRank.CompareTo(b.sortRank);
	}
}

public class CarInterface : MonoBehaviour
{
	public string screenID = "Piet";
	public string vehicleNameID = "Piet";

	private Translator _translator;

	public string screenName
	{
		get
		{
			return translator.Translate(screenID);
		}
	}
	
	public string vehicleScreenName
	{
		get
		{
			return translator.Translate(vehicleNameID);
		}
	}
	
	/// <summary>
	/// The translator is fetched on first use and reused afterward.
	/// </summary>
	private Translator translator
	{
		get
		{
			if (_translator == null)
			{
				_translator = Languages.GetTranslator("vehicles");
			}
			
			return _translator;
		}
	}

	public Texture2D HUDMug;
	public Texture2D mainMenuIcon;
	public Texture2D resultIcon;
    public VehicleIdentity vehicleID;
	public int sortRank;
	
	public List<string> levelsFinishedToUnlock = new List<string>();

	public float mainMenuScaling = 1f;
	
	public float accelleration = 0.6f;
	public float speed = 0.3f;
	public float handling = 1f;
}
