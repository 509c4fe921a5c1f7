using MTUnity;
using UnityEngine;

/// <summary>
/// Plain stand-in for video ads: the "watch an ad for more" button of a reward box. It is shown only when asked to be and a
/// video ad can be watched; there are no ads here, so it always hides. Hiding a shown button
/// raises ADS_BUTTON_HIDE.
/// </summary>
public class AdsButtonTaskReward : MonoBehaviour
{
    private const string AdsButtonHideEvent = "ADS_BUTTON_HIDE";

    public void CheckVisibleAndSetActive(bool active)
    {
        bool visible = active && IsVideoAdReady();
        bool wasVisible = gameObject.activeSelf;
        gameObject.SetActive(visible);
        if (wasVisible && !visible)
        {
            EventManager.ExecuteEvent(AdsButtonHideEvent);
        }
    }

    private static bool IsVideoAdReady()
    {
        return false;
    }
}
