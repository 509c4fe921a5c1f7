using UnityEngine;

/// <summary>
/// An area of the map. Its objects are art that this project does not load, so caching them
/// before a map switch has nothing to keep.
/// </summary>
public class MapArea : MonoBehaviour
{
    public void CashGameObject()
    {
    }
}
