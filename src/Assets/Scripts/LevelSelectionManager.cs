using UnityEngine;
using System.Collections.Generic;

public class LevelSelectionManager : MonoBehaviour
{
    public GameObject m_GUIMenu {get; private set;}
    public static int COMING_SOON_EPISODE_ID = 5;
    public static int STARS_TO_UNLOCK_EPISODE_2 = 30;
    public static int STARS_TO_UNLOCK_EPISODE_3 = 75;
    public static int STARS_TO_UNLOCK_EPISODE_4 = 120;
    public static int STARS_TO_UNLOCK_EPISODE_5 = 200;
       
    public static int FIRST_LEVEL_INDEX = 0;
    static LevelSelectionManager m_Singleton;
    Vector3 m_ActualCameraPos;
    bool m_Iniatilazed = false;
    Camera m_Camera;
    Camera m_GUICamera;
    Vector3 m_LLCorner;
    Vector3 m_URCorner;
    Vector3 m_TargetCameraPos = Vector2.zero;
    GameObject m_Buzz;
    Vector3 m_TargetBuzzPos;
    Vector3 m_ActualBuzzPos;
    Vector3 m_InterpolatedBuzzPos;
    float m_TargetBuzzAlpha;
    float m_ActualBuzzAlpha;
    int m_ActualBuzzIndex;
    int m_TargetBuzzIndex;
    int m_BuzzMoving;
    int m_SelectedLevel = 0;
    Transform m_SelectedTransform;
    int m_CurentWorldOffset = 0;
    bool m_SelectMode;
    Vector3 m_CameraMagnetBegin, m_EpisodesMagnetBegin, m_EpisodesMagnetBeginOffset;
    float m_EpisodesMagnetUpdate;
    float m_EpisodesMagnetAttenuationSpeed = 1.0f;
    Vector3 m_ActualEpisodesPosition;
    Vector3 m_RealEpisodesPosition;
    GameObject m_Slider;
    GameObject m_SliderNavigator;
    GameObject m_EpisodeName;
    GameObject m_EpisodeStars;
    Transform m_IntroButton;
    float m_UpperLimit, m_LowerLimit;
    bool m_TouchActive = false;
    int m_CullingMaskBackup;
    float m_EpisodesDeltaWidth;
    float m_LevelsScreenDeltaX;
    int m_EpisodeMarker = 1;
    int m_CurrentEpisode = 0;
    public bool m_HideMenu = false;
    public MenuState m_MenuState;
    List<Vector3> m_CardboardPositions;
    List<Vector3> m_CardboardAdditions;
    List<SplineNode> m_SplinePositions;
    int[] m_EpisodeStarsCount = new int[12];
    bool unlock = false;
    Ray m_DebugWorldRay;
    bool m_ResetGuiFixButtons = false;
    TextsFile.lang m_LastSettedLang;
    float m_LastLevelLockSoundTime = 0f;
    string m_lastLevelLockSoundName = string.Empty;
    int m_LastShowedLevelpack = -1;
    
    GameObject m_AppVersion;

    public enum MenuState
    {
        MS_Invalid = 0,
        MS_PreInit = 1,
        MS_Intro =2,
        MS_Init =3,
        MS_EPISODE_SELECT = 4,
        MS_LEVEL_SELECT = 5
    }

    protected void Awake()
    {
    }

    struct SplineNode
    {
        public SplineNode(Transform trans, int id) { m_Transform = trans; m_Index = id; }
        public Transform m_Transform;
        public int m_Index;
    };

    public static LevelSelectionManager HasInstance()
    {
        return m_Singleton;
    }

    public MenuState GetState()
    {
        return m_MenuState;
    }

    public static LevelSelectionManager GetInstance()
    {
        if (m_Singleton == null)
        {
            GameObject l_GO = (GameObject)Instantiate((GameObject)Resources.Load("Prefabs/Game_Logic/_LevelSelection4", typeof(GameObject)));
            l_GO.name = "#LevelSelection";
            m_Singleton = l_GO.GetComponent<LevelSelectionManager>();
        }

        return m_Singleton;
    }

    void Start()
    {
        if (!HasInstance())
        {
            Destroy(gameObject);
            enabled = false;
        }
        GetInstance();

        if(unlock){
            InfoManager.GetInstance().ButtonPressed(InfoManager.ButtonType.OptionsUnlock);
            InfoManager.GetInstance().UnlockAll();
            GetInstance().UnlockAll();
            GetInstance().LockUnlockEpisodes();
        }
    }

    void SetVisibility(Transform trans, bool state)
    {
        for (int i = 0; i < trans.childCount; ++i)
        {
            SetVisibility(trans.GetChild(i).transform, state);
        }

        trans.gameObject.active = state;
    }

    public MenuState GetMenuState()
    {
        return m_MenuState;
    }
    void InitEpisodesPosition(Transform which)
    {
        m_Slider = new GameObject();
        m_Slider.name = "gui_episodes_slider";
        m_Slider.transform.parent = transform;

        // Episode Title
        m_EpisodeName = (GameObject)Instantiate(Resources.Load("Prefabs/Game_Logic/GUI/gui_bar_episodename", typeof(GameObject)));
        m_EpisodeStars = (GameObject)Instantiate(Resources.Load("Prefabs/Game_Logic/GUI/gui_bar_stars", typeof(GameObject)));
        m_EpisodeStars.name = "gui_bar_stars";
        m_EpisodeStars.transform.localScale = Vector3.one * 15f;

        m_EpisodeStars.transform.parent = transform;

        m_EpisodeName.transform.parent = transform;

        m_EpisodeMarker = m_CurrentEpisode = InfoManager.GetInstance().m_CurrentEpisode + 1;
        SetEpisodeTitle(true);

        GameObject l_Dot = null;
        int i;
        for (i = 0; i < which.childCount; ++i)
        {
            which.GetChild(i).transform.position = m_GUICamera.ScreenToWorldPoint(new Vector3(InfoManager.GetInstance().GetScreenWidth() * (0.5f + (i - 1) * 0.6f), InfoManager.GetInstance().GetScreenHeight() * 0.5f, 1));
            l_Dot = (GameObject)Instantiate((GameObject)Resources.Load("Prefabs/Game_Logic/GUI/gui_navigatorpoint", typeof(GameObject)));
            l_Dot.name = "gui_slider_dot";
            l_Dot.transform.parent = m_Slider.transform;
            l_Dot.transform.localPosition = Vector3.right * l_Dot.renderer.bounds.extents.x * 3f * (float)i;
        }

        m_EpisodesDeltaWidth = Mathf.Abs((which.GetChild(0).transform.position.x - which.GetChild(1).transform.position.x) / Mathf.PI);
        m_LevelsScreenDeltaX = Mathf.Abs(which.GetChild(0).transform.position.x - which.GetChild(1).transform.position.x);
        m_RealEpisodesPosition = m_ActualEpisodesPosition = which.position;

        m_SliderNavigator = (GameObject)Instantiate((GameObject)Resources.Load("Prefabs/Game_Logic/GUI/gui_navigatorpointselected", typeof(GameObject)));
        m_SliderNavigator.transform.parent = m_Slider.transform.GetChild(1);
        m_SliderNavigator.transform.localPosition = Vector3.forward * 0.001f;
    }

    private string GetEpisodeHeadText(int id)
    {
        switch (id)
        {
            case -1:
                return TextsFile.GetText(StringConst.STR_KEY.EPISODE_NAME_0);
            case 0:
                return TextsFile.GetText(StringConst.STR_KEY.EPISODE_NAME_1);
            case 1:
                return TextsFile.GetText(StringConst.STR_KEY.EPISODE_NAME_2);
            case 2:
                return TextsFile.GetText(StringConst.STR_KEY.EPISODE_NAME_3);
            case 3:
                return TextsFile.GetText(StringConst.STR_KEY.EPISODE_NAME_4);
            default:
                return TextsFile.GetText(StringConst.STR_KEY.EPISODE_NAME_5);
        }
    }

    void OnDrawGizmos()
    {
        Gizmos.color = Color.green;
        Gizmos.DrawRay(m_DebugWorldRay);
    }

    public void ClickedIntro(Vector3 screenPosition)
    {
        Vector3 l_ScreenPos = screenPosition + Vector3.forward * 2f;
        Vector3 l_WorldPos = m_Camera.ScreenToWorldPoint(l_ScreenPos);
        Vector3 l_Direction = l_WorldPos - m_Camera.transform.position;

        m_DebugWorldRay = new Ray(m_Camera.transform.position, (l_Direction).normalized * 1000f);
        RaycastHit l_Hit;
        Physics.Raycast(m_DebugWorldRay, out l_Hit, 1000, 1 << LayerMask.NameToLayer("Trigger"));

        if (l_Hit.collider == null || l_Hit.collider.name != "intro_logo_button")
        {
            return;
        }

        InfoManager.GetInstance().ButtonPressed(InfoManager.ButtonType.MenuSplashButton);
        PopupManager.playConfirmSound();
        DismissIntro();
        UpdateGuiPos();
    }

    void DismissIntro()
    {
        m_Camera.cullingMask = m_CullingMaskBackup;
        m_Camera.transform.parent = transform;
        InfoManager.GetInstance().SplashScreenHasCome();
        DestroyIntro();

        m_GUICamera.enabled = true;
        m_MenuState = MenuState.MS_Init;
    }

    void DestroyIntro()
    {
        RenderSettings.fog = false;
        Destroy(InfoManager.GetInstance().GetRootTransform("Intro").gameObject);
    }

    void InitIntro()
    {
        if (m_MenuState != MenuState.MS_PreInit)
        {
            return;
        }
        Transform l_IntroRoot = InfoManager.GetInstance().GetRootTransform("Intro");
        if (l_IntroRoot == null)
        {
            m_MenuState = MenuState.MS_EPISODE_SELECT;
            return;
        }

        RenderSettings.fog = true;
        m_GUICamera.enabled = false;

        Transform l_Logo = l_IntroRoot.Find("intro_logo_eng");
        m_IntroButton = l_IntroRoot.Find("intro_logo_button");

        l_Logo.animation["IntroLogoEng"].speed = (1f / Time.timeScale);

        Transform l_Dummy = l_Logo.Find("logo_button_playdummy");

        m_IntroButton.parent = l_Dummy;
        m_IntroButton.transform.localPosition = Vector3.zero;

        switch ((TextsFile.lang)InfoManager.GetInstance().GetOptionValue(InfoManager.OptionsMenu.LANGUAGE))
        {
            case TextsFile.lang.RU:

                InfoManager.GetInstance().SetVisibility(l_Logo.Find("logo_red_en"), false);
                InfoManager.GetInstance().SetVisibility(l_Logo.Find("logo_smashit_en"), false);

                break;

            case TextsFile.lang.EN:
            default:
                InfoManager.GetInstance().SetVisibility(l_Logo.Find("logo_smashit_ru"), false);
                InfoManager.GetInstance().SetVisibility(l_Logo.Find("logo_red_ru"), false);
                break;

        }

        m_Camera.transform.parent = l_Logo.Find("Camera001");
        m_Camera.transform.localPosition = Vector3.zero;
        m_Camera.transform.localRotation = Quaternion.AngleAxis(-90, Vector3.up);
        m_Camera.fov = 35;

        m_CullingMaskBackup = m_Camera.cullingMask;
        m_Camera.cullingMask = (1 << LayerMask.NameToLayer("GUI_CutScene")) | (1 << LayerMask.NameToLayer("Trigger"));

        m_IntroButton.gameObject.AddComponent<BoxCollider>().size *= 1.5f;
        m_IntroButton.gameObject.layer = LayerMask.NameToLayer("Trigger");

        m_MenuState = MenuState.MS_Intro;
    }




    void Init()
    {
        if (m_Iniatilazed)
        {
            return;
        }

        if (InfoManager.GetInstance().m_CurrentEpisode >= 5)
        {
            InfoManager.GetInstance().SetCurrentEpisode(0);
        }

        if (m_MenuState == MenuState.MS_Invalid)
        {
            m_HideMenu = false;
            m_CurentWorldOffset = 0;
            m_Camera = transform.Find("_camera").camera;

            m_LLCorner = transform.Find("_" + m_CurentWorldOffset + "_LLCorner").position;
            m_URCorner = transform.Find("_" + m_CurentWorldOffset + "_URCorner").position;
            m_ActualCameraPos = m_TargetCameraPos = m_Camera.transform.position;

            m_GUICamera = FloatingWindowManager.GetInstance().transform.Find("_gui_camera").camera;
            m_GUICamera.clearFlags = CameraClearFlags.Depth;
            UndeadObjects.GetInstance().Active(UndeadObjects.expendables.ANDYS_ROOM, false);

            //Managers Init
            InfoManager.GetInstance().Init();
            TextsFile.GetInstance().Init(false);
            TouchManager.GetInstance().Init(true);
            m_MenuState = MenuState.MS_PreInit;

            InitEpisodesPosition(transform.Find("GUI_EpisodesSelect"));

            m_GUIMenu = new GameObject("#Gui_menu");
            m_GUIMenu.transform.position = m_GUICamera.transform.position + Vector3.forward;

            GameObject l_MenuOptions = (GameObject)Instantiate(Resources.Load("Prefabs/Game_Logic/GUI/_GUI_MENU/gui_menuOptions", typeof(GameObject)));
            l_MenuOptions.name = "menuOptions";
            l_MenuOptions.transform.parent = m_GUIMenu.transform;

            GameObject l_MenuAchievements = (GameObject)Instantiate(Resources.Load("Prefabs/Game_Logic/GUI/_GUI_MENU/gui_menuAchievemts", typeof(GameObject)));
            l_MenuAchievements.name = "achievemts";
            l_MenuAchievements.transform.parent = m_GUIMenu.transform;

            m_GUIMenu.transform.parent = this.gameObject.transform;

            TextManager.GetInstance().Init();

            InfoManager.GetInstance().NewOrthoCam(m_GUICamera);



            SetAllStars();

            if (m_CurrentEpisode >= 5)
            {
                m_CurrentEpisode = 1;
            }

            m_EpisodesMagnetBegin = m_RealEpisodesPosition = m_ActualEpisodesPosition = transform.Find("GUI_EpisodesSelect").GetChild(m_CurrentEpisode).position;

            m_GUICamera.transform.position = m_ActualEpisodesPosition;

            Transform l_BackButton = transform.FindChild("GUI_LevelSelect").Find("_gui_episodes_back");
            Transform l_StarsBar = transform.FindChild("GUI_LevelSelect").Find("_gui_bar_stars");

            l_BackButton.localScale = Vector3.one * 12f;

            transform.FindChild("GUI_LevelSelect").transform.position = m_GUICamera.transform.position + Vector3.forward;

            l_BackButton.position = m_GUICamera.ScreenToWorldPoint(new Vector3(0f, 0f, 0f)) + Vector3.right * l_BackButton.renderer.bounds.extents.x + Vector3.down * l_BackButton.renderer.bounds.extents.y;

            l_StarsBar.position = m_GUICamera.ScreenToWorldPoint(new Vector3(InfoManager.GetInstance().GetScreenWidth(), -InfoManager.GetInstance().GetScreenHeight(), 0f)) + Vector3.left * l_StarsBar.renderer.bounds.extents.x + Vector3.up * l_StarsBar.renderer.bounds.extents.y;

            LockUnlockEpisodes();

            if (InfoManager.GetInstance().m_CurrentEpisode + 1 >= 5)
            {
                InfoManager.GetInstance().SetCurrentEpisode(0);
            }

            m_SliderNavigator.transform.parent = m_Slider.transform.GetChild(InfoManager.GetInstance().m_CurrentEpisode + 1);
            m_SliderNavigator.transform.localPosition = Vector3.forward * 0.001f;

            transform.FindChild("GUI_LevelSelect").transform.position = m_GUICamera.transform.position + Vector3.forward;

            UpdateGuiPos();
            SetLocalizedTexts(false, false);

            SfxManager.GetInstance().PlayTheme(-1);
        }

        if (m_MenuState <= MenuState.MS_Intro)
        {
            if (InfoManager.GetInstance().m_SplashScreenHasCome)
            {
                DestroyIntro();
            }
            else
            {
                InitIntro();
                return;
            }
        }
        else if (m_MenuState == MenuState.MS_LEVEL_SELECT)
        {
            DestroyIntro();
        }

        int l_PrevIndex = InfoManager.GetInstance().GetPreviousLevelIndex();

        if(InfoManager.m_GoToEpisodeSelect > 0)
        {
            m_MenuState = MenuState.MS_EPISODE_SELECT;
        }
        else
        if (l_PrevIndex != -1)
        {
            LoadSelectedEpisode(false);
            m_RealEpisodesPosition = m_ActualEpisodesPosition;
            UpdateLevelSelection(InfoManager.GetInstance().m_CurrentEpisode);
        }
        else
        {
            m_MenuState = MenuState.MS_EPISODE_SELECT;
        }

        InfoManager.m_GoToEpisodeSelect = -1;
        m_Iniatilazed = true;

        ShowVersion();
    }

    public void UpdateGuiPos()
    {
        m_ResetGuiFixButtons = true;

        Transform l_EpisodesRoot = transform.Find("GUI_EpisodesSelect");

        Vector3 l_Off = m_GUICamera.ScreenToWorldPoint(new Vector3(InfoManager.GetInstance().GetScreenWidth()*1.1f, 0f, 1f));
        float l_Width = l_Off.x - m_GUICamera.ScreenToWorldPoint(new Vector3(InfoManager.GetInstance().GetScreenWidth() * 0.5f, 0f, 1f)).x;
        {
            Vector3 l_Pos;
            float l_XPos = m_GUICamera.ScreenToWorldPoint(new Vector3(InfoManager.GetInstance().GetScreenWidth() * 0.5f, 0f, 1f)).x - l_Width * (m_CurrentEpisode);
            for(int i = 0; i < l_EpisodesRoot.childCount; ++i)
            {
                l_Pos = l_EpisodesRoot.GetChild(i).transform.position;
                l_Pos.x = l_XPos;
                l_EpisodesRoot.GetChild(i).transform.position = l_Pos;
                l_XPos += l_Width;
            }

            m_EpisodesDeltaWidth = Mathf.Abs((l_EpisodesRoot.GetChild(0).transform.position.x - l_EpisodesRoot.GetChild(1).transform.position.x) / Mathf.PI);
            m_LevelsScreenDeltaX = Mathf.Abs(l_EpisodesRoot.GetChild(0).transform.position.x - l_EpisodesRoot.GetChild(1).transform.position.x);
            m_ActualEpisodesPosition.x = m_RealEpisodesPosition.x = transform.Find("GUI_EpisodesSelect").GetChild(m_CurrentEpisode).position.x;
        }


        // Redo the cornes positioning 

        Transform l_BackButton = transform.FindChild("GUI_LevelSelect").Find("_gui_episodes_back");
        Transform l_StarsBar = transform.FindChild("GUI_LevelSelect").Find("_gui_bar_stars");

        if (l_BackButton && l_StarsBar)
        {
            Vector3 l_Up = (l_BackButton.transform.position);
            Vector3 l_UpDest = m_GUICamera.ScreenToWorldPoint(new Vector3(0f, 0f, 0f)) + Vector3.right * l_BackButton.renderer.bounds.extents.x;
            l_Up.x = l_UpDest.x;
            l_BackButton.transform.position = l_Up;

            l_Up = l_StarsBar.transform.position;
            l_UpDest = m_GUICamera.ScreenToWorldPoint(new Vector3(InfoManager.GetInstance().GetScreenWidth(), -InfoManager.GetInstance().GetScreenHeight(), 0f)) + Vector3.left * l_StarsBar.renderer.bounds.extents.x;
            l_Up.x = l_UpDest.x;
            l_StarsBar.position = l_Up;
        }

        SetGuiFixButtonsPos();
    }

    void SetGuiFixButtonsPos()
    {
        if (m_GUIMenu.transform.FindChild("menuOptions"))
        {
            GameObject menuOptions = m_GUIMenu.transform.FindChild("menuOptions").gameObject;
            menuOptions.transform.position = m_GUICamera.ScreenToWorldPoint(new Vector3(InfoManager.GetInstance().GetScreenWidth(), InfoManager.GetInstance().GetScreenHeight(), 0f)) - menuOptions.renderer.bounds.extents - Vector3.forward * 1.5f;

            GameObject menuAchievements = m_GUIMenu.transform.FindChild("achievemts").gameObject;
            menuAchievements.transform.position = m_GUICamera.ScreenToWorldPoint(new Vector3(InfoManager.GetInstance().GetScreenWidth(), InfoManager.GetInstance().GetScreenHeight(), 0f)) + Vector3.left * menuAchievements.renderer.bounds.extents.x * 2 - menuOptions.renderer.bounds.extents - Vector3.forward * 1.5f;
        
        }
    }


    public void SetLocalizedTexts(bool _FromOptions, bool _FromReset)
    {
        if (_FromOptions && m_LastSettedLang == TextsFile.GetCurrentLang())
        {
            return;
        }

        m_LastSettedLang = TextsFile.GetCurrentLang();

        Transform l_Episode = transform.Find("GUI_EpisodesSelect").transform.FindChild("gui_menucastle_0").transform;

        Transform l_Logos = l_Episode.transform.Find("4_logo").Find("gui_menu_logo").Find("gui_menu_logo");

        InfoManager.GetInstance().SetVisibility(l_Logos.Find("logo_red_ru"), TextsFile.GetCurrentLang() == TextsFile.lang.RU);
        InfoManager.GetInstance().SetVisibility(l_Logos.Find("logo_red_en"), !(TextsFile.GetCurrentLang() == TextsFile.lang.RU));
        InfoManager.GetInstance().SetVisibility(l_Logos.Find("logo_smashit_ru"), TextsFile.GetCurrentLang() == TextsFile.lang.RU);
        InfoManager.GetInstance().SetVisibility(l_Logos.Find("logo_smashit_en"), !(TextsFile.GetCurrentLang() == TextsFile.lang.RU));

        if (l_Episode.Find("7_moreCytera"))
        {
            Destroy(l_Episode.Find("7_moreCytera").gameObject);
        }

        if (_FromOptions)
        {
            SetEpisodeTitle(false);
            if (!_FromReset)
            {
                Destroy(m_EpisodeStars.transform.FindChild("total").gameObject);

                GameObject l_Total2 = TextManager.GetInstance().GetWord(TextsFile.GetText(StringConst.STR_KEY.LABEL_TOTAL), TextManager.TextSkin.F_Normal, TextManager.Align.ACenter);
                l_Total2.name = "total";
                l_Total2.transform.parent = transform.FindChild("gui_bar_stars").transform;
                l_Total2.transform.localPosition = new Vector3(-0.027f, 0.020f, 0.005f);
                l_Total2.transform.localScale = Vector3.one * 0.11f;
            }
        }
    }

    void SetEpisodeTitle(bool _IsNew)
    {
        if (!_IsNew)
        {
            Destroy(m_EpisodeName.transform.GetChild(0).gameObject);
        }
        GameObject l_Epi = TextManager.GetInstance().GetWord(GetEpisodeHeadText(m_EpisodeMarker), TextManager.TextSkin.F_Yellow, TextManager.Align.ACenter);
        l_Epi.transform.localScale = Vector3.one * 2.2f;
        l_Epi.transform.parent = m_EpisodeName.transform;
        l_Epi.transform.localPosition = Vector3.forward * 0.001f + Vector3.up * l_Epi.GetComponent<Boundary>().extents.y* 0.1f + Vector3.left * 0.012f;
    }
    // Move camera to specific episode right away
    void setToEpisode(int id)
    {
        InfoManager.GetInstance().SetCurrentEpisode(id);
        m_RealEpisodesPosition = m_ActualEpisodesPosition = m_GUICamera.ScreenToWorldPoint(Vector3.left * InfoManager.GetInstance().GetScreenWidth() * 0.6f * (float)InfoManager.GetInstance().m_CurrentEpisode + m_GUICamera.WorldToScreenPoint(transform.Find("GUI_EpisodesSelect").transform.position));
        m_EpisodesMagnetBegin = m_ActualEpisodesPosition;

        m_SliderNavigator.transform.parent = m_Slider.transform.GetChild(InfoManager.GetInstance().m_CurrentEpisode + 1);
        m_SliderNavigator.transform.localPosition = Vector3.forward * 0.001f;
    }


    public void LockUnlockEpisodes()
    {
        Transform l_Path = transform.Find("GUI_EpisodesSelect").transform;

        for (int i = 0; i < l_Path.childCount - 1; ++i)
        {
            if (i >= COMING_SOON_EPISODE_ID - 1)
            {
                InfoManager.GetInstance().SetVisibility(l_Path.GetChild(i + 1).transform.FindChild("gui_episode_unlocked"), true);
                InfoManager.GetInstance().SetVisibility(l_Path.GetChild(i + 1).transform.FindChild("#Lock"), true);
                InfoManager.GetInstance().SetVisibility(l_Path.GetChild(i + 1).transform.FindChild("StarBar"), false);

                if (l_Path.GetChild(i + 1).transform.FindChild("txt"))
                {
                    Destroy(l_Path.GetChild(i + 1).transform.FindChild("txt").gameObject);
                }
                GameObject l_Text = TextManager.GetInstance().GetWord(TextsFile.GetText(StringConst.STR_KEY.COMMING_SOON), TextManager.TextSkin.F_Yellow, TextManager.Align.ACenter);

                l_Text.transform.parent = l_Path.GetChild(i + 1).transform;
                l_Text.name = "txt";
                l_Text.transform.localScale = Vector3.one * 0.2f;
                l_Text.transform.localPosition = Vector3.zero + Vector3.down * 0.12f + Vector3.forward * 0.01f;
                TextManager.GetInstance().Wrapper(l_Text, l_Text.transform.parent.FindChild("Picture").transform.renderer.bounds.extents.x * 0.65f, TextManager.Align.ACenter, 0.7f);

                Boundary.textData l_Td = l_Text.transform.GetComponent<Boundary>().GetTextData();

                int rows = 1;

                if (l_Td != null)
                {
                    rows = l_Td.m_Rows;
                }

                if (rows == 1 && l_Text.transform.GetChildCount() >= 11)
                {
                    l_Text.transform.localScale = Vector3.one * 0.18f;
                }
            }
            else if (InfoManager.GetInstance().IsEpisodeUnlocked(i))
            {
                InfoManager.GetInstance().SetVisibility(l_Path.GetChild(i + 1).transform.FindChild("gui_episode_unlocked"), true);
                InfoManager.GetInstance().SetVisibility(l_Path.GetChild(i + 1).transform.FindChild("#Lock"), false);
                InfoManager.GetInstance().SetVisibility(l_Path.GetChild(i + 1).transform.FindChild("StarBar"), true);

                if (l_Path.GetChild(i + 1).transform.FindChild("txt"))
                {
                    SetVisibility(l_Path.GetChild(i + 1).transform.FindChild("txt").transform, false);
                }
                if (l_Path.GetChild(i + 1).transform.FindChild("coins"))
                {
                    SetVisibility(l_Path.GetChild(i + 1).transform.FindChild("coins").transform, false);
                }
            }
            else
            {
                InfoManager.GetInstance().SetVisibility(l_Path.GetChild(i + 1).transform.FindChild("gui_episode_unlocked"), false);
                InfoManager.GetInstance().SetVisibility(l_Path.GetChild(i + 1).transform.FindChild("#Lock"), true);
                InfoManager.GetInstance().SetVisibility(l_Path.GetChild(i + 1).transform.FindChild("StarBar"), true);

                if (l_Path.GetChild(i + 1).transform.FindChild("txt"))
                {
                    Destroy(l_Path.GetChild(i + 1).transform.FindChild("txt").gameObject);
                }
                string l_Str = TextsFile.GetText(StringConst.STR_KEY.UNLOCK_NOW);
                if (i == COMING_SOON_EPISODE_ID - 2)
                {
                    l_Str = TextsFile.GetText(StringConst.STR_KEY.WORK_IN_PROGRESS);
                }
                GameObject l_Text = TextManager.GetInstance().GetWord(l_Str, TextManager.TextSkin.F_Yellow, TextManager.Align.ACenter);

                l_Text.transform.parent = l_Path.GetChild(i + 1).transform;
                l_Text.name = "txt";
                l_Text.transform.localScale = Vector3.one * 0.2f;
                l_Text.transform.localPosition = Vector3.down * 0.12f + Vector3.forward * 0.01f;
                TextManager.GetInstance().Wrapper(l_Text, l_Text.transform.parent.FindChild("Picture").transform.renderer.bounds.extents.x * 0.75f, TextManager.Align.ACenter, 0.7f);
            }
        }
    }

    void UpdateEpisodesPosition()
    {
        if (InfoManager.GetInstance().m_CurrentEpisode >= 5)
        {
            InfoManager.GetInstance().SetCurrentEpisode(0);
        }


        if (m_RealEpisodesPosition != m_ActualEpisodesPosition)
        {
            Vector3 l_Speed = (m_ActualEpisodesPosition - m_RealEpisodesPosition) * Time.deltaTime * m_EpisodesMagnetAttenuationSpeed * 60f;
            m_RealEpisodesPosition += l_Speed;
            if (Vector3.Dot(m_RealEpisodesPosition - m_ActualEpisodesPosition, m_RealEpisodesPosition + l_Speed - m_ActualEpisodesPosition) < 0)
            {
                m_RealEpisodesPosition = m_ActualEpisodesPosition;
            }
        }

        if (m_RealEpisodesPosition.x < -13.17f)
        {
            m_RealEpisodesPosition.x = -13.17f;
        }

        Transform l_EpisodesRoot = transform.Find("GUI_EpisodesSelect").transform;
        Transform l_Root = transform.Find("GUI_EpisodesSelect").GetChild(0);
        Vector3 l_Local;
        for (int i = 0; i < l_Root.childCount; ++i)
        {
            l_Local = Vector3.zero;
            l_Local.x = m_RealEpisodesPosition.x * (0.1f * l_Root.GetChild(i).localPosition.z);
            l_Root.GetChild(i).GetChild(0).localPosition = l_Local;
        }
        m_GUICamera.transform.position = m_RealEpisodesPosition;
        m_GUIMenu.transform.position = m_GUICamera.transform.position + Vector3.forward;
        Vector3 l_Up = m_GUICamera.ScreenToWorldPoint(new Vector3(InfoManager.GetInstance().GetScreenWidth(), 0f, 0f)) + Vector3.left * m_EpisodeStars.renderer.bounds.extents.x;

        l_Up.y = transform.Find("GUI_LevelSelect").position.y + m_EpisodeStars.renderer.bounds.extents.y - m_GUICamera.orthographicSize;
        l_Up.z = -2;
        m_EpisodeStars.transform.position = l_Up;

        l_Up = m_GUICamera.ScreenToWorldPoint(Vector3.right * InfoManager.GetInstance().GetScreenWidth() * 0.5f) + Vector3.left * (m_Slider.transform.GetChild(m_Slider.transform.childCount - 1).position - m_Slider.transform.GetChild(0).position).x * 0.5f;
        l_Up.y = transform.Find("GUI_LevelSelect").position.y - m_GUICamera.orthographicSize * 0.7f;
        l_Up.z = -2;
        m_Slider.transform.position = l_Up;

        float l_Off = 1f - Mathf.Abs(Mathf.Sin(Mathf.Abs((m_EpisodesMagnetBegin.x - m_RealEpisodesPosition.x) / m_EpisodesDeltaWidth)));

        float l_Angle = (m_EpisodesMagnetBegin - m_RealEpisodesPosition).x / m_EpisodesDeltaWidth / Mathf.PI;

        if (-InfoManager.GetInstance().m_CurrentEpisode + l_Angle + m_EpisodeMarker > 0.5f && m_EpisodeMarker == 0)
        {
            float l_LeftOff = -InfoManager.GetInstance().m_CurrentEpisode + l_Angle + m_EpisodeMarker - 0.5f;
            l_Off = -l_LeftOff;
        }
        else if (-InfoManager.GetInstance().m_CurrentEpisode + l_Angle + m_EpisodeMarker < -0.5f && m_EpisodeMarker == l_EpisodesRoot.childCount - 2)
        {
            l_Off = 0f;
        }
        else if (-InfoManager.GetInstance().m_CurrentEpisode + l_Angle + m_EpisodeMarker < -0.5f)
        {
            ++m_EpisodeMarker;
            SetEpisodeTitle(false);
        }
        else if (-InfoManager.GetInstance().m_CurrentEpisode + l_Angle + m_EpisodeMarker > 0.5f)
        {
            --m_EpisodeMarker;
            SetEpisodeTitle(false);
        }

        Vector3 l_EpisodeNamePos = m_GUICamera.ScreenToWorldPoint(Vector3.right * InfoManager.GetInstance().GetScreenWidth() * 0.5f + Vector3.up * InfoManager.GetInstance().GetScreenHeight());
        l_EpisodeNamePos += new Vector3(0f, -m_EpisodeName.renderer.bounds.extents.y * (l_Off - 0.15f), -1.1f);
        m_EpisodeName.transform.position = l_EpisodeNamePos;

        if (m_CurrentEpisode > 5)
        {
            m_CurrentEpisode = 1;
        }

        transform.FindChild("GUI_LevelSelect").transform.position = transform.Find("GUI_EpisodesSelect").GetChild(m_CurrentEpisode).position;

        Vector3 l_VectorB = m_GUICamera.transform.position + Vector3.forward * 10f + Vector3.left * m_RealEpisodesPosition.x / (float)transform.Find("GUI_EpisodesSelect").childCount * 0.2f;

        transform.Find("_background").transform.position = l_VectorB;

        if(m_ResetGuiFixButtons)
        {
            SetGuiFixButtonsPos();
            m_ResetGuiFixButtons = false;
        }
    }

    public void HideMenu(bool hide, bool _reset = false)
    {
        SetVisibility(m_EpisodeName.transform, !hide);
        SetVisibility(m_EpisodeStars.transform, !hide);
        SetVisibility(m_Slider.transform, !hide);
        SetVisibility(transform.Find("GUI_EpisodesSelect").transform, !hide);
        SetVisibility(transform.Find("GUI_LevelSelect").transform, !hide);

        if (!hide)
        {
            LockUnlockEpisodes();

            if (m_MenuState == MenuState.MS_LEVEL_SELECT)
            {
                UpdateLevelSelection(InfoManager.GetInstance().m_CurrentEpisode);
                if (_reset)
                {
                    m_MenuState = MenuState.MS_EPISODE_SELECT;
                    m_RealEpisodesPosition = m_ActualEpisodesPosition = transform.Find("GUI_EpisodesSelect").GetChild(m_CurrentEpisode).position;
                    m_SelectedLevel = 0;
                    m_TouchActive = false;
                }
            }

            Transform l_Logos = transform.Find("GUI_EpisodesSelect").transform.Find("gui_menucastle_0").transform.Find("4_logo").transform.Find("gui_menu_logo").transform.Find("gui_menu_logo").transform;

            switch (TextsFile.GetCurrentLang())
            {
                case TextsFile.lang.RU:
                    GUI_Effects.ActiveTransform(l_Logos.transform.Find("logo_red_en").transform, false);
                    GUI_Effects.ActiveTransform(l_Logos.transform.Find("logo_smashit_en").transform, false);
                    GUI_Effects.ActiveTransform(l_Logos.transform.Find("logo_red_ru").transform, true);
                    break;

                case TextsFile.lang.EN:
                default:
                    GUI_Effects.ActiveTransform(l_Logos.transform.Find("logo_red_ru").transform, false);
                    GUI_Effects.ActiveTransform(l_Logos.transform.Find("logo_smashit_ru").transform, false);
                    GUI_Effects.ActiveTransform(l_Logos.transform.Find("logo_red_en").transform, true);
                    break;
            }

        }


        m_HideMenu = hide;
    }

    void Update()
    {

        Init();

        if (m_MenuState <= MenuState.MS_Init)
        {
            if (m_MenuState == MenuState.MS_PreInit)
            {
                return;
            }
        }

        if (!m_HideMenu)
        {
            UpdateEpisodesPosition();

            #if !UNITY_ANDROID
            UpdateVersionPos();
            #endif
        }
    }

    public void TouchBegan(int fingerID, Vector2 position)
    {
        m_TouchActive = true;

        switch (m_MenuState)
        {
            case MenuState.MS_LEVEL_SELECT:
                HandleLevelsUpdate(position);
                break;

            case MenuState.MS_EPISODE_SELECT:
                m_RealEpisodesPosition.y = m_ActualEpisodesPosition.y;
                HandleEpisodesBegin(position);
                break;
        }
    }

    public void TouchMoved(int fingerID, Vector3 position)
    {
        switch (m_MenuState)
        {
            case MenuState.MS_LEVEL_SELECT:
                HandleLevelsUpdate(position);
                break;

            case MenuState.MS_EPISODE_SELECT:
                HandleEpisodesUpdate(position);
                break;
        }
    }

    void PopupEpisode(Transform which)
    {
        if (which == null)
        {
            for (int i = 0; i < transform.Find("GUI_EpisodesSelect").childCount; ++i)
            {
                transform.Find("GUI_EpisodesSelect").GetChild(i).localScale = Vector3.one * 13f;
            }
        }
        else
        {
            if (transform.Find("GUI_EpisodesSelect").GetChild(InfoManager.GetInstance().m_CurrentEpisode + 1) == which.parent)
            {
                m_SelectMode = true;
                transform.Find("GUI_EpisodesSelect").GetChild(InfoManager.GetInstance().m_CurrentEpisode + 1).localScale = Vector3.one * 12.5f;
            }
        }
    }

    void PopupCastle(int id, Transform which, bool force = false)
    {
        //id em que pagina estamos * numero de casas + casas nessa pagina + 1;

        int l_LevId = (id + InfoManager.GetInstance().m_CurrentEpisode * 15) + 1;

        if (m_SelectedLevel == l_LevId && id != -1)
        {
            return;
        }

        if (id == -1 || m_SelectedTransform != null || which == null || l_LevId == -1 || InfoManager.GetInstance().IsUnlocked(l_LevId - 1) == false)
        {
            m_SelectedLevel = 0;
            return;
        }

        m_SelectedLevel = l_LevId;

        Transform l_Root = transform.FindChild("GUI_LevelSelect").Find("EP1").transform;

        if (l_Root.GetChild(0).GetChild(id) == which)
        {
            m_SelectedTransform = which;
        }
    }

    void HandleEpisodesBegin(Vector3 position)
    {
        RaycastHit l_Hit;
        Physics.Raycast(InfoManager.GetInstance().GetOrthoCam().ScreenToWorldPoint(position) - InfoManager.GetInstance().GetOrthoCam().transform.forward * 50f, InfoManager.GetInstance().GetOrthoCam().transform.forward, out l_Hit, 100f, 1 << LayerMask.NameToLayer("GUI"));

        if (l_Hit.collider)
        {
            if (l_Hit.collider.gameObject.name == "gui_button_reset")
            {
                ResetProfile();
            }
            else if (l_Hit.collider.gameObject.name == "gui_button_moredisney")

            {
                InfoManager.GetInstance().ButtonPressed(InfoManager.ButtonType.MenuMoreCytera);
                PopupManager.playConfirmSound();
                 Debug.Log(" MORE GAMES! ");
            }
            else
            {
                PopupEpisode(l_Hit.collider.gameObject.transform);
            }
        }


        m_EpisodesMagnetBegin = m_ActualEpisodesPosition;
        m_EpisodesMagnetBeginOffset = m_RealEpisodesPosition - m_ActualEpisodesPosition;
        m_CameraMagnetBegin = position;
    }

   public void UnlockAll()
   {
       m_LastShowedLevelpack = -1;
   }

    public void ResetProfile()
    {
        m_LastShowedLevelpack = -1;
        InfoManager.GetInstance().Reset();
        SetAllStars();
        for (int i = 0; i < m_EpisodeStarsCount.Length; ++i)
        {
            m_EpisodeStarsCount[i] = 0;
        }
        InfoManager.GetInstance().UnlockEpisode(1);
        InfoManager.GetInstance().UnlockEpisode(2);
        InfoManager.GetInstance().UnlockEpisode(3);
    }

    void HandleEpisodesUpdate(Vector3 position)
    {
        ShiftEpisodesUpdate(position);

        if (Mathf.Abs((m_CameraMagnetBegin - position).x) > 50f)
        {
            PopupEpisode(null);
            m_SelectMode = false;
        }
    }

    void ShiftEpisodesUpdate(Vector3 position)
    {
        m_EpisodesMagnetUpdate = (position - m_CameraMagnetBegin).x;        
        if(m_GUICamera == null)
        {
            Debug.Log("CRASH: PROBLEM WITH CAMERA");
            return;
        }

        Vector3 l_DestCamPos = m_GUICamera.ScreenToWorldPoint(Vector3.left * m_EpisodesMagnetUpdate + m_GUICamera.WorldToScreenPoint(m_EpisodesMagnetBegin + m_EpisodesMagnetBeginOffset));

        m_EpisodesMagnetAttenuationSpeed = Mathf.Min(0.3f, Mathf.Max((m_RealEpisodesPosition - l_DestCamPos).magnitude, 0.2f));

        m_ActualEpisodesPosition = l_DestCamPos;
        Transform l_EpisodesRoot = transform.Find("GUI_EpisodesSelect");
        Transform l_Max = l_EpisodesRoot.GetChild(l_EpisodesRoot.childCount - 1);
        Transform l_Min = l_EpisodesRoot.GetChild(0);

        float l_LeftLimit = l_Min.position.x;
        float l_RightLimit = l_Max.position.x;

        if (m_ActualEpisodesPosition.x >= l_RightLimit)
        {
            float l_SeverityFactor = Mathf.Max(0.5f, 1f - (m_ActualEpisodesPosition.x - l_RightLimit) * 0.2f);
            m_ActualEpisodesPosition.x = m_RealEpisodesPosition.x = ((m_ActualEpisodesPosition.x - l_RightLimit) * l_SeverityFactor) + l_RightLimit;
        }
        else if (m_ActualEpisodesPosition.x <= l_LeftLimit)
        {
            float l_SeverityFactor = Mathf.Max(0.5f, 1f - (l_LeftLimit - m_ActualEpisodesPosition.x) * 0.2f);
            m_ActualEpisodesPosition.x = m_RealEpisodesPosition.x = -((l_LeftLimit - m_ActualEpisodesPosition.x) * l_SeverityFactor) + l_LeftLimit;
        }
        else
        {
            m_RealEpisodesPosition = m_ActualEpisodesPosition;
        }
    }

    void ShiftEpisodesEnd()
    {
        if (m_EpisodesMagnetUpdate > InfoManager.GetInstance().GetScreenWidth() * 0.17f && m_CurrentEpisode > 0 && m_SelectMode == false)
        {
            --m_CurrentEpisode;

            InfoManager.GetInstance().SetCurrentEpisode(InfoManager.GetInstance().m_CurrentEpisode - 1);

            m_SliderNavigator.transform.parent = m_Slider.transform.GetChild(InfoManager.GetInstance().m_CurrentEpisode + 1);
            m_SliderNavigator.transform.localPosition = Vector3.forward * 0.001f;
            m_ActualEpisodesPosition = transform.Find("GUI_EpisodesSelect").GetChild(m_CurrentEpisode).position;
            m_EpisodesMagnetBegin = m_ActualEpisodesPosition;
        }
        else if (-m_EpisodesMagnetUpdate > InfoManager.GetInstance().GetScreenWidth() * 0.17f && m_CurrentEpisode < transform.Find("GUI_EpisodesSelect").childCount - 1 && m_SelectMode == false)
        {
            ++m_CurrentEpisode;

            InfoManager.GetInstance().SetCurrentEpisode(InfoManager.GetInstance().m_CurrentEpisode + 1);

            m_SliderNavigator.transform.parent = m_Slider.transform.GetChild(InfoManager.GetInstance().m_CurrentEpisode + 1);
            m_SliderNavigator.transform.localPosition = Vector3.forward * 0.001f;

            m_ActualEpisodesPosition = transform.Find("GUI_EpisodesSelect").GetChild(m_CurrentEpisode).position;
            m_EpisodesMagnetBegin = m_ActualEpisodesPosition;
        }
        else
        {
            m_ActualEpisodesPosition = transform.Find("GUI_EpisodesSelect").GetChild(m_CurrentEpisode).position;
        }
    }

    void LoadEpisodeList()
    {
        if (m_MenuState == MenuState.MS_EPISODE_SELECT)
        {
            return;
        }
        InfoManager.GetInstance().ButtonPressed(InfoManager.ButtonType.EpisodeReturn);
        m_MenuState = MenuState.MS_EPISODE_SELECT;
    }

    bool LoadSelectedEpisode(bool withCheck)
    {

        PopupEpisode(null);
        if (withCheck && InfoManager.GetInstance().IsEpisodeUnlocked(InfoManager.GetInstance().m_CurrentEpisode) == false)
        {
            if (InfoManager.GetInstance().m_CurrentEpisode == 0)
            {
                PopupManager.GetInstance().CreateOkPopup(StringConst.STR_KEY.NOT_AVAILABLE_IN_THIS_VERSION, "\n GO TO EP3", 0.0f);
            }
            else if (InfoManager.GetInstance().m_CurrentEpisode == 1)
            {
                PopupManager.GetInstance().CreateWindow(PopupManager.PopupWindow.UNLOCK_EP_2, PopupManager.PopupWindow.NO_WINDOW, null);
            }
            else if (InfoManager.GetInstance().m_CurrentEpisode == 2)
            {
                PopupManager.GetInstance().CreateWindow(PopupManager.PopupWindow.UNLOCK_EP_3, PopupManager.PopupWindow.NO_WINDOW, null);
            }
            else if (InfoManager.GetInstance().m_CurrentEpisode == 3)
            {
                PopupManager.GetInstance().CreateWindow(PopupManager.PopupWindow.UNLOCK_EP_4, PopupManager.PopupWindow.NO_WINDOW, null);
            } else if (InfoManager.GetInstance().m_CurrentEpisode == COMING_SOON_EPISODE_ID - 1)
            {
                PopupManager.GetInstance().CreateWindow(PopupManager.PopupWindow.UNLOCK_EP_COMING_SOON, PopupManager.PopupWindow.NO_WINDOW, null);
                PopupManager.playConfirmSound();
            }
            return false;
        }


        m_EpisodesMagnetAttenuationSpeed = 0.15f;
        m_RealEpisodesPosition.x = m_ActualEpisodesPosition.x;
        m_MenuState = MenuState.MS_LEVEL_SELECT;
        InfoManager.GetInstance().ButtonPressed(InfoManager.ButtonType.MenuEpisode);

        m_ActualEpisodesPosition = m_GUICamera.ScreenToWorldPoint(m_GUICamera.WorldToScreenPoint(m_ActualEpisodesPosition) + Vector3.down * InfoManager.GetInstance().GetScreenHeight());

        UpdateLevelSelection(InfoManager.GetInstance().m_CurrentEpisode);
        return true;
    }

	public void LoadSelectedLevel()
	{
        InfoManager.GetInstance().ButtonPressed(InfoManager.ButtonType.EpisodeLevel);
		if (m_SelectedLevel !=0 && InfoManager.GetInstance().IsPossibleToLoad(m_SelectedLevel))
        {
            LoadingScreenManager.GetInstance().Init(m_GUICamera);
            LoadingScreenManager.GetInstance().LoadLevel(m_SelectedLevel);
        }
		else
        {
			m_SelectedLevel = 0;
		}
	}

    void HandleLevelsUpdate(Vector3 position)
    {
        RaycastHit l_Hit;

        if (Physics.Raycast(m_GUICamera.ScreenToWorldPoint(position) - m_GUICamera.transform.forward * 50f, m_GUICamera.transform.forward, out l_Hit, 100f, 1 << LayerMask.NameToLayer("GUI")))
        {
            switch (l_Hit.collider.gameObject.name)
            {
                case "gui_stage_locked":
                    {
                        if (l_Hit.collider.gameObject.transform.parent.name != m_lastLevelLockSoundName || m_LastLevelLockSoundTime + 1.7f < Time.time)
                        {
                            SfxManager.GetInstance().Play(SfxManager.Sounds.TS_LevelUnlocked_1a, 1f, 0.8f);
                            m_lastLevelLockSoundName = l_Hit.collider.gameObject.transform.parent.name;
                            m_LastLevelLockSoundTime = Time.time;
                        }

                    }
                    break;
                case "gui_menucastle_1":
                    PopupCastle(0 + 0, l_Hit.collider.gameObject.transform, false);
                    break;
                case "gui_menucastle_2":
                    PopupCastle(1 + 0, l_Hit.collider.gameObject.transform, false);
                    break;
                case "gui_menucastle_3":
                    PopupCastle(2 + 0, l_Hit.collider.gameObject.transform, false);
                    break;
                case "gui_menucastle_4":
                    PopupCastle(3 + 0, l_Hit.collider.gameObject.transform, false);
                    break;
                case "gui_menucastle_5":
                    PopupCastle(4 + 0, l_Hit.collider.gameObject.transform, false);
                    break;
                case "gui_menucastle_6":
                    PopupCastle(5 + 0, l_Hit.collider.gameObject.transform, false);
                    break;
                case "gui_menucastle_7":
                    PopupCastle(6 + 0, l_Hit.collider.gameObject.transform, false);
                    break;
                case "gui_menucastle_8":
                    PopupCastle(7 + 0, l_Hit.collider.gameObject.transform, false);
                    break;
                case "gui_menucastle_9":
                    PopupCastle(8 + 0, l_Hit.collider.gameObject.transform, false);
                    break;
                case "gui_menucastle_10":
                    PopupCastle(9 + 0, l_Hit.collider.gameObject.transform, false);
                    break;
                case "gui_menucastle_11":
                    PopupCastle(10 + 0, l_Hit.collider.gameObject.transform, false);
                    break;
                case "gui_menucastle_12":
                    PopupCastle(11 + 0, l_Hit.collider.gameObject.transform, false);
                    break;
                case "gui_menucastle_13":
                    PopupCastle(12 + 0, l_Hit.collider.gameObject.transform, false);
                    break;
                case "gui_menucastle_14":
                    PopupCastle(13 + 0, l_Hit.collider.gameObject.transform, false);
                    break;
                case "gui_menucastle_15":
                    PopupCastle(14 + 0, l_Hit.collider.gameObject.transform, false);
                    break;
                case "gui_bonuscastle_1":
                    PopupCastle(0 + 15, l_Hit.collider.gameObject.transform, false);
                    break;
                case "gui_bonuscastle_2":
                    PopupCastle(1 + 15, l_Hit.collider.gameObject.transform, false);
                    break;
                case "gui_bonuscastle_3":
                    PopupCastle(2 + 15, l_Hit.collider.gameObject.transform, false);
                    break;
                default:
                    PopupCastle(-1, l_Hit.collider.gameObject.transform, false);
                    break;
            }
        }
        else
        {
            PopupCastle(-1, null, false);
        }
    }

    public void TouchEnded(int fingerID, Vector3 position)
    {
        if (m_TouchActive == false)
        {
            return;
        }

        switch (m_MenuState)
        {
            case MenuState.MS_LEVEL_SELECT:
                HandleLevelsEnd(position);
                break;
            case MenuState.MS_EPISODE_SELECT:
                HandleEpisodesEnd(position);
                break;
        }

        Vector3 l_Diff = (m_TargetCameraPos - m_ActualCameraPos) * 10.0f;
        m_TargetCameraPos += l_Diff;
        m_TouchActive = false;
    }

    void HandleEpisodesEnd(Vector3 position)
    {
        ShiftEpisodesEnd();

        if (m_SelectMode)
        {
            if (LoadSelectedEpisode(true))
                SfxManager.GetInstance().Play(SfxManager.Sounds.TS_CheckLevel_1a, 1f, 0.8f);
        }

        m_SelectMode = false;
    }

    void HandleLevelsEnd(Vector3 position)
    {
        m_SelectedTransform = null;
        m_lastLevelLockSoundName = string.Empty;

        RaycastHit l_Hit;

        if (Physics.Raycast(m_GUICamera.ScreenToWorldPoint(position) - m_GUICamera.transform.forward * 50f, m_GUICamera.transform.forward, out l_Hit, 100f, 1 << LayerMask.NameToLayer("GUI")))
        {
            if (l_Hit.collider.gameObject.name == "_gui_episodes_back")
            {
                BackToEpisodeSelectButton();

            }
            else if (l_Hit.collider.gameObject.name == "dismiss")
            {
                Destroy(l_Hit.collider.gameObject.transform.parent.gameObject);
            }
            else
            {
                LoadSelectedLevel();
            }
        }
    }

    public void BackToEpisodeSelectButton()
    {
        PopupManager.playCancelSound();
        LoadEpisodeList();
        m_ActualEpisodesPosition = transform.Find("GUI_EpisodesSelect").GetChild(m_CurrentEpisode).position;
    }
    void UpdateLevelSelection(int episodeId)
    {
        Transform l_Castles = transform.FindChild("GUI_LevelSelect").transform.FindChild("EP1").transform.Find("levels").transform;

        int l_CurStars = 0;
        int l_TotalStars = 0;

        Vector3 l_EpPos = transform.FindChild("GUI_LevelSelect").transform.FindChild("EP1").transform.localPosition;
        l_EpPos.x = 0;
        transform.FindChild("GUI_LevelSelect").transform.FindChild("EP1").transform.localPosition = l_EpPos;

        bool l_ShowNewHeadline = false;

        if (episodeId != m_LastShowedLevelpack)
        {
            m_LastShowedLevelpack = episodeId;
            l_ShowNewHeadline = true;
        }

        if (l_Castles != null)
        {
            for (int i = 0; i < l_Castles.childCount; ++i)
            {
                l_CurStars += SetMenuCastle(l_Castles.GetChild(i).gameObject, episodeId * 15 + i, l_ShowNewHeadline);
                l_TotalStars += 3;
            }
        }
        else
        {
            Debug.Log(" lvls = null at:" + Time.time);
        }

        GameObject l_Bar = transform.FindChild("GUI_LevelSelect").transform.FindChild("_gui_bar_stars").gameObject;
        SetEpisodeStarsCount(l_Bar, episodeId + 1, l_CurStars, l_TotalStars, new Vector3(-0.03f, 0.01f, 0.005f));
    }
    int SetMenuCastle(GameObject castle, int index, bool newHeadlines)
    {
        bool l_Unlocked = InfoManager.GetInstance().IsUnlocked(index);
        int l_NumberOfStars = 0;
        SetVisibility(castle.transform, l_Unlocked);
        castle.SetActive(true);
        if (l_Unlocked)
        {
            castle.transform.FindChild("gui_stage_locked").gameObject.active = false;

            int l_Stars = InfoManager.GetInstance().GetTopStarScore(index);

            castle.transform.FindChild("gui_stagestarA").gameObject.active = false;
            castle.transform.FindChild("gui_stagestarB").gameObject.active = false;
            castle.transform.FindChild("gui_stagestarC").gameObject.active = false;
            castle.transform.FindChild("gui_eagle_reward").gameObject.active = false;
            

            l_NumberOfStars = l_Stars;

            
            if (l_Stars == 4)
            {
                l_NumberOfStars = 3;
                castle.transform.FindChild("gui_eagle_reward").gameObject.active = true;
                castle.transform.FindChild("gui_eagle_reward").transform.localPosition = new Vector3(0f, 0.06616032f, 0.02002358f);
                castle.transform.FindChild("gui_eagle_reward").transform.localScale = Vector3.one;
            }

            if (l_Stars > 2)
            {
                castle.transform.FindChild("gui_stagestarC").gameObject.active = true;
                castle.transform.FindChild("gui_stagestarC").transform.localScale = Vector3.one * 0.9f;
                castle.transform.FindChild("gui_stagestarC").transform.localPosition = new Vector3(-0.03852f, -0.04212f, 0.01504f);
            }
            if (l_Stars > 1)
            {
                castle.transform.FindChild("gui_stagestarB").gameObject.active = true;
                castle.transform.FindChild("gui_stagestarB").transform.localScale = Vector3.one * 0.9f;
                castle.transform.FindChild("gui_stagestarB").transform.localPosition = new Vector3(0.001177f, -0.03951f, 0.01498f);
            }
            if (l_Stars > 0)
            {
                castle.transform.FindChild("gui_stagestarA").gameObject.active = true;
                castle.transform.FindChild("gui_stagestarA").transform.localScale = Vector3.one * 0.9f;
                castle.transform.FindChild("gui_stagestarA").transform.localPosition = new Vector3(0.0407f, -0.041198f, 0.014958f);
            }

            if (index / 15f == (index / 15))
            {
                castle.transform.FindChild("gui_stage_movie").gameObject.active = false;
            }

            if (newHeadlines)
            {
                if (castle.transform.FindChild("no") != null)
                {
                    Destroy(castle.transform.FindChild("no").gameObject);
                }
                GameObject l_Text = TextManager.GetInstance().GetWord("" + (index + 1), TextManager.TextSkin.F_Blue);

                l_Text.name = "no";
                l_Text.transform.parent = castle.transform;                
                l_Text.transform.localPosition = new Vector3(-0.008f, 0.02435f, 0.005f);
                l_Text.transform.localScale = Vector3.one * 0.28f;             
            }
        }
        else
        {
            castle.transform.FindChild("gui_stage_locked").gameObject.active = true;
        }
        return l_NumberOfStars;
    }
    void SetLayer(Transform trans, string layer)
    {
        for (int i = 0; i < trans.childCount; ++i)
        {
            SetLayer(trans.GetChild(i).transform, layer);
        }

        trans.gameObject.layer = LayerMask.NameToLayer(layer);
    }


    public  void SetAllStars()
    {
        int l_AllStars = 0;
        int l_TotalStars = 0;
        l_AllStars += CountEpisodeStars(0, 0, 14);
        l_AllStars += CountEpisodeStars(1, 15, 29);
        l_AllStars += CountEpisodeStars(2, 30, 44);
        l_AllStars += CountEpisodeStars(3, 45, 59);

        l_TotalStars = 180;
        ShowStarsCountInBars(0, l_AllStars, l_TotalStars);

        InfoManager.GetInstance().CheckIfUnlockEpisode(l_AllStars, 1.5f);
    }

    int CountEpisodeStars(int episode, int firstLevel, int lastLevel)
    {
        int l_Count = 0;
        int l_Max = 0;

        // make sure we have unlocked this episode before we count and show episode stars
        if (InfoManager.GetInstance().IsEpisodeUnlocked(episode))
        {
            int l_Top;
            // count up all the stars from 1st and last index 
            for (int i = firstLevel; i < lastLevel + 1; ++i)
            {
                l_Top = InfoManager.GetInstance().GetTopStarScore(i);
                l_Count += (l_Top <= 3 ? l_Top : 3);
                l_Max += 3;
            }
            
            // update this episodes' stars in episode select menu
            ShowStarsCountInBars(episode + 1, l_Count, l_Max);
            return l_Count;
        }
        else
        {
            if (episode == 1)
            {
                ShowStarsCountInBars(-((episode + 1)), STARS_TO_UNLOCK_EPISODE_2, -1);
                return 0;
            }
            else if (episode == 2)
            {
                ShowStarsCountInBars(-((episode + 1)), STARS_TO_UNLOCK_EPISODE_3, -1);
                return 0;
            }
            else if (episode == 3)
            {
                ShowStarsCountInBars(-((episode + 1)), STARS_TO_UNLOCK_EPISODE_4, -1);
                return 0;
            }
            else if (episode == 4)
            {
                ShowStarsCountInBars(-((episode + 1)), STARS_TO_UNLOCK_EPISODE_5, -1);
                return 0;
            }
        }
        return 0;
    }

    void ShowStarsCountInBars(int episodePicture, int stars, int max)
    {
        GameObject l_Bar;
        if (episodePicture == 0)
        {
            l_Bar = transform.FindChild("gui_bar_stars").gameObject;
            SetEpisodeStarsCount(l_Bar, episodePicture, stars, max, -0.027f * Vector3.right - 0.005f * Vector3.up + 0.005f * Vector3.forward, true);
        }
        else if (episodePicture > 0)
        {

            l_Bar = (transform.FindChild("GUI_EpisodesSelect").transform.FindChild("gui_menucastle_" + episodePicture).transform.FindChild("StarBar").gameObject);
            SetEpisodeStarsCount(l_Bar, episodePicture, stars, max, new Vector3(-0.145f, 0.185f, 0.005f));
        }
        else if (episodePicture < 0)
        {
            l_Bar = (transform.FindChild("GUI_EpisodesSelect").transform.FindChild("gui_menucastle_" + (-episodePicture)).transform.FindChild("StarBar").gameObject);
            SetEpisodeStarsCount(l_Bar, -episodePicture, stars, max, new Vector3(-0.14f, 0.185f, 0.005f));
        }
    }

    void SetEpisodeStarsCount(GameObject starsBar, int episodePicture, int stars, int max, Vector3 offset, bool total = false)
    {

        if (starsBar.transform.FindChild("count") != null)
        {
            Destroy(starsBar.transform.FindChild("count").gameObject);
        }
        string l_Wrd;
        if (max < 0)
        {
            l_Wrd = "" + stars;
        }
        else
        {
            l_Wrd = "" + stars + "/" + max;

        }
        GameObject l_Text = TextManager.GetInstance().GetWord(l_Wrd, TextManager.TextSkin.F_White, TextManager.Align.ACenter);

        l_Text.name = "count";
        SetLayer(l_Text.transform,"GUI");
        l_Text.transform.parent = starsBar.transform;
        
        l_Text.transform.localPosition = offset;
        l_Text.transform.localScale = Vector3.one * 0.18f;

        if (total)
        {
            if (starsBar.transform.FindChild("total"))
            {
                Destroy(starsBar.transform.FindChild("total").gameObject);
            }
            GameObject l_Text2 = TextManager.GetInstance().GetWord(TextsFile.GetText(StringConst.STR_KEY.LABEL_TOTAL), TextManager.TextSkin.F_Normal, TextManager.Align.ACenter);

            l_Text2.name = "total";
            l_Text2.transform.parent = starsBar.transform;
            
            l_Text2.transform.localPosition = offset + new Vector3(0f, 0.025f, 0f);
            l_Text2.transform.localScale = Vector3.one * 0.11f;

            
            l_Text.transform.localScale = Vector3.one * 0.16f;
        }

        m_EpisodeStarsCount[episodePicture * 2] = stars;
        m_EpisodeStarsCount[episodePicture * 2 + 1] = max;

    }
    void ShowVersion()
    {
    }

    void UpdateVersionPos()
    {
        if (m_AppVersion != null)
        {
            Vector3 l_GuiPoint = InfoManager.GetInstance().GetOrthoCam().ScreenToWorldPoint(new Vector3(InfoManager.GetInstance().GetScreenWidth() * 0.5f, InfoManager.GetInstance().GetScreenHeight() * 0.05f, 0f));
            m_AppVersion.transform.localPosition = l_GuiPoint;
        }
    }

    public void pUpdate()
    {
		Debug.Log ("Zalvono MenuState ; "+ m_MenuState);
    }
}
