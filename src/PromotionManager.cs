/*
 * Holds the promotions in a fixed priority order and plugs them into the order-action queue. Awake
 * builds the list, Init initialises each promotion, and CheckToOpen asks each in turn at a check
 * point, stopping at the first that reports open. Execute runs that check for the map scene and,
 * once a promotion is open, takes the manager out of the queue and tells the queue whether to wait
 * for a popup.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using MTUnity;

/// <summary>
/// 促销流程返回结果信息
/// </summary>
public struct PromotionCheckResult
{
    /// <summary>
    /// 促销活动是否开启
    /// </summary>
    public bool IsOpen;

    /// <summary>
    /// 是否触发自动弹窗
    /// </summary>
    public bool HasPopup;

    /// <summary>
    /// 构造促销流程返回结果
    /// </summary>
    /// <param name="isOpen">促销活动是否开启</param>
    /// <param name="hasPopup">是否触发自动弹窗</param>
    public PromotionCheckResult(bool isOpen, bool hasPopup)
    {
        this.IsOpen = isOpen;
        this.HasPopup = hasPopup;
    }
}

/// <summary>
/// 短期促销管理器
/// </summary>
public class PromotionManager : Singleton<PromotionManager>, MTUnity.IOrderAction
{
    /// <summary>
    /// 促销活动列表
    /// </summary>
    private List<IPromotion> _promotions;

    /// <summary>
    /// 构造短期促销管理器
    /// </summary>
    private PromotionManager()
    {
    }

    private void Awake()
    {
        // Index in this list is the priority, 0 highest; CheckToOpen and both priority lookups
        // depend on it.
        _promotions = new List<IPromotion>();
        /* 按优先级顺序 */
        _promotions.Add(PromotionFeature.Instance);
        _promotions.Add(PromotionAmazonGift.Instance);
        _promotions.Add(PromotionFindDucks.Instance);
        _promotions.Add(PromotionDaily.Instance);
    }

    private void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus)
            return;

        if (GameManager.Instance.CurrSceneType == SceneType.MapScene)
        {
        }
    }

    /// <summary>
    /// 初始化
    /// </summary>
    public void Init()
    {
        // Depends on the list built in Awake, so it must run after Awake.
        for (int i = 0; i < _promotions.Count; ++i)
        {
            _promotions[i].Init();
        }
    }

    /// <summary>
    /// 按条件检查短期促销活动是否开启
    /// </summary>
    /// <param name="checkPoint">检测点</param>
    /// <returns>返回检查结果</returns>
    public PromotionCheckResult CheckToOpen(PromotionCheckPoint checkPoint)
    {
        // An empty list yields closed with no popup; if none opens, the last promotion's result is
        // returned.
        PromotionCheckResult result = new PromotionCheckResult(false, false);
        foreach (var promotion in _promotions)
        {
            // Each check can change that promotion's state, so promotions after the first open one
            // are not refreshed on this call.
            result = promotion.CheckToOpen(checkPoint);
            if (result.IsOpen)
            {
                break;
            }
        }

        return result;
    }

    /// <summary>
    /// 获取促销优先级
    /// </summary>
    /// <param name="promotion">促销活动</param>
    /// <returns>返回促销优先级索引</returns>
    public int GetPromotionPriority(IPromotion promotion)
    {
        // -1 when the promotion is not in the list.
        return _promotions.IndexOf(promotion);
    }

    /// <summary>
    /// 通过地图按钮类型获取对应促销优先级
    /// </summary>
    /// <param name="mapButtonType">地图按钮类型</param>
    /// <returns>返回若不为－１代表存在对应地图按钮类型</returns>
    public int GetPromotionPriorityByMapButtonType(Type mapButtonType)
    {
        // Returns the index of the first promotion whose map button type matches.
        for (int i = 0; i < _promotions.Count; ++i)
        {
            if (_promotions[i].MapButtonType == mapButtonType)
            {
                return i;
            }
        }

        return -1;
    }

    /// <summary>
    /// 获取OrderAction类型
    /// </summary>
    /// <returns></returns>
    public IOrderActionType CurrOrderActionType()
    {
        return IOrderActionType.Promotion;
    }

    /// <summary>
    /// 触发领取逻辑
    /// 
    /// 返回值说明:
    /// true: 外部需要等待调用者完成后才进行下一个
    /// false: 外部不需要等待直接进入下一个
    /// 
    /// </summary>
    /// <returns></returns>
    public bool Execute()
    {
        if (GameManager.Instance.CurrSceneType == SceneType.MapScene)
        {
            // On the map scene nothing is checked unless the hop environment status is Normal;
            // other scenes go straight to the check.
            if (HopEnvController.Current.Status != HopEnvStatus.Normal)
            {
                return false;
            }
        }

        var result = CheckToOpen(PromotionCheckPoint.MapScene);
        if (result.IsOpen)
        {
            // After a promotion opens the manager leaves the order-action queue; when none opens
            // it does not unregister.
            OrderActionManager.UnRegisterAction(this);

            return result.HasPopup;
        }
        else
        {
            return false;
        }
    }
}
