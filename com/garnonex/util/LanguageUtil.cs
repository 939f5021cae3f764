/*
 * Converts between language names and codes using a built-in table of name/code rows, with
 * Language.getAddedLanguages() as a fallback. getCode and getName scan the table in order and stop
 * at the first match. They search the added list only if the table had no match, and return an
 * empty string when neither source matches. getAllNames and getAllCodes return the table's column
 * followed by the added entries. Both are built the same way, so equal positions belong to the
 * same language as long as the added list does not change between the two calls.
 */
using System;
using System.Collections.Generic;
using Event_API.com.garnonex.model;

namespace com.garnonex.util {
    /// <summary>
    /// All members are static and the class keeps no per-instance state.
    /// </summary>
    public class LanguageUtil {

        /// <summary>
        /// Each row is { name, code }; getCode searches column 0 and getName searches column 1. Row
        /// order matters because lookups return the first hit: "Serbian_Cyrillic" appears twice,
        /// and the code "pa-PK" appears under both "Panjabi" and "Punjabi_Pakistan". Not every code
        /// has the language-region form, for example "mk" and "uz-Cyrl". Rows are not strictly
        /// alphabetical, since "Spanish_LatinAmerica" is last and "Norwegian_Nynorsk" comes before
        /// "Norwegian", but the linear search does not depend on sorting.
        /// </summary>
        private static string[,] iso639_2 = {
            { "Afrikaans", "af-ZA"                  },
            { "Albanian", "sq-AL"                   },
            { "Amharic", "am-ET"                    },
            { "Arabic_Algeria", "ar-DZ"             },
            { "Arabic_Bahrain", "ar-BH"             },
            { "Arabic_Egypt", "ar-EG"               },
            { "Arabic_Iraq", "ar-IQ"                },
            { "Arabic_Jordan", "ar-JO"              },
            { "Arabic_Kuwait", "ar-KW"              },
            { "Arabic_Lebanon", "ar-LB"             },
            { "Arabic_Libya", "ar-LY"               },
            { "Arabic_Morocco", "ar-MA"             },
            { "Arabic_Oman", "ar-OM"                },
            { "Arabic_Qatar", "ar-QA"               },
            { "Arabic_Saudi_Arabia", "ar-SA"        },
            { "Arabic_Syria", "ar-SY"               },
            { "Arabic_Tunisia", "ar-TN"             },
            { "Arabic_UAE", "ar-AE"                 },
            { "Arabic_Yemen", "ar-YE"               },
            { "Armenian", "hy-AM"                   },
            { "Assamese", "as-IN"                   },
            { "Basque", "eu-ES"                     },
            { "Belarusian", "be-BY"                 },
            { "Bengali_Bangladesh", "bn-BD"         },
            { "Bengali_India", "bn-IN"              },
            { "Bosnian_Bosnia_Herzegovina", "bs-BA" },
            { "Bulgarian", "bg-BG"                  },
            { "Burmese", "my-MM"                    },
            { "Catalan", "ca-ES"                    },
            { "Chinese_HongKong", "zh-HK"           },
            { "Chinese_Macao", "zh-MO"              },
            { "Chinese_PRC", "zh-CN"                },
            { "Chinese_Singapore", "zh-SG"          },
            { "Chinese_Taiwan", "zh-TW"             },
            { "Croatian", "hr-HR"                   },
            { "Croatian_Bosnia_Herzegovina", "hr-BA"},
            { "Czech", "cs-CZ"                      },
            { "Danish", "da-DK"                     },
            { "Divehi", "dv-MV"                     },
            { "Dutch", "nl-NL"                      },
            { "Dutch_Belgium", "nl-BE"              },
            { "English_Australia", "en-AU"          },
            { "English_Belize", "en-BZ"             },
            { "English_Canada", "en-CA"             },
            { "English_HongKong", "en-HK"           },
            { "English_India", "en-IN"              },
            { "English_Indonesia", "en-ID"          },
            { "English_Ireland", "en-IE"            },
            { "English_Jamaica", "en-JM"            },
            { "English_Malaysia", "en-MY"           },
            { "English_New_Zealand", "en-NZ"        },
            { "English_Philippines", "en-PH"        },
            { "English_Singapore", "en-SG"          },
            { "English_South_Africa", "en-ZA"       },
            { "English_Trinidad", "en-TT"           },
            { "English_UK", "en-GB"                 },
            { "English_US", "en-US"                 },
            { "English_Zimbabwe", "en-ZW"           },
            { "Estonian", "et-EE"                   },
            { "Faroese", "fo-FO"                    },
            { "Farsi", "fa-IR"                      },
            { "Filipino", "fil-PH"                  },
            { "Finnish", "fi-FI"                    },
            { "French", "fr-FR"                     },
            { "French_Belgium", "fr-BE"             },
            { "French_Cameroon", "fr-CM"            },
            { "French_Canada", "fr-CA"              },
            { "French_Cote_d_Ivoire", "fr-CI"       },
            { "French_Democratic_Rep_Congo", "fr-CD"},
            { "French_Haiti", "fr-HT"               },
            { "French_Luxembourg", "fr-LU"          },
            { "French_Mali", "fr-ML"                },
            { "French_Monaco", "fr-MC"              },
            { "French_Morocco", "fr-MA"             },
            { "French_Reunion", "fr-RE"             },
            { "French_Senegal", "fr-SN"             },
            { "French_Switzerland", "fr-CH"         },
            { "Frisian_Netherlands", "fy-NL"        },
            { "FYRO_Macedonian", "mk"               },
            { "Fulfulde_Nigeria", "ff-NG"           },
            { "Gaelic_Ireland", "gd-IE"              },
            { "Gaelic_Scotland", "gd-GB"             },
            { "Gallegan", "gl-ES"                   },
            { "Georgian", "ka-GE"                   },
            { "German", "de-DE"                     },
            { "German_Austria", "de-AT"             },
            { "German_Liechtenstein", "de-LI"       },
            { "German_Luxembourg", "de-LU"          },
            { "German_Switzerland", "de-CH"         },
            { "Greek", "el-GR"                      },
            { "Guarani", "gn-PY"                    },
            { "Gujarati", "gu-IN"                   },
            { "Hausa", "ha-NE"                      },
            { "Hawaiian", "haw-US"                  },
            { "Hebrew", "he-IL"                     },
            { "Hindi", "hi-IN"                      },
            { "Hungarian", "hu-HU"                  },
            { "Icelandic", "is-IS"                  },
            { "Igbo", "ig-NG"                       },
            { "Indonesian", "id-ID"                 },
            { "Inuktitut", "iu-CA"                  },
            { "Italian", "it-IT"                    },
            { "Italian_Switzerland", "it-CH"        },
            { "Japanese", "ja-JP"                   },
            { "Kannada", "kn-IN"                    },
            { "Kanuri", "kr-TD"                     },
            { "Kashmiri", "ks-IN"                   },
            { "Kazakh", "kk-KZ"                     },
            { "Khmer", "km-KH"                      },
            { "Konkani", "kok-IN"                   },
            { "Korean", "ko-KR"                     },
            { "Kyrgyz", "ky-KZ"                     },
            { "Lao", "lo-LA"                        },
            { "Latin", "la-XL"                      },
            { "Latvian", "lv-LV"                    },
            { "Lithuanian", "lt-LT"                 },
            { "Malay", "ms-MY"                      },
            { "Malay_Brunei_Darussalam", "ms-BN"    },
            { "Malayalam", "ml-IN"                  },
            { "Maltese", "mt-MT"                    },
            { "Maori", "mi-NZ"                      },
            { "Marathi", "mr-IN"                    },
            { "Mongolian", "mn-MN"                  },
            { "Nepali", "ne-NP"                     },
            { "Nepali_India", "ne-IN"               },
            { "Norwegian_Nynorsk", "nn-NO"          },
            { "Norwegian", "nb-NO"                  },
            { "Oriya", "or-IN"                      },
            { "Oromo", "om-ET"                      },
            { "Panjabi", "pa-PK"                    },
            { "Polish", "pl-PL"                     },
            { "Portuguese", "pt-PT"                 },
            { "Portuguese_Brazil", "pt-BR"          },
            { "Punjabi_Pakistan", "pa-PK"           },
            { "Pushto", "ps-AF"                     },
            { "Quechua", "qu-EC"                    },
            { "Quechua_Peru", "qu-PE"               },
            { "Rhaeto_Romance", "rm-IT"             },
            { "Romanian", "ro-RO"                   },
            { "Romanian_Moldova", "ro-MD"           },
            { "Russian", "ru-RU"                    },
            { "Russian_Moldava", "ru-MD"            },
            { "Sami", "se-NO"                       },
            { "Sanskrit", "sa-IN"                   },
            { "Serbian_Cyrillic", "sr-RS"           },
            { "Serbian_Cyrillic", "sr-SP"           },
            { "Sindhi_India", "sd-IN"               },
            { "Sindhi_Pakistan", "sd-PK"            },
            { "Sinhala", "si-LK"                    },
            { "Slovak", "sk-SK"                     },
            { "Slovenian", "sl-SI"                  },
            { "Somali", "so-ET"                     },
            { "Sorbian", "wen-DE"                   },
            { "Spanish", "es-ES"                    },
            { "Spanish_Argentina", "es-AR"          },
            { "Spanish_Bolivia", "es-BO"            },
            { "Spanish_Chile", "es-CL"              },
            { "Spanish_Colombia", "es-CO"           },
            { "Spanish_Costa_Rica", "es-CR"         },
            { "Spanish_Dominican_Republic", "es-DO" },
            { "Spanish_Ecuador", "es-EC"            },
            { "Spanish_El_Salvador", "es-SV"        },
            { "Spanish_Honduras", "es-HN"           },
            { "Spanish_Mexico", "es-MX"             },
            { "Spanish_Nicaragua", "es-NI"          },
            { "Spanish_Panama", "es-PA"             },
            { "Spanish_Paraguay", "es-PY"           },
            { "Spanish_Peru", "es-PE"               },
            { "Spanish_Puerto_Rico", "es-PR"        },
            { "Spanish_Uruguay", "es-UY"            },
            { "Spanish_US", "es-US"                 },
            { "Spanish_Venezuela", "es-VE"          },
            { "Swahili", "sw-TZ"                    },
            { "Swedish", "sv-SE"                    },
            { "Swedish_Finland", "sv-FI"            },
            { "Syriac", "syr-SY"                    },
            { "Tajik", "tg-TJ"                      },
            { "Tamil", "ta-IN"                      },
            { "Tatar", "tt-RU"                      },
            { "Telugu", "te-IN"                     },
            { "Thai", "th-TH"                       },
            { "Tibetan", "bo-CN"                    },
            { "Tigrinya_Eritrea", "ti-ER"           },
            { "Tigrinya_Ethiopia", "ti-ET"          },
            { "Tsonga", "ts-ZA"                     },
            { "Tswana", "tn-BW"                     },
            { "Turkish", "tr-TR"                    },
            { "Turkmen", "tk-TM"                    },
            { "Uighur", "ug-CN"                     },
            { "Ukrainian", "uk-UA"                  },
            { "Urdu", "ur-PK"                       },
            { "Urdu_India", "ur-IN"                 },
            { "Uzbek", "uz-UZ"                      },
            { "Uzbek_Cyrillic", "uz-Cyrl"           },
            { "Venda", "ve-ZA"                      },
            { "Vietnamese", "vi-VN"                 },
            { "Welsh", "cy-GB"                      },
            { "Xhosa", "xh-ZA"                      },
            { "Yi", "ii-CN"                         },
            { "Yiddish", "yi-MD"                    },
            { "Yoruba", "yo-NG"                     },
            { "Zulu", "zu-ZA"                       },
            { "Spanish_LatinAmerica", "es-XL"       }
        };

        /// <summary>
        /// Returns the code for an exact, case-sensitive name, or an empty string. For example,
        /// "French" gives "fr-FR", "french" finds no table row, and "Serbian_Cyrillic" gives
        /// "sr-RS" because that row comes before the "sr-SP" one.
        /// </summary>
        public static string getCode(string name) {
            // Starting at the empty string is what makes an unknown name return "" instead of
            // null.
            string ret = "";
            bool found = false;
            // A 2-D array's Length counts every cell, so Length / 2 is the number of rows; the
            // !found test ends the scan right after the first match.
            for (int i = 0; i < iso639_2.Length / 2 && !found; i++) {
                // string.Equals is ordinal and case-sensitive; a null name never matches a row, so
                // it falls through to the added list and ends with "".
                if (iso639_2[i, 0].Equals(name)) {
                    found = true;
                    ret = iso639_2[i, 1];
                }
            }
            // The added list is consulted only when the table has no row, so an added language
            // cannot replace a built-in name's code.
            if (!found) {
                // not found
                List<LanguageCode> list = com.garnonex.model.Language.getAddedLanguages();
                // This loop does not stop at a match, so if several added entries share the name,
                // the last one's code is returned.
                foreach (LanguageCode lang in list) {
                    // Equals is called on each entry's Name, so every added entry needs a non-null
                    // Name here.
                    if (lang.Name.Equals(name)) {
                        ret = lang.Code;
                        found = true;
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Mirrors getCode by searching column 1 for the code and returning the name, or "". For
        /// example, "pa-PK" gives "Panjabi", the earlier of its two rows, and "sr-SP" gives
        /// "Serbian_Cyrillic".
        /// </summary>
        public static string getName(string code) {
            string ret = "";
            bool found = false;
            // Same row count and first-match stop as in getCode.
            for (int i = 0; i < iso639_2.Length / 2 && !found; i++) {
                // Case-sensitive, so "fr-fr" does not match "fr-FR".
                if (iso639_2[i, 1].Equals(code)) {
                    found = true;
                    ret = iso639_2[i, 0];
                }
            }
            // As in getCode, added languages are searched only when the table lacks the code, and
            // the last matching added entry wins.
            if (!found) {
                // not found
                List<LanguageCode> list = com.garnonex.model.Language.getAddedLanguages();
                foreach (LanguageCode lang in list) {
                    // Equals is called on each entry's Code, so every added entry needs a non-null
                    // Code here.
                    if (lang.Code.Equals(code)) {
                        ret = lang.Name;
                        found = true;
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Returns every built-in name in table order, then every added name in list order.
        /// Duplicates are kept: "Serbian_Cyrillic" appears twice, and an added name equal to a
        /// built-in one appears again at the end.
        /// </summary>
        public static string[] getAllNames() {
            // Sized to the row count so each row's name lands at its own index.
            string[] names = new string[iso639_2.Length / 2];
            for (int i = 0; i < iso639_2.Length / 2; i++) { names[i] = iso639_2[i, 0]; }

            List<LanguageCode> list = com.garnonex.model.Language.getAddedLanguages();
            // A null or empty added list returns the table-only array unchanged.
            if (null != list && list.Count > 0) {
                // The fixed-size array is copied into a List so the added names can be appended,
                // then turned back into an array.
                List <string> l = new List<string>();
                for (int i = 0; i < names.Length; i++) { l.Add(names[i]); }
                foreach (LanguageCode lang in list) {
                   l.Add(lang.Name);
                }
                names = l.ToArray();
            }

            return names;
        }

        /// <summary>
        /// Builds codes exactly as getAllNames builds names, so index i in both results refers to
        /// the same row or added entry, provided the added list is the same for both calls. "pa-PK"
        /// appears twice here, at the positions of "Panjabi" and "Punjabi_Pakistan".
        /// </summary>
        public static string[] getAllCodes() {
            string[] codes = new string[iso639_2.Length/2];
            for(int i=0; i<iso639_2.Length/2;i++) { codes[i] = iso639_2[i, 1]; }

            List<LanguageCode> list = com.garnonex.model.Language.getAddedLanguages();
            // A null or empty added list leaves the table-only array as the result.
            if (null != list && list.Count > 0) {
                List<string> l = new List<string>();
                for (int i = 0; i < codes.Length; i++) { l.Add(codes[i]); }
                foreach (LanguageCode lang in list) {
                    l.Add(lang.Code);
                }
                // With added languages, the result is longer than the row count by the size of the
                // added list.
                codes = l.ToArray();
            }

            return codes;
        }
    }
}
