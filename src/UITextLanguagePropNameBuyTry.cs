/// <summary>
/// Title offering a prop to buy and try, from the language entry
/// "startProp.buyTryName.TYPE" for a start prop or "gameProp.buyTryName.TYPE" for an in-level prop.
/// </summary>
public class UITextLanguagePropNameBuyTry : UITextLanguage
{
    public void SetProp(StartPropType prop)
    {
        langKey = "startProp.buyTryName." + prop;
        Refresh();
    }

    public void SetProp(PropsType prop)
    {
        langKey = "gameProp.buyTryName." + prop;
        Refresh();
    }
}
