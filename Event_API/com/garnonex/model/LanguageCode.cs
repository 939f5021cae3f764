/*
 * Holds one language as a display name and a code, both null until set; LanguageUtil reads these
 * two properties when it searches languages added beyond its built-in table.
 */
using System.Xml.Serialization;

namespace Event_API.com.garnonex.model {
    public class LanguageCode {

        private string m_languageName;
        private string m_languageCode;

        public LanguageCode() {
            this.m_languageName = null;
            this.m_languageCode = null;
        }

        public string Name {
            get { return this.m_languageName; }
            set { this.m_languageName = value; }
        }

        public string Code {
            get { return this.m_languageCode; }
            set { this.m_languageCode = value; }
        }

    }
}
