/*
 * Keeps a string map with lowercased keys, so lookups ignore case. It can be loaded from and
 * written back as "item" elements with key and value attributes. Every public method except the
 * constructors locks on the dictionary.
 */
using System.Collections.Generic;
using System.Xml;

namespace QuavoZa.Communication
{
 public class XMLKeyValueStorage
 {
  private const string ITEM_NODE_NAME = "item";
  private const string KEY_ATTRIBTE_NAME = "key";
  private const string VALUE_ATTRIBTE_NAME = "value";

  private Dictionary<string, string> values = new Dictionary<string, string>();

  public XMLKeyValueStorage(string selectXML)
  {
   XmlDocument doc = XML.LoadDocument(selectXML);
   foreach (XmlNode node in XML.FindXmlNodesByName(doc, ITEM_NODE_NAME))
   {
    string key = XML.GetAttributeValue(node, KEY_ATTRIBTE_NAME, string.Empty).ToLower();
    // Items with an empty or missing key are skipped, and for duplicate keys the first one wins.
    if ((!string.IsNullOrEmpty(key)) && (!values.ContainsKey(key))) values.Add(key, XML.GetAttributeValue(node, VALUE_ATTRIBTE_NAME, string.Empty));
   }
  }

  public XMLKeyValueStorage()
  {

  }

  public string ToXML()
  {
   lock (values)
   {
    XmlDocument doc = XML.NewDocument();
    foreach (string key in values.Keys)
    {
     // ChildNodes[1] is the root element; ChildNodes[0] is the declaration written by NewDocument.
     XML.AddNode(doc.ChildNodes[1], ITEM_NODE_NAME, string.Empty,
      new XmlAttributeKeyValuePair[]
      {
       new XmlAttributeKeyValuePair(KEY_ATTRIBTE_NAME, key),
       new XmlAttributeKeyValuePair(VALUE_ATTRIBTE_NAME, values[key])
      });
    }
    return XML.ToString(doc);
   } 
  } 

  public string GetValue(string key, string defaultValue)
  {
   lock (values)
   {
    string value;
    // The key is lowercased here, as in SetValue, so lookups ignore case.
    if (values.TryGetValue(key.ToLower(), out value)) return value;
    else return defaultValue;
   }
  }

  public void ClearValue(string key)
  {
   lock (values)
   {
     key = key.ToLower();
    if (values.ContainsKey(key)) values.Remove(key);
   }
  }

  public void SetValue(string key, string value)
  {
   lock (values)
   {
    key = key.ToLower();
    // ClearValue takes the same lock again, which Monitor allows on the same thread. Clearing
    // first means Add never hits a duplicate key.
    ClearValue(key);
    values.Add(key, value);
   }
  }

 }
}
