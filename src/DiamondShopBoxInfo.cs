using System;

/// <summary>
/// Why the currency shop opens: where the payment starts, the prop purchase waiting for currency
/// (if any), the panel the shop was opened from and the shop tab to show.
/// </summary>
public class DiamondShopBoxInfo
{
    public readonly PaySourceVia payVia;
    public readonly PropBuyInfo propBuyInfo;
    public readonly Type fromPanelType;
    public readonly string tab;

    public DiamondShopBoxInfo(PaySourceVia payVia, PropBuyInfo propBuyInfo, Type fromPanelType, string tab)
    {
        this.payVia = payVia;
        this.propBuyInfo = propBuyInfo;
        this.fromPanelType = fromPanelType;
        this.tab = tab;
    }
}
