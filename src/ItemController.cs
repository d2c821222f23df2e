/*
 * Abstract base for items. It stores the owning object, has wait bounds that default to -1, and
 * requires Activate and an AI usage test; OnPickedUp does nothing unless overridden.
 */
using UnityEngine;

public abstract class ItemController: MonoBehaviour
{
    /* The player that triggered it.*/
    protected GameObject _owner;
    public float minWait = -1;
    public float maxWait = -1;

    public GameObject owner {
        get { 
            return _owner;
        }

        set {
            _owner = value;
        }
    }

    public abstract void Activate (GameObject caller);
    public abstract bool AICondition (RacePosition caller);
    
    public virtual void OnPickedUp () {}
}
