/*
 * Serializable settings for one pickup: the prefab and icon, how it is used, a distance limit,
 * which vehicles may receive it, and weights per rank used by ItemListing.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class Item
{
    public enum ItemType
    {
        thrown,
        used,
        Hypnotee
    }
    
    public GameObject spawnedObjectPrefab;
    public Texture2D icon;
    public ItemType type = ItemType.used;
    public float minimumDistanceToNextRacer = 0;

    public VehicleIdentity canBeUsedBy = VehicleIdentity.All;
    public List<float> oddsPerRank = new List<float> ();
}
