/*
 * Base component whose empty virtual Execute subclasses override with one action.
 */
using UnityEngine;

public class ProjectBaseEvent : MonoBehaviour
{
    public virtual void Execute()
    {

    }
}
