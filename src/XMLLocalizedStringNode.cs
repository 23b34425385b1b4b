/*
 * One localized entry: the id comes from an XML attribute and each language's text from a child
 * element named like its field.
 */
using System.Xml.Serialization;


public class XMLLocalizedStringNode
{
#pragma warning disable 0649
    [XmlAttribute("id")] public string id;
    public string en;
    public string sk;
    public string es;
    public string pt;
    public string it;
    public string de;
    public string fr;
    public string chn;
    public string chns;
#pragma warning restore 0649
}
