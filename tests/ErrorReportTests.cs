/*
 * Checks how logged errors reach crash reports and the cheat-mode error box. Console output is
 * captured so the "[Log] Tracker.TrackCrashReport(" lines can be found, and Faulty produces one
 * log or exception per frame from its Steps. Dispose restores the real console before TestEnv's
 * own teardown.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class ErrorReportTests : TestEnv
{
    private readonly StringWriter _out = new StringWriter();
    private readonly TextWriter _console = Console.Out;

    // Each frame's Update runs one step: "!" throws, "~x" warns x, else logs it as an error.
    private class Faulty : MonoBehaviour
    {
        public string[] Steps;
        private int _frame;

        private void Update()
        {
            // Past the end of Steps the step is null and nothing is logged.
            string step = _frame < Steps.Length ? Steps[_frame++] : null;
            if (step == "!")
                throw new InvalidOperationException("boom");
            if (step != null && step.StartsWith("~"))
                Debug.LogWarning(step);
            else if (step != null)
                Debug.LogError(step);
        }
    }

    [Theory]
    [InlineData("A|A", "A")]
    [InlineData("A|B|A", "A|B|A")]
    [InlineData("~A|", "")]
    [InlineData("!|!", "!")]
    public void LoggedErrorsAreReportedWithTheirClassAndMethodOnceInARow(string steps, string reported)
    {
        // Cases: "A|A" gives one report because an error repeated in a row is reported once;
        // "A|B|A" gives three; a warning is not reported, and neither is the empty error from the
        // trailing "|"; two exceptions give one report.
        StartGame();
        Console.SetOut(_out);
        new GameObject("Faulty").AddComponent<Faulty>().Steps = steps.Split('|');
        RunFrames(4);

        string[] reports = _out.ToString().Split('\n').Where(l => l.StartsWith("[Log] Tracker.TrackCrashReport(")).ToArray();
        Assert.Equal(reported.Split('|', StringSplitOptions.RemoveEmptyEntries).Select(r => "[Log] Tracker.TrackCrashReport("
            + (r == "!" ? "InvalidOperationException, ErrorReportTests+Faulty, Update, InvalidOperationException: boom" : "Error, ErrorReportTests+Faulty, Update, " + r)),
            reports);
        // Without cheat mode no error box appears.
        Assert.True(ErrorBox.current == null);
    }

    [Fact]
    public void CheatModeShowsErrorsInOneBoxUntilHidden()
    {
        PlayerPrefs.SetInt("GameManager.IsCheat", 1);
        StartGame();
        Debug.LogError("A");
        ErrorBox box = ErrorBox.current;
        // The box text is the message followed by the stack line of the test method that logged
        // it.
        Assert.Equal("A\nErrorReportTests:CheatModeShowsErrorsInOneBoxUntilHidden ()\n", box.textError.text);
        Debug.LogError("B");
        Assert.StartsWith("B\n", box.textError.text);

        GameObject second = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("ErrorBox"));
        RunFrames(1);
        // A second ErrorBox instance destroys itself within a frame and leaves the first one as
        // current.
        Assert.True(second == null);
        Assert.Same(box, ErrorBox.current);
        Assert.Same(box.gameObject, GameObject.Find("ErrorBox(Clone)"));

        box.Hide();
        RunFrames(1);
        Debug.LogError("C");
        // After Hide, the next error opens a new box.
        Assert.NotSame(box, ErrorBox.current);
        Assert.StartsWith("C\n", ErrorBox.current.textError.text);
    }

    public override void Dispose()
    {
        Console.SetOut(_console);
        base.Dispose();
    }
}
