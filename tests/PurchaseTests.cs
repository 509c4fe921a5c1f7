/*
 * Drives a piggy-bank purchase through the store. OpenPiggyBank serves the activity and returns
 * the box that opens on the map. Each test presses Buy, confirms in ConfirmBox, then checks the
 * activity's isCompleted flag and whether the box is still open. The unpaid test leaves
 * AnswerPaidForTest unset; the paid test sets it before buying.
 */
using MTUnity.Purchase;
using UnityEngine;
using Xunit;

public class PurchaseTests : TestEnv
{
    private const string SaveMoney = "{\"activities\":[{\"activityID\":102,\"type\":\"DailyEvent_SaveMoney\",\"level\":0,\"startAt\":1700000000,\"endAt\":4102444800,\"duration\":-1,\"task\":\"\"}]}";

    // The piggy bank starts once the server lists it and opens its box on the map by itself.
    private SaveMoneyActivityBox OpenPiggyBank()
    {
        UseServerData(SaveMoney);
        StartGame();
        RunFrames(10);
        SaveMoneyActivityBox box = Object.FindObjectOfType<SaveMoneyActivityBox>();
        Assert.NotNull(box);
        return box;
    }

    private static PlainPopupBox FindBox(string name)
    {
        GameObject go = GameObject.Find(name);
        // Null when no object has that name, so a missing box reads as null instead of throwing.
        return go == null ? null : go.GetComponent<PlainPopupBox>();
    }

    [Fact]
    public void BoxShowsTheStorePriceOfItsProduct()
    {
        SaveMoneyActivityBox box = OpenPiggyBank();
        // The buy label shows the product's store price text.
        Assert.Equal("$4.99", box.transform.Find("_buyBlueText").GetComponent<UnityEngine.UI.Text>().text);
    }

    [Fact]
    public void StoreAnswersUnpaidAndTheBoxStaysOpen()
    {
        SaveMoneyActivityBox box = OpenPiggyBank();

        box.Buy();
        RunFrames(5);
        // The saved money starts at 0, below the minimum, so ConfirmBox appears before the store
        // is asked.
        FindBox("ConfirmBox").OnOK();
        RunFrames(5);

        ActivityUserModel model = ActivityManager.Instance.GetUserModel(ActivityType.DailyEvent_SaveMoney);
        Assert.False(model.isCompleted);
        // An unpaid answer shows PurchasePromptBox while the piggy box stays open.
        Assert.NotNull(FindBox("PurchasePromptBox"));
        Assert.True(box.gameObject.activeInHierarchy);
    }

    [Fact]
    public void PaidPurchaseCompletesThePiggyBank()
    {
        SaveMoneyActivityBox box = OpenPiggyBank();
        MTPurchaseManager.AnswerPaidForTest = true;

        box.Buy();
        RunFrames(5);
        FindBox("ConfirmBox").OnOK();
        RunFrames(5);

        Assert.True(ActivityManager.Instance.GetUserModel(ActivityType.DailyEvent_SaveMoney).isCompleted);
        Assert.False(box.gameObject.activeInHierarchy);
    }
}
