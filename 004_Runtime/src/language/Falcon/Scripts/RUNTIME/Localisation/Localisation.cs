/*
 * Loads translated strings from text resources into one id-to-text table per language section and
 * serves them by id for the selected language. Init loads a base resource plus one resource per
 * SystemLanguage name, parses each with IniFileToHastable into LangSections, then runs checkLang.
 * ReadLanguage picks the language from the saved preference, a default or the first section.
 * SetLang changes and saves the language, then marks every LocalizeText dirty so each reloads its
 * Text from GetString on its next Update, and raises onApplyLocalisation.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Xml.Serialization;
using System;

namespace Torbebex.Falcon.RUNTIME
{
public static class Localisation
{
    /// <summary>
    /// Set only after at least one section has loaded, so Init retries on later calls until a file
    /// is found.
    /// </summary>
    public static bool initDone = false;

    /// <summary>
    /// Keys are section names taken from header lines such as [French]. Values map ids to text.
    /// </summary>
    private static Dictionary<string, Dictionary<string, string>> LangSections = new Dictionary<string, Dictionary<string, string>>();


    private static string mLangue;

    public static int frameValue;

    /// <summary>
    /// Raised by SetLang or ReApplyLanguage, with the current language name passed as the sender.
    /// </summary>
    public static event EventHandler onApplyLocalisation;

    public static void Init()
    {

        if (initDone)
            return;

        // Clears first because LangSections.Add throws when a section name already exists.
        LangSections.Clear();

        List<string> nameFileTab = new List<string>();
        nameFileTab.Add("lang");
        // Candidate resource names are lang plus lang_ followed by each SystemLanguage name, for
        // example lang_French. Resources that do not exist load as null and are skipped.
        foreach (SystemLanguage lang in Enum.GetValues(typeof(SystemLanguage)))
        {
            nameFileTab.Add("lang_"+lang.ToString());
        }


        foreach (string nameFile in nameFileTab)
        {
            TextAsset txtFile = Resources.Load(nameFile, typeof(TextAsset)) as TextAsset;
            if (txtFile != null)
            {
                Debug.Log("Localisation process file: "+ nameFile + ".txt");
                // All files feed the same table, so one section name appearing in two files makes
                // Add throw.
                IniFileToHastable(txtFile);
            }
        }
        if (LangSections.Count == 0)
        {
            Debug.LogError("ERROR Lang file not found !!!");
            return;
        }

        // The result of checkLang is only logged; initialisation completes even when the check
        // fails.
        checkLang();
        initDone = true;
    }

    public static bool IsInitialised()
    {
        return initDone;
    }

    /// <summary>
    /// Requires every section to be named after a SystemLanguage member and every id of each
    /// section to exist in every other section, checked pairwise in both directions. Stops and
    /// returns false at the first problem found.
    /// </summary>
    public static bool checkLang()
    {
        if (LangSections == null) return false;
        foreach (KeyValuePair<string, Dictionary<string, string>> kvp in LangSections)
        {
            Debug.Log("Found Language: "+kvp.Key);
            if (!IsASystemLanguage(kvp.Key ?? ""))
            {
                Debug.LogError(kvp.Key+ " n'est pas une langue reconnue par le systeme");
                return false;
            }
            Dictionary<string, string> refDic = kvp.Value;
            foreach (KeyValuePair<string, Dictionary<string, string>> kvp2 in LangSections)
            {
                Dictionary<string, string> cmpDic = kvp2.Value;
                if (kvp.Key != kvp2.Key)
                {
                    foreach (KeyValuePair<string, string> kvpL in refDic)
                    {
                        if (!cmpDic.ContainsKey(kvpL.Key))
                        {
                            Debug.LogError("Check Lang Error - ID \"" + kvpL.Key + "\" in lang \"" + kvp.Key + "\" is not found in lang \"" + kvp2.Key + "\"");
                            return false;
                        }
                    }
                }
            }
        }
        return true;
    }

    public static bool IsASystemLanguage(string lang)
    {
        // Enum.IsDefined on a string matches member names exactly and is case sensitive, so French
        // passes and french does not.
        return Enum.IsDefined(typeof(SystemLanguage), lang);
    }

    public static void ReApplyLanguage()
    {
        LocalizeUI();

        if (onApplyLocalisation != null) onApplyLocalisation(mLangue, EventArgs.Empty);
    }

   
    public static void LocalizeUI()
    {
        // FindObjectsOfTypeAll also returns inactive components, so hidden texts are marked dirty
        // now and refresh once their Update runs again.
        LocalizeText[] loc = Resources.FindObjectsOfTypeAll<LocalizeText>() as LocalizeText[];
        foreach (LocalizeText text in loc)
        {
            text.SetDirty();
        }
        
    }

    public static string GetLocalizedResourceFolder(string path, string language)
    {
        // The result is path prefixed with language\ for every value of language.
        return "language\\" + path;
    }

    public static string GetLangue()
    {
        return mLangue;
    }

    /// <summary>
    /// Counts in the same dictionary enumeration order that GetLangList uses. An unknown or unset
    /// language also returns 0, the same index as the first entry.
    /// </summary>
    public static int GetLangueIndex()
    {
        int index = 0;
        foreach (KeyValuePair<string, Dictionary<string, string>> kvp in LangSections)
        {
            if (mLangue == kvp.Key)
            {
                return index;
            }
            index++;
        }
        return 0;
    }

    

    public static void SetLang(string lang)
    {
        if (LangSections == null) return;
        // An unknown name is logged and leaves the current language unchanged.
        if (!LangSections.ContainsKey(lang)) { Debug.LogError("Lang Error. Lang: \"" + lang + "\" inconue !!! Verifier le fichier de langue."); return; }
        mLangue = lang;
        // Persisting the choice lets ReadLanguage restore it on the next run.
        PlayerPrefs.SetString("UsedLanguage", mLangue);
        ReApplyLanguage();
    }

    /// <summary>
    /// Unlike SetLang, this method neither saves the choice nor refreshes texts or raises the
    /// event.
    /// </summary>
    public static void ReadLanguage(string defaultLanguage="")
    {
        Init();

        mLangue = defaultLanguage;
        if (PlayerPrefs.HasKey("UsedLanguage"))
        {
            // A saved preference overrides defaultLanguage even when it names no loaded section.
            // For example, with German saved and only French and English loaded, the check below
            // falls back to the first enumerated section.
            mLangue = PlayerPrefs.GetString("UsedLanguage", "");
            
        }
        if (!LangExist(mLangue))
        {
            List<string> langList = GetLangList();
            if (langList.Count>0)
            {
                mLangue = langList[0];
            }
            else
            {
                mLangue = "";
            }
        }
        if (mLangue == "")
        {
            Debug.LogError("Aucun language n'a pu etre selectionné !!");
        }
    }

    public static bool LangExist(string language)
    {
        if (LangSections == null) return false;

        return LangSections.ContainsKey(language);
    }

    public static List<string> GetLangList()
    {
        List<string> result = new List<string>();
        if (LangSections == null) return result;

        foreach (KeyValuePair<string, Dictionary<string, string>> kvp in LangSections)
        {
            result.Add(kvp.Key);
        } 

        return result;
    }

    public static bool ExistString(string language, string sentenceID)
    {
        if (LangSections == null) return false;
        if (!LangSections.ContainsKey(language)) return false;
        if (!LangSections[language].ContainsKey(sentenceID)) return false;
        return true;
    }

    public static bool ExistString(string sentenceID)
    {
        return ExistString(mLangue, sentenceID);
    }

    public static string GetStringOrId(string sentenceID)
    {
        if (!ExistString(sentenceID)) return sentenceID;
        return GetString(mLangue, sentenceID);
    }

    public static string GetStringOrEmpty(string sentenceID)
    {
        if (!ExistString(sentenceID)) return "";
        return GetString(mLangue, sentenceID);
    }

    public static string GetString(string sentenceID, bool debugMode = false)
    {
        return GetString(mLangue, sentenceID, debugMode);
    }

    /// <summary>
    /// Checks run in order: initialisation, the debug placeholder, the language, then the id. A
    /// missing language returns Error and a missing id returns ## followed by the id, each with a
    /// logged error.
    /// </summary>
    public static string GetString(string language, string sentenceID, bool debugMode=false)
    {
        // Init is retried here, so a lookup made before any explicit Init still loads the files.
        // If no files are found, Error Init is returned.
        if (!initDone) Init();
        if (!initDone) return "Error Init";
        if (debugMode) return "######";

        if (LangSections == null) return "Error";


        if (language == null || !LangSections.ContainsKey(language))
        {
            Debug.LogError("language Error. Lang: \"" + language + "\" inconue !!! Verifier le fichier de langue.");
            return "Error";
        }

        
        Dictionary<string, string> dic = LangSections[language];
        if (!dic.ContainsKey(sentenceID))
        {

            Debug.LogError("Lang Error. ID: \"" + sentenceID + "\" introuvable dans la langue \"" + language + "\"");
           
            return "## " + sentenceID;
        }

       
        // Each $ becomes a space. Because removeSpace trims the ends of a value, $ is the way to
        // keep a leading or trailing space: $Hello gives " Hello".
        return dic[sentenceID].Replace("$", " ");
    }


    /// <summary>
    /// Parses INI-like text line by line. Lines that start with // after leading spaces are
    /// skipped, [Name] starts a new section, and id = text lines go into the current section. Lines
    /// before the first section and lines with no = are ignored. A repeated id within a section
    /// keeps its first value and logs an error.
    /// </summary>
    public static void IniFileToHastable(TextAsset txtFile)
    {
        char caractereFinDeLigne = "\n"[0];
        string[] Lignes = txtFile.text.Split(caractereFinDeLigne);
        int i = 0;
        Dictionary<string, string> CurrentDic = null;



        for (i = 0; i < Lignes.Length; i++)
        {



            string line = Lignes[i];

            // NO Comment line
            if (!isCommentLine(line))
            {
                if (isNewSection(line))
                {
                    string s = getNewSection(line);
                    CurrentDic = new Dictionary<string, string>();
                    // The following id lines go into this section until the next header line.
                    LangSections.Add(s, CurrentDic);
                }
                else
                {
                    string[] words = line.Split("="[0]);
                    if (words.Length >= 2)
                    {
                        string id = removeSpace(words[0]);
                        // The value is everything after the first =, so later = signs stay in the
                        // text. For example, title = a=b gives id title and value a=b.
                        string langue = removeSpace(line.Substring(words[0].Length + 1));

                       
                        if (CurrentDic != null)
                        {
                            if (CurrentDic.ContainsKey(id))
                            {
                                Debug.LogError("Localisation: cette key existe deja: " + id);
                            }
                            else
                            {
                                // The two-character sequence backslash n in a value becomes a real
                                // line break.
                                langue = langue.Replace("\\n", "\n");
                                CurrentDic.Add(id, langue);
                            }
                        }
                    }
                }
            }

        }
    }

    static bool isCommentLine(string line)
    {
        line = removeSpace(line);
        // After trimming, a line shorter than two characters, including an empty line, is not a
        // comment. It falls through to the parser, which ignores it.
        if (line.Length < 2) return false;
        if (line.Substring(0, 2) == "//") return true;
        return false;
    }

    static bool isNewSection(string line)
    {
        // A header needs more than three characters, [ in the very first column and ] at index 3
        // or later, so a section name is at least two characters long: [FR] passes and [X] does
        // not.
        if (line.Length <= 3) return false;
        if (line[0] != '[') return false;
        for (int i = 1; i < line.Length; i++)
        {
            if (i > 2 && line[i] == ']') return true;
        }
        return false;
    }

    /// <summary>
    /// Returns the text between [ and the first ]; anything after ] is ignored. For example,
    /// [French] gives French.
    /// </summary>
    static string getNewSection(string line)
    {
        string ret = "";
        for (int i = 1; i < line.Length; i++)
        {
            if (line[i] == ']') return ret;

            ret += line[i];
        }
        return "";
    }


    /// <summary>
    /// Trims only the space character from both ends; tabs are kept. The first pass copies from the
    /// first non-space onward, the second copies backwards from the last non-space, and the final
    /// loop reverses that back. For example, "  a b " gives "a b", and a string of only spaces is
    /// returned unchanged.
    /// </summary>
    static string removeSpace(string str)
    {
        string originEnd = "";
        string inverse = "";
        string end = "";
        bool started = false;
        for (int i = 0; i < str.Length; i++)
        {
            if (str[i] != ' ')
            {
                originEnd += str[i];
                started = true;
            }
            else if (started)
                originEnd += str[i];
        }
        if (!started) originEnd = str;

        started = false;
        for (int i = originEnd.Length - 1; i >= 0; i--)
        {
            if (originEnd[i] != ' ')
            {
                inverse += originEnd[i];
                started = true;
            }
            else if (started)
                inverse += originEnd[i];
        }
        if (!started) end = originEnd;
        else
        {
            for (int i = inverse.Length - 1; i >= 0; i--)
            {
                end += inverse[i];
            }
        }

        return end;
    }
}

/// <summary>
/// Fills its Text from the localisation table once, then again after each SetDirty.
/// </summary>
[DisallowMultipleComponent]
[RequireComponent(typeof(UnityEngine.UI.Text))]
public class LocalizeText : MonoBehaviour
{
    /// <summary>
    /// The id is looked up in the current language. A missing id displays ## followed by the id.
    /// </summary>
    public string localizationCode;
    private bool haveBeenDone = false;

    void Start ()
    {
    }

    public void SetDirty()
    {
        // Defers the reload to this component's next Update, which lets inactive objects refresh
        // when they run again.
        haveBeenDone = false;
    }
	
	// Update is called once per frame
	void Update ()
    {
        if (!haveBeenDone)
        {
            // If no language has been selected yet, GetString logs an error and the text shows
            // Error.
            GetComponent<UnityEngine.UI.Text>().text = Localisation.GetString(localizationCode, false);
            haveBeenDone = true;
        }
	}
}

}
