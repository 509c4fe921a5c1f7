/*
 * Holds one activity's configuration and converts it to and from a flat JSON dictionary.
 * DeserializeFromJson reads each key with a zero or empty default and splits the comma-joined
 * strings into arrays. SerializeToJson writes the same keys back and joins the arrays with commas.
 * The dictionary it writes into is the one kept from the last DeserializeFromJson, or one made on
 * the first serialize.
 */
using UnityEngine;

using MTUnity.Utils;
using System;

public class ActivityConfig {
    public string Type { get; set; }

    public int Id { get; protected set; }

    public long OpenTime { get; protected set; }

    public long CloseTime { get; protected set; }

    public int Duration { get; protected set; }

    public int Level { get; protected set; }

	public MTJSONObject Furnitures { get; protected set; }

	public string[] Tasks { get; protected set; }

	public string[] UnlockCharacters { get; protected set; }

	public string[] UnlockFunFacts { get; protected set; }

	/// <summary>
	/// Holds the dictionary last passed to DeserializeFromJson, or the one created by the first
	/// SerializeToJson. Later serializations add their keys into this same object.
	/// </summary>
	private MTJSONObject _data = null;
	/// <summary>
	/// Tasks, UnlockCharacters and UnlockFunFacts are each passed to string.Join, so they need to
	/// be set first, as DeserializeFromJson does.
	/// </summary>
	public virtual MTJSONObject SerializeToJson()
	{
		if (_data == null)
		{
			_data = MTJSONObject.CreateDict();
		}

		MTJSONObject data = _data;
		data.Add("activityID", Id);
		data.Add("type", Type);
        data.Add("level", Level);
        data.Add("startAt", OpenTime);
		data.Add("endAt", CloseTime);
		data.Add("duration", Duration);
		data.Add("furniture", Furnitures);
		data.Add("task", string.Join(",", Tasks));
		data.Add("unlockCharacters", string.Join(",", UnlockCharacters));
		data.Add("unlockFunFacts", string.Join(",", UnlockFunFacts));

		return data;
	}

	public virtual void DeserializeFromJson(MTJSONObject data)
	{
		if (data != null)
		{
			_data = data;
			Id = data.GetInt("activityID", 0);
			Type = data.GetString("type", string.Empty);
			OpenTime = data.GetLong("startAt", 0L);
			CloseTime = data.GetLong("endAt", 0L);
			Duration = data.GetInt("duration", 0);
            Level = data.GetInt("level", 0);
            // Kept as the raw JSON node and not parsed further here.
            Furnitures = data.Get("furniture");

            string tasks = data.GetString("task", string.Empty);
            // An empty string becomes an empty array, because "".Split(',') would give one empty
            // element. "a,b" becomes ["a","b"].
            if(string.IsNullOrEmpty(tasks))
            {
                Tasks = new string[0];
            }
            else
            {
                Tasks = data.GetString("task", string.Empty).Split(',');
            }

            string characters = data.GetString("unlockCharacters", string.Empty);
            UnlockCharacters = string.IsNullOrEmpty(characters) ? new string[0] : characters.Split(',');

            string funFacts = data.GetString("unlockFunFacts", string.Empty);
            UnlockFunFacts = string.IsNullOrEmpty(funFacts) ? new string[0] : funFacts.Split(',');
		}
    }
}
