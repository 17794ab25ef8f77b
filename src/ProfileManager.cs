/*
 * Holds the player's saved integers in a string-to-int dictionary that is read from profile.xml on
 * first access. It is written back whole only when saveProfile is called. Reads fall back to the
 * caller's default, and setProperty and removeAllProperty change only memory until the next save.
 */
using System.IO;
using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// The player's saved integers (hints, records, stars, settings, purchases), kept in profile.xml
/// under Application.persistentDataPath.
/// </summary>
public static class ProfileManager
{
    const string profile_file_name = "profile.xml";

    // Null until first use, when the file is read.
    static XmlSerializableDictionary<string, int> properties;

    public static int getProperty(string key, int default_value)
    {
        int value;
        // A missing key returns the default without storing it, so it is not saved.
        if (getProperties().TryGetValue(key, out value))
            return value;
        return default_value;
    }

    public static void setProperty(string key, int value)
    {
        getProperties()[key] = value;
    }

    /// <summary>
    /// Changes live only in memory until this writes the whole profile.
    /// </summary>
    public static void saveProfile()
    {
        // Creates the folder first, so the first save on a fresh install does not fail.
        Directory.CreateDirectory(Application.persistentDataPath);
        XmlSerializer serializer = new XmlSerializer(typeof(XmlSerializableDictionary<string, int>));
        using (StreamWriter writer = new StreamWriter(getProfilePath()))
        {
            serializer.Serialize(writer, getProperties());
        }
    }

    public static void removeAllProperty()
    {
        getProperties().Clear();
    }

    static XmlSerializableDictionary<string, int> getProperties()
    {
        // Every access goes through this, so the file is read at most once.
        if (properties == null)
            loadProfile();
        return properties;
    }

    static void loadProfile()
    {
        string path = getProfilePath();
        // With no saved file the profile starts empty, and the first save creates the file.
        if (!File.Exists(path))
        {
            properties = new XmlSerializableDictionary<string, int>();
            return;
        }
        XmlSerializer serializer = new XmlSerializer(typeof(XmlSerializableDictionary<string, int>));
        using (FileStream stream = new FileStream(path, FileMode.Open))
        {
            properties = (XmlSerializableDictionary<string, int>)serializer.Deserialize(stream);
        }
    }

    static string getProfilePath()
    {
        return Path.Combine(Application.persistentDataPath, profile_file_name);
    }
}
