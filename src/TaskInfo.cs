/// <summary>
/// A map task of the user and its status. NewTaskEvent (with the task id) announces a task that
/// has become active.
/// </summary>
public class TaskInfo
{
    public const string NewTaskEvent = "TaskInfo.NewTaskEvent";

    public string Id { get; private set; }

    public TaskStatus Status { get; private set; }

    public TaskInfo(string id, TaskStatus status)
    {
        Id = id;
        Status = status;
    }
}
