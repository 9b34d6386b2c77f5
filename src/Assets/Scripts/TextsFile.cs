/*
 * Loads localized strings from an XML resource into a static lookup and serves them by string key.
 * GetInstance creates a hidden GameObject hosting the component, and Init must run before lookups
 * return loaded text. Init picks the language from the saved options, and LoadLang fills the
 * shared dictionary through LoadFromFile and ReadTxt. The dictionary and the recorded language are
 * static, so GetText and GetCurrentLang work without an instance reference.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Xml;


public class TextsFile: MonoBehaviour {
	public enum lang {
		EN			= 0,
		DE			= 1,
		ES			= 2,
		FR			= 3,
		IT			= 4,
		NL			= 5,
		RU			= 6,
		JP			= 7,
		CN			= 8,
		COUNT		= 9,
	}
	/// <summary>
	/// Each long name shares its numeric value with the matching short code in lang, so a value can
	/// be cast between the two enums.
	/// </summary>
	public enum langFull {
		English		= 0,
		German		= 1,
		Spanish		= 2,
		French		= 3,
		Italian		= 4,
		Dutch		= 5,
		Russian		= 6,
		Japanese	= 7,
		Chinese		= 8,
		COUNT		= 9,
	}

	public struct TextField {
		public float	m_x;
		public float	m_y;
		public float	m_scale;
		public string	m_txt;

		public TextField(float pos_x, float pos_y, float scale, string txt) {
			m_x = pos_x;
			m_y = pos_y;
			m_scale = scale;
			m_txt = txt;
		}
	}


	/// <summary>
	/// Stays null until Init runs, so static lookups made before then fall through to the
	/// placeholder in GetTextField.
	/// </summary>
	private static Dictionary<StringConst.STR_KEY,TextField>	m_HashList		= null;
	private static lang											m_LoadedLang	= lang.EN;

	/// <summary>
	/// Any value without a case, such as COUNT, yields "lng", and ReadTxt then looks under that
	/// folder name.
	/// </summary>
	public static string GetLangIdentifier(lang _lang) {
		switch(_lang) {
		case lang.EN: return "en";
		case lang.DE: return "de";
		case lang.ES: return "es";
		case lang.FR: return "fr";
		case lang.IT: return "it";
		case lang.NL: return "nl";
		case lang.RU: return "ru";
		case lang.JP: return "jp";
		case lang.CN: return "cn";
		default: break;
		}

		return "lng";
	}

	// Singleton
	private static TextsFile			m_Singleton		= null;
	private static GameObject			m_GameObject	= null;
	public static TextsFile GetInstance() {
		if(m_Singleton == null) {
			m_GameObject = new GameObject("#TextsFile");
			m_Singleton = m_GameObject.AddComponent<TextsFile>();		
		}

		return m_Singleton;
	}

	void Start () {
	
	}

	/// <summary>
	/// Passing reinit true discards the loaded strings so the language option is read again, for
	/// example after the player changes it.
	/// </summary>
	public void Init(bool reinit=false) {
		if(reinit && m_HashList != null) {
			m_HashList.Clear();
			m_HashList = null;
		}

		if(m_HashList == null) {
			
			m_HashList = new Dictionary<StringConst.STR_KEY, TextField>();

			lang this_lang = (lang)InfoManager.GetInstance().GetOptionValue(InfoManager.OptionsMenu.LANGUAGE);
			// A stored option outside 0 to 8 falls back to English rather than failing in
			// GetLangIdentifier.
			if(this_lang < lang.EN || this_lang >= lang.COUNT)
				this_lang = lang.EN;

			LoadLang(this_lang);

			// Keeps the host object alive across scene loads so the singleton and its texts
			// survive level changes.
			DontDestroyOnLoad(gameObject);
		}
	}

	public void LoadLang(lang language) {

		// STR_KEY.EMPTY setup
		TextField empty_field;
		empty_field.m_x = 0f;
		empty_field.m_y = 0f;
		empty_field.m_scale = 2f;
		empty_field.m_txt = string.Empty;
		m_HashList[StringConst.STR_KEY.EMPTY] = empty_field;


		// When the resource cannot be read or parsed, keys 0 to 99 get "STR0" to "STR99" so
		// missing text is visible instead of blank.
		if(!LoadFromFile(language)) {
			for(int s=0; s<100; s++) {
				TextField new_field;
				new_field.m_x = 0f;
				new_field.m_y = 0f;
				new_field.m_scale = 1f;
				new_field.m_txt = "STR"+s.ToString();
				m_HashList[(StringConst.STR_KEY)s] = new_field;
			}
		}
	}

		
	public bool LoadFromFile(lang language) {

		XmlDocument xmlDoc = ReadTxt(language);
		
		if(xmlDoc != null) {
			XmlNodeList arrList = xmlDoc.GetElementsByTagName("TextArr");
			if(arrList != null) {
				int str_index = 0;
				// Entries are numbered in document order across every TextArr block, so two blocks
				// of 3 and 2 Text elements fill keys 0 to 4.
				for(int s=0; s<arrList.Count; s++) {
					XmlNode xmlNode = arrList.Item(s);
					XmlNodeList textList = xmlNode.SelectNodes("Text");

					for(int t=0; t<textList.Count; t++) {
						XmlElement textElm = (XmlElement)textList.Item(t);			

						string TXT			= textElm.GetAttribute("texts_utf_r0");
						TXT					= TXT.ToUpper();	// Todos en mayusculas...

						m_HashList[(StringConst.STR_KEY)str_index] = new TextField(0f, 0f, 1f, TXT);
						str_index++;
					}
				}
			}

			return true;
		}

		return false;
	}

	public XmlDocument ReadTxt(lang language) {
		TextAsset TXT = null;

		string lang_res	= GetLangIdentifier(language);
		// Records the requested language before loading, so GetCurrentLang reports it whether or
		// not the read succeeds.
		m_LoadedLang = language;

		if(TXT == null) {
			try {
				TXT = (TextAsset)Resources.Load("Texts/" + lang_res + "/msg", typeof(TextAsset));
			} catch(System.Exception e) {
				Debug.Log("Error loading Texts/" + lang_res + ":\n" + e);
				return null;
			}
		}

		Debug.Log("<" + Screen.width + "," + Screen.height + "> LOAD TXT[" + lang_res + "]:\n" + TXT);

		XmlDocument xmlDoc = new XmlDocument();
		xmlDoc.XmlResolver = null;
		try {
			// A missing resource leaves TXT null and throws here, so the catch also covers that
			// case and returns null.
			xmlDoc.LoadXml(TXT.ToString());
		} catch(System.Exception e) {
			xmlDoc = null;
			Debug.Log("Error loading " + (TXT != null ? TXT.name : "Texts/" + lang_res) + ":\n" + e);
			return null;
		}

		return xmlDoc;
	}


	public static TextField GetTextField(StringConst.STR_KEY id) {
		if(m_HashList != null && m_HashList.ContainsKey(id)) {
			return m_HashList[id];
		}

		// An unknown key gives a visible placeholder naming the id instead of throwing.
		return new TextField(0f, 0f, 1f, "ID(" + id + ") NOT EXIST");
	}

	public static string GetText(StringConst.STR_KEY id) {
		return GetTextField(id).m_txt;
	}

	public static lang GetCurrentLang() {
		return m_LoadedLang;
	}
}
