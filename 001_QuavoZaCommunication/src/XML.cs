/*
 * Static helpers around System.Xml: node search by name, text encoding, conversion between strings
 * and documents, document creation, and node and attribute editing. Name searches ignore case and
 * walk the tree depth-first in document order, testing a node before its children. NewDocument
 * returns a document whose ChildNodes[0] is the declaration and ChildNodes[1] is the root, which
 * XMLKeyValueStorage relies on.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;
using System.Web;

namespace QuavoZa.Communication
{
 public static class XML
 {
  // Hämtar första xmlnoden med angivet namn i dokumentet.
  public static XmlNode FindFirstXmlNodeByName(XmlDocument selectDoc, string nodeName)
  {
   // Returns the first match in document order, or null when no node has that name.
   return FindFirstXmlNodeByName(selectDoc.ChildNodes, nodeName);
  }

  // Hämtar xmlnoderna med angivet namn i dokumentet (rekursivt)
  public static XmlNode[] FindXmlNodesByName(XmlDocument selectDoc, string nodeName)
  {
   List<XmlNode> nodes = new List<XmlNode>();
   foreach (XmlNode node in selectDoc.ChildNodes) addXmlnodesByName(node, nodeName, nodes);
   return nodes.ToArray();
  }

  static private void addXmlnodesByName(XmlNode selectStartNode, string nodeName, List<XmlNode> nodes)
  {
   // A matching node is added and its children are still searched, so nested matches are all
   // returned, each parent before its descendants.
   if (selectStartNode.Name.Equals(nodeName, StringComparison.OrdinalIgnoreCase)) nodes.Add(selectStartNode);
   foreach (XmlNode node in selectStartNode.ChildNodes) addXmlnodesByName(node, nodeName, nodes);
  }

  // Hämtar första xmlnoden med angivet namn i nodelistan.
  public static XmlNode FindFirstXmlNodeByName(XmlNodeList selectNodes, string nodeName)
  {
   // Stops at the first child subtree that contains a match.
   foreach (XmlNode node in selectNodes)
   {
    XmlNode retNode = FindFirstXmlNodeByName(node, nodeName);
    if (retNode != null) return retNode;
   }
   return null;
  }

  // Hämtar första xmlnoden med angivet namn i noden (rekursivt)
  public static XmlNode FindFirstXmlNodeByName(XmlNode selectNode, string nodeName)
  {
   // The node itself is tested before any of its descendants.
   if (selectNode.Name.Equals(nodeName, StringComparison.OrdinalIgnoreCase))
    return selectNode;
   else 
    return FindFirstXmlNodeByName(selectNode.ChildNodes, nodeName);
  }

  // Hämtar CSS klass namnet med angivet noden namn i noden (rekursivt).
  // Metoden används för att hämta CSS klass namnet som används för samtliga TD element.
  private static string TryToFindFirstClassName(XmlNode selectNode, string nodeName)
  {
   string cssClassName = string.Empty;
   if (selectNode.Name.Equals(nodeName, StringComparison.OrdinalIgnoreCase))
   {
    cssClassName = ((XmlAttribute)selectNode.Attributes.GetNamedItem("class")).Value;
   }
   else
   {
    foreach (XmlNode node in selectNode.ChildNodes)
    {
     cssClassName = TryToFindFirstClassName(node, nodeName);
     // An empty class value does not count as found, so the search continues into the next sibling
     // subtree.
     if (cssClassName != string.Empty)
      break;
    }
   }
   return cssClassName;
  }

  // Omvandlar xml-text så den kan skriv ut i webbläsare
  public static string EncodeXML(string text)
  {
   string str = HttpUtility.HtmlEncode(text);
   // After HTML encoding, newlines, carriage returns and tabs become numeric references so they
   // survive in attribute values; null input returns null through the ?. operator.
   return str?.Replace("\n", "&#10;").Replace("\r", "&#13;").Replace("\t", "&#9;");
  }

  // Returnerar xml-text så den är som den ska vara i minnet utan encodade symboler < > händer o.s v
  public static string DecodeXML(string text)
  {
   return HttpUtility.HtmlDecode(text);
  }

  [Obsolete("Use QuavoZa.Utils.Xml.XmlUtil")]
  public static string FormatXml(string inputXml)
  {
   XmlDocument document = new XmlDocument();
   document.Load(new StringReader(inputXml));
   StringBuilder sb = new StringBuilder();
   using (XmlTextWriter writer = new XmlTextWriter(new StringWriter(sb)))
   {
    writer.Formatting = System.Xml.Formatting.Indented;
    document.Save(writer);
   }
   return sb.ToString();
  }

  // Omvandlar ren sträng till xml-kompatibel sträng.
  public static string ToXML(string selectString)
  {
   // Empty input is returned unchanged; the input must not be null.
   if (selectString.Length == 0) return selectString;
   XmlDocument doc = new XmlDocument();
   // Setting InnerText and reading InnerXml back escapes the markup characters; for example, "a<b"
   // gives "a&lt;b".
   XmlNode node = doc.CreateNode(XmlNodeType.Element, "temp", "");
   node.InnerText = selectString;
   return node.InnerXml;
  }

  // Omvandlar xml-sträng till ren sträng
  public static string ToString(string selectXml)
  {
   XmlDocument doc = new XmlDocument();
   XmlNode node = doc.CreateNode(XmlNodeType.Element, "temp", "");
   // InnerXml parses the input as a fragment, so malformed XML throws. InnerText then returns only
   // the text, with tags dropped.
   node.InnerXml = selectXml;
   return node.InnerText;
  }

  public static bool CheckIsXML(string selectText, out Exception ex)
  {
   XmlDocument doc = new XmlDocument();
   try
   {
    // Any parse failure is returned through ex instead of being thrown.
    doc.LoadXml(selectText);
    ex = null;
    return true;
   }
   catch (Exception e)
   {
    ex = e;
    return false;
   }
  }

  public static string ToString(XmlDocument selectDocument)
  {
   StringWriter stringWriter = new StringWriter();
   // Output is not indented; WriteTo includes the XML declaration.
   XmlTextWriter xmlTextWriter = new XmlTextWriter(stringWriter);
   selectDocument.WriteTo(xmlTextWriter);
   return stringWriter.ToString();
  }

  public static XmlDocument NewDocument()
  {
   return NewDocument("root");
  }

  public static XmlDocument NewDocument(string selectRootNodeName)
  {
   XmlDocument doc = new XmlDocument();
   // The root name is concatenated unescaped, so it must be a valid XML name or LoadXml throws.
   doc.LoadXml(@"<?xml version=""1.0"" encoding=""utf-8"" ?><" + selectRootNodeName + "></" + selectRootNodeName + ">");
   return doc;
  }

  public static XmlDocument LoadDocument(string selectXML)
  {
   XmlDocument doc = new XmlDocument();
   doc.LoadXml(selectXML);
   return doc;
  }

  public static XmlNode AddNode(XmlNode parentNode, string selectName, string selectInnerText, params XmlAttributeKeyValuePair[] selectAttributes)
  {
   XmlNode newNode = parentNode.OwnerDocument.CreateNode(XmlNodeType.Element, selectName, "");
   newNode.InnerText = selectInnerText;

   // With no text, the element is written self-closing, as <name />, instead of <name></name>.
   if ((newNode is XmlElement) && (string.IsNullOrEmpty(selectInnerText)))
   {
    ((XmlElement)newNode).IsEmpty = true;
   }

   foreach (XmlAttributeKeyValuePair kp in selectAttributes)
   {
    // Attributes are created by the parent's owner document so they can be appended to the new
    // node.
    XmlAttribute attr = parentNode.OwnerDocument.CreateAttribute(kp.Key);
    attr.Value = kp.Value;
    newNode.Attributes.Append(attr);
   }
   parentNode.AppendChild(newNode);
   return newNode;
  }

  public static void MoveNode(XmlNode selectNode, int selectNewIndex)
  {
   XmlNode parent = selectNode.ParentNode;
   // The target index is clamped to 0..count-1.
   if (selectNewIndex >= selectNode.ParentNode.ChildNodes.Count) selectNewIndex = selectNode.ParentNode.ChildNodes.Count - 1;
   if (selectNewIndex < 0) selectNewIndex = 0;
   int currentIndex = 0;
   // Finds the node's current position by reference.
   foreach (XmlNode node in parent) if (node == selectNode) break; else currentIndex++;
   if (currentIndex == selectNewIndex) return;
   // n is taken before the removal, so it is the node now at the target index. Moving down inserts
   // after n and moving up inserts before it. Example: with A,B,C and A moved to 2, n is C, and
   // the result is B,C,A.
   XmlNode n = selectNode.ParentNode.ChildNodes[selectNewIndex];
   parent.RemoveChild(selectNode);
   if (currentIndex > selectNewIndex)
    parent.InsertBefore(selectNode, n);
   else
    parent.InsertAfter(selectNode, n);
  }

  public static void SetAttributeValue(XmlNode selectNode, string selectAttributeName, string selectValue)
  {
   // Name matching ignores case; the first match is updated, and otherwise a new attribute is
   // appended.
   foreach (XmlAttribute attribute in selectNode.Attributes)
    if (attribute.Name.Equals(selectAttributeName, StringComparison.OrdinalIgnoreCase))
    {
     attribute.Value = selectValue;
     return;
    }
   XmlAttribute added = selectNode.OwnerDocument.CreateAttribute(selectAttributeName);
   added.Value = selectValue;
   selectNode.Attributes.Append(added);
  }

  [Obsolete("Method is deprecated, use MaintMaser.Utils.Xml.XmlUtils.GetAttributeValue instead")]
  public static string GetAttributeValue(XmlNode selectNode, string selectAttributeName, string selectDefaultValue)
  {
   if ((selectNode == null) || (selectNode.Attributes == null)) return selectDefaultValue;
   // GetNamedItem matches the exact name, unlike SetAttributeValue, which ignores case.
   XmlAttribute attribute = (XmlAttribute)selectNode.Attributes.GetNamedItem(selectAttributeName);
   if (attribute == null) return selectDefaultValue;
   return attribute.Value;  
  }
 }
}
