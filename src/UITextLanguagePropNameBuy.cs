/// <summary>
/// Name of a prop on its buy button, from the language entry
/// "startProp.buyName.TYPE" for a start prop or "gameProp.buyName.TYPE" for an in-level prop.
/// </summary>
public class UITextLanguagePropNameBuy : UITextLanguage
{
    public void SetProp(StartPropType prop)
    {
        langKey = "startProp.buyName." + prop;
        Refresh();
    }

    public void SetProp(PropsType prop)
    {
        langKey = "gameProp.buyName." + prop;
        Refresh();
    }
}
