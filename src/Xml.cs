/*
 * Base class for settings objects stored as XML files. Each file has an IWS root holding a Version
 * element, then the XmlSerializer output of the concrete type, then any extra content the subclass
 * writes. Load rejects files whose version is below the type's public static decimal MinVersion,
 * and Save writes that same MinVersion back. So Save and Load, and the Write and Read helpers for
 * object lists and string dictionaries, must stay in matching order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Xml;
using System.Xml.Serialization;

namespace IntraWeb.IWP
{
  public class Xml
  {
    #region "XML file reading and writing scuff"

    /// <summary>
    /// Set by Load and used by Save when no path is given; XmlIgnore keeps it out of the serialized
    /// content.
    /// </summary>
    [XmlIgnore]
    public String Pathname;

    protected virtual void WriteExtraXML(XmlWriter aWriter)
    {
    }

    protected virtual void ReadExtraXML(XmlReader aReader)
    {
    }

    /// <summary>
    /// Registering an empty prefix and namespace stops XmlSerializer from adding the xsi and xsd
    /// namespace declarations.
    /// </summary>
    protected static XmlSerializerNamespaces EmptyNS = new XmlSerializerNamespaces();

    static Xml ()
    {
      EmptyNS.Add("", "");
    }

    protected static FileStream GetReadFileStream(string aPathName)
    {
      return new FileStream(aPathName, FileMode.Open, FileAccess.Read);
    }

    protected static FileStream GetWriteFileStream(string aPathName)
    {
      var fs = new FileStream(aPathName, FileMode.OpenOrCreate, FileAccess.Write);
      // OpenOrCreate does not truncate, so the length is reset here; otherwise a shorter file
      // would keep the tail of the old one.
      fs.SetLength(0);
      return fs;
    }

    /// <summary>
    /// Returns the reader positioned just after Version. For example, a file at 0.9 loaded by a
    /// type with MinVersion 1.0 throws.
    /// </summary>
    protected static XmlReader GetXmlReader(Stream aStream, string aStartElement, decimal aMinVersion)
    {
      XmlReaderSettings rs = new XmlReaderSettings();
      rs.IgnoreWhitespace = true;
      var r = XmlReader.Create(aStream, rs);
      r.ReadStartElement(aStartElement);
      r.ReadStartElement("Version");
      var v = r.ReadContentAsDecimal();
      r.ReadEndElement();
      if (v < aMinVersion)
        throw new Exception("Incompatible XML file version. Minimum: " + aMinVersion + ", Found: " + v);

      return r;
    }

    /// <summary>
    /// The root element is left open; the caller must close it, as Save does before disposing the
    /// writer.
    /// </summary>
    protected static XmlWriter GetXmlWriter(Stream aStream, string aStartElement)
    {
      const string ind = "  ";
      XmlWriterSettings ws = new XmlWriterSettings();
      ws.Indent = true;
      ws.IndentChars = ind;
      ws.NewLineChars = "\r\n";
      ws.NewLineHandling = NewLineHandling.Replace;

      var w = XmlWriter.Create(aStream, ws);
      w.WriteStartDocument();
      w.WriteStartElement(aStartElement);
      return w;
    }

    /// <summary>
    /// Each object is serialized with its own runtime type, so the list can mix types;
    /// ReadObjectList rebuilds each type from its element name.
    /// </summary>
    public void WriteObjectList(XmlWriter aWriter, IList<object> aList, string aName = "Items")
    {
      aWriter.WriteStartElement(aName);
      foreach (object o in aList)
      {
        var s = new XmlSerializer(o.GetType());
        s.Serialize(aWriter, o, EmptyNS);
      }
      aWriter.WriteEndElement();      
    }

    public List<object> ReadObjectList(XmlReader aReader, string aNameSpace, string aName = "Items")
    {
      List<object> r = new List<object>();
      aReader.ReadStartElement(aName);
      if (aReader.IsStartElement())
      {
        while (aReader.IsStartElement() )
        {
          string cn = aReader.Name;
          // The type name is aNameSpace plus the element name, matched case-insensitively; an
          // unknown name throws.
          var s = new XmlSerializer(Type.GetType(aNameSpace + "." + cn, true, true));
          var x = s.Deserialize(aReader);
          r.Add(x);
        }
        aReader.ReadEndElement();
      }
      return r;
    }

    /// <summary>
    /// The steps mirror Save: version check, object, subclass extras, then the closing IWS tag.
    /// </summary>
    public static Xml Load(string aPathName, Type aType)
    {
      Xml r;
      using (var s = GetReadFileStream(aPathName))
      using (var reader = GetXmlReader(s, "IWS", GetMinVersion(aType)))
      {
        var ser = new XmlSerializer(aType);
        r = ser.Deserialize(reader) as Xml;

        r.ReadExtraXML(reader);

        reader.ReadEndElement();
      }
      r.Pathname = aPathName;
      return r;
    }

    /// <summary>
    /// The type must declare a public static MinVersion field of type decimal; another field type
    /// fails the cast.
    /// </summary>
    protected static decimal GetMinVersion(Type aType)
    {
      var fd = aType.GetField("MinVersion", BindingFlags.Static | BindingFlags.Public);
      if (fd == null)
        throw new Exception("MinVersion not found for " + aType.Name + ".");

      return (decimal)fd.GetValue(null);
    }

    /// <summary>
    /// Because the written version is the type's own MinVersion, a file saved by a type always
    /// passes that type's check on Load.
    /// </summary>
    public virtual void Save(string aPathname = null)
    {
      if (aPathname != null)
        Pathname = aPathname;

      using (var s = GetWriteFileStream(Pathname))
      using (var writer = GetXmlWriter(s, "IWS"))
      {
        writer.WriteStartElement("Version");
        writer.WriteValue(GetMinVersion(GetType()));
        writer.WriteEndElement();

        var ser = new XmlSerializer(GetType());
        ser.Serialize(writer, this, EmptyNS);

        WriteExtraXML(writer);

        writer.WriteEndElement();
      }
    }

    /// <summary>
    /// Writes the bare serialized object, without the IWS root or Version element.
    /// </summary>
    public static string ToXmlString(object aObj)
    {
      using (var writer = new StringWriter())
      {
        var s = new XmlSerializer(aObj.GetType());
        s.Serialize(writer, aObj, EmptyNS);
        return writer.ToString();
      }
    }
    #endregion

    #region "Additional Utilities for Input"
    /// <summary>
    /// The reader must be on the named element; otherwise an empty dictionary is returned and the
    /// reader does not move. An empty element is consumed. Keys are lowercased by default, so
    /// "Author" and "author" would collide and Add would throw.
    /// </summary>
    public Dictionary<string, string> ReadDictionary(XmlReader aReader, string aElementName = "Data", bool aLowerCaseNames = true)
    {
      Dictionary<string, string> r = new Dictionary<string, string>();
      if (aReader.Name != aElementName)
        return r;

      if (aReader.IsEmptyElement)
      {
        aReader.Read();
        return r;
      }

      aReader.ReadStartElement();
      while (aReader.NodeType != XmlNodeType.EndElement)
      {
        aReader.ReadStartElement("Item");

        aReader.ReadStartElement("Key");
        string n = aReader.ReadString();
        aReader.ReadEndElement();

        aReader.ReadStartElement("Value");
        string v = aReader.ReadString();
        aReader.ReadEndElement();

        if (aLowerCaseNames)
          n = n.ToLower();
        r.Add(n, v);

        aReader.ReadEndElement();
      }
      aReader.ReadEndElement();
      return r;
    }

    /// <summary>
    /// Writes the Item, Key and Value layout that ReadDictionary expects.
    /// </summary>
    public void WriteDictionary(XmlWriter aWriter, Dictionary<string, string> aDictionary, string aName = "Data")
    {
      aWriter.WriteStartElement(aName);

      foreach (var kvp in aDictionary)
      {
        aWriter.WriteStartElement("Item");
          aWriter.WriteStartElement("Key");
            aWriter.WriteString(kvp.Key);
          aWriter.WriteEndElement();  // Key
          aWriter.WriteStartElement("Value");
            aWriter.WriteString(kvp.Value);
          aWriter.WriteEndElement();  // Value
        aWriter.WriteEndElement();  // Item
      }
      aWriter.WriteEndElement();
    }
    #endregion
  } // End of Xml class
} // End of IntraWeb.IWP namespace
