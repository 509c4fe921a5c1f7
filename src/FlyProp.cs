using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// A reward item that flies to its top bar counter. Fly sends a copy of it from the Effect layer
/// (so hiding the item does not stop the flight): onArrive is called when it lands FlyDuration
/// seconds later, onDone on the frame after.
/// </summary>
public class FlyProp : MonoBehaviour
{
    public const float FlyDuration = 0.5f;

    public SystemAwardItem item = new SystemAwardItem(SysteItemType.Diamond, 0, 0);

    public void Fly(Action onArrive = null, Action onDone = null)
    {
        GameObject flyer = new GameObject(gameObject.name + "_Fly");
        flyer.transform.SetParent(MTUnity.Singleton<UIManager>.Instance.GetHolderByType(UIHolderType.Effect), false);
        flyer.transform.position = transform.position;
        FlyProp runner = flyer.AddComponent<FlyProp>();
        runner.item = item;
        runner.StartCoroutine(runner.FlyToCounter(onArrive, onDone));
    }

    private IEnumerator FlyToCounter(Action onArrive, Action onDone)
    {
        yield return new WaitForSeconds(FlyDuration);
        UserInfo userInfo = UserInfo.Current;
        if (userInfo != null && item != null)
        {
            if (item.type == SysteItemType.Diamond)
            {
                transform.position = userInfo.GetGoldViewPos();
            }
            else if (item.type == SysteItemType.Star)
            {
                transform.position = userInfo.GetStarViewPos();
            }
        }
        if (onArrive != null)
        {
            onArrive();
        }
        yield return null;
        if (onDone != null)
        {
            onDone();
        }
        Destroy(gameObject);
    }
}
