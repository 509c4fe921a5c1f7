using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Does the engine's part and no more: creates the start object, runs frames at a fixed step and
/// reads typed input lines.
///   wait N                  run frames for N seconds (while paused only the real-time clock moves)
///   send PATH METHOD [ARG]  send a message to the object at PATH, as a button would
///   pause / resume          the app goes to the background / comes back
///   show                    print the active objects with their texts
///   type PATH TEXT          type TEXT into the input field at PATH
///   quit                    end
/// </summary>
public static class Program
{
    private const float FrameStep = 0.1f;
    private static bool s_Paused;

    public static int Main(string[] args)
    {
        if (args.Length < 1)
        {
            Console.Error.WriteLine("usage: Host <persistent data folder> [server data file]");
            return 2;
        }
        Directory.CreateDirectory(args[0]);
        EngineHost.PersistentDataPath = Path.GetFullPath(args[0]);
        if (args.Length > 1)
        {
            GameServer.GameServerStandIn.DataFile = Path.GetFullPath(args[1]);
        }

        new GameObject("GameManager").AddComponent<GameManager>();
        RunFor(1f);

        string line;
        while ((line = Console.ReadLine()) != null)
        {
            string[] parts = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0)
                continue;
            switch (parts[0])
            {
                case "wait" when s_Paused:
                    EngineHost.PassRealtime(parts.Length > 1 ? float.Parse(parts[1], CultureInfo.InvariantCulture) : 1f);
                    break;
                case "wait":
                    RunFor(parts.Length > 1 ? float.Parse(parts[1], CultureInfo.InvariantCulture) : 1f);
                    break;
                case "send":
                    Send(parts);
                    break;
                case "pause":
                    s_Paused = true;
                    EngineHost.SetApplicationPause(true);
                    break;
                case "resume":
                    s_Paused = false;
                    EngineHost.SetApplicationPause(false);
                    RunFor(FrameStep);
                    break;
                case "show":
                    Show();
                    break;
                case "type":
                    Type(parts);
                    break;
                case "quit":
                    Quit();
                    return 0;
                default:
                    Console.WriteLine("unknown command: " + parts[0]);
                    break;
            }
        }
        Quit();
        return 0;
    }

    private static void RunFor(float seconds)
    {
        for (float t = 0; t < seconds - 0.0001f; t += FrameStep)
        {
            EngineHost.RunFrame(FrameStep);
        }
    }

    private static void Send(string[] parts)
    {
        if (parts.Length < 3)
        {
            Console.WriteLine("usage: send <object path> <method> [argument]");
            return;
        }
        GameObject target = GameObject.Find(parts[1]);
        if (target == null)
        {
            Console.WriteLine("no active object at " + parts[1]);
            return;
        }
        if (parts.Length > 3)
            target.SendMessage(parts[2], parts[3]);
        else
            target.SendMessage(parts[2]);
        RunFor(FrameStep);
    }

    /// <summary>
    /// Sets the field's text, then calls OnValueChanged(text) on the field's object and its
    /// parents, as the listener the prefab wires to the field would be called.
    /// </summary>
    private static void Type(string[] parts)
    {
        GameObject target = parts.Length < 3 ? null : GameObject.Find(parts[1]);
        if (target == null || target.GetComponent<InputField>() == null)
        {
            Console.WriteLine("usage: type <input field path> <text>");
            return;
        }
        string text = string.Join(" ", parts, 2, parts.Length - 2);
        target.GetComponent<InputField>().text = text;
        for (Transform t = target.transform; t != null; t = t.parent)
        {
            foreach (MonoBehaviour mb in t.GetComponents<MonoBehaviour>())
            {
                MethodInfo method = mb.GetType().GetMethod("OnValueChanged", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new[] { typeof(string) }, null);
                if (method != null)
                    method.Invoke(mb, new object[] { text });
            }
        }
        RunFor(FrameStep);
    }

    private static void Quit()
    {
        EngineHost.Quit();
    }

    private static void Show()
    {
        StringBuilder sb = new StringBuilder();
        foreach (GameObject root in EngineHost.RootObjects.ToArray())
        {
            Append(sb, root.transform, 0);
        }
        Console.Write(sb.ToString());
    }

    private static void Append(StringBuilder sb, Transform t, int depth)
    {
        if (t == null || !t.gameObject.activeSelf)
            return;
        sb.Append(' ', depth * 2).Append(t.name);
        foreach (Text text in t.GetComponents<Text>())
        {
            if (!string.IsNullOrEmpty(text.text))
                sb.Append(" \"").Append(text.text).Append('"');
        }
        sb.Append('\n');
        for (int i = 0; i < t.childCount; i++)
        {
            Append(sb, t.GetChild(i), depth + 1);
        }
    }
}
