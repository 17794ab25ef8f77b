using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// A level as stored in XML: the board size, the blocks, the sockets with their lamps and the
/// steps that solve it.
/// </summary>
[XmlRoot("FigureCollection")]
public class FigureCollection
{
    public int Desk_size;

    [XmlArray("Figures"), XmlArrayItem("Figure")]
    public List<FigureConfig> Figures = new List<FigureConfig>();

    [XmlArray("LampSockets"), XmlArrayItem("LampSocket")]
    public List<LampSocketConfig> LampSockets = new List<LampSocketConfig>();

    [XmlArray("Steps"), XmlArrayItem("Step")]
    public List<FigureConfig> Steps = new List<FigureConfig>();

    /// <summary>
    /// Reads a level shipped under Resources, e.g. "pack1/pack1_level1" without the extension.
    /// </summary>
    public static FigureCollection Load(string path)
    {
        TextAsset text_asset = Resources.Load<TextAsset>(path);
        XmlSerializer serializer = new XmlSerializer(typeof(FigureCollection));
        using (StringReader reader = new StringReader(text_asset.text))
        {
            return serializer.Deserialize(reader) as FigureCollection;
        }
    }

    public static FigureCollection loadFromDebugFile(string file_name, string package)
    {
        string path = Path.Combine(getDebugFolder(), package, file_name);
        XmlSerializer serializer = new XmlSerializer(typeof(FigureCollection));
        using (FileStream stream = new FileStream(path, FileMode.Open))
        {
            return serializer.Deserialize(stream) as FigureCollection;
        }
    }

    public void SaveToDebugFile(string file_name)
    {
        string path = Path.Combine(getDebugFolder(), file_name);
        XmlSerializer serializer = new XmlSerializer(typeof(FigureCollection));
        using (StreamWriter writer = new StreamWriter(path))
        {
            serializer.Serialize(writer, this);
        }
    }

    /// <summary>
    /// The designer's folder beside the project, the same one SortLevels works in.
    /// </summary>
    static string getDebugFolder()
    {
        string default_path = Directory.GetParent(Application.dataPath).ToString();
        return Path.Combine(default_path, "debug_levels");
    }
}
