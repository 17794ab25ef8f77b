using System.Xml.Serialization;

/// <summary>
/// A socket and its lamp of one colour; only X and Y of the two configs are used.
/// </summary>
public class LampSocketConfig
{
    [XmlAttribute]
    public string Type;
    public FigureConfig SocketConfig;
    public FigureConfig LampConfig;
}
