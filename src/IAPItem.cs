/// <summary>
/// One store product: iapID is what the store is asked to sell and reports back, iapKey the
/// game's product key.
/// </summary>
public class IAPItem
{
    public string iapID = string.Empty;
    public string iapKey = string.Empty;
}
