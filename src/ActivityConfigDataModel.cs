/*
 * Keeps a JSON list of activity configurations and saves it to activity_conf.db under the
 * persistent data path. Serialize merges each live controller's current config into the list,
 * replacing any entry with the same activityID, and then writes the whole list to the file.
 * Deserialize loads that file and falls back to an empty list. Reset clears only the in-memory
 * list.
 */
using System.Collections.Generic;
using UnityEngine;

using MTUnity;
using MTUnity.Utils;

public class ActivityConfigDataModel
{
    public MTJSONObject Data { get; set; }

    public void Serialize()
    {
        if (Data == null)
        {
            Data = MTJSONObject.CreateList();
        }

        // Controllers whose value is null are skipped, so any entries they saved earlier stay in
        // the list unchanged.
        var controllers = Singleton<ActivityManager>.Instance.Controllers;
        foreach (var kvp in controllers)
        {
            if (kvp.Value != null)
            {
                var data = kvp.Value.GetConfig().SerializeToJson();

                List<MTJSONObject> objs = Data.list;
                // The loop runs backwards so RemoveAt does not skip the next element. For ids
                // [3,5,3] and a config with id 3, both 3s are removed and the new entry is
                // appended, which gives [5,3].
                for (int i = objs.Count - 1; i >= 0; --i)
                {
                    int tmpActivityID = objs[i].GetInt("activityID", 0);

                    if (tmpActivityID == data.GetInt("activityID", 0))
                    {
                        objs.RemoveAt(i);
                    }
                }

                Data.Add(data);
            }
        }

        string path = Application.persistentDataPath + "/activity_conf.db";
        FileUtil.SafeWriteAllText(path, Data.ToString());
    }

    public void Deserialize()
    {
        // A missing or empty file leaves Data as it was. If Data is still null after that, it
        // becomes an empty list.
        byte[] bytes = FileUtil.SafeReadAllBytes(Application.persistentDataPath + "/activity_conf.db");
        if (bytes != null && bytes.Length > 0)
        {
            string text = System.Text.Encoding.Default.GetString(bytes);
            Data = StringUtil.DeserializeFromStringToMTJson(text);
        }

        if (Data == null)
        {
            Data = MTJSONObject.CreateList();
        }
    }

    public void Reset()
    {
        Data = MTJSONObject.CreateList();
    }
}
