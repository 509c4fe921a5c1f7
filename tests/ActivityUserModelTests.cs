/*
 * Checks that FoodTruckActivityUserModel reads its fields and keeps an unknown key, and that
 * reading null resets those fields and drops the kept key.
 */
using MTUnity.Utils;
using Xunit;

public class ActivityUserModelTests
{
    [Fact]
    public void NullDataResetsTheModel()
    {
        FoodTruckActivityUserModel model = new FoodTruckActivityUserModel();
        model.DeserializeFromJson(MTJSON.Deserialize("{\"startTime\":5,\"isClosed\":true,\"timeLeft\":2.5,\"old\":1}", true));
        Assert.Equal(5, model.startTime);
        Assert.True(model.isClosed);
        Assert.Equal(2.5, model.timeLeft);
        Assert.Equal(1, model.SerializeToJson().GetInt("old"));

        model.DeserializeFromJson(null);

        Assert.Equal(0, model.startTime);
        Assert.False(model.isClosed);
        Assert.Null(model.SerializeToJson().Get("old"));
    }
}
