/*
 * Name/value pair that XML.AddNode turns into an attribute; both parts default to empty strings.
 */
namespace QuavoZa.Communication
{
 public class XmlAttributeKeyValuePair
 {
  #region Constructors

  public XmlAttributeKeyValuePair()
   : this(string.Empty, string.Empty)
  {
  }

  public XmlAttributeKeyValuePair(string selectKey, string selectValue)
  {
   this.Key = selectKey;
   this.Value = selectValue;
  }

  public XmlAttributeKeyValuePair(string selectKey, string[] selectValues)
  {
   this.Key = selectKey;
   // Several values are joined with ';'; for example, {"a","b"} gives "a;b".
   this.Value = string.Join(";", selectValues);
  }

  #endregion

  #region Public Properties

  public string Key {get;set;}
  public string Value {get;set;}

  #endregion
 }
}
