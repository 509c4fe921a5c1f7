using System.Collections.Generic;

/// <summary>
/// One personal award tier of the toy car race: reached at score, grants awards.
/// </summary>
public class ToyCarPersonalAwardConf
{
    public int score;
    public List<SystemAwardItem> awards = new List<SystemAwardItem>();
}
