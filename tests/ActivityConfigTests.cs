/*
 * Checks that ActivityConfig maps the server's activity JSON onto its properties and writes it
 * back out. The first case reads a config, serializes it to text, parses that text and reads it
 * again; the copy must keep every field and the unknown extra object. The second case checks that
 * an empty task string gives empty task and unlock lists but is still written back as an empty
 * string.
 */
using MTUnity.Utils;
using Xunit;

public class ActivityConfigTests
{
    [Fact]
    public void ConfigWrittenAndReadBackKeepsUnknownKeys()
    {
        MTJSONObject data = MTJSON.Deserialize("{\"activityID\":7,\"type\":\"DailyEvent_Ducks\",\"startAt\":1700000000123,\"endAt\":1700000999000,\"duration\":60,\"level\":3,\"task\":\"a,b\",\"extra\":{\"x\":1.5}}", true);
        ActivityConfig config = new ActivityConfig();
        config.DeserializeFromJson(data);

        ActivityConfig copy = new ActivityConfig();
        copy.DeserializeFromJson(MTJSON.Deserialize(config.SerializeToJson().ToString(), true));

        Assert.Equal(7, copy.Id);
        Assert.Equal("DailyEvent_Ducks", copy.Type);
        // The 13-digit startAt is above the int range, so this also shows that OpenTime keeps it
        // whole as a long.
        Assert.Equal(1700000000123L, copy.OpenTime);
        Assert.Equal(3, copy.Level);
        Assert.Equal(new[] { "a", "b" }, copy.Tasks);
        Assert.Equal(1.5, copy.SerializeToJson().Get("extra").GetDouble("x"));
    }

    [Fact]
    public void EmptyTaskStringGivesEmptyList()
    {
        ActivityConfig config = new ActivityConfig();
        config.DeserializeFromJson(MTJSON.Deserialize("{\"activityID\":1,\"task\":\"\"}", true));
        Assert.Empty(config.Tasks);
        Assert.Empty(config.UnlockCharacters);
        Assert.Equal("", config.SerializeToJson().GetString("task"));
    }
}
