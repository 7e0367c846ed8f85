/*
 * Save record naming a model, with its ID and a timestamp string.
 */
using System;

[Serializable]
public class ModelSave {
    public string modelName;
    public int mID;
    public string timestamp;

    public ModelSave(string name, int id) {
        this.modelName = name;
        this.mID = id;
    }

    public bool CompareTimestamp(DateTime dateTime) {
        // Parses with the current culture; a null or unreadable timestamp throws, and equality
        // requires matching ticks.
        DateTime timestampTime = DateTime.Parse(timestamp);
        return dateTime == timestampTime;
    }
}
