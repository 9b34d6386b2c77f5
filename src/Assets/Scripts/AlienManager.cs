/*
 * Tracks the tagged aliens in a level, counts the survivors and ends the level, and picks the
 * voice lines played during play. Init must run first: it attaches an Alien component to every
 * object tagged AlienTag, sets costumes, sets up a hidden collider box and enters the play state.
 * RemoveOne lowers the live count and raises the chance of a Buzz voice line, which
 * DoRandomVoiceSfx then uses. Update ends the level once no aliens are left, and LevelFail ends it
 * early. DoAlienComment and DoRandomVoiceSfx share the static lastSoundTime, so comments keep at
 * least a one-second gap unless overspeak is set.
 */
using System;
using UnityEngine;

public class AlienManager : MonoBehaviour
{
  private static AlienManager m_Singleton = null;
  private static GameObject m_GameObject = null;
  private int m_SumOfAllAliens = 0;
  public int m_SumOfLiveAliens { get; private set; }
  private GameObject m_KinematicBarrier;
  /// <summary>
  /// Starting at -10 makes IsStaticScene return true from the first frame, because Time.time minus
  /// -10 is already more than 3.
  /// </summary>
  private float m_LastAlienActivityTimeStamp = -10.0f;
  /// <summary>
  /// -1 means the barrier is not active, and Update only checks the timer when the value is set.
  /// </summary>
  private float m_KinematicBarrierTimeStamp = -1.0f;
  /// <summary>
  /// Starting at -99 puts the game well past the 8.3 second Buzz window, so the first
  /// DoRandomVoiceSfx call may pick a Buzz line.
  /// </summary>
  private float m_LastBuzzVoiceTime = -99;

  enum am_states
  {
    STATE_UNDEF,
    STATE_PLAY,
    STATE_END
  };
  private am_states m_State = am_states.STATE_UNDEF;

  private void Start()
  {
    // Only the first instance to start is kept, so a manager placed in the scene wins unless
    // GetInstance has already made one.
    if (m_Singleton == null)
    {
      m_Singleton = this;
    }
  }

  public void AttackFocusedAliens()
  {
    foreach (var alien in GameObject.FindGameObjectsWithTag("AlienTag"))
    {
      if (alien.GetComponent<Alien>().m_IsFocused)
      {
        alien.GetComponent<Alien>().AttackFocusedAlien();
      }
    }
  }

  public void SetAliensVulneable()
  {
    foreach (var alien in GameObject.FindGameObjectsWithTag("AlienTag"))
    {
      alien.GetComponent<Alien>().SetVulneable();
    }
  }

  public static AlienManager GetInstance()
  {
    if (m_Singleton == null)
    {
      // A manager made here sits on its own new GameObject, and m_GameObject is set only on this
      // path.
      m_GameObject = new GameObject("#AlienManager");
      m_Singleton = m_GameObject.AddComponent<AlienManager>();
    }
    return m_Singleton;
  }

  public void Init()
  {
    m_SumOfLiveAliens = 0;
    // Each alien takes the next costume after the one before it, starting from a random index from
    // 0 to 2.
    int costumeIdx = UnityEngine.Random.Range(0, 3);

    foreach (var alien in GameObject.FindGameObjectsWithTag("AlienTag"))
    {
      alien.AddComponent<Alien>();
      // Ids run from 0 in the order FindGameObjectsWithTag returns, the same order that GetAlien
      // counts through.
      alien.GetComponent<Alien>().Init(m_SumOfLiveAliens++);

      switch (InfoManager.GetInstance().m_CurrentEpisode)
      {
        case (int)InfoManager.LevelEpisode.EPISODE_WESTERN:
          alien.GetComponent<Alien>().SetCostume(Alien.CostumeType.Western, (Alien.CostumeVariation)costumeIdx++);
          break;
        case (int)InfoManager.LevelEpisode.EPISODE_FAIRYTALE:
          alien.GetComponent<Alien>().SetCostume(Alien.CostumeType.Fairytale, (Alien.CostumeVariation)costumeIdx++);
          break;
        case (int)InfoManager.LevelEpisode.EPISODE_PREHISTORIC:
          alien.GetComponent<Alien>().SetCostume(Alien.CostumeType.Prehistoric, (Alien.CostumeVariation)costumeIdx++);
          break;
        case (int)InfoManager.LevelEpisode.EPISODE_ZURG:
        default:
          alien.GetComponent<Alien>().SetCostume(Alien.CostumeType.Zurg, (Alien.CostumeVariation)costumeIdx++);
          break;
      }

      // Once the index reaches Count, a new random start is drawn. For example, if Count were 4
      // and the first draw were 2, the aliens would get 2, 3 and then a new random value.
      if (costumeIdx >= (int)Alien.CostumeVariation.Count)
      {
        costumeIdx = UnityEngine.Random.Range(0, (int)Alien.CostumeVariation.Count);
      }
    }
    m_KinematicBarrier = new GameObject();
    m_KinematicBarrier.AddComponent<BoxCollider>();
    m_KinematicBarrier.AddComponent<Rigidbody>();
    m_KinematicBarrier.rigidbody.useGravity = false;
    m_KinematicBarrier.rigidbody.isKinematic = true;
    m_KinematicBarrier.transform.localScale = new Vector3(0.3f, 0.3f, 0.3f);
    m_KinematicBarrier.layer = LayerMask.NameToLayer("KinematicBarrier");
    // The barrier stays hidden until CreateKinematicBarrier places it.
    m_KinematicBarrier.active = false;
    m_KinematicBarrier.name = "_kinematicBarier";

    // Both counts are equal after Init, and from then on only RemoveOne lowers the live count.
    m_SumOfAllAliens = m_SumOfLiveAliens;

    // A level with no aliens freezes the sling, camera, GUI and Buzz managers and hides the alien
    // GUI. Update cannot finish such a level, because it requires m_SumOfAllAliens to be nonzero.
    if (m_SumOfLiveAliens == 0)
    {
      SlingManager.GetInstance().Freeze();
      CameraManager.GetInstance().Freeze(true);
      ActionGUIManager.GetInstance().Freeze(true);
      BuzzManager.GetInstance().Freeze();

      ActionGUIManager.GetInstance().camera.enabled = false;
      ActionGUIManager.GetInstance().camera.enabled = true;

      GUI_AlienManager.GetInstance().SetVisibility(false);
    }

    m_State = am_states.STATE_PLAY;
  }

  public void CreateKinematicBarrier(Transform trans)
  {
    m_KinematicBarrier.active = true;
    // The barrier sits 0.15 units above the given transform and takes its rotation, then Update
    // hides it again after 0.5 seconds.
    m_KinematicBarrier.transform.position = trans.position + Vector3.up * 0.15f;
    m_KinematicBarrier.transform.rotation = trans.rotation;
    m_KinematicBarrierTimeStamp = Time.time;
  }

  public int GetSumOfAliens()
  {
    return m_SumOfAllAliens;
  }

  private void Update()
  {
    if (m_State == am_states.STATE_PLAY)
    {
      // Time.time is subtracted from the stamp, so the barrier shows for at least 0.5 seconds and
      // then stays until the first frame after that.
      if (m_KinematicBarrierTimeStamp != -1.0f && Time.time - m_KinematicBarrierTimeStamp > 0.5f)
      {
        m_KinematicBarrier.active = false;
        m_KinematicBarrierTimeStamp = -1.0f;
      }
      if (m_SumOfLiveAliens <= 0 && m_SumOfAllAliens != 0)
      {
        m_State = am_states.STATE_END;
        // Moving to STATE_END first makes this run only once, and it also stops LevelFail from
        // calling FinishLevel again.
        ScoreManager.GetInstance().FinishLevel(false);
      }
    }
  }

  public void LevelFail()
  {
    if (m_State != am_states.STATE_END)
    {
      m_State = am_states.STATE_END;
      ScoreManager.GetInstance().FinishLevel(m_SumOfLiveAliens > 0);
    }
  }

  public bool IsStaticScene()
  {
    return (Time.time - m_LastAlienActivityTimeStamp) > 3.0f;
  }

  public void RemoveOne()
  {
    // The live count is not clamped, so extra calls can push it below zero, and Update checks for
    // <= 0 for that reason.
    --m_SumOfLiveAliens;
    m_LastAlienActivityTimeStamp = Time.time;
    // Each alien removed adds 0.2 to the chance of the first Buzz branch in DoRandomVoiceSfx, and
    // the count goes back to 0 only when a Buzz line is picked.
    m_BuzzVoiceChance++;
  }

  public int GetLeftLive()
  {
    return m_SumOfLiveAliens;
  }

  public bool isAllAlienIdle()
  {
    // No live aliens counts as not idle, even though the loop below would return true over an
    // empty set.
    if (m_SumOfLiveAliens <= 0)
    {
      return false;
    }

    Alien.LifeState state;
    bool silent = true;

    foreach (var alien in GameObject.FindGameObjectsWithTag("AlienTag"))
    {
      state = alien.GetComponent<Alien>().GetState();
      silent &= state == Alien.LifeState.STATE_IDLE || state == Alien.LifeState.STATE_BORING;
    }

    return silent;
  }

  public GameObject GetAlien(int id)
  {
    var i = 0;
    foreach (var alien in GameObject.FindGameObjectsWithTag("AlienTag"))
    {
      if (i++ == id)
      {
        // This returns the alien's first child, not the tagged object. It returns null when id is
        // greater than or equal to the number of tagged objects.
        return alien.gameObject.transform.GetChild(0).gameObject;
      }
    }
    return null;
  }

  public void DestroyAllAliens()
  {
    foreach (var alien in GameObject.FindGameObjectsWithTag("AlienTag"))
    {
      Destroy(alien);
    }
  }
  private static float lastSoundTime = 0.0f;

  public static bool DoAlienComment(int _id, SfxManager.Sounds name, bool overspeak, float delay = 0.0f)
  {
    // With a delay, lastSoundTime is pushed to when the sound will start. For example, with a
    // delay of 2 the next comment without overspeak is allowed 3 seconds from now. Overspeak plays
    // the sound without moving that timestamp.
    if (overspeak || lastSoundTime + 1.0f < Time.time)
    {
      if (delay > 0.0f)
      {
        SfxManager.GetInstance().PlayDelayedSound(name, delay);
      }
      else
      {
        SfxManager.GetInstance().Play(name, 1.0f, 0.8f);
      }

      if (!overspeak)
      {
        lastSoundTime = Time.time + delay;
      }
      return true;
    }
    else
      return false;
  }

  public static SfxManager.Sounds GetRandomAlienComment()
  {
    // Random.value can return 1.0, which gives 9. Values with no case keep the 1a default.
    int rand = (int)(UnityEngine.Random.value * 9);
    SfxManager.Sounds snd = SfxManager.Sounds.TS_AlienComment_1a_en;

    switch (rand)
    {
      case 0: snd = SfxManager.Sounds.TS_AlienComment_1a_en; break;
      case 1: snd = SfxManager.Sounds.TS_AlienComment_2a_en; break;
      case 2: snd = SfxManager.Sounds.TS_AlienComment_3a_en; break;
      case 3: snd = SfxManager.Sounds.TS_AlienComment_4a_en; break;
      case 4: snd = SfxManager.Sounds.TS_AlienComment_5a_en; break;
      case 6: snd = SfxManager.Sounds.TS_AlienComment_7a_en; break;
      case 7: snd = SfxManager.Sounds.TS_AlienComment_8a_en; break;
      case 8: snd = SfxManager.Sounds.TS_AlienComment_9a_en; break;
    }
    // This rebases the value from the TS_Buzz_Start block onto the chosen language's voice block.
    // IT, JP, CN and any other language fall back to the EN offset.
    snd = snd - (int)SfxManager.Sounds.TS_Buzz_Start;

    switch (TextsFile.GetCurrentLang())
    {
      case TextsFile.lang.DE: snd = snd + (int)SfxManager.Sounds.Voice_DE_Offset; break;
      case TextsFile.lang.EN: snd = snd + (int)SfxManager.Sounds.Voice_EN_Offset; break;
      case TextsFile.lang.ES: snd = snd + (int)SfxManager.Sounds.Voice_ES_Offset; break;
      case TextsFile.lang.FR: snd = snd + (int)SfxManager.Sounds.Voice_FR_Offset; break;
      case TextsFile.lang.IT: snd = snd + (int)SfxManager.Sounds.Voice_EN_Offset; break;
      case TextsFile.lang.NL: snd = snd + (int)SfxManager.Sounds.Voice_NL_Offset; break;
      case TextsFile.lang.RU: snd = snd + (int)SfxManager.Sounds.Voice_RU_Offset; break;
      case TextsFile.lang.JP: snd = snd + (int)SfxManager.Sounds.Voice_EN_Offset; break;
      case TextsFile.lang.CN: snd = snd + (int)SfxManager.Sounds.Voice_EN_Offset; break;
      default: snd = snd + (int)SfxManager.Sounds.Voice_EN_Offset; break;
    }

    return snd;
  }

  public static SfxManager.Sounds GetRandomBuzzComment()
  {
    // A value of 6 from Random.value being 1.0 falls through to the Nice line below.
    int rand = (int)(UnityEngine.Random.value * 6);

    switch (rand)
    {
      case 0: return SfxManager.GetInstance().GetLocalizedBuzzVoice(SfxManager.Sounds.TS_Buzz_Nice_1a_en);
      case 1: return SfxManager.GetInstance().GetLocalizedBuzzVoice(SfxManager.Sounds.TS_Buzz_WellDone_1a_en);
      case 2: return SfxManager.GetInstance().GetLocalizedBuzzVoice(SfxManager.Sounds.TS_Buzz_HahaYeah_1a_en);
      case 3: return SfxManager.GetInstance().GetLocalizedBuzzVoice(SfxManager.Sounds.TS_Buzz_WooHoo_1a_en);
      case 4: return SfxManager.GetInstance().GetLocalizedBuzzVoice(SfxManager.Sounds.TS_Buzz_TakeThat_1a_en);
      case 5: return SfxManager.GetInstance().GetLocalizedBuzzVoice(SfxManager.Sounds.TS_Buzz_Excellant_1a_en);
    }
    return SfxManager.GetInstance().GetLocalizedBuzzVoice(SfxManager.Sounds.TS_Buzz_Nice_1a_en);
  }
  public bool m_CancelAnyNextRandomIngameVoices = false;
  private int m_BuzzVoiceChance = 0;

  public void DoRandomVoiceSfx(int id)
  {
    // Either flag silences everything here, including the alien comments in the fallback paths.
    if (m_CancelAnyNextRandomIngameVoices || !ScoreManager.GetInstance().m_DoIngameSfx)
      return;

    // For 8.3 seconds after a Buzz line, only an alien comment is tried, and it still honours the
    // one-second cooldown.
    if (m_LastBuzzVoiceTime + 8.3f > Time.time)
    {
      DoAlienComment(id, GetRandomAlienComment(), false);
      return;
    }

    float chance = UnityEngine.Random.value;
    // One roll is tested against two thresholds. For example, after 2 removals a roll up to 0.4
    // takes the first branch, a roll up to 0.6 takes the second, and anything higher gives an
    // alien comment.
    if (chance <= m_BuzzVoiceChance * 0.2f)
    {
      m_BuzzVoiceChance = 0;
      // If another sound started less than a second ago, the Buzz line is delayed by 1 second.
      // Both timestamps are pushed forward so that later comments wait for it.
      if (lastSoundTime + 1.0f > Time.time)
      {
        SfxManager.GetInstance().PlayDelayedSound(GetRandomBuzzComment(), 1.0f);
        lastSoundTime = Time.time + 2.1f;
        m_LastBuzzVoiceTime = Time.time + 1.1f;
      }
      else
      {
        SfxManager.GetInstance().Play(GetRandomBuzzComment(), 1.0f, 0.8f);
        lastSoundTime = Time.time;
        m_LastBuzzVoiceTime = Time.time;
      }
    }
    else
    {
      if (chance <= m_BuzzVoiceChance * 0.3f)
      {
        m_BuzzVoiceChance = 0;
        if (lastSoundTime + 1.0f > Time.time)
        {
          SfxManager.GetInstance().PlayDelayedSound(GetRandomBuzzComment(), 1.0f);
          lastSoundTime = Time.time + 2.1f;
          m_LastBuzzVoiceTime = Time.time + 1.1f;
        }
        else
        {
          SfxManager.GetInstance().Play(GetRandomBuzzComment(), 1.0f, 0.8f);
          m_LastBuzzVoiceTime = Time.time;
          // The second branch adds an alien reply 1.5 seconds after Buzz, and it blocks further
          // comments for 3.5 seconds so the reply is not talked over.
          SfxManager.GetInstance().PlayDelayedSound(GetRandomAlienComment(), 1.5f);
          lastSoundTime = Time.time + 3.5f;
        }
      }
      else
      {
        DoAlienComment(id, GetRandomAlienComment(), false);
      }
    }
  }
}
