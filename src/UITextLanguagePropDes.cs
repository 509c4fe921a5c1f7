/// <summary>
/// Description of a prop, from the language entry
/// "startProp.des.TYPE" for a start prop or "gameProp.des.TYPE" for an in-level prop.
/// </summary>
public class UITextLanguagePropDes : UITextLanguage
{
    public void SetProp(StartPropType prop)
    {
        langKey = "startProp.des." + prop;
        Refresh();
    }

    public void SetProp(PropsType prop)
    {
        langKey = "gameProp.des." + prop;
        Refresh();
    }
}
