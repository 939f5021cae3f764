/*
 * Converts locale-style language codes such as "en-US" to numbers, turns numbers back into codes,
 * and gives codes readable labels; it also lists every code the program knows. The codes are held
 * in public static string fields. getLCIDByName and getFullName compare their argument against
 * those fields without regard to case, in a fixed order, and only the first match takes effect.
 * getNameByLCID switches on the number and falls back to English_US. getFullName and
 * getAllLanguages also use extra code/name pairs that getAddedLanguages reads from an XML file
 * beside the executing assembly, located through getXMLFilePath. The file is read again on every
 * call, so a missing or unreadable file adds nothing and edits show up on the next call.
 */
namespace com.garnonex.model {
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Xml;
    using System.Reflection;
    using com.garnonex.util;
    using Event_API.com.garnonex.model;
    
    /// <summary>
    /// All members are static, so the class is used without creating an instance. The code fields
    /// drive getLCIDByName, getNameByLCID and getFullName, but getAllLanguages keeps its own
    /// literal list of codes. Adding a field therefore does not add the code to that list, and
    /// adding a literal there gives it no number or label here.
    /// </summary>
    public class Language {
        
        /// <summary>
        /// Every code field is public, static and not readonly, and the lookup methods read the
        /// fields each time they are called. Assigning a new value to a field at run time therefore
        /// changes what getLCIDByName, getNameByLCID and getFullName accept and return for it.
        /// getAllLanguages is not affected because it lists its codes as literals. The lookups
        /// compare each value as one whole string and never split it at the hyphen.
        /// </summary>
        public static string Afrikaans = "af-ZA";
        
        public static string Albanian = "sq-AL";
        
        public static string Amharic = "am-ET";
        
        /// <summary>
        /// Of the Arabic codes, only Arabic_Saudi_Arabia has a branch in getLCIDByName. This code
        /// and the other regional Arabic codes give 0 there, but getFullName still labels them. For
        /// example, "ar-DZ" gives 0 from getLCIDByName and "Arabic_Algeria" from getFullName.
        /// </summary>
        public static string Arabic_Algeria = "ar-DZ";
        
        public static string Arabic_Bahrain = "ar-BH";
        
        public static string Arabic_Egypt = "ar-EG";
        
        public static string Arabic_Iraq = "ar-IQ";
        
        public static string Arabic_Jordan = "ar-JO";
        
        public static string Arabic_Kuwait = "ar-KW";
        
        public static string Arabic_Lebanon = "ar-LB";
        
        public static string Arabic_Libya = "ar-LY";
        
        public static string Arabic_Morocco = "ar-MA";
        
        public static string Arabic_Oman = "ar-OM";
        
        public static string Arabic_Qatar = "ar-QA";
        
        /// <summary>
        /// This is the only Arabic code paired with a number. getLCIDByName("ar-SA") gives 1025,
        /// and getNameByLCID(1025) returns this field's value, so the code round-trips in its
        /// stored casing even when it was passed as "AR-sa".
        /// </summary>
        public static string Arabic_Saudi_Arabia = "ar-SA";
        
        public static string Arabic_Syria = "ar-SY";
        
        public static string Arabic_Tunisia = "ar-TN";
        
        public static string Arabic_UAE = "ar-AE";
        
        public static string Arabic_Yemen = "ar-YE";
        
        public static string Armenian = "hy-AM";
        
        public static string Assamese = "as-IN";
        
        public static string Basque = "eu-ES";
        
        public static string Belarusian = "be-BY";
        
        /// <summary>
        /// Only Bengali_India has a number (1093). "bn-BD" gives 0 from getLCIDByName and
        /// "Bengali_Bangladesh" from getFullName.
        /// </summary>
        public static string Bengali_Bangladesh = "bn-BD";
        
        public static string Bengali_India = "bn-IN";
        
        public static string Bosnian_Bosnia_Herzegovina = "bs-BA";
        
        public static string Bulgarian = "bg-BG";
        
        public static string Burmese = "my-MM";
        
        public static string Catalan = "ca-ES";
        
        /// <summary>
        /// Of the Chinese codes, only Chinese_PRC (2052) and Chinese_Taiwan (1028) have numbers.
        /// The Hong Kong, Macao and Singapore codes give 0 from getLCIDByName and are only labelled
        /// by getFullName.
        /// </summary>
        public static string Chinese_HongKong = "zh-HK";
        
        public static string Chinese_Macao = "zh-MO";
        
        public static string Chinese_PRC = "zh-CN";
        
        public static string Chinese_Singapore = "zh-SG";
        
        public static string Chinese_Taiwan = "zh-TW";
        
        public static string Croatian = "hr-HR";
        
        public static string Croatian_Bosnia_Herzegovina = "hr-BA";
        
        public static string Czech = "cs-CZ";
        
        public static string Danish = "da-DK";
        
        public static string Divehi = "dv-MV";
        
        public static string Dutch = "nl-NL";
        
        public static string Dutch_Belgium = "nl-BE";
        
        /// <summary>
        /// Every English code except English_US lacks a number. getLCIDByName("en-GB") returns 0,
        /// and passing that 0 to getNameByLCID yields "en-US" rather than the original regional
        /// code.
        /// </summary>
        public static string English_Australia = "en-AU";
        
        public static string English_Belize = "en-BZ";
        
        public static string English_Canada = "en-CA";
        
        public static string English_HongKong = "en-HK";
        
        public static string English_India = "en-IN";
        
        public static string English_Indonesia = "en-ID";
        
        public static string English_Ireland = "en-IE";
        
        public static string English_Jamaica = "en-JM";
        
        public static string English_Malaysia = "en-MY";
        
        public static string English_New_Zealand = "en-NZ";
        
        public static string English_Philippines = "en-PH";
        
        public static string English_Singapore = "en-SG";
        
        public static string English_South_Africa = "en-ZA";
        
        public static string English_Trinidad = "en-TT";
        
        public static string English_UK = "en-GB";
        
        /// <summary>
        /// This field has two roles. It is the code paired with 1033, and it is the starting value
        /// in getNameByLCID. Any number that method has no case for, including the 0 that
        /// getLCIDByName returns on a miss, comes back as this code.
        /// </summary>
        public static string English_US = "en-US";
        
        public static string English_Zimbabwe = "en-ZW";
        
        public static string Estonian = "et-EE";
        
        public static string Faroese = "fo-FO";
        
        public static string Farsi = "fa-IR";
        
        public static string Filipino = "fil-PH";
        
        public static string Finnish = "fi-FI";
        
        /// <summary>
        /// The France code has no number, because getLCIDByName only knows French_Canada (3084)
        /// among the French codes. "fr-FR" gives 0 there, while getFullName still returns "French"
        /// for it.
        /// </summary>
        public static string French = "fr-FR";
        
        public static string French_Belgium = "fr-BE";
        
        public static string French_Cameroon = "fr-CM";
        
        public static string French_Canada = "fr-CA";
        
        public static string French_Cote_d_Ivoire = "fr-CI";
        
        public static string French_Democratic_Rep_Congo = "fr-CD";
        
        public static string French_Haiti = "fr-HT";
        
        public static string French_Luxembourg = "fr-LU";
        
        public static string French_Mali = "fr-ML";
        
        public static string French_Monaco = "fr-MC";
        
        public static string French_Morocco = "fr-MA";
        
        public static string French_Reunion = "fr-RE";
        
        public static string French_Senegal = "fr-SN";
        
        public static string French_Switzerland = "fr-CH";
        
        public static string Frisian_Netherlands = "fy-NL";
        
        public static string Fulfulde_Nigeria = "ff-NG";
        
        public static string FYRO_Macedonian = "mk-MK";
        
        public static string Gaelic_Ireland = "gd-IE";
        
        public static string Gaelic_Scotland = "gd-GB";
        
        public static string Gallegan = "gl-ES";
        
        public static string Georgian = "ka-GE";
        
        /// <summary>
        /// getLCIDByName pairs only this German code with a number (1031). "de-AT", "de-CH",
        /// "de-LI" and "de-LU" give 0 there but each gets a label from getFullName, such as
        /// "German_Austria".
        /// </summary>
        public static string German = "de-DE";
        
        public static string German_Austria = "de-AT";
        
        public static string German_Liechtenstein = "de-LI";
        
        public static string German_Luxembourg = "de-LU";
        
        public static string German_Switzerland = "de-CH";
        
        public static string Greek = "el-GR";
        
        public static string Guarani = "gn-PY";
        
        public static string Gujarati = "gu-IN";
        
        public static string Hausa = "ha-NE";
        
        public static string Hawaiian = "haw-US";
        
        public static string Hebrew = "he-IL";
        
        public static string Hindi = "hi-IN";
        
        public static string Hungarian = "hu-HU";
        
        public static string Icelandic = "is-IS";
        
        public static string Igbo = "ig-NG";
        
        public static string Indonesian = "id-ID";
        
        public static string Inuktitut = "iu-CA";
        
        public static string Italian = "it-IT";
        
        public static string Italian_Switzerland = "it-CH";
        
        public static string Japanese = "ja-JP";
        
        public static string Kannada = "kn-IN";
        
        public static string Kanuri = "kr-TD";
        
        public static string Kashmiri = "ks-IN";
        
        public static string Kazakh = "kk-KZ";
        
        public static string Khmer = "km-KH";
        
        public static string Konkani = "kok-IN";
        
        public static string Korean = "ko-KR";
        
        public static string Kyrgyz = "ky-KZ";
        
        public static string Lao = "lo-LA";
        
        /// <summary>
        /// This code ends in the same region part as Spanish_LatinAmerica, but the lookups compare
        /// full strings, so the two never collide. Latin is paired with 1142 in both number
        /// methods.
        /// </summary>
        public static string Latin = "la-XL";
        
        public static string Latvian = "lv-LV";
        
        public static string Lithuanian = "lt-LT";
        
        public static string Malay = "ms-MY";
        
        public static string Malay_Brunei_Darussalam = "ms-BN";
        
        public static string Malayalam = "ml-IN";
        
        public static string Maltese = "mt-MT";
        
        public static string Maori = "mi-NZ";
        
        public static string Marathi = "mr-IN";
        
        public static string Mongolian = "mn-MN";
        
        public static string Nepali = "ne-NP";
        
        public static string Nepali_India = "ne-IN";
        
        /// <summary>
        /// Both Norwegian codes have numbers: "nb-NO" gives 1044 and "nn-NO" gives 2068.
        /// getNameByLCID maps each number back to its own field.
        /// </summary>
        public static string Norwegian = "nb-NO";
        
        public static string Norwegian_Nynorsk = "nn-NO";
        
        public static string Oriya = "or-IN";
        
        public static string Oromo = "om-ET";
        
        /// <summary>
        /// This field holds the same value as Punjabi_Pakistan, and the lookups compare values, so
        /// "pa-PK" resolves through whichever branch comes first. getLCIDByName gives 1094, and
        /// getNameByLCID(1094) returns this field's value. getFullName returns "Panjabi" because
        /// its branch for this field comes before the Punjabi_Pakistan branch.
        /// </summary>
        public static string Panjabi = "pa-PK";
        
        public static string Polish = "pl-PL";
        
        public static string Portuguese = "pt-PT";
        
        public static string Portuguese_Brazil = "pt-BR";
        
        public static string Pushto = "ps-AF";
        
        /// <summary>
        /// This field is equal in value to Panjabi, so passing either field to a lookup gives the
        /// same result. The literal list in getAllLanguages also contains "pa-PK" twice.
        /// </summary>
        public static string Punjabi_Pakistan = "pa-PK";
        
        public static string Quechua_Ecuador = "qu-EC";
        
        public static string Quechua_Peru = "qu-PE";
        
        public static string Rhaeto_Romance = "rm-IT";
        
        public static string Romanian = "ro-RO";
        
        public static string Romanian_Moldova = "ro-MD";
        
        public static string Russian = "ru-RU";
        
        public static string Russian_Moldava = "ru-MD";
        
        public static string Sami = "se-NO";
        
        public static string Sanskrit = "sa-IN";
        
        /// <summary>
        /// "sr-RS" gives 3098 from getLCIDByName. Serbian_Latin ("sr-SP") has no number and is only
        /// labelled by getFullName, as "Serbian_Latin".
        /// </summary>
        public static string Serbian_Cyrillic = "sr-RS";
        
        public static string Serbian_Latin = "sr-SP";
        
        public static string Sindhi_India = "sd-IN";
        
        public static string Sindhi_Pakistan = "sd-PK";
        
        public static string Sinhala = "si-LK";
        
        public static string Slovak = "sk-SK";
        
        public static string Slovenian = "sl-SI";
        
        public static string Somali = "so-ET";
        
        /// <summary>
        /// This code has no branch in getLCIDByName and none among getFullName's field comparisons.
        /// getLCIDByName("wen-DE") gives 0. getFullName returns "wen-DE" unchanged unless the
        /// added-codes file has an entry whose Code is exactly that string.
        /// </summary>
        public static string Sorbian = "wen-DE";
        
        /// <summary>
        /// The Spain code is the only Spanish code with a number (3082). The regional Spanish codes
        /// give 0 from getLCIDByName, but getFullName labels each of them, for example "es-MX" as
        /// "Spanish_Mexico".
        /// </summary>
        public static string Spanish = "es-ES";
        
        public static string Spanish_Argentina = "es-AR";
        
        public static string Spanish_Bolivia = "es-BO";
        
        public static string Spanish_Chile = "es-CL";
        
        public static string Spanish_Colombia = "es-CO";
        
        public static string Spanish_Costa_Rica = "es-CR";
        
        public static string Spanish_Dominican_Republic = "es-DO";
        
        public static string Spanish_Ecuador = "es-EC";
        
        public static string Spanish_El_Salvador = "es-SV";
        
        public static string Spanish_Honduras = "es-HN";
        
        public static string Spanish_Mexico = "es-MX";
        
        public static string Spanish_Nicaragua = "es-NI";
        
        public static string Spanish_Panama = "es-PA";
        
        public static string Spanish_Paraguay = "es-PY";
        
        public static string Spanish_Peru = "es-PE";
        
        public static string Spanish_Puerto_Rico = "es-PR";
        
        public static string Spanish_Uruguay = "es-UY";
        
        public static string Spanish_US = "es-US";
        
        public static string Spanish_Venezuela = "es-VE";
        
        /// <summary>
        /// Like Sorbian, this code has no field branch in getFullName, so it comes back unchanged
        /// unless an added entry names it. It is also the last built-in literal in getAllLanguages.
        /// </summary>
        public static string Spanish_LatinAmerica = "es-XL";
        
        public static string Swahili = "sw-TZ";
        
        public static string Swedish = "sv-SE";
        
        public static string Swedish_Finland = "sv-FI";
        
        public static string Syriac = "syr-SY";
        
        public static string Tajik = "tg-TJ";
        
        public static string Tamil = "ta-IN";
        
        public static string Tatar = "tt-RU";
        
        public static string Telugu = "te-IN";
        
        public static string Thai = "th-TH";
        
        public static string Tibetan = "bo-CN";
        
        public static string Tigrinya_Eritrea = "ti-ER";
        
        public static string Tigrinya_Ethiopia = "ti-ET";
        
        public static string Tsonga = "ts-ZA";
        
        public static string Tswana = "tn-BW";
        
        public static string Turkish = "tr-TR";
        
        public static string Turkmen = "tk-TM";
        
        public static string Uighur = "ug-CN";
        
        public static string Ukrainian = "uk-UA";
        
        public static string Urdu = "ur-PK";
        
        public static string Urdu_India = "ur-IN";
        
        /// <summary>
        /// getFullName labels "uz-UZ" as "Uzbek", but getLCIDByName gives it 0. getAllLanguages
        /// also lists "uz-Cyrl", which has no field. getFullName returns that code unchanged unless
        /// the added-codes file supplies a label for it.
        /// </summary>
        public static string Uzbek = "uz-UZ";
        
        public static string Venda = "ve-ZA";
        
        public static string Vietnamese = "vi-VN";
        
        public static string Welsh = "cy-GB";
        
        public static string Xhosa = "xh-ZA";
        
        public static string Yi = "ii-CN";
        
        public static string Yiddish = "yi-MD";
        
        public static string Yoruba = "yo-NG";
        
        public static string Zulu = "zu-ZA";
        
        /// <summary>
        /// Returns the number paired with a code, or 0 when no branch matches. The argument and
        /// each field are both lowered before Equals, so "EN-us" and "en-US" both give 1033. Only
        /// some fields have a branch here, and getNameByLCID holds the same pairs in reverse, so a
        /// matched code round-trips to the field's own casing. A null argument throws
        /// NullReferenceException at the first ToLower call.
        /// </summary>
        public static int getLCIDByName(string languageName) {
            // 0 is the miss value, and no branch assigns it, so callers can test for it.
            // getNameByLCID turns 0 into English_US, so a round trip of an unknown code such as
            // "de-AT" ends in "en-US".
            int result = 0;
            // After a branch matches, this flag makes every later condition fail at its first
            // operand. The first matching branch therefore decides the result, even if a later
            // field held an equal value.
            bool found = false;
            // Every branch has this shape: skip if already matched, otherwise compare the lowered
            // argument with the lowered field. Because the fields are read here at call time,
            // changing a field's value changes which input its branch accepts.
            if (!(found) 
                        && languageName.ToLower().Equals(Language.Afrikaans.ToLower())) {
                result = 1078;
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.Amharic.ToLower())) {
                result = 1118;
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.Arabic_Saudi_Arabia.ToLower())) {
                // "ar-SA" gives 1025. This is the only Arabic branch, so every other "ar-" code
                // falls through to 0.
                result = 1025;
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.Assamese.ToLower())) {
                result = 1101;
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.Basque.ToLower())) {
                result = 1069;
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.Belarusian.ToLower())) {
                result = 1059;
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.Bulgarian.ToLower())) {
                result = 1026;
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.Danish.ToLower())) {
                result = 1030;
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.Bengali_India.ToLower())) {
                // Only the India Bengali code has a branch. "bn-BD" reaches the end of the chain
                // and returns 0.
                result = 1093;
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.Tibetan.ToLower())) {
                result = 1105;
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.Welsh.ToLower())) {
                result = 1106;
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.Bosnian_Bosnia_Herzegovina.ToLower())) {
                // "bs-BA" gives 5146. getNameByLCID has a case for 5146 that returns
                // Bosnian_Bosnia_Herzegovina, so this pair round-trips like the others.
                result = 5146;
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.Catalan.ToLower())) {
                result = 1027;
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.Czech.ToLower())) {
                result = 1029;
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.German.ToLower())) {
                result = 1031;
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.Greek.ToLower())) {
                result = 1032;
                found = true;
            }
            // For example, "en-us" lowers to "en-us", which equals the lowered English_US value.
            // The result becomes 1033, and the flag makes every later branch skip its comparison.
            if (!(found) 
                        && languageName.ToLower().Equals(Language.English_US.ToLower())) {
                result = 1033;
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.Spanish.ToLower())) {
                // "es-ES" gives 3082, and getNameByLCID(3082) returns Spanish's value, so "ES-es"
                // round-trips to "es-ES".
                result = 3082;
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.Estonian.ToLower())) {
                result = 1061;
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.Fulfulde_Nigeria.ToLower())) {
                result = 1127;
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.Finnish.ToLower())) {
                result = 1035;
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.French_Canada.ToLower())) {
                // French_Canada is the only French code with a branch here. "fr-FR" and the other
                // French regional codes fall through every branch and return 0.
                result = 3084;
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.Frisian_Netherlands.ToLower())) {
                result = 1122;
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.Gaelic_Scotland.ToLower())) {
                result = 1084;
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.Gallegan.ToLower())) {
                result = 1110;
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.Guarani.ToLower())) {
                result = 1140;
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.Gujarati.ToLower())) {
                result = 1095;
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.Hausa.ToLower())) {
                result = 1128;
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.Hebrew.ToLower())) {
                result = 1037;
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.Hindi.ToLower())) {
                result = 1081;
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.Croatian.ToLower())) {
                result = 1050;
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.Hungarian.ToLower())) {
                result = 1038;
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.Armenian.ToLower())) {
                result = 1067;
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.Indonesian.ToLower())) {
                result = 1057;
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.Igbo.ToLower())) {
                result = 1136;
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.Icelandic.ToLower())) {
                result = 1039;
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.Italian.ToLower())) {
                result = 1040;
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.Inuktitut.ToLower())) {
                result = 1117;
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.Japanese.ToLower())) {
                result = 1041;
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.Georgian.ToLower())) {
                result = 1079;
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.Kazakh.ToLower())) {
                result = 1087;
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.Kannada.ToLower())) {
                result = 1099;
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.Korean.ToLower())) {
                result = 1042;
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.Kanuri.ToLower())) {
                result = 1137;
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.Kashmiri.ToLower())) {
                // "ks-IN" gives 2144. getNameByLCID has the matching case, so the number converts
                // back to Kashmiri's value.
                result = 2144;
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.Latin.ToLower())) {
                result = 1142;
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.Lithuanian.ToLower())) {
                result = 1063;
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.Latvian.ToLower())) {
                result = 1062;
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.Mongolian.ToLower())) {
                result = 2128;
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.Malay.ToLower())) {
                result = 1086;
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.Maltese.ToLower())) {
                result = 1082;
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.Burmese.ToLower())) {
                result = 1109;
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.Nepali.ToLower())) {
                result = 1121;
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.Dutch.ToLower())) {
                result = 1043;
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.Norwegian.ToLower())) {
                result = 1044;
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals( 
                        Language.Norwegian_Nynorsk.ToLower())) {
                // "nn-NO" gives 2068, which is separate from the 1044 that "nb-NO" gives two
                // branches earlier.
                result = 2068;
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.Oromo.ToLower())) {
                result = 1138;
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.Oriya.ToLower())) {
                result = 1096;
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.Panjabi.ToLower())) {
                // This branch matches "pa-PK", the value Panjabi shares with Punjabi_Pakistan, so
                // either field gives 1094.
                result = 1094;
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.Polish.ToLower())) {
                result = 1045;
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.Pushto.ToLower())) {
                result = 1123;
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.Portuguese.ToLower())) {
                // "pt-PT" and "pt-BR" get different numbers, 2070 here and 1046 in the next
                // branch. getNameByLCID maps each number back to its own field.
                result = 2070;
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.Portuguese_Brazil.ToLower())) {
                result = 1046;
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.Quechua_Ecuador.ToLower())) {
                result = 1131;
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.Rhaeto_Romance.ToLower())) {
                result = 1047;
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.Romanian.ToLower())) {
                result = 1048;
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.Russian.ToLower())) {
                result = 1049;
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.Sanskrit.ToLower())) {
                result = 1103;
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.Sindhi_India.ToLower())) {
                result = 1113;
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.Sami.ToLower())) {
                result = 1083;
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.Sinhala.ToLower())) {
                result = 1115;
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.Slovak.ToLower())) {
                result = 1051;
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.Slovenian.ToLower())) {
                result = 1060;
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.Somali.ToLower())) {
                result = 1143;
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.Albanian.ToLower())) {
                result = 1052;
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.Serbian_Cyrillic.ToLower())) {
                // Only the "sr-RS" code has a branch, giving 3098. "sr-SP" returns 0.
                result = 3098;
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.Swedish.ToLower())) {
                result = 1053;
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.Swahili.ToLower())) {
                result = 1089;
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.Tamil.ToLower())) {
                result = 1097;
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.Telugu.ToLower())) {
                result = 1098;
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.Tajik.ToLower())) {
                result = 1064;
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.Thai.ToLower())) {
                result = 1054;
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals( 
                        Language.Tigrinya_Eritrea.ToLower())) {
                // Only the Eritrea Tigrinya code has a number (2163). "ti-ET" returns 0 here,
                // although getFullName labels it.
                result = 2163;
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.Turkmen.ToLower())) {
                result = 1090;
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.Turkish.ToLower())) {
                result = 1055;
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.Tsonga.ToLower())) {
                result = 1073;
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.Tatar.ToLower())) {
                result = 1092;
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.Uighur.ToLower())) {
                result = 1152;
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.Ukrainian.ToLower())) {
                result = 1058;
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.Urdu.ToLower())) {
                result = 1056;
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.Venda.ToLower())) {
                result = 1075;
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.Vietnamese.ToLower())) {
                result = 1066;
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.Xhosa.ToLower())) {
                result = 1076;
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.Yiddish.ToLower())) {
                result = 1085;
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.Yoruba.ToLower())) {
                result = 1130;
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.Chinese_PRC.ToLower())) {
                // "zh-CN" gives 2052 and the next branch gives 1028 for "zh-TW". These are the
                // only Chinese codes with numbers.
                result = 2052;
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.Chinese_Taiwan.ToLower())) {
                result = 1028;
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.Zulu.ToLower())) {
                result = 1077;
                found = true;
            }
            // This line is reached on every path. It holds the first match's number, or 0 when no
            // branch matched.
            return result;
        }
        
        /// <summary>
        /// Works as the reverse of getLCIDByName: it returns the field whose number matches, using
        /// the same pairs. Any other number, such as 0, a negative value, or a number no branch
        /// produces, yields English_US. The result is null only if a field has been set to null.
        /// </summary>
        public static string getNameByLCID(int LCID) {
            // The method starts from English_US so that numbers without a case keep this value.
            // The switch has no default label.
            string result = Language.English_US;
            // C# rejects duplicate case labels at compile time, so each number here maps to
            // exactly one field. A new code that reuses an existing number must replace the old
            // pairing.
            switch (LCID) {
                case 1078:
                    result = Language.Afrikaans;
                    break;
                case 1118:
                    result = Language.Amharic;
                    break;
                // 1025 gives Arabic_Saudi_Arabia, the only Arabic field with a number.
                case 1025:
                    result = Language.Arabic_Saudi_Arabia;
                    break;
                case 1101:
                    result = Language.Assamese;
                    break;
                case 1069:
                    result = Language.Basque;
                    break;
                case 1059:
                    result = Language.Belarusian;
                    break;
                case 1026:
                    result = Language.Bulgarian;
                    break;
                case 1030:
                    result = Language.Danish;
                    break;
                case 1093:
                    result = Language.Bengali_India;
                    break;
                case 1105:
                    result = Language.Tibetan;
                    break;
                case 1106:
                    result = Language.Welsh;
                    break;
                case 5146:
                    result = Language.Bosnian_Bosnia_Herzegovina;
                    break;
                case 1027:
                    result = Language.Catalan;
                    break;
                case 1029:
                    result = Language.Czech;
                    break;
                case 1031:
                    result = Language.German;
                    break;
                case 1032:
                    result = Language.Greek;
                    break;
                // 1033 returns the same value as the fallback, so an explicit 1033 and an unknown
                // number give the same code.
                case 1033:
                    result = Language.English_US;
                    break;
                // 3082 gives Spanish, the counterpart of the "es-ES" branch in getLCIDByName.
                case 3082:
                    result = Language.Spanish;
                    break;
                case 1061:
                    result = Language.Estonian;
                    break;
                case 1127:
                    result = Language.Fulfulde_Nigeria;
                    break;
                case 1035:
                    result = Language.Finnish;
                    break;
                case 3084:
                    result = Language.French_Canada;
                    break;
                case 1122:
                    result = Language.Frisian_Netherlands;
                    break;
                case 1084:
                    result = Language.Gaelic_Scotland;
                    break;
                case 1110:
                    result = Language.Gallegan;
                    break;
                case 1140:
                    result = Language.Guarani;
                    break;
                case 1095:
                    result = Language.Gujarati;
                    break;
                case 1128:
                    result = Language.Hausa;
                    break;
                case 1037:
                    result = Language.Hebrew;
                    break;
                case 1081:
                    result = Language.Hindi;
                    break;
                case 1050:
                    result = Language.Croatian;
                    break;
                case 1038:
                    result = Language.Hungarian;
                    break;
                case 1067:
                    result = Language.Armenian;
                    break;
                case 1057:
                    result = Language.Indonesian;
                    break;
                case 1136:
                    result = Language.Igbo;
                    break;
                case 1039:
                    result = Language.Icelandic;
                    break;
                case 1040:
                    result = Language.Italian;
                    break;
                case 1117:
                    result = Language.Inuktitut;
                    break;
                case 1041:
                    result = Language.Japanese;
                    break;
                case 1079:
                    result = Language.Georgian;
                    break;
                case 1087:
                    result = Language.Kazakh;
                    break;
                case 1099:
                    result = Language.Kannada;
                    break;
                case 1042:
                    result = Language.Korean;
                    break;
                case 1137:
                    result = Language.Kanuri;
                    break;
                case 2144:
                    result = Language.Kashmiri;
                    break;
                case 1142:
                    result = Language.Latin;
                    break;
                case 1063:
                    result = Language.Lithuanian;
                    break;
                case 1062:
                    result = Language.Latvian;
                    break;
                case 2128:
                    result = Language.Mongolian;
                    break;
                case 1086:
                    result = Language.Malay;
                    break;
                case 1082:
                    result = Language.Maltese;
                    break;
                case 1109:
                    result = Language.Burmese;
                    break;
                case 1121:
                    result = Language.Nepali;
                    break;
                case 1043:
                    result = Language.Dutch;
                    break;
                case 1044:
                    result = Language.Norwegian;
                    break;
                case 2068:
                    result = Language.Norwegian_Nynorsk;
                    break;
                case 1138:
                    result = Language.Oromo;
                    break;
                case 1096:
                    result = Language.Oriya;
                    break;
                case 1094:
                    result = Language.Panjabi;
                    break;
                case 1045:
                    result = Language.Polish;
                    break;
                case 1123:
                    result = Language.Pushto;
                    break;
                // 2070 gives Portuguese, and 1046 below gives Portuguese_Brazil, keeping the two
                // Portuguese codes apart.
                case 2070:
                    result = Language.Portuguese;
                    break;
                case 1046:
                    result = Language.Portuguese_Brazil;
                    break;
                case 1131:
                    result = Language.Quechua_Ecuador;
                    break;
                case 1047:
                    result = Language.Rhaeto_Romance;
                    break;
                case 1048:
                    result = Language.Romanian;
                    break;
                case 1049:
                    result = Language.Russian;
                    break;
                case 1103:
                    result = Language.Sanskrit;
                    break;
                case 1113:
                    result = Language.Sindhi_India;
                    break;
                case 1083:
                    result = Language.Sami;
                    break;
                case 1115:
                    result = Language.Sinhala;
                    break;
                case 1051:
                    result = Language.Slovak;
                    break;
                case 1060:
                    result = Language.Slovenian;
                    break;
                case 1143:
                    result = Language.Somali;
                    break;
                case 1052:
                    result = Language.Albanian;
                    break;
                case 3098:
                    result = Language.Serbian_Cyrillic;
                    break;
                case 1053:
                    result = Language.Swedish;
                    break;
                case 1089:
                    result = Language.Swahili;
                    break;
                case 1097:
                    result = Language.Tamil;
                    break;
                case 1098:
                    result = Language.Telugu;
                    break;
                case 1064:
                    result = Language.Tajik;
                    break;
                case 1054:
                    result = Language.Thai;
                    break;
                case 2163:
                    result = Language.Tigrinya_Eritrea;
                    break;
                case 1090:
                    result = Language.Turkmen;
                    break;
                case 1055:
                    result = Language.Turkish;
                    break;
                case 1073:
                    result = Language.Tsonga;
                    break;
                case 1092:
                    result = Language.Tatar;
                    break;
                case 1152:
                    result = Language.Uighur;
                    break;
                case 1058:
                    result = Language.Ukrainian;
                    break;
                case 1056:
                    result = Language.Urdu;
                    break;
                case 1075:
                    result = Language.Venda;
                    break;
                case 1066:
                    result = Language.Vietnamese;
                    break;
                case 1076:
                    result = Language.Xhosa;
                    break;
                case 1085:
                    result = Language.Yiddish;
                    break;
                case 1130:
                    result = Language.Yoruba;
                    break;
                // 2052 and 1028 below give the two Chinese codes that have numbers.
                case 2052:
                    result = Language.Chinese_PRC;
                    break;
                case 1028:
                    result = Language.Chinese_Taiwan;
                    break;
                case 1077:
                    result = Language.Zulu;
                    break;
            }
            // Returns either the matched field's value or the English_US fallback.
            return result;
        }
        
        /// <summary>
        /// Turns a code into a readable label. Built-in codes are matched without regard to case
        /// against the fields, in branch order, and mostly give the field's name as text, for
        /// example "ar-SA" gives "Arabic_Saudi_Arabia". When no field matches, entries from the
        /// added-codes file are searched with an exact, case-sensitive comparison. When that also
        /// fails, the argument is returned unchanged, so "xx-YY" comes back as "xx-YY". A null
        /// argument throws at the first ToLower call.
        /// </summary>
        public static string getFullName(string languageName) {
            // if language is in our language constants, continue
            string result = languageName;
            // This flag guards the branches as in getLCIDByName. It also decides whether the
            // added-codes file is read at the end, because the file is only consulted when no
            // branch matched.
            bool found = false;
            // The first part of this chain checks the codes getLCIDByName knows, in the same
            // order. The later part, starting at the Yi branch, adds further codes, mostly
            // regional variants that have no number.
            if (!(found) 
                        && languageName.ToLower().Equals(Language.Afrikaans.ToLower())) {
                result = "Afrikaans";
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.Amharic.ToLower())) {
                result = "Amharic";
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.Arabic_Saudi_Arabia.ToLower())) {
                // Labels here are string literals written to match the field names, with
                // underscores, rather than being taken from the fields by reflection. Renaming a
                // field does not change its label.
                result = "Arabic_Saudi_Arabia";
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.Assamese.ToLower())) {
                result = "Assamese";
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.Basque.ToLower())) {
                result = "Basque";
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.Belarusian.ToLower())) {
                result = "Belarusian";
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.Bulgarian.ToLower())) {
                result = "Bulgarian";
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.Danish.ToLower())) {
                result = "Danish";
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.Bengali_India.ToLower())) {
                result = "Bengali_India";
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.Tibetan.ToLower())) {
                result = "Tibetan";
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.Welsh.ToLower())) {
                result = "Welsh";
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.Bosnian_Bosnia_Herzegovina.ToLower())) {
                result = "Bosnian_Bosnia_Herzegovina";
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.Catalan.ToLower())) {
                result = "Catalan";
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.Czech.ToLower())) {
                result = "Czech";
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.German.ToLower())) {
                result = "German";
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.Greek.ToLower())) {
                result = "Greek";
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.English_US.ToLower())) {
                // For example, "EN-US" lowers to match English_US and returns "English_US". The
                // flag then skips every later branch, including the file lookup.
                result = "English_US";
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.Spanish.ToLower())) {
                result = "Spanish";
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.Estonian.ToLower())) {
                result = "Estonian";
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.Fulfulde_Nigeria.ToLower())) {
                result = "Fulfulde_Nigeria";
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.Finnish.ToLower())) {
                result = "Finnish";
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.French_Canada.ToLower())) {
                result = "French_Canada";
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.Frisian_Netherlands.ToLower())) {
                result = "Frisian_Netherlands";
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.Gaelic_Scotland.ToLower())) {
                result = "Gaelic_Scotland";
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.Gallegan.ToLower())) {
                result = "Gallegan";
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.Guarani.ToLower())) {
                result = "Guarani";
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.Gujarati.ToLower())) {
                result = "Gujarati";
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.Hausa.ToLower())) {
                result = "Hausa";
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.Hebrew.ToLower())) {
                result = "Hebrew";
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.Hindi.ToLower())) {
                result = "Hindi";
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.Croatian.ToLower())) {
                result = "Croatian";
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.Hungarian.ToLower())) {
                result = "Hungarian";
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.Armenian.ToLower())) {
                result = "Armenian";
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.Indonesian.ToLower())) {
                result = "Indonesian";
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.Igbo.ToLower())) {
                result = "Igbo";
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.Icelandic.ToLower())) {
                result = "Icelandic";
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.Italian.ToLower())) {
                result = "Italian";
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.Inuktitut.ToLower())) {
                result = "Inuktitut";
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.Japanese.ToLower())) {
                result = "Japanese";
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.Georgian.ToLower())) {
                result = "Georgian";
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.Kazakh.ToLower())) {
                result = "Kazakh";
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.Kannada.ToLower())) {
                result = "Kannada";
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.Korean.ToLower())) {
                result = "Korean";
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.Kanuri.ToLower())) {
                result = "Kanuri";
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.Kashmiri.ToLower())) {
                result = "Kashmiri";
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.Latin.ToLower())) {
                result = "Latin";
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.Lithuanian.ToLower())) {
                result = "Lithuanian";
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.Latvian.ToLower())) {
                result = "Latvian";
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.Mongolian.ToLower())) {
                result = "Mongolian";
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.Malay.ToLower())) {
                result = "Malay";
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.Maltese.ToLower())) {
                result = "Maltese";
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.Burmese.ToLower())) {
                result = "Burmese";
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.Nepali.ToLower())) {
                result = "Nepali";
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.Dutch.ToLower())) {
                result = "Dutch";
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.Norwegian.ToLower())) {
                result = "Norwegian";
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals( 
                        Language.Norwegian_Nynorsk.ToLower())) {
                result = "Norwegian_Nynorsk";
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.Oromo.ToLower())) {
                result = "Oromo";
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.Oriya.ToLower())) {
                result = "Oriya";
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.Panjabi.ToLower())) {
                result = "Panjabi";
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.Polish.ToLower())) {
                result = "Polish";
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.Pushto.ToLower())) {
                result = "Pushto";
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.Portuguese.ToLower())) {
                result = "Portuguese";
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.Portuguese_Brazil.ToLower())) {
                result = "Portuguese_Brazil";
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.Quechua_Ecuador.ToLower())) {
                // The label returned for "qu-EC" is "Quechua", not the field name Quechua_Ecuador,
                // while "qu-PE" later gives "Quechua_Peru".
                result = "Quechua";
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.Rhaeto_Romance.ToLower())) {
                // The label returned for "rm-IT" is "Raeto_Romance", which is spelled differently
                // from the field name Rhaeto_Romance. Code that matches labels against field names
                // will not find this entry.
                result = "Raeto_Romance";
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.Romanian.ToLower())) {
                result = "Romanian";
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.Russian.ToLower())) {
                result = "Russian";
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.Sanskrit.ToLower())) {
                result = "Sanskrit";
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.Sindhi_India.ToLower())) {
                result = "Sindhi_India";
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.Sami.ToLower())) {
                result = "Sami";
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.Sinhala.ToLower())) {
                result = "Sinhala";
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.Slovak.ToLower())) {
                result = "Slovak";
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.Slovenian.ToLower())) {
                result = "Slovenian";
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.Somali.ToLower())) {
                result = "Somali";
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.Albanian.ToLower())) {
                result = "Albanian";
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.Serbian_Cyrillic.ToLower())) {
                result = "Serbian_Cyrillic";
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.Swedish.ToLower())) {
                result = "Swedish";
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.Swahili.ToLower())) {
                result = "Swahili";
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.Tamil.ToLower())) {
                result = "Tamil";
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.Telugu.ToLower())) {
                result = "Telugu";
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.Tajik.ToLower())) {
                result = "Tajik";
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.Thai.ToLower())) {
                result = "Thai";
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals( 
                        Language.Tigrinya_Eritrea.ToLower())) {
                result = "Tigrinya_Eritrea";
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.Turkmen.ToLower())) {
                result = "Turkmen";
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.Turkish.ToLower())) {
                result = "Turkish";
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.Tsonga.ToLower())) {
                result = "Tsonga";
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.Tatar.ToLower())) {
                result = "Tatar";
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.Uighur.ToLower())) {
                result = "Uighur";
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.Ukrainian.ToLower())) {
                result = "Ukrainian";
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.Urdu.ToLower())) {
                result = "Urdu";
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.Venda.ToLower())) {
                result = "Venda";
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.Vietnamese.ToLower())) {
                result = "Vietnamese";
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.Xhosa.ToLower())) {
                result = "Xhosa";
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.Yiddish.ToLower())) {
                result = "Yiddish";
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.Yoruba.ToLower())) {
                result = "Yoruba";
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.Chinese_PRC.ToLower())) {
                result = "Chinese_PRC";
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.Chinese_Taiwan.ToLower())) {
                result = "Chinese_Taiwan";
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.Zulu.ToLower())) {
                result = "Zulu";
                found = true;
            }
            // From here the branches cover codes that are mostly absent from getLCIDByName. For
            // example, "ii-CN" gets the label "Yi" even though its number lookup gives 0.
            if (!(found) 
                        && languageName.ToLower().Equals(Language.Yi.ToLower())) {
                result = "Yi";
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.Uzbek.ToLower())) {
                result = "Uzbek";
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.Urdu_India.ToLower())) {
                result = "Urdu_India";
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.Tswana.ToLower())) {
                result = "Tswana";
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals( 
                        Language.Tigrinya_Ethiopia.ToLower())) {
                result = "Tigrinya_Ethiopia";
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.Tatar.ToLower())) {
                result = "Tatar";
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.Syriac.ToLower())) {
                result = "Syriac";
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals( 
                        Language.Swedish_Finland.ToLower())) {
                result = "Swedish_Finland";
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals( 
                        Language.Spanish_Venezuela.ToLower())) {
                // Each regional Spanish code gets a label naming its region, such as "es-VE"
                // giving "Spanish_Venezuela". "es-XL" has no branch among them.
                result = "Spanish_Venezuela";
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals( 
                        Language.Spanish_US.ToLower())) {
                result = "Spanish_US";
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals( 
                        Language.Spanish_Uruguay.ToLower())) {
                result = "Spanish_Uruguay";
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals( 
                        Language.Spanish_Puerto_Rico.ToLower())) {
                result = "Spanish_Puerto_Rico";
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals( 
                        Language.Spanish_Peru.ToLower())) {
                result = "Spanish_Peru";
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals( 
                        Language.Spanish_Paraguay.ToLower())) {
                result = "Spanish_Paraguay";
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals( 
                        Language.Spanish_Panama.ToLower())) {
                result = "Spanish_Panama";
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals( 
                        Language.Spanish_Nicaragua.ToLower())) {
                result = "Spanish_Nicaragua";
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals( 
                        Language.Spanish_Mexico.ToLower())) {
                result = "Spanish_Mexico";
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals( 
                        Language.Spanish_Honduras.ToLower())) {
                result = "Spanish_Honduras";
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals( 
                        Language.Spanish_El_Salvador.ToLower())) {
                result = "Spanish_El_Salvador";
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals( 
                        Language.Spanish_Ecuador.ToLower())) {
                result = "Spanish_Ecuador";
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals( 
                        Language.Spanish_Dominican_Republic.ToLower())) {
                result = "Spanish_Dominican_Republic";
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals( 
                        Language.Spanish_Costa_Rica.ToLower())) {
                result = "Spanish_Costa_Rica";
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals( 
                        Language.Spanish_Colombia.ToLower())) {
                result = "Spanish_Colombia";
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals( 
                        Language.Spanish_Chile.ToLower())) {
                result = "Spanish_Chile";
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals( 
                        Language.Spanish_Bolivia.ToLower())) {
                result = "Spanish_Bolivia";
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals( 
                        Language.Spanish_Argentina.ToLower())) {
                result = "Spanish_Argentina";
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals( 
                        Language.Slovenian.ToLower())) {
                result = "Slovenian";
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals( 
                        Language.Sindhi_Pakistan.ToLower())) {
                result = "Sindhi_Pakistan";
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals( 
                        Language.Serbian_Latin.ToLower())) {
                result = "Serbian_Latin";
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals( 
                        Language.Russian_Moldava.ToLower())) {
                result = "Russian_Moldava";
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals( 
                        Language.Romanian_Moldova.ToLower())) {
                result = "Romanian_Moldova";
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals( 
                        Language.Quechua_Peru.ToLower())) {
                result = "Quechua_Peru";
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals( 
                        Language.Punjabi_Pakistan.ToLower())) {
                result = "Punjabi_Pakistan";
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals( 
                        Language.Nepali_India.ToLower())) {
                result = "Nepali_India";
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.Marathi.ToLower())) {
                result = "Marathi";
                // "mr-IN" gets the label "Marathi" even though getLCIDByName returns 0 for it.
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.Maori.ToLower())) {
                result = "Maori";
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.Malayalam.ToLower())) {
                result = "Malayalam";
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals( 
                        Language.Malay_Brunei_Darussalam.ToLower())) {
                result = "Malay_Brunei_Darussalam";
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.Lao.ToLower())) {
                result = "Lao";
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.Kyrgyz.ToLower())) {
                result = "Kyrgyz";
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.Konkani.ToLower())) {
                result = "Konkani";
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.Khmer.ToLower())) {
                result = "Khmer";
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals( 
                        Language.Italian_Switzerland.ToLower())) {
                result = "Italian_Switzerland";
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.Hawaiian.ToLower())) {
                result = "Hawaiian";
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals( 
                        Language.German_Switzerland.ToLower())) {
                result = "German_Switzerland";
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals( 
                        Language.German_Luxembourg.ToLower())) {
                result = "German_Luxembourg";
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals( 
                        Language.German_Liechtenstein.ToLower())) {
                result = "German_Liechtenstein";
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.German_Austria.ToLower())) {
                result = "German_Austria";
                // "de-AT" in any casing gives "German_Austria". The same code gives 0 from
                // getLCIDByName, so getFullName covers more codes than the number methods do.
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals( 
                        Language.Gaelic_Ireland.ToLower())) {
                result = "Gaelic_Ireland";
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.FYRO_Macedonian.ToLower())) {
                result = "FYRO_Macedonian";
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals( 
                        Language.French_Switzerland.ToLower())) {
                result = "French_Switzerland";
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals( 
                        Language.French_Senegal.ToLower())) {
                result = "French_Senegal";
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals( 
                        Language.French_Reunion.ToLower())) {
                result = "French_Reunion";
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals( 
                        Language.French_Morocco.ToLower())) {
                result = "French_Morocco";
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals( 
                        Language.French_Monaco.ToLower())) {
                result = "French_Monaco";
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals( 
                        Language.French_Mali.ToLower())) {
                result = "French_Mali";
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals( 
                        Language.French_Luxembourg.ToLower())) {
                result = "French_Luxembourg";
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals( 
                        Language.French_Haiti.ToLower())) {
                result = "French_Haiti";
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals( 
                        Language.French_Democratic_Rep_Congo.ToLower())) {
                result = "French_Democratic_Rep_Congo";
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals( 
                        Language.French_Cote_d_Ivoire.ToLower())) {
                result = "French_Cote_d_Ivoire";
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals( 
                        Language.French_Cameroon.ToLower())) {
                result = "French_Cameroon";
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.French_Belgium.ToLower())) {
                result = "French_Belgium";
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.French.ToLower())) {
                // "fr-FR" is labelled here even though getLCIDByName has no number for it. The two
                // methods cover different sets of codes.
                result = "French";
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.Filipino.ToLower())) {
                result = "Filipino";
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.Farsi.ToLower())) {
                result = "Farsi";
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.Faroese.ToLower())) {
                result = "Faroese";
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals( 
                        Language.English_Zimbabwe.ToLower())) {
                result = "English_Zimbabwe";
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.English_UK.ToLower())) {
                // "en-gb" in any casing gives "English_UK".
                result = "English_UK";
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.English_Trinidad.ToLower())) {
                result = "English_Trinidad";
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals( 
                        Language.English_South_Africa.ToLower())) {
                result = "English_South_Africa";
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals( 
                        Language.English_Singapore.ToLower())) {
                result = "English_Singapore";
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals( 
                        Language.English_Philippines.ToLower())) {
                result = "English_Philippines";
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals( 
                        Language.English_New_Zealand.ToLower())) {
                result = "English_New_Zealand";
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals( 
                        Language.English_Malaysia.ToLower())) {
                result = "English_Malaysia";
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals( 
                        Language.English_Jamaica.ToLower())) {
                result = "English_Jamaica";
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals( 
                        Language.English_Ireland.ToLower())) {
                result = "English_Ireland";
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals( 
                        Language.English_Indonesia.ToLower())) {
                result = "English_Indonesia";
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.English_India.ToLower())) {
                result = "English_India";
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals( 
                        Language.English_HongKong.ToLower())) {
                result = "English_HongKong";
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals( 
                        Language.English_Canada.ToLower())) {
                result = "English_Canada";
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals( 
                        Language.English_Belize.ToLower())) {
                result = "English_Belize";
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals( 
                        Language.English_Australia.ToLower())) {
                result = "English_Australia";
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals( 
                        Language.Dutch_Belgium.ToLower())) {
                result = "Dutch_Belgium";
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.Divehi.ToLower())) {
                result = "Divehi";
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals( 
                        Language.Croatian_Bosnia_Herzegovina.ToLower())) {
                result = "Croatian_Bosnia_Herzegovina";
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals( 
                        Language.Chinese_Singapore.ToLower())) {
                result = "Chinese_Singapore";
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals( 
                        Language.Chinese_Macao.ToLower())) {
                result = "Chinese_Macao";
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals( 
                        Language.Chinese_HongKong.ToLower())) {
                result = "Chinese_HongKong";
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals( 
                        Language.Bengali_Bangladesh.ToLower())) {
                result = "Bengali_Bangladesh";
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.Arabic_Yemen.ToLower())) {
                result = "Arabic_Yemen";
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.Arabic_UAE.ToLower())) {
                result = "Arabic_UAE";
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.Arabic_Tunisia.ToLower())) {
                result = "Arabic_Tunisia";
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.Arabic_Syria.ToLower())) {
                result = "Arabic_Syria";
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.Arabic_Qatar.ToLower())) {
                result = "Arabic_Qatar";
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.Arabic_Oman.ToLower())) {
                result = "Arabic_Oman";
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.Arabic_Morocco.ToLower())) {
                result = "Arabic_Morocco";
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.Arabic_Libya.ToLower())) {
                result = "Arabic_Libya";
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.Arabic_Lebanon.ToLower())) {
                result = "Arabic_Lebanon";
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.Arabic_Kuwait.ToLower())) {
                result = "Arabic_Kuwait";
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.Arabic_Jordan.ToLower())) {
                result = "Arabic_Jordan";
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.Arabic_Iraq.ToLower())) {
                result = "Arabic_Iraq";
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.Arabic_Egypt.ToLower())) {
                result = "Arabic_Egypt";
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.Arabic_Bahrain.ToLower())) {
                result = "Arabic_Bahrain";
                found = true;
            }
            if (!(found) 
                        && languageName.ToLower().Equals(Language.Arabic_Algeria.ToLower())) {
                result = "Arabic_Algeria";
                found = true;
            }
            // The added-codes file is consulted only when no field matched. A code equal to a
            // field value therefore always gets the built-in label, even if the file gives it a
            // different Name.
            if (!(found)) {
                // The XML file is read and parsed on every call that reaches this point. A missing
                // or malformed file gives an empty list, and the loop then does nothing.
                List<LanguageCode> addedLanguages = Language.getAddedLanguages();
                foreach (LanguageCode lang in addedLanguages) {
                    // Unlike the field branches, this comparison is exact and case-sensitive: an
                    // entry with Code "ab-CD" does not match "AB-cd". Codes in the list are never
                    // null, because getAddedLanguages keeps only entries with both Name and Code.
                    // The first matching entry in file order wins.
                    if (languageName.Equals(lang.Code)) {
                        // Name is the text of the entry's Name element. It may be an empty string
                        // when that element is empty.
                        result = lang.Name;
                        break;
                    }
                }
            }
            // Returns the field's label, the file's Name, or the unchanged argument.
            return result;
        }
        
        /// <summary>
        /// Returns every built-in code followed by the codes from the added-codes file. The
        /// built-in part is a literal list kept separately from the fields. It includes "uz-Cyrl",
        /// which has no field, and "pa-PK" twice. Nothing is sorted or de-duplicated, so an added
        /// code equal to a built-in one appears twice.
        /// </summary>
        public static string[] getAllLanguages() {
            // A new array is created on each call, so a caller that changes the returned array
            // does not affect later calls.
            string[] xmlLanguages = new string[] {
                    "af-ZA",
                    "sq-AL",
                    "am-ET",
                    "ar-DZ",
                    "ar-BH",
                    "ar-EG",
                    "ar-IQ",
                    "ar-JO",
                    "ar-KW",
                    "ar-LB",
                    "ar-LY",
                    "ar-MA",
                    "ar-OM",
                    "ar-QA",
                    "ar-SA",
                    "ar-SY",
                    "ar-TN",
                    "ar-AE",
                    "ar-YE",
                    "hy-AM",
                    "as-IN",
                    "eu-ES",
                    "be-BY",
                    "bn-BD",
                    "bn-IN",
                    "bs-BA",
                    "bg-BG",
                    "my-MM",
                    "ca-ES",
                    "zh-HK",
                    "zh-MO",
                    "zh-CN",
                    "zh-SG",
                    "zh-TW",
                    "hr-HR",
                    "hr-BA",
                    "cs-CZ",
                    "da-DK",
                    "dv-MV",
                    "nl-NL",
                    "nl-BE",
                    "en-AU",
                    "en-BZ",
                    "en-CA",
                    "en-HK",
                    "en-IN",
                    "en-ID",
                    "en-IE",
                    "en-JM",
                    "en-MY",
                    "en-NZ",
                    "en-PH",
                    "en-SG",
                    "en-ZA",
                    "en-TT",
                    "en-GB",
                    "en-US",
                    "en-ZW",
                    "et-EE",
                    "fo-FO",
                    "fa-IR",
                    "fil-PH",
                    "fi-FI",
                    "fr-FR",
                    "fr-BE",
                    "fr-CM",
                    "fr-CA",
                    "fr-CI",
                    "fr-CD",
                    "fr-HT",
                    "fr-LU",
                    "fr-ML",
                    "fr-MC",
                    "fr-MA",
                    "fr-RE",
                    "fr-SN",
                    "fr-CH",
                    "fy-NL",
                    "ff-NG",
                    "mk-MK",
                    "gd-IE",
                    "gd-GB",
                    "gl-ES",
                    "ka-GE",
                    "de-DE",
                    "de-AT",
                    "de-LI",
                    "de-LU",
                    "de-CH",
                    "el-GR",
                    "gn-PY",
                    "gu-IN",
                    "ha-NE",
                    "haw-US",
                    "he-IL",
                    "hi-IN",
                    "hu-HU",
                    "is-IS",
                    "ig-NG",
                    "id-ID",
                    "iu-CA",
                    "it-IT",
                    "it-CH",
                    "ja-JP",
                    "kn-IN",
                    "kr-TD",
                    "ks-IN",
                    "kk-KZ",
                    "km-KH",
                    "kok-IN",
                    "ko-KR",
                    "ky-KZ",
                    "lo-LA",
                    "la-XL",
                    "lv-LV",
                    "lt-LT",
                    "ms-MY",
                    "ms-BN",
                    "ml-IN",
                    "mt-MT",
                    "mi-NZ",
                    "mr-IN",
                    "mn-MN",
                    "ne-NP",
                    "ne-IN",
                    "nb-NO",
                    "nn-NO",
                    "or-IN",
                    "om-ET",
                    "pa-PK",
                    "pl-PL",
                    "pt-PT",
                    "pt-BR",
                    "ps-AF",
                    "pa-PK",
                    "qu-EC",
                    "qu-PE",
                    "rm-IT",
                    "ro-RO",
                    "ro-MD",
                    "ru-RU",
                    "ru-MD",
                    "se-NO",
                    "sa-IN",
                    "sr-RS",
                    "sr-SP",
                    "sd-IN",
                    "sd-PK",
                    "si-LK",
                    "sk-SK",
                    "sl-SI",
                    "so-ET",
                    "wen-DE",
                    "es-ES",
                    "es-AR",
                    "es-BO",
                    "es-CL",
                    "es-CO",
                    "es-CR",
                    "es-DO",
                    "es-EC",
                    "es-SV",
                    "es-HN",
                    "es-MX",
                    "es-NI",
                    "es-PA",
                    "es-PY",
                    "es-PE",
                    "es-PR",
                    "es-UY",
                    "es-US",
                    "es-VE",
                    "sw-TZ",
                    "sv-SE",
                    "sv-FI",
                    "syr-SY",
                    "tg-TJ",
                    "ta-IN",
                    "tt-RU",
                    "te-IN",
                    "th-TH",
                    "bo-CN",
                    "ti-ER",
                    "ti-ET",
                    "ts-ZA",
                    "tn-BW",
                    "tr-TR",
                    "tk-TM",
                    "ug-CN",
                    "uk-UA",
                    "ur-PK",
                    "ur-IN",
                    "uz-UZ",
                    "uz-Cyrl",
                    "ve-ZA",
                    "vi-VN",
                    "cy-GB",
                    "xh-ZA",
                    "ii-CN",
                    "yi-MD",
                    "yo-NG",
                    "zu-ZA",
                    "es-XL"};
            // The added codes are read from the file again on each call. When the file yields no
            // entries, the literal array is returned as is.
            List<LanguageCode> addedLanguages = getAddedLanguages();
            if (addedLanguages != null && addedLanguages.Count > 0) {
                List<string> languages = new List<string>();
                // The literal codes are copied first so they keep their order at the front of the
                // result.
                for (int i = 0; (i < xmlLanguages.Length); i = (i + 1)) {
                    languages.Add(xmlLanguages[i]);
                }
                // Added codes follow in file order. getAddedLanguages has already dropped file
                // entries that lack either Name or Code.
                foreach (LanguageCode addedLanguage in addedLanguages) {
                    languages.Add(addedLanguage.Code);
                }
                // For example, with two added entries the result is two longer than the literal
                // list and ends with those two codes.
                return languages.ToArray();
            }
            // With no added entries, the array built at the top of this call is returned directly.
            return xmlLanguages;
        }
        
        /// <summary>
        /// Reads code/name pairs from an XML file next to the executing assembly. Each LanguageCode
        /// element gives one entry when it has both a Name and a Code child element, whose names
        /// are compared without regard to case. A new list is built on every call and is never
        /// null. When the path can't be formed, the file is absent, or reading or parsing throws,
        /// the list is empty or holds only what was collected before the failure.
        /// </summary>
        public static List<LanguageCode> getAddedLanguages() {
            // The list is created before any file access, so every exit path, including the
            // swallowed exception, returns a list rather than null.
            List<LanguageCode> languages = new List<LanguageCode>();
            // The path may be null when the assembly's directory can't be determined; see
            // getXMLFilePath.
            string xmlFile = getXMLFilePath();
            if (xmlFile != null) {
                // A missing file is a normal case. It yields the empty list and raises no error.
                if (File.Exists(xmlFile)) {
                    try {
                        // The whole file is read as one string through FileUtil and then parsed
                        // from memory with LoadXml, rather than loaded from the path.
                        string xmlStr = com.garnonex.util.FileUtil.ReadStringFromFile(xmlFile);
                        System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
                        // With no resolver, loading the document does not fetch external resources
                        // such as a referenced DTD or external entities.
                        doc.XmlResolver = null;
                        // Malformed XML makes LoadXml throw. The catch below swallows the
                        // exception and the method returns the still-empty list.
                        doc.LoadXml(xmlStr);
                        // Finds LanguageCode elements at any depth, in document order. The element
                        // name here is matched with case, unlike the Name and Code children below.
                        XmlNodeList languageCodes = doc.GetElementsByTagName("LanguageCode");
                        for (int i = 0; i < languageCodes.Count; i++) {
                            // ChildNodes contains text and comment nodes as well as elements.
                            // Those nodes have names such as #text that match neither test below,
                            // so they are ignored.
                            XmlNodeList temp = languageCodes[i].ChildNodes;
                            // A fresh object is made for each element, so values never carry over
                            // from one LanguageCode element to the next.
                            LanguageCode lang = new LanguageCode();
                            for (int j = 0; j < temp.Count; j++) {
                                System.Xml.XmlNode node = temp[j];
                                // Element names are compared after lowering both sides, so <Name>,
                                // <name> and <NAME> are all accepted. If an element repeats Name,
                                // the later one overwrites the earlier. InnerText joins all text
                                // inside, including text in nested elements.
                                if (node.Name.ToLower() == "Name".ToLower()) {
                                    lang.Name = node.InnerText;
                                }
                                else if (node.Name.ToLower() == "Code".ToLower()) {
                                    // InnerText is taken as is, with no trimming. Spaces around
                                    // the code become part of it and then affect the exact
                                    // comparison in getFullName.
                                    lang.Code = node.InnerText;
                                }
                            }
                            // Only null counts as missing, so an empty <Name/> gives "" and is
                            // still kept. For example, an element with only <Code>xx-YY</Code> is
                            // dropped, while one with both children is added.
                            if (lang.Name != null && lang.Code != null) {
                                languages.Add(lang);
                            }
                        }
                    }
                    catch (Exception) {
                    }
                }
            }
            // Reached on every path. Any entries gathered before an exception are kept.
            return languages;
        }
        
        /// <summary>
        /// Builds the path of CTAddedLanguageCodes.xml in the directory that holds the executing
        /// assembly, or returns null when that directory can't be determined. It does not check
        /// that the file exists; getAddedLanguages does that.
        /// </summary>
        private static string getXMLFilePath() {
            // CodeBase is a file URI rather than a plain path. Wrapping it in Uri and taking
            // LocalPath turns it into a local file path with escaped characters decoded.
            Uri uri = new Uri(Assembly.GetExecutingAssembly().CodeBase);
            // GetDirectoryName drops the file name. It returns null for a root path, which the
            // next test handles.
            string path = Path.GetDirectoryName(uri.LocalPath);
            string absFilename = null;
            // When the directory is null, the method returns null and getAddedLanguages skips
            // reading the file.
            if (path != null) {
                // This test avoids a doubled separator when the directory string already ends in a
                // backslash. The joining separator is always a backslash, so the result is a
                // Windows-style path.
                if (path.EndsWith("\\")) {
                    absFilename = path + "CTAddedLanguageCodes.xml";
                }
                else {
                    absFilename = path + "\\CTAddedLanguageCodes.xml";
                }
            }
            // Returns either the full file path or null.
            return absFilename;
        }
    }
}
