using System;

/// <summary>
/// A short-term sale that PromotionManager checks in priority order. Each one owns a map button
/// type and a gift box type, and offers at most one gift at a time.
/// </summary>
public interface IPromotion
{
    Type MapButtonType { get; }

    Type GiftBoxType { get; }

    /// <summary>
    /// True while a gift is offered and its time has not run out.
    /// </summary>
    bool IsOpen { get; }

    /// <summary>
    /// Open and with its assets ready.
    /// </summary>
    bool CanShow { get; }

    DiamondPayItem CurrentGift { get; }

    void Init();

    PromotionCheckResult CheckToOpen(PromotionCheckPoint checkPoint);

    /// <summary>
    /// Seconds left of the current gift, or -1 when there is none.
    /// </summary>
    int GetCurrentGiftLeftTime();

    void Reset();
}
