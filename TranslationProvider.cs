/*
 * XML-serializable model of a language list: a Languages root holding repeated Language elements,
 * each with an EPiServer and a ClayTablet string. XmlSerializer maps each public property to a
 * child element of the same name.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;

[System.Serializable]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
[System.Xml.Serialization.XmlRootAttribute(Namespace = "", IsNullable = false)]
public class Languages
{
    private LanguagesLanguage[] languageField;

    /// <summary>
    /// XmlElement makes each array item a Language element placed directly under the root, with no
    /// wrapping array element.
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

[System.Serializable]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
public class LanguagesLanguage
{
    private string episerverField;
    private string claytabletField;

    public string EPiServer {
        get {
            return this.episerverField;
        }
        set {
            this.episerverField = value;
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
