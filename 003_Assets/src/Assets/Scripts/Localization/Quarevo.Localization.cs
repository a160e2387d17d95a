using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using UnityEngine;

namespace Quarevo.Localization
{
    /// <summary>
    /// Language available in Quarevo applications.
    /// </summary>
    public enum Language
    {
        en,
        fr,
        ENG = en,
        English = en,
        FR = fr,
        French = fr
    }
    public class Localization : MonoBehaviour
	{
        /// <summary>
        /// Folder containing files when the application is running
        /// </summary>
		public const string __RUNTIME_LANGUAGE_FOLDER = "Languages";

        /// <summary>
        /// Default language folder containing files
        /// </summary>
		public const string __LANGUAGE_FOLDER = "Languages";

        /// <summary>
        /// Language reference link with the PlayerPref saved key
        /// </summary>
		private const string __PLAYERPREF_LANGUAGE_KEY = "Language";

        /// <summary>
        /// Singleton of the localization
        /// </summary>
		private static Localization s_Instance;

        /// <summary>
        /// Language loading events listeners
        /// </summary>
		private Action m_OnLanguageLoaded;

        /// <summary>
        /// Language files ressources after parsing
        /// </summary>
		private Dictionary<string, string> m_KeyToString;

        /// <summary>
        /// Subfolder to load in ressources
        /// </summary>
		[SerializeField, Tooltip("List of subfolders to load, usefull if you want to split the languages files in many smaller reusables files")]
		private List<string> m_SubfolderToLoad = new List<string>();

        /// <summary>
        /// Language files folder
        /// </summary>
		private string m_LanguageFolder;

        /// <summary>
        /// Language selected by user
        /// </summary>
		private Language m_Language = Language.fr;

        /// <summary>
        /// true if language files are already setted
        /// </summary>
		private bool m_LanguageLoaded;

		/// <summary>
		/// Full languages name (from abbreviation) used for file reading
		/// </summary>
		private static Dictionary<Language, string> m_LanguageFileName = new Dictionary<Language, string>();

        /// <summary>
        /// Singleton instance handler
        /// </summary>
		public static Localization instance
        {
            get
            {
                return s_Instance;
            }
        }

        /// <summary>
		/// Sets file ressource by key
		/// </summary>
        /// <param name="key">Key used in the property</param>
		public string this[string key]
        {
            get
            {
                return m_KeyToString[key];
            }
            protected set
            {
                if (m_KeyToString.ContainsKey(key))
                {
                    m_KeyToString[key] = value;
                }
                else
                {
                    m_KeyToString.Add(key, value);
                }
            }
        }

        /// <summary>
        /// Add an event which will be triggered when ressources language files are loaded
        /// </summary>
        /// <param name="call">Action called when the language files a re loaded</param>
		public static void AddOnLanguageLoadedEvent( Action call )
        {
            s_Instance.m_OnLanguageLoaded += call;
        }

        /// <summary>
        /// Remove a language loading event
        /// </summary>
        /// <param name="call">Action removed to be called when the language files a re loaded</param>
		public static void RemoveOnLanguageLoadedEvent( Action call )
        {
            s_Instance.m_OnLanguageLoaded -= call;
        }

        /// <summary>
        /// Loads a language file
        /// </summary>
		private void LoadFile( string fileName, bool clear = false, bool overrideValues = true )
        {
            if ( clear || m_KeyToString == null )
            {
                m_KeyToString = new Dictionary<string, string>();
			}

			XmlDocument document = new XmlDocument();
			document.XmlResolver = null;

			try
			{
				document.Load(fileName);

				string version = document.DocumentElement.GetAttribute("version");
                string languageID = document.DocumentElement.GetAttribute("id");
                

				XmlNodeList keys = document.GetElementsByTagName("key");

				for (int i = 0; i < keys.Count; i++)
				{
					XmlAttributeCollection attributes = keys[i].Attributes;
					string id = "";

					// Get the attribute ID stored
					for (int j = 0; j < attributes.Count; j++)
					{
						if (attributes[j].Name.Equals("id"))
						{
							id = attributes[j].Value;
							break;
						}
					}

					string value = keys[i].InnerText;

					value = value.Replace("\t", "");

					if (!m_KeyToString.ContainsKey(id))
					{
						m_KeyToString.Add(id, value);
					}
					else if (overrideValues)
					{
						m_KeyToString[id] = value;
					}
				}

				m_LanguageLoaded = true;

			}
			catch (System.Exception e)
			{
				Debug.LogError(string.Format("Language file {0} could not be loaded : {1}", fileName, e.Message));
			}
		}

        /// <summary>
        /// Loads language files
        /// </summary>
		private void LoadLanguage()
        {
			m_LanguageLoaded = false;

			LoadFile(string.Format("{0}/{1}.xml", m_LanguageFolder, m_LanguageFileName[m_Language]), true, true);

			foreach (string folderName in m_SubfolderToLoad)
			{
				LoadFile(string.Format("{0}/{1}/{2}.xml", m_LanguageFolder, folderName, m_LanguageFileName[m_Language]), false, true);
			}

            m_OnLanguageLoaded?.Invoke();
		}

        /// <summary>
        /// Sets the new language in application
        /// </summary>
        /// <param name="language">language full name</param>
        [Obsolete("This method is deprecated and will be removed in a future release. Call SetLanguage(Language language) instead")]
        public void SetLanguage(string language)
        {
            foreach(KeyValuePair<Language,string> kvp in m_LanguageFileName) {
                if (kvp.Value?.Equals(language) ?? false)
                {
                    m_Language = kvp.Key;
                }
            }

            m_LanguageLoaded = false;

            LoadLanguage();

            if (m_LanguageLoaded)
			{
				PlayerPrefs.SetInt(__PLAYERPREF_LANGUAGE_KEY, (int)m_Language);
			}

            TranslateTextComponents();
        }

        /// <summary>
        /// Sets the new language in application
        /// </summary>
        /// <param name="language">language to set</param>
        public void SetLanguage(Language language)
        {
            m_Language = language;

            m_LanguageLoaded = false;

            LoadLanguage();

            if (m_LanguageLoaded)
            {
                PlayerPrefs.SetInt(__PLAYERPREF_LANGUAGE_KEY, (int)language);
            }

            TranslateTextComponents();
        }

        /// <summary>
        /// Gets the language used in the application
        /// </summary>
        /// <returns></returns>
		public static Language GetLanguage()
        {
            return s_Instance.m_Language;
        }

        /// <summary>
        /// Gets the string file ressource by key
        /// </summary>
        /// <param name="key">Key to find</param>
        /// <returns></returns>
        public static string GetValue( string key )
        {
            return s_Instance.GetValueInternal(key);
        }

        /// <summary>
        /// Callback to translate text components
        /// </summary>
		public static void TranslateTextComponents()
        {
            ALocalizationText[] textComponents = FindObjectsOfType<ALocalizationText>();

            for (int i = 0; i < textComponents.Length; i++)
            {
                textComponents[i].SetText();
            }
        }

        /// <summary>
        /// Gets the string file ressource by key
        /// </summary>
        /// <param name="key">Key to find</param>
        /// <returns></returns>
        private string GetValueInternal( string key )
        {
            if ( !m_LanguageLoaded )
            {
                return key;
            }

            if ( !m_KeyToString.ContainsKey( key ) )
            {
                Debug.LogWarning( string.Format( "Key {0} not found for language {1}.", key, m_LanguageFileName[m_Language] ) );
                return key;
            }

            return m_KeyToString[ key ];
		}

        /// <summary>
        /// Returns the context loading status (true if loaded, false if not)
        /// </summary>
        /// <returns>Content loaded status</returns>
		public static bool IsLanguageLoaded()
        {
            return s_Instance.m_LanguageLoaded;
        }

        /// <summary>
        /// Writes a default language file for the use of developers
        /// </summary>
        private void WriteDefaultFile()
        {
            if ( !m_LanguageFileName.ContainsKey( m_Language ) )
            {
                return;
			}

			string path = string.Format("{0}/{1}.xml", m_LanguageFolder, m_LanguageFileName[m_Language]);

			Directory.CreateDirectory(m_LanguageFolder);

			if (!File.Exists(path))
			{
                // Create a file to write to.
                StreamWriter sw = File.CreateText(path);
                sw.WriteLine("test");
                sw.Close();
            } else
			{
                Debug.Log(path);
            }
        }

        private void Awake()
        {
            if (LanguageSwitcher.instance?.currentLanguage != null)
            {
                m_Language = LanguageSwitcher.instance.currentLanguage;
            }

            if (s_Instance == null)
			{
                //Define your languages with the displayed name
                m_LanguageFileName.Add(Language.en, "en-us");
                m_LanguageFileName.Add(Language.fr, "fr-fr");

                s_Instance = this;

				m_LanguageFolder = string.Format( "{0}/{1}", Application.dataPath, __LANGUAGE_FOLDER );

				DontDestroyOnLoad( s_Instance );

                WriteDefaultFile();

                m_Language = (Language)PlayerPrefs.GetInt(__PLAYERPREF_LANGUAGE_KEY, (int)m_Language);

                //Load language files
                LoadLanguage();

            } else
			{
                Debug.LogError(string.Format("Localization instance error : an instance already exist. The instance set is {0}. {1} will be destroyed.", s_Instance.gameObject.name, gameObject.name));
                Destroy(this);
			}
        }
    }
}
