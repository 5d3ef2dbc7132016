using System.IO;
using System.Xml.Serialization;
using UnityEngine;

#region Save and Load
/// <summary>
/// Writes SaveData.Instance as XML into the persistent data folder and reads it back.
/// </summary>
public static class GSF_SaveLoad
{
    static string SavePath
    {
        get { return Path.Combine(Application.persistentDataPath, "SaveData.xml"); }
    }

    public static void SaveProgress()
    {
        using (FileStream SaveFile = new FileStream(SavePath, FileMode.Create))
        {
            new XmlSerializer(typeof(SaveData)).Serialize(SaveFile, SaveData.Instance);
        }
    }

    /// <summary>
    /// Without a save file the player starts anew.
    /// </summary>
    public static void LoadProgress()
    {
        if (!File.Exists(SavePath))
        {
            SaveData.Instance = new SaveData();
            return;
        }
        using (FileStream SaveFile = new FileStream(SavePath, FileMode.Open))
        {
            SaveData.Instance = (SaveData)new XmlSerializer(typeof(SaveData)).Deserialize(SaveFile);
        }
    }
}
#endregion
