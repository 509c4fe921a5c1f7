using UnityEngine;

/// <summary>
/// Tutorial steps on the map. TutoDone records that the step the player was guided through is
/// done.
/// </summary>
public class TutorManager : MTUnity.Singleton<TutorManager>
{
    private int _doneCount;

    public void TutoDone()
    {
        _doneCount++;
        Debug.Log("TutorManager: tutorial step done (" + _doneCount + ")");
    }
}
