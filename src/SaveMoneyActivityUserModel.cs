using MTUnity.Utils;

/// <summary>
/// Saved state for the piggy bank: the gems saved (money, not capped; the controller clamps for
/// display), the amount before the last level's saving (lastMoney), and whether the box popped up
/// once.
/// </summary>
public class SaveMoneyActivityUserModel : ActivityUserModel
{
    public int money;
    public int lastMoney;
    public bool hasAutoPopup;

    public SaveMoneyActivityUserModel()
    {
    }

    /// <summary>
    /// A level win's saving starts a new step, so lastMoney takes the amount before it. The extra
    /// saving of an ad after the same win (isNewSaving false) keeps lastMoney, so the pig fills
    /// from the amount before the level.
    /// </summary>
    public void AddMoney(int add, bool isNewSaving)
    {
        if (isNewSaving)
        {
            lastMoney = money;
        }
        money += add;
    }

    public override void Reset()
    {
        base.Reset();

        money = 0;
        lastMoney = 0;
        hasAutoPopup = false;
    }

    public override MTJSONObject SerializeToJson()
    {
        MTJSONObject data = base.SerializeToJson();

        data.Add("money", money);
        data.Add("lastMoney", lastMoney);
        data.Add("hasAutoPopup", hasAutoPopup);

        return data;
    }

    public override void DeserializeFromJson(MTJSONObject data)
    {
        base.DeserializeFromJson(data);

        if (data != null)
        {
            money = data.GetInt("money", 0);
            lastMoney = data.GetInt("lastMoney", 0);
            hasAutoPopup = data.GetBool("hasAutoPopup", false);
        }
        else
        {
            Reset();
        }
    }
}
