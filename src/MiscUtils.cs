using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public static class MiscUtils
{
    /// <summary>
    /// Puts one reward item per award under parent, each with its FlyProp, flying in from target;
    /// onDone is called once they have landed (the next frame). Returns the items' transforms in
    /// award order.
    /// </summary>
    public static List<Transform> CreateGiftRewards(List<SystemAwardItem> items, Transform parent, Transform target, Action onDone)
    {
        List<Transform> rewards = new List<Transform>();
        SystemAwardItemView lastView = null;
        for (int i = 0; i < items.Count; i++)
        {
            GameObject reward = new GameObject("GiftReward" + i);
            reward.transform.SetParent(parent, false);
            if (target != null)
            {
                reward.transform.position = target.position;
            }
            lastView = reward.AddComponent<SystemAwardItemView>();
            lastView.UpdateView(items[i]);

            GameObject fly = new GameObject("FlyProp");
            fly.transform.SetParent(reward.transform, false);
            fly.AddComponent<FlyProp>().item = items[i];
            rewards.Add(reward.transform);
        }
        if (lastView == null)
        {
            if (onDone != null)
            {
                onDone();
            }
        }
        else
        {
            lastView.StartCoroutine(FlyIn(rewards, onDone));
        }
        return rewards;
    }

    private static IEnumerator FlyIn(List<Transform> rewards, Action onDone)
    {
        yield return null;
        foreach (Transform reward in rewards)
        {
            if (reward != null)
            {
                reward.localPosition = Vector3.zero;
            }
        }
        if (onDone != null)
        {
            onDone();
        }
    }
}
