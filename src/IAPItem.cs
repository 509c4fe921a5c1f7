/// <summary>
/// One store product: iapID is what the store is asked to sell and reports back, iapKey the
/// game's product key, price the local price the store shows for it.
/// </summary>
public class IAPItem
{
    public string iapID = string.Empty;
    public string iapKey = string.Empty;
    public string price = string.Empty;
}
