/*
 * Chooses a random item for a racer, weighted by rank and filtered by vehicle and distance to the
 * next racer.
 */
using UnityEngine;
using System.Collections.Generic;

public class ItemListing : MonoBehaviour
{
    public List<Item> items;

    public Item PickRandom (VehicleIdentity vid, RacePosition racePosition)
    {
        int rank = racePosition.currentRank;
        // The decremented rank indexes oddsPerRank. At rank 0 the distance lookup is skipped and
        // distanceToNext stays 0.
        rank--;
        List<float> distribution = new List<float> ();
        List<Item> pool = new List<Item> ();
        float total = 0.0f;
        
        float distanceToNext = 0.0f;

        if (rank > 0) {
            RacePosition next = racePosition.GetNextOpponent();
            distanceToNext = racePosition.GetDistanceToCar (next);
        }

        foreach (Item i in items) {
            // An item qualifies only when the distance to the next racer is no more than its
            // minimumDistanceToNextRacer.
            if (i.minimumDistanceToNextRacer >= distanceToNext) {
                if (i.canBeUsedBy == vid || i.canBeUsedBy == VehicleIdentity.All) {
                    pool.Add (i);
                    float odds = 1.0f;
                    
                    if (i.oddsPerRank.Count > 0) {
                        // Ranks past the end of the list use the last weight. With odds [0.1, 0.3,
                        // 0.6], rank 1 gets 0.3 and rank 5 gets 0.6.
                        odds = i.oddsPerRank[i.oddsPerRank.Count - 1];
                        if (rank < i.oddsPerRank.Count - 1) {
                            odds = i.oddsPerRank[rank];
                        }
                    }
                    
                    distribution.Add (odds);
                    total += odds;
                }
            }
        }
        
        for (int i = 0; i < distribution.Count; i ++) {
            // Scales the weights to sum to 1; if the pool is empty this loop has nothing to do.
            distribution [i] /= total;
        }
        
        return Utils.PickRandom (pool, distribution);
    }
}
