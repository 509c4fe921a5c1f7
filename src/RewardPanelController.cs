using UnityEngine;

/// <summary>
/// Steps through the panels shown after a level win. Each panel reports when it is done.
/// </summary>
public class RewardPanelController
{
    private int _finishedCount = 0;
    public void FinishOnePanel()
    {
        _finishedCount++;
        Debug.Log("RewardPanelController: panel " + _finishedCount + " finished");
    }
}
