/*
 * XML-serializable model of a language list: a Languages root holding repeated Language elements,
 * each with an EPiServer child element and a ClayTablet child element.
 */
using System;
using System.Xml.Serialization;
[System.SerializableAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
[System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
public class Languages {
    
    private LanguagesLanguage[] languageField;
    
    /// <summary>
    /// Maps the array directly to repeated Language elements with no wrapping element, and a null
    /// array writes none.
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

/// <summary>
/// An anonymous type, so it has no XML type name of its own and appears only nested inside
/// Languages.
/// </summary>
[System.SerializableAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
public class LanguagesLanguage {
    
    private string ePiServerField;
    
    private string claytabletField;
    
    /// <summary>
    /// Serialized as the EPiServer child element, because element names follow the property names.
    /// </summary>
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
