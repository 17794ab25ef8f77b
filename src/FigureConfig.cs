using System.Xml.Serialization;

/// <summary>
/// One block of a level: its prefab name, its name "F1", "F2"... and its top-left cell. Steps,
/// sockets and lamps reuse it for a name and a cell.
/// </summary>
public class FigureConfig
{
    [XmlAttribute]
    public string Type;
    [XmlAttribute]
    public string Name;
    [XmlAttribute]
    public int X;
    [XmlAttribute]
    public int Y;

    // XmlSerializer needs the parameterless constructor.
    public FigureConfig()
    {
    }

    public FigureConfig(string type, string name, int x, int y)
    {
        Type = type;
        Name = name;
        X = x;
        Y = y;
    }
}
