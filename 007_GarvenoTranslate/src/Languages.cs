/*
 * XML serialization classes for a language mapping document: a root Languages element with no
 * namespace holds repeated Language elements, each with EPiServer and ClayTablet child elements
 * that carry the two codes as text.
 */
using System.Xml.Serialization;

[System.SerializableAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
[System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
public class Languages {
    
    private LanguagesLanguage[] languageField;
    
    /// <summary>
    /// Maps each array item to its own Language element directly under the root, without a wrapping
    /// element.
    /// </summary>
    [System.Xml.Serialization.XmlElementAttribute("Language")]
    public LanguagesLanguage[] Language {
        get {
            return this.languageField;
        }
        set {
            this.languageField = value;
        }
    }
}

[System.SerializableAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
public class LanguagesLanguage {
    
    private string ePiServerField;
    
    private string claytabletField;
    
    public string EPiServer {
        get {
            return this.ePiServerField;
        }
        set {
            this.ePiServerField = value;
        }
    }
    
    public string ClayTablet {
        get {
            return this.claytabletField;
        }
        set {
            this.claytabletField = value;
        }
    }
}
