using UnityEngine;
using System.Collections.Generic;
using GalbeTo.Unity.AndroidShared;

//-----------------------------------------------------------------------------
/**
 * Main popup manager class
 *
 *
 * @class PopupManager
 * @extends MonoBehaviour
 * @file PopupManager.cs
 */
//-----------------------------------------------------------------------------
public class PopupManager : MonoBehaviour
{
    // -- Variables -------------------------------------------------------------
    private static bool        m_DisablePopup       = false;
    private static PopupManager m_Singleton         = null;
    private static GameObject   m_GameObject        = null;
    private bool                m_Initialized       = false;
    private PopupWindow         m_BackupWindow      = PopupWindow.NO_WINDOW;
    private Main.WEB            m_GoToWebPage       = Main.WEB.NONE;
    private List<DelayedPopups> m_PopupList;
    private GameObject          m_PopupWindow;  // Not NULL when a popup is up
    private TouchManager.Environment m_SavedTouchEnviroment;
    private bool                m_MusicOn           = true;
    private bool                m_SfxOn             = true;
    private int                 m_LangId            = 0;
    private int                 m_OriginalLangId    = 0;
    private bool                m_WasThereAnyResolutionChange = false;

    // -- Properties ------------------------------------------------------------
    public PopupWindow m_CurrentWindow { get; private set; }


    //-------------------------------------------------------------------------
    // Static methods
    //-------------------------------------------------------------------------

    /**
     * Static Singleton accessor and constructor
     * 
     * @return Singleton object
     */
    public static PopupManager GetInstance()
    {
        if ( m_Singleton == null )
        {
            m_GameObject = new GameObject("#PopupManager");
            m_Singleton  = m_GameObject.AddComponent<PopupManager>();            
        }

        return m_Singleton;
    }

    
    //-------------------------------------------------------------------------
    // Non static methods
    //-------------------------------------------------------------------------

    /**
     * Unity methods
     */
    void Awake()
    {
        m_PopupList = new List<DelayedPopups>();
    }

    /**
     *  Mainly static references
     */
    private void Init()
    {
        m_CurrentWindow = PopupWindow.NO_WINDOW;
        m_Initialized   = true;
        m_DisablePopup  = false;
    }
    
    /** 
    * Unity Update
    */
    private void Update()
    {
        // -- Non static delayed references
        if ( m_PopupList.Count > 0 && m_CurrentWindow == PopupWindow.NO_WINDOW )
        {
            if ( m_PopupList[0].m_DelayTime < Time.time )
            {
                if ( m_PopupList[0].m_Type == PopupWindow.OK_POPUP )
                {
                    CreateOkPopup(m_PopupList[0].m_TextId, m_PopupList[0].m_Note, 0.0f);
                }
                else
                {
                    CreateWindow(m_PopupList[0].m_Type, PopupWindow.NO_WINDOW, m_PopupList[0].m_Note, 0.0f);
                }
                m_PopupList.RemoveAt(0);
            }
        }

        // -- Static references 
        if ( m_Initialized == false )
        {
            this.Init();
        }

        // -- Popups handling
        if ( m_PopupWindow != null )
        {
            // -- The simple popups always in the visible area
            if ( m_CurrentWindow == PopupWindow.OK_POPUP || 
                 m_CurrentWindow == PopupWindow.UNLOCK_EP_COMING_SOON || 
                 m_CurrentWindow == PopupWindow.ANDROID_BACKBUTTON_EXITAPP )
            {
                Vector3 temp = m_PopupWindow.transform.position;
                Vector3 visPos = InfoManager.GetInstance().GetOrthoCam().ScreenToWorldPoint(new Vector3(InfoManager.GetInstance().GetScreenWidth() * 0.5f, InfoManager.GetInstance().GetScreenHeight() * 0.52f, 0.0f));
                temp.x = visPos.x;
                temp.y = visPos.y;
                m_PopupWindow.transform.position = temp;
            }
        }
    }
   
    

//-----------------------------------------------------------------------------
/**
* Creates a popup window based on the theme 
* 
* @param theme Popup window type
* @return void
*/
//-----------------------------------------------------------------------------
    public void CreateWindow(PopupWindow theme, PopupWindow backup = PopupWindow.NO_WINDOW, string addNote = null, float popupDelay = 0.0f)
    {
		// With this, we avoid to even open windows on loading.  This must be called from many appliccations around. Make sure that you don't overwrite this.
		if (m_DisablePopup || TouchManager.GetInstance().m_Environment == TouchManager.Environment.LOADING)
		{
			return;
		}
		
		if ( popupDelay > 0.0f )
        {
            m_PopupList.Add(new DelayedPopups(Time.time + popupDelay, theme, StringConst.STR_KEY.EMPTY, addNote));
            return;
        }

        if ( m_Initialized == false )
        {
            this.Init();
        }
        
        if ( m_CurrentWindow == theme )
        {
            Debug.Log(" new window (" + theme + " is already opened, touch enviroment = "+ TouchManager.GetInstance().m_Environment + ": at" + Time.time);
            return;
        }

        m_CurrentWindow = theme;
        
		if (m_PopupWindow != null)
		{
			Destroy(m_PopupWindow);
		}
        m_BackupWindow = backup;

        switch ( theme )
        {
            case PopupWindow.BUY_COINS:
                m_PopupWindow = CreatePopup(TextsFile.GetText(StringConst.STR_KEY.POPUP_BUY_COINS_R1), TextsFile.GetText(StringConst.STR_KEY.BUTTON_BUNDLE) + " " + InfoManager.GetInstance().COINS_TRADE_DEAFULT + "# 0.99$ ");
                break;
            case PopupWindow.NO_COINS:
                m_PopupWindow = CreatePopup(TextsFile.GetText(StringConst.STR_KEY.POPUP_NO_COINS_R1), TextsFile.GetText(StringConst.STR_KEY.POPUP_NO_COINS_R2));
                break;
            case PopupWindow.EPISODE1_END:
                m_PopupWindow = CreateEpisodeEndPopup(StringConst.STR_KEY.EPISODE1_END);
                break;
            case PopupWindow.EPISODE2_END:
                m_PopupWindow = CreateEpisodeEndPopup(StringConst.STR_KEY.EPISODE2_END);
                break;
            case PopupWindow.EPISODE3_END:
                m_PopupWindow = CreateEpisodeEndPopup(StringConst.STR_KEY.EPISODE3_END);
                break;
            case PopupWindow.EPISODE4_END:
                m_PopupWindow = CreateEpisodeEndPopup(StringConst.STR_KEY.EPISODE4_END);
                break;
            case PopupWindow.LEVEL_UP:
                break;
            case PopupWindow.UNLOCK_EP_2:
                InfoManager.GetInstance().ButtonPressed(InfoManager.ButtonType.Episode2Locked);
                CreateOkPopup(StringConst.STR_KEY.UNLOCK_EP2_INFO);
                SfxManager.GetInstance().Play(SfxManager.Sounds.TS_LevelUnlocking_1a, 1.0f, 0.8f);
                break;
            case PopupWindow.UNLOCK_EP_3:
                InfoManager.GetInstance().ButtonPressed(InfoManager.ButtonType.Episode3Locked);
                CreateOkPopup(StringConst.STR_KEY.UNLOCK_EP3_INFO);
                SfxManager.GetInstance().Play(SfxManager.Sounds.TS_LevelUnlocking_1a, 1.0f, 0.8f);
                break;
            case PopupWindow.UNLOCK_EP_4:
                InfoManager.GetInstance().ButtonPressed(InfoManager.ButtonType.Episode4Locked);
                CreateOkPopup(StringConst.STR_KEY.UNLOCK_EP4_INFO);
                SfxManager.GetInstance().Play(SfxManager.Sounds.TS_LevelUnlocking_1a, 1.0f, 0.8f);
                break;
            case PopupWindow.UNLOCK_EP_5:
                CreateOkPopup(StringConst.STR_KEY.UNLOCK_EP5_INFO);
                SfxManager.GetInstance().Play(SfxManager.Sounds.TS_LevelUnlocking_1a, 1.0f, 0.8f);
                break;
            case PopupWindow.UNLOCK_EP_COMING_SOON:
                InfoManager.GetInstance().ButtonPressed(InfoManager.ButtonType.EpisodeCommingSoon);
                m_PopupWindow = CreatePopup(TextsFile.GetText(StringConst.STR_KEY.UNLOCK_EP3), TextsFile.GetText(StringConst.STR_KEY.CAPTION_UNLOCK_EP3));
                break;
            case PopupWindow.MENU_OPTIONS:
                m_PopupWindow = InitOptions();
                UpdateOptionWindov(true);
                break;
            case PopupWindow.RESET_PROFILE_CONFIRM:
                m_PopupWindow = CreatePopup(TextsFile.GetText(StringConst.STR_KEY.RESET_PROFILE_CONFIRM), null, StringConst.STR_KEY.YES, true);
                break;
            case PopupWindow.NEW_ACHIEVEMENT:
                m_PopupWindow = CreatePopup(TextsFile.GetText(StringConst.STR_KEY.NEW_ACHIEVEMENT) + "\n" + addNote, null, StringConst.STR_KEY.EMPTY, true);
                break;
            case PopupWindow.CREDITS_AND_PRIVACY:
                m_PopupWindow = CreateCreditsAndPrivacy();
                break;
            case PopupWindow.EXIT_APP_TO_WEB:
                m_PopupWindow = CreatePopup(TextsFile.GetText(StringConst.STR_KEY.STR_EXIT_GAME) + "|||" + TextsFile.GetText(StringConst.STR_KEY.STR_ARE_YOU_SURE), null, StringConst.STR_KEY.YES, false);
                break;
            case PopupWindow.ANDROID_BACKBUTTON_EXITAPP:
                m_PopupWindow = CreatePopup(TextsFile.GetText(StringConst.STR_KEY.STR_EXIT_GAME) + "|||" + TextsFile.GetText(StringConst.STR_KEY.STR_ARE_YOU_SURE), null, StringConst.STR_KEY.YES, false);
                const float popupBackZ = -30.0f;
                Vector3 popupPos = m_PopupWindow.transform.localPosition;
                popupPos.z = popupBackZ;
                m_PopupWindow.transform.localPosition = popupPos;
                playCancelSound();
                break;
            case PopupWindow.ANDROID_BACKBUTTON_BACKTOMENU:
                m_PopupWindow = CreatePopup(TextsFile.GetText(StringConst.STR_KEY.STR_EXIT_MENU) + "|||" + TextsFile.GetText(StringConst.STR_KEY.STR_ARE_YOU_SURE), null, StringConst.STR_KEY.YES, false);
                Vector3 popupMenuPos = m_PopupWindow.transform.localPosition;
                popupMenuPos.z = popupBackZ;
                m_PopupWindow.transform.localPosition = popupMenuPos;
                playCancelSound();
                break;
        }

        SetTouchEnviromentToPopup();
    }


    public void CreateOkPopup(StringConst.STR_KEY txtId, string note = "", float delay = 0.0f)
    {
        if (m_DisablePopup == true)
        {
            return;
        }

        if ( delay > 0.0f )
        {
            m_PopupList.Add(new DelayedPopups(Time.time + delay, PopupWindow.OK_POPUP, txtId, note));
            return;
        }

        if ( m_Initialized == false )
        {
            this.Init();
        }
        
        m_CurrentWindow = PopupWindow.OK_POPUP;

        if ( m_PopupWindow != null )
        {
            Destroy(m_PopupWindow);
        }
        m_PopupWindow = CreatePopup(TextsFile.GetText(txtId) + note);

        SetTouchEnviromentToPopup();
    }

    private void SetTouchEnviromentToPopup()
    {
        if ( m_PopupWindow != null )
        {
            if ( TouchManager.GetInstance().m_Environment != TouchManager.Environment.POPUP )
            {
                m_SavedTouchEnviroment = TouchManager.GetInstance().m_Environment;
                TouchManager.GetInstance().SkipTouchEndToShowPopup();
            }
            TouchManager.GetInstance().SetEnvironment(TouchManager.Environment.POPUP);
        }
    }

    

    private GameObject CreatePopup(string title, string confirm = null, StringConst.STR_KEY confirmId = StringConst.STR_KEY.EMPTY, bool _AutoFormat = true)
    {
        GameObject popup;
        if ( confirm != null || confirmId != StringConst.STR_KEY.EMPTY )
        {
            popup = (GameObject) Instantiate( (GameObject)Resources.Load("Prefabs/Game_Logic/GUI/_POPUP/gui_TwoButton", typeof(GameObject)));
            popup.name = "popupTwoButton";
        }
        else
        {
            popup = (GameObject) Instantiate( (GameObject)Resources.Load("Prefabs/Game_Logic/GUI/_POPUP/gui_OneButton", typeof(GameObject)));
            popup.name = "popupOneButton";
        }

        popup.transform.parent = this.gameObject.transform;
        // We need to make sure it is in the center of screen always (bottom left must be at 0x0)
        Vector3 visPos = InfoManager.GetInstance().GetOrthoCam().ScreenToWorldPoint(new Vector3(InfoManager.GetInstance().GetScreenWidth() * 0.5f, InfoManager.GetInstance().GetScreenHeight() * 0.52f, 0.0f));
        visPos.z = -3.0f;
        popup.transform.position = visPos;
        popup.transform.FindChild("_DimmScreen").transform.localPosition = new Vector3(0, 0, 0.01f);
        GameObject titleText;
        if (_AutoFormat == true)
        {
            titleText = TextManager.GetInstance().GetWord(title, TextManager.TextSkin.F_Normal, TextManager.Align.ALeft);
        }
        else
        {
            titleText = TextManager.GetInstance().GetWord(title, TextManager.TextSkin.F_Normal, TextManager.Align.ACenter);
        }
        
        titleText.name = "Title";
        titleText.transform.parent = popup.transform.FindChild("desk").transform;
        titleText.transform.localScale = Vector3.one*0.28f;

        if (_AutoFormat == true)
        {
            // 0.9f --> 90% of the parnet
            TextManager.GetInstance().Wrapper(titleText, popup.transform.FindChild("desk").transform.FindChild("mid").renderer.bounds.extents.x * 0.9f, TextManager.Align.ACenter, 0.9f);
            titleText.transform.localPosition = popup.transform.FindChild("desk").transform.FindChild("mid").transform.localPosition + (Vector3.forward * 0.2f) + (Vector3.up * (titleText.GetComponent<Boundary>().extents.y * 1.0f));
        }
        else
        {
			titleText.transform.localPosition = popup.transform.FindChild("desk").transform.FindChild("mid").transform.localPosition + new Vector3(0, 0.15f, 0.01f);
        }
        if ( confirm != null || confirmId != StringConst.STR_KEY.EMPTY )
        {
            string add = ( confirmId == StringConst.STR_KEY.EMPTY ) ? confirm : TextsFile.GetText(confirmId);
            StringConst.STR_KEY back = (confirmId == StringConst.STR_KEY.YES) ? StringConst.STR_KEY.NO : StringConst.STR_KEY.BACK;
            GameObject confirmText = TextManager.GetInstance().GetWord(add, TextManager.TextSkin.F_Blue, TextManager.Align.ACenter);
            confirmText.name = "GET";
            confirmText.transform.parent = popup.transform;

			float scale = 0.5f / confirmText.GetComponent<Boundary>().extents.y;
			
			if (scale * confirmText.GetComponent<Boundary>().extents.x > 2.7f)
			{
				scale = 2.7f / confirmText.GetComponent<Boundary>().extents.x;
			}

			if (scale > 2f)
			{
				scale = 2f;
			}
            confirmText.transform.localScale = Vector3.one * scale;
            
            confirmText.transform.parent = confirmText.transform.parent.Find("confirm").transform;
            confirmText.transform.localPosition = new Vector3(-0.01f, 0f, 0.01f);

            SetBackButton(back, popup);
            titleText.transform.localScale = Vector3.one * 0.25f;
        }
        else
        {
            SetBackButton(StringConst.STR_KEY.OK, popup);
        }
        
        return popup;
    }

    public void SetBackButton(StringConst.STR_KEY txt, GameObject parent)
    {
        GameObject backText = TextManager.GetInstance().GetWord(TextsFile.GetText(txt), TextManager.TextSkin.F_Blue, TextManager.Align.ACenter);
        backText.name = "BACK";
        backText.transform.parent = parent.transform;

    	float scale = 0.5f / backText.GetComponent<Boundary>().extents.y;
		
		if (scale * backText.GetComponent<Boundary>().extents.x > 2.7f)
		{
			scale = 2.7f / backText.GetComponent<Boundary>().extents.x;
		}

		if (scale > 2f)
		{
			scale = 2f;
		}
        backText.transform.localScale = Vector3.one * scale;
        backText.transform.parent = backText.transform.parent.Find("exit").transform;
        backText.transform.localPosition = new Vector3(-0.01f, 0f, 0.01f);
    }

	
    /**
     * Destroy window object and reset the current window variable
     */
     //-----------------------------------------------------------------------------
    public bool DestroyPopup(PopupWindow type)
    {
        if ( m_CurrentWindow == type || type == PopupWindow.NO_WINDOW )
        {
            Destroy(m_PopupWindow);
            m_PopupWindow = null;
            m_CurrentWindow = PopupWindow.NO_WINDOW;
            
            return true;
        }
        return false;
    }
    
    public bool TouchHandling(string guiraycollidername)
    {
        if ( m_PopupWindow != null )
        {
            if ( guiraycollidername == "exit" )
            {
                if ( m_PopupWindow.name == "popupTwoButton" )
                {
                    playCancelSound();
                }
                else
                {
                    playConfirmSound();
                }

                DismissCurrentPopup(true);
            }
            else if ( guiraycollidername == "confirm" )
            {
                switch ( m_CurrentWindow )
                {
                    case PopupWindow.NO_COINS:
                        CreateWindow(PopupWindow.BUY_COINS, m_BackupWindow);
                    break;

                    case PopupWindow.UNLOCK_EP_COMING_SOON:
                        m_GoToWebPage = Main.WEB.CYTERA_GAMES;
                    break;

                    case PopupWindow.EXIT_APP_TO_WEB:
                        DismissCurrentPopup(m_BackupWindow == PopupWindow.CREDITS_AND_PRIVACY);
                    break;

                    case PopupWindow.EPISODE1_END:
                    case PopupWindow.EPISODE2_END:
                    case PopupWindow.EPISODE3_END:
                    case PopupWindow.EPISODE4_END:
                        DismissCurrentPopup();
						LoadingScreenManager.GetInstance().LoadLevel(0, null);
                    break;

                    case PopupWindow.CREDITS_AND_PRIVACY:
                        DismissCurrentPopup();
                        CreateWindow(PopupWindow.MENU_OPTIONS);	
						PopupManager.playCancelSound();
                    return true;
                    
                    case PopupWindow.MENU_OPTIONS:
                        InfoManager.GetInstance().ButtonPressed(InfoManager.ButtonType.OptionsReturn);
                        InfoManager.GetInstance().SetVisibility(LevelSelectionManager.GetInstance().m_GUIMenu.transform, true);
                        DismissCurrentPopup();
                        InfoManager.GetInstance().Save();

                        LevelSelectionManager.GetInstance().HideMenu(false);
                        LevelSelectionManager.GetInstance().SetLocalizedTexts(true, false);
						PopupManager.playCancelSound();
                        return true;

                    case PopupWindow.NEW_ACHIEVEMENT:
                        DismissCurrentPopup();
                        InfoManager.GetInstance().GetAchievmentsManager().GetNextPopup();
                    break;

                    case PopupWindow.RESET_PROFILE_CONFIRM:
                        InfoManager.GetInstance().ButtonPressed(InfoManager.ButtonType.OptionsReset);
		                LevelSelectionManager.GetInstance().ResetProfile();
		                DismissCurrentPopup();
                        LevelSelectionManager.GetInstance().HideMenu(false, true);
                        LevelSelectionManager.GetInstance().SetLocalizedTexts(true, true);
                        InfoManager.GetInstance().SetVisibility(LevelSelectionManager.GetInstance().m_GUIMenu.transform, true);
                    break;

                    case PopupWindow.ANDROID_BACKBUTTON_EXITAPP:
						TouchManager.GetInstance().SetAppQuitting(true);
                        Application.Quit();
                        Debug.Log("EXIT APP at: " + Time.time);
                    break;
                    
                    case PopupWindow.ANDROID_BACKBUTTON_BACKTOMENU:
                        DismissCurrentPopup();
                        TouchManager.GetInstance().GoBackToAppFromGeneralPopup(m_SavedTouchEnviroment, true);
                    break;

                    default:
                        //nothing
                    break;
                }
                playConfirmSound();
            }
            // Options window
            else if ( guiraycollidername == "musicOnOff" )
            {
                m_MusicOn = !m_MusicOn;
                UpdateOptionWindov(false);
                if (m_MusicOn == true)
                {
                    InfoManager.GetInstance().ButtonPressed(InfoManager.ButtonType.OptionsMusicON);
                    InfoManager.GetInstance().SetOption(InfoManager.OptionsMenu.MUSIC, 1);
                    SfxManager.GetInstance().Play(SfxManager.Sounds.TS_OptionOn_1a, 1.0f, 0.8f);
                }
                else
                {
                    InfoManager.GetInstance().ButtonPressed(InfoManager.ButtonType.OptionsMusicOFF);
                    InfoManager.GetInstance().SetOption(InfoManager.OptionsMenu.MUSIC, 0);
                    SfxManager.GetInstance().Play(SfxManager.Sounds.TS_OptionOff_1a, 1.0f, 0.8f);
                }
                PlayerPrefs.Save();
            }
            else if ( guiraycollidername == "sfxOnOff" )
            {
                m_SfxOn = !m_SfxOn;
                UpdateOptionWindov(false);
                if (m_SfxOn == true)
                {
                    InfoManager.GetInstance().ButtonPressed(InfoManager.ButtonType.OptionsSFXON);
                    InfoManager.GetInstance().SetOption(InfoManager.OptionsMenu.SOUNDS, 1);
                    SfxManager.GetInstance().Play(SfxManager.Sounds.TS_OptionOn_1a, 1.0f, 0.8f);
                }
                else
                {
                    SfxManager.GetInstance().Play(SfxManager.Sounds.TS_OptionOff_1a, 1.0f, 0.8f);
                    InfoManager.GetInstance().ButtonPressed(InfoManager.ButtonType.OptionsSFXOFF);
                    InfoManager.GetInstance().SetOption(InfoManager.OptionsMenu.SOUNDS, 0);
                }
                PlayerPrefs.Save();
            }
            else if (guiraycollidername == "language")
            {
                ShiftLanguage();
                PlayerPrefs.Save();
                playConfirmSound();
            }
            else if ( guiraycollidername == "resetProfile" )
            {
                CreateWindow(PopupWindow.RESET_PROFILE_CONFIRM, PopupWindow.MENU_OPTIONS);
                playConfirmSound();
            }
            else if (guiraycollidername == "unlockAll")
            {
                InfoManager.GetInstance().ButtonPressed(InfoManager.ButtonType.CreditsAndPrivacy);
                CreateWindow(PopupWindow.CREDITS_AND_PRIVACY);
                playConfirmSound();
            }
            else if ( guiraycollidername == "term" )
            {
                InfoManager.GetInstance().ButtonPressed(InfoManager.ButtonType.TermsOfUse);
                m_GoToWebPage = Main.WEB.CYTERA_TERMS;
                playConfirmSound();
            }
            else if ( guiraycollidername == "privacy" )
            {
                InfoManager.GetInstance().ButtonPressed(InfoManager.ButtonType.PrivacyPolicies);
                m_GoToWebPage = Main.WEB.CYTERA_PRIVACY;
                playConfirmSound();
            }
            else if (guiraycollidername == "CustomerSupport")
            {
                InfoManager.GetInstance().ButtonPressed(InfoManager.ButtonType.CyteraCustomerSupport);
                m_GoToWebPage = Main.WEB.CYTERA_CUSTOMER_SUPPORT;
                playConfirmSound();
            }
            else if (guiraycollidername == "CyteraVisitUs")
            {
                InfoManager.GetInstance().ButtonPressed(InfoManager.ButtonType.CyteraVisitUs);
                m_GoToWebPage = Main.WEB.CYTERA_VISIT_US;
                playConfirmSound();
            }

            if ( m_GoToWebPage != Main.WEB.NONE )
            {
                Application.OpenURL(GetWebAddress(m_GoToWebPage));
                m_GoToWebPage = Main.WEB.NONE;
            }
            return true;
        }

        return false;
    }

    // The address of a web page: the credits page shows it, a tap on its link opens it
    private string GetWebAddress(Main.WEB page)
    {
        int lang = InfoManager.GetInstance().GetOptionValue(InfoManager.OptionsMenu.LANGUAGE);
        switch ( page )
        {
            case Main.WEB.CYTERA_TERMS:
                return "http://usage-terms.example/" + ((TextsFile.langFull)lang).ToString();
            case Main.WEB.CYTERA_PRIVACY:
                return "https://policies.example/" + ((TextsFile.langFull)lang).ToString();
            case Main.WEB.CYTERA_CUSTOMER_SUPPORT:
                return TextsFile.GetText(StringConst.STR_KEY.CUSTOMER_SUPPORT_LINK) + "/" + ((lang == 0) ? string.Empty : ((TextsFile.lang)lang).ToString());
        }
        return TextsFile.GetText(StringConst.STR_KEY.VISIT_US_LINK);
    }

    private void ShiftLanguage()
    {
        ++m_LangId;
        if (m_LangId >= (int)TextsFile.lang.COUNT)
        {
            m_LangId = 0;
        }
        InfoManager.GetInstance().ButtonPressed((InfoManager.ButtonType)((int)InfoManager.ButtonType.OptionsLanguageEnglish + m_LangId));
        InfoManager.GetInstance().SetOption(InfoManager.OptionsMenu.LANGUAGE, m_LangId);
        UpdateOptionWindov(false);
    }

    /**
     * Destroys the current popup and deriv its data
     * 
     * @return void
     */
    private void DismissCurrentPopup(bool backButon = false)
    {
        PopupWindow type = m_CurrentWindow;
        switch ( type )
        {
            case PopupWindow.ANDROID_BACKBUTTON_BACKTOMENU:
                TouchManager.GetInstance().GoBackToAppFromGeneralPopup(m_SavedTouchEnviroment, false);
            break;
            
            case PopupWindow.ANDROID_BACKBUTTON_EXITAPP:
                TouchManager.GetInstance().GoBackToAppFromGeneralPopup(m_SavedTouchEnviroment, false);
            break;
        }

        DestroyPopup(PopupWindow.NO_WINDOW);
        m_CurrentWindow = PopupWindow.NO_WINDOW;
        if (backButon == true && m_BackupWindow != PopupWindow.NO_WINDOW)
        {
            type = m_BackupWindow;
            switch ( type )
            {
                case PopupWindow.MENU_OPTIONS:
                    CreateWindow(PopupWindow.MENU_OPTIONS);
                    return;

                case PopupWindow.RESET_PROFILE_CONFIRM:
                case PopupWindow.NEW_ACHIEVEMENT:
                    break;

                case PopupWindow.UNLOCK_EP_COMING_SOON:
                    CreateWindow(PopupWindow.UNLOCK_EP_COMING_SOON);
                    return;

                case PopupWindow.CREDITS_AND_PRIVACY:
                    CreateWindow(PopupWindow.CREDITS_AND_PRIVACY);
                    return;
            }
        }

        TouchManager.GetInstance().SetEnvironment(m_SavedTouchEnviroment);
        if (m_WasThereAnyResolutionChange == true)
        {
            InfoManager.GetInstance().UpdateGuiPos();
            m_WasThereAnyResolutionChange = false;
        }
        // Make sure hat popup will be shown again
        #if UNITY_STANDALONE_OSX
            InfoManager.GetInstance().GetAchievmentsManager().SetPopupFlag();
        #endif //UNITY_STANDALONE_OSX
    }

    private GameObject InitOptions()
    {
        LevelSelectionManager.GetInstance().HideMenu(true);
        SfxManager.GetInstance().Init();
        GameObject popup = (GameObject) Instantiate( (GameObject) Resources.Load("Prefabs/Game_Logic/GUI/_POPUP/gui_popup_options", typeof(GameObject)));
        popup.name = "gui_popup_options";
        
        popup.transform.parent = this.gameObject.transform;
        Vector3 visPos = InfoManager.GetInstance().GetOrthoCam().ScreenToWorldPoint(new Vector3(InfoManager.GetInstance().GetScreenWidth() * 0.5f, InfoManager.GetInstance().GetScreenHeight() * 0.5f, 0.0f));
        popup.transform.position = visPos;

        // Confirm button
        Transform confirmButton = popup.transform.FindChild("confirm");
        confirmButton.transform.localScale = Vector3.one * 1.08f;
        confirmButton.position = InfoManager.GetInstance().GetOrthoCam().ScreenToWorldPoint(Vector3.up * Screen.height) +
                                    Vector3.right * (confirmButton.renderer.bounds.extents.x) +
                                    Vector3.down * (confirmButton.renderer.bounds.extents.y);
        
        // Copy page title
        GameObject pageTitle = popup.transform.FindChild("gui_bar_episodename").gameObject;

        visPos = GameObject.Find("#LevelSelection").transform.FindChild("gui_bar_episodename(Clone)").transform.position;
        visPos.z = -1.5f;
        visPos.y = (visPos.y > 4.23f) ? visPos.y : 4.23f;
        pageTitle.transform.position = visPos;
        pageTitle.transform.localScale = Vector3.one * 1.161f;

        Camera orthoCamera = InfoManager.GetInstance().GetOrthoCam();
        // Background
        GameObject topPanel = popup.transform.FindChild("gui_panel_top").gameObject;
        visPos = orthoCamera.ScreenToWorldPoint(new Vector3(InfoManager.GetInstance().GetScreenWidth() * 0.5f, InfoManager.GetInstance().GetScreenHeight(), 0.0f));
        topPanel.transform.position = visPos;
        
        GameObject bottomPanel = popup.transform.FindChild("gui_panel_bottom").gameObject;
        visPos = orthoCamera.ScreenToWorldPoint(new Vector3(InfoManager.GetInstance().GetScreenWidth() * 0.5f, 0, 0));
        Vector3 size = bottomPanel.renderer.bounds.extents * 2.0f;
        visPos.y -= size.y * 0.25f;
        bottomPanel.transform.position = visPos;

        WriteTextsToOptionsButtons(popup);
        return popup;
    }

    private void WriteTextsToOptionsButtons(GameObject opt)
    {
        Transform pageTitle = opt.transform.FindChild("gui_bar_episodename");
        // Remove prev value
        if ( pageTitle.childCount > 0 )
        {
            Destroy(pageTitle.GetChild(0).gameObject);
        }
        
        GameObject text = TextManager.GetInstance().GetWord(TextsFile.GetText(StringConst.STR_KEY.OPTIONS), TextManager.TextSkin.F_Blue, TextManager.Align.ACenter);
        text.transform.parent = pageTitle.transform;

        Vector3 newPos = Vector3.zero + Vector3.forward * 0.1f;
        Vector3 size = pageTitle.renderer.bounds.extents * 2.0f;

        newPos.y = newPos.y + (size.y * 0.01f);

        text.transform.localPosition = newPos;
        text.transform.localScale = Vector3.one * 0.19f;

        // Paga 2 - languages
        if ( opt.transform.FindChild("language").transform.childCount > 0 )
        {
            Destroy(opt.transform.FindChild("language").transform.GetChild(0).gameObject);
        }

        GameObject text1 = TextManager.GetInstance().GetWord(TextsFile.GetText(StringConst.STR_KEY.LANGUAGE), TextManager.TextSkin.F_Normal, TextManager.Align.ACenter);
        text1.transform.parent = opt.transform.FindChild("language").transform;
        size = opt.transform.FindChild("language").renderer.bounds.extents * 2.0f;
        newPos = Vector3.zero;
        newPos.x += size.x* 0.01f;
        newPos.z = 0.01f;
        newPos.y = 0.007f;
        text1.transform.localPosition = newPos;
        text1.transform.localScale = Vector3.one * 0.25f;

        // Page 3 - reset profile
        if ( opt.transform.FindChild("resetProfile").transform.childCount > 0 )
        {
            Destroy(opt.transform.FindChild("resetProfile").transform.GetChild(0).gameObject);
        }

        GameObject text3 = TextManager.GetInstance().GetWord(TextsFile.GetText(StringConst.STR_KEY.RESET_PROFILE), TextManager.TextSkin.F_Blue, TextManager.Align.ACenter);
        text3.transform.parent = opt.transform.FindChild("resetProfile").transform;
        text3.transform.localPosition = Vector3.zero + Vector3.up * 0.009f + Vector3.forward * 0.01f;
        text3.transform.localScale = Vector3.one * 0.2f;

        // Page 4 - unlock all
        if ( opt.transform.FindChild("unlockAll").transform.childCount > 0 )
        {
            Destroy(opt.transform.FindChild("unlockAll").transform.GetChild(0).gameObject);
        }

        GameObject text4 = TextManager.GetInstance().GetWord(TextsFile.GetText(StringConst.STR_KEY.STR_CREDITS_TITLE), TextManager.TextSkin.F_Blue, TextManager.Align.ALeft);
        text4.transform.parent = opt.transform.FindChild("unlockAll").transform;
        text4.transform.localScale = Vector3.one * 0.17f;
        TextManager.GetInstance().Wrapper(text4, text4.transform.parent.renderer.bounds.extents.x, TextManager.Align.ACenter, 0.8f);
        text4.transform.localPosition = Vector3.zero + ((text4.GetComponent<Boundary>().GetTextData().m_Rows <= 1) ? Vector3.up * 0.012f : Vector3.up * 0.03f) + Vector3.forward * 0.01f;
    }


    private void UpdateOptionWindov(bool isNew)
    {
        if ( m_PopupWindow == null || m_CurrentWindow == PopupWindow.NO_WINDOW )
        {
            return;
        }
        
        if (isNew == true)
        {
            m_MusicOn = InfoManager.GetInstance().GetOptionValue(InfoManager.OptionsMenu.MUSIC) == 1;
            m_SfxOn = InfoManager.GetInstance().GetOptionValue(InfoManager.OptionsMenu.SOUNDS) == 1;

            m_LangId = InfoManager.GetInstance().GetOptionValue(InfoManager.OptionsMenu.LANGUAGE);
            m_OriginalLangId = m_LangId;
        }

        if (m_MusicOn == true)
        {
            m_PopupWindow.transform.FindChild("musicOnOff").FindChild("gui_button_unchecked").gameObject.active = false;
            m_PopupWindow.transform.FindChild("musicOnOff").FindChild("gui_button_checked").gameObject.active = true;
        }
        else
        {
            m_PopupWindow.transform.FindChild("musicOnOff").FindChild("gui_button_unchecked").gameObject.active = true;
            m_PopupWindow.transform.FindChild("musicOnOff").FindChild("gui_button_checked").gameObject.active = false;
        }

        if (m_SfxOn == true)
        {
            m_PopupWindow.transform.FindChild("sfxOnOff").FindChild("gui_button_unchecked").gameObject.active = false;
            m_PopupWindow.transform.FindChild("sfxOnOff").FindChild("gui_button_checked").gameObject.active = true;
        }
        else
        {
            m_PopupWindow.transform.FindChild("sfxOnOff").FindChild("gui_button_unchecked").gameObject.active = true;
            m_PopupWindow.transform.FindChild("sfxOnOff").FindChild("gui_button_checked").gameObject.active = false;
        }

        WriteTextsToOptionsButtons(m_PopupWindow);
    }

    private struct DelayedPopups
    {
        public float m_DelayTime;
        public PopupWindow m_Type;
        public StringConst.STR_KEY m_TextId;
        public string m_Note;

        public DelayedPopups (float delay, PopupWindow type, StringConst.STR_KEY txt = StringConst.STR_KEY.EMPTY, string note = "")
        {
            m_DelayTime = delay;
            m_Type = type;
            m_TextId = txt;
            m_Note = note;
        }
    }
    public static void playSfx(SfxManager.Sounds _sound)
    {
        SfxManager.GetInstance().Play(_sound, 1f, 0.8f);     
    }

	public static void playConfirmSound()
	{
		SfxManager.GetInstance().Play(SfxManager.Sounds.TS_Button1_1a, 1f, 0.8f);	
	}

	public static void playCancelSound()
	{
		SfxManager.GetInstance().Play(SfxManager.Sounds.TS_Revert_1a, 1f, 0.8f);	
	}

	

    public GameObject CreateEpisodeEndPopup(StringConst.STR_KEY _text)
    {
        GameObject popup = (GameObject) Instantiate( (GameObject)Resources.Load("Prefabs/Game_Logic/GUI/_POPUP/EpisodeFinished", typeof(GameObject)));
        
        Transform endTextAndButton = popup.transform.FindChild("gui_episodefinished").transform.FindChild("gui_episodefinished").transform;
        popup.transform.FindChild("_DimmScreen").gameObject.active = false;

        // Confirm button
        GameObject confirmButton = popup.transform.FindChild("exit").gameObject;
        confirmButton.name = "confirm";
        confirmButton.transform.parent = endTextAndButton;
        GameObject nextEpisodeText = TextManager.GetInstance().GetWord(TextsFile.GetText(StringConst.STR_KEY.NEXT_EPISODE), TextManager.TextSkin.F_Yellow, TextManager.Align.ACenter);
        nextEpisodeText.transform.parent = confirmButton.transform;
        nextEpisodeText.transform.localPosition = new Vector3(-0.01f, 0f, 0.01f);
        InfoManager.GetInstance().FireworksEffect(InfoManager.FireworksType.EPISODE_FINISHED);

        nextEpisodeText.transform.localScale = new Vector3(0.2f, 0.2f, 1.0f);

        GameObject congratsText = TextManager.GetInstance().GetWord(TextsFile.GetText(StringConst.STR_KEY.CONGRATULATIONS), TextManager.TextSkin.F_Yellow, TextManager.Align.ACenter);
        congratsText.transform.parent = endTextAndButton;
        congratsText.transform.localScale = Vector3.one * 0.26f;
        congratsText.transform.localPosition = new Vector3(0f, 0.2f, 0.01f);

        GameObject text = TextManager.GetInstance().GetWord(TextsFile.GetText(_text), TextManager.TextSkin.F_White, TextManager.Align.ACenter);
        text.transform.parent = endTextAndButton;
        text.transform.localScale = Vector3.one * 0.15f;
        text.transform.localPosition = new Vector3(0f, 0.112f, 0.01f);
        TextManager.GetInstance().Wrapper(text, endTextAndButton.renderer.bounds.extents.x * 1.1f, TextManager.Align.ACenter, 1.0f);

		ScoreManager.GetInstance().HideRewardScreen();
        SfxManager.GetInstance().Play(SfxManager.Sounds.TS_Stage_Cleared_1a, 1f, 0.8f);
        return popup;
    }

    private GameObject CreateCreditsAndPrivacy()
    {
        GameObject popup = (GameObject)Instantiate((GameObject)Resources.Load("Prefabs/Game_Logic/GUI/_POPUP/CreditsAndPrivacy", typeof(GameObject)));

        Camera orthoCamera = InfoManager.GetInstance().GetOrthoCam();

        // Background
        GameObject topPanel = popup.transform.FindChild("top").gameObject;
        Vector3 visPos = orthoCamera.ScreenToWorldPoint(new Vector3(InfoManager.GetInstance().GetScreenWidth() * 0.5f, InfoManager.GetInstance().GetScreenHeight(), 0.0f));
        topPanel.transform.position = visPos;

        GameObject bottomPanel = popup.transform.FindChild("down").gameObject;
        visPos = orthoCamera.ScreenToWorldPoint(new Vector3(InfoManager.GetInstance().GetScreenWidth() * 0.5f, 0, 0));
        Vector3 vel = bottomPanel.transform.FindChild("gui_panel_bottom").renderer.bounds.extents * 2.0f;
        visPos.y -= vel.y * 0.25f;
        bottomPanel.transform.position = visPos;
        visPos = bottomPanel.transform.localPosition;
        visPos.z = 0.0f;
        bottomPanel.transform.localPosition = visPos;

        // unity logo
        GameObject unityLogo = bottomPanel.transform.FindChild("gui_menu_madewithunity").gameObject;
        unityLogo.transform.localScale = unityLogo.transform.localScale / 192.0f;
        vel = unityLogo.renderer.bounds.extents;
        visPos = orthoCamera.ScreenToWorldPoint(new Vector3(InfoManager.GetInstance().GetScreenWidth() * 0.5f, 0, 0));
        visPos.y += vel.y * 8.0f;
        visPos.z = -0.05f;
        unityLogo.transform.position = visPos;

        // alien 1
        GameObject alien01 = bottomPanel.transform.FindChild("gui_menu_alien01").gameObject;
        vel = alien01.renderer.bounds.extents;
        visPos = orthoCamera.ScreenToWorldPoint(new Vector3(InfoManager.GetInstance().GetScreenWidth(), 0, 0));
        visPos.x -= vel.x * 1.3f;
        visPos.y += vel.y * 1.6f;
        visPos.z = -0.05f;
        alien01.transform.position = visPos;

        // alien 2
        GameObject alien02 = bottomPanel.transform.FindChild("gui_menu_alien02").gameObject;
        vel = alien02.renderer.bounds.extents;
        visPos = orthoCamera.ScreenToWorldPoint(new Vector3(0, 0, 0));
        visPos.x += vel.x * 1.3f;
        visPos.y += vel.y * 1.45f;
        visPos.z = -0.05f;
        alien02.transform.position = visPos;

        // alien 3
        GameObject alien03 = bottomPanel.transform.FindChild("gui_menu_alien03").gameObject;
        vel = alien03.renderer.bounds.extents;
        visPos = orthoCamera.ScreenToWorldPoint(new Vector3(0, 0, 0));
        visPos.x += vel.x * 2.52f;
        visPos.y += vel.y * 1.25f;
        visPos.z = -0.15f;
        alien03.transform.position = visPos;

        // Close
        GameObject closeButton = topPanel.transform.FindChild("close_credits").gameObject;
        closeButton.name = "confirm";
        closeButton.transform.localScale = Vector3.one*1.45f;
        closeButton.transform.position = InfoManager.GetInstance().GetOrthoCam().ScreenToWorldPoint(Vector3.up * Screen.height) +
                                            Vector3.right * (closeButton.renderer.bounds.extents.x) +
                                            Vector3.down * (closeButton.renderer.bounds.extents.y);

        // Page title
        Transform pageTitle = topPanel.transform.FindChild("gui_bar_episodename").transform;
        visPos = GameObject.Find("#LevelSelection").transform.FindChild("gui_bar_episodename(Clone)").transform.position;
        visPos.z = -1.5f;
        visPos.y = (visPos.y > 4.23f) ? visPos.y : 4.23f;
        pageTitle.position = visPos;
        pageTitle.localScale = Vector3.one * 1.548f;

        // Copy page title
        GameObject titleTitle = TextManager.GetInstance().GetWord(TextsFile.GetText(StringConst.STR_KEY.STR_CREDITS_TITLE), TextManager.TextSkin.F_Blue, TextManager.Align.ALeft);
        titleTitle.transform.parent = topPanel.transform.FindChild("gui_bar_episodename").transform;          
        TextManager.GetInstance().Wrapper(titleTitle, titleTitle.transform.parent.renderer.bounds.extents.x * 0.75f, TextManager.Align.ACenter, 1.25f);
        if ( titleTitle.GetComponent<Boundary>().GetTextData().m_Rows > 1 )
        {
            titleTitle.transform.localPosition = new Vector3(0f, 0.035f, 0.01f);
            titleTitle.transform.localScale = Vector3.one * 0.15f;
        }
        else
        {
            titleTitle.transform.localPosition = new Vector3(0f, 0.02f, 0.01f);
            titleTitle.transform.localScale = Vector3.one * 0.18f;
        }

        // Privacy
        GameObject privacy = popup.transform.FindChild("privacy").gameObject;
        visPos = orthoCamera.ScreenToWorldPoint(new Vector3(InfoManager.GetInstance().GetScreenWidth() * 0.75f, 0, 0));
        visPos.y += privacy.renderer.bounds.extents.y;
        privacy.transform.position = visPos;

        GameObject privacyText = TextManager.GetInstance().GetWord(TextsFile.GetText(StringConst.STR_KEY.STR_POLICIES_SHORT) + (" " + GetWebAddress(Main.WEB.CYTERA_PRIVACY)).ToUpper(), TextManager.TextSkin.F_Blue, TextManager.Align.ALeft);
        privacyText.transform.parent = privacy.transform;
        TextManager.GetInstance().Wrapper(privacyText, privacy.transform.renderer.bounds.extents.x * 0.85f, TextManager.Align.ACenter, 1.25f);
        if (privacyText.GetComponent<Boundary>().GetTextData().m_Rows == 1)
        {
            privacyText.transform.localPosition = Vector3.zero + Vector3.up * 0.01f;
            privacyText.transform.localScale = Vector3.one * 0.18f;
        }
        else if (privacyText.GetComponent<Boundary>().GetTextData().m_Rows > 2)
        {
            privacyText.transform.localPosition = Vector3.zero + Vector3.up * 0.04f;
            privacyText.transform.localScale = Vector3.one * 0.105f;
        }
        else
        {
            privacyText.transform.localPosition = Vector3.zero + Vector3.up * 0.025f;
            privacyText.transform.localScale = Vector3.one * 0.105f;
        }
        privacyText.transform.localPosition = privacyText.transform.localPosition + Vector3.forward * 0.01f;

        // Terms

        GameObject term = popup.transform.FindChild("term").gameObject;
        visPos = orthoCamera.ScreenToWorldPoint(new Vector3(InfoManager.GetInstance().GetScreenWidth() * 0.25f, 0, 0));
        visPos.y += term.renderer.bounds.extents.y;
        term.transform.position = visPos;

        GameObject termText = TextManager.GetInstance().GetWord(TextsFile.GetText(StringConst.STR_KEY.STR_TERMS_SHORT) + (" " + GetWebAddress(Main.WEB.CYTERA_TERMS)).ToUpper(), TextManager.TextSkin.F_Blue, TextManager.Align.ALeft);
        termText.transform.parent = term.transform;
        TextManager.GetInstance().Wrapper(termText, term.transform.renderer.bounds.extents.x * 0.85f, TextManager.Align.ACenter, 1.25f);
        if (termText.GetComponent<Boundary>().GetTextData().m_Rows == 1)
        {
            termText.transform.localPosition = Vector3.zero + Vector3.up * 0.01f;
            termText.transform.localScale = Vector3.one * 0.18f;
        }
        else if (termText.GetComponent<Boundary>().GetTextData().m_Rows > 2)
        {
            termText.transform.localPosition = Vector3.zero + Vector3.up * 0.04f;
            termText.transform.localScale = Vector3.one * 0.105f;
        }
        else
        {
            termText.transform.localPosition = Vector3.zero + Vector3.up * 0.025f;
            termText.transform.localScale = Vector3.one * 0.105f;
        }
        termText.transform.localPosition = termText.transform.localPosition + Vector3.forward * 0.01f;

        string creditsText = TextsFile.GetText(StringConst.STR_KEY.STR_CREDITS_01) + " " + AndroidHelper.GetVersionName(); ;
        creditsText += "||" + TextsFile.GetText(StringConst.STR_KEY.STR_CREDITS_02);
        creditsText += "|a||" + TextsFile.GetText(StringConst.STR_KEY.CUSTOMER_SUPPORT);
        creditsText += "|b||";
        creditsText += TextsFile.GetText(StringConst.STR_KEY.UNITY_TEXT_ONE) + "|";
        creditsText += TextsFile.GetText(StringConst.STR_KEY.UNITY_TEXT_TWO);
        int indexA = 0;
        int indexB = 0;
        float textScale = 1.4f;
        GameObject credits = TextManager.GetInstance().GetWord(creditsText, TextManager.TextSkin.F_White, TextManager.Align.ACenter);
        credits.transform.parent = popup.transform;
        credits.transform.localScale = Vector3.one * textScale;
        credits.transform.position = orthoCamera.ScreenToWorldPoint(new Vector3(InfoManager.GetInstance().GetScreenWidth() * 0.5f, InfoManager.GetInstance().GetScreenHeight() * 0.85f, 0.0f));
        for (int i = 0; i < credits.transform.childCount; ++i)
       {
           indexA = credits.transform.GetChild(i).name.EndsWith("a") ? i : indexA;
           indexB = credits.transform.GetChild(i).name.EndsWith("b") ? i : indexB;
       }

        GameObject link  = TextManager.GetInstance().GetWord(TextsFile.GetText(StringConst.STR_KEY.VISIT_US_LINK), TextManager.TextSkin.F_Normal);
        link.transform.parent = popup.transform;
        link.transform.localScale = Vector3.one * textScale;
        link.transform.position = credits.transform.GetChild(indexA).transform.position;
        credits.transform.GetChild(indexA).gameObject.active = false;
        link.gameObject.AddComponent<BoxCollider>();
        link.gameObject.GetComponent<BoxCollider>().size = new Vector3(3.7f, 0.25f, 0.1f);
        link.layer = LayerMask.NameToLayer("GUI");
        link.name = "CyteraVisitUs";

        GameObject link2 = TextManager.GetInstance().GetWord(GetWebAddress(Main.WEB.CYTERA_CUSTOMER_SUPPORT), TextManager.TextSkin.F_Normal);
        link2.transform.parent = popup.transform;
        link2.transform.localScale = Vector3.one * textScale;
        link2.transform.position = credits.transform.GetChild(indexB).transform.position;
        credits.transform.GetChild(indexB).gameObject.active = false;
        link2.gameObject.AddComponent<BoxCollider>();
        link2.gameObject.GetComponent<BoxCollider>().size = new Vector3(6.2f, 0.25f, 0.1f);
        link2.layer = LayerMask.NameToLayer("GUI");
        link2.name = "CustomerSupport";
        return popup;

    }
	
	// When the game is inside this popup, and the visible resolution changes, window positions are wrong
	// This should fix them
	public void UpdateGuiPos()
	{
		m_WasThereAnyResolutionChange = true;

		switch (m_CurrentWindow)
		{
		case PopupWindow.MENU_OPTIONS:
			// Confirm button
			Transform confirmButton = m_PopupWindow.transform.Find("confirm");
			if (confirmButton)
			{
				confirmButton.position = InfoManager.GetInstance().GetOrthoCam().ScreenToWorldPoint(Vector3.up * Screen.height) +
					Vector3.right * (confirmButton.renderer.bounds.extents.x) +
					Vector3.down * (confirmButton.renderer.bounds.extents.y);
			}
			break;
		case PopupWindow.CREDITS_AND_PRIVACY:
			Transform creditsConfirmButton = m_PopupWindow.transform.FindChild("top").transform.Find("confirm");
			if (creditsConfirmButton)
			{
				creditsConfirmButton.position = InfoManager.GetInstance().GetOrthoCam().ScreenToWorldPoint(Vector3.up * Screen.height) +
					Vector3.right * (creditsConfirmButton.renderer.bounds.extents.x) +
					Vector3.down * (creditsConfirmButton.renderer.bounds.extents.y);
			}
			
			Transform privacy_buttons = m_PopupWindow.transform.Find("privacy");
			Vector3 origPos;
			if (privacy_buttons)
			{
				origPos = InfoManager.GetInstance().GetOrthoCam().ScreenToWorldPoint(new Vector3(InfoManager.GetInstance().GetScreenWidth() * 0.75f, 0, 0));
				origPos.y += privacy_buttons.renderer.bounds.extents.y;
				privacy_buttons.position = origPos;
			}
			
			Transform terms_buttons = m_PopupWindow.transform.Find("term");
			if (privacy_buttons)
			{
				origPos = InfoManager.GetInstance().GetOrthoCam().ScreenToWorldPoint(new Vector3(InfoManager.GetInstance().GetScreenWidth() * 0.25f, 0, 0));
				origPos.y += terms_buttons.renderer.bounds.extents.y;
				terms_buttons.position = origPos;
			}
			break;
		default:
			Debug.Log(" popup manager windwo = " + m_CurrentWindow + "; at" + Time.time);
			break;
		}
	}

    public enum PopupWindow
    {
        NO_WINDOW = 0,
        BUY_COINS = 1,
        NO_COINS = 2,
        UNLOCK_EP_2 = 3,
        UNLOCK_EP_3 = 4,
        UNLOCK_EP_4 = 5,
        UNLOCK_EP_5 = 6,
        UNLOCK_EP_COMING_SOON = 7,
        EPISODE1_END = 8,
        EPISODE2_END = 9,
        EPISODE3_END = 10,
        EPISODE4_END = 11,
        EPISODE5_END = 12,
        LEVEL_UP = 13,
        OK_POPUP = 14,
        MENU_OPTIONS = 15,
        NEW_ACHIEVEMENT = 16,
        RESET_PROFILE_CONFIRM = 17,
        CREDITS_AND_PRIVACY = 18,
        EXIT_APP_TO_WEB = 19,
        ANDROID_BACKBUTTON_BACKTOMENU = 20,
        ANDROID_BACKBUTTON_EXITAPP = 21,
    }
}
