/*
 * Plays the game's audio through two AudioSources on one persistent object and triggers device
 * vibration. Init must run first: it adds the sources, reads the on/off flags saved through
 * GamePlayerPrefsManager, loads every clip listed in GameStaticDataManager.audioDataDic into
 * clipDic keyed by each entry's Index, then starts GameBGM. PlaySound puts a clip on the looping
 * BgAS and replaces whatever it held, while PlayMusic fires a one-shot on EffAS so short clips can
 * overlap. Both take an int id that is looked up in clipDic, and an id with no entry plays
 * nothing.
 */
using System.Collections.Generic;
using UnityEngine;

public class SoundManage : Singleton<SoundManage>
{

    /// <summary>
    /// 设置键
    /// </summary>
    private static string MusicOpen = "MusicOpen";
    private const string MusicVolume = "MusicVolume";
    private const string AudioOpen = "AudioOpen";
    private const string AudioVolume = "AudioVolume";

    /// <summary>
    /// 按键音效
    /// </summary>
    public static int ButtonAudio = 1001;

    /// <summary>
    /// 游戏背景
    /// </summary>
    public static int GameBGM = 1002;

    /// <summary>
    /// 卡牌合并
    /// </summary>
    public static int CardMerge = 1003;

    /// <summary>
    /// 置换
    /// </summary>
    public static int Fill = 1004;

    /// <summary>
    /// 进去失败画面
    /// </summary>
    public static int Failure = 1005;

    /// <summary>
    /// 升级用的
    /// </summary>
    public static int LevelUp = 1006;

    /// <summary>
    /// 清除掉货品
    /// </summary>
    public static int Merge = 1007;

    /// <summary>
    /// 使用锤子的声音
    /// </summary>
    public static int Hammer = 1008;

    /// <summary>
    /// 使用彩虹的声音
    /// </summary>
    public static int Rainbow = 1009;

    /// <summary>
    ///   得到钻石
    /// </summary>
    public static int GetToken = 1010;

    /// <summary>
    /// 用于播放背景音乐
    /// </summary>
    [HideInInspector]
    public AudioSource BgAS;

    /// <summary>
    /// 用于播放效果音乐
    /// </summary>
    [HideInInspector]
    public AudioSource EffAS;

    /// <summary>
    /// 背景音乐的索引
    /// </summary>
    private int bgMusicIndex;

    /// <summary>
    /// 战斗背景音乐的索引
    /// </summary>
    private int bgFightMusicIndex;

    /// <summary>
    /// 游戏音效的存储容器
    /// </summary>
    private Dictionary<int,AudioClip> clipDic = new Dictionary<int,AudioClip>();

    /// <summary>
    /// 是否开启震动
    /// </summary>
    private bool isOpenShock = false;

    /// <summary>
    /// 震动时间
    /// </summary>
    private float shockTime = 0f;

    /// <summary>
    /// 震动当前时间
    /// </summary>
    private float curShockTime = 0f;

    public void Init()
    {
        // Keeps this object, and with it both AudioSources and the loaded clips, alive across
        // scene loads.
        DontDestroyOnLoad(gameObject);
        BgAS = gameObject.AddComponent<AudioSource>();
        BgAS.loop = true;
        // A spatialBlend of 0 makes both sources play as 2D, so their volume does not depend on
        // where this object sits relative to the listener.
        BgAS.spatialBlend = 0f;
        EffAS = gameObject.AddComponent<AudioSource>();
        EffAS.spatialBlend = 0f;
        // InitSet must follow the AddComponent calls because it writes mute on both sources, and
        // LoadClip must come before PlaySound(GameBGM) or the lookup finds an empty clipDic and
        // nothing plays.
        InitSet();
        LoadClip();

        PlaySound(GameBGM);
    }

    /// <summary>
    /// 初始化设置
    /// </summary>
    private void InitSet()
    {
        // A stored value of exactly 1 means on, and any other stored value leaves the matching
        // source muted.
        bool soundOpen = Singleton<GamePlayerPrefsManager>.Instance.GetIntData("SoundOpen") == 1;
        bool musicOpen = Singleton<GamePlayerPrefsManager>.Instance.GetIntData(MusicOpen) == 1;
        // BgAS follows the SoundOpen key and EffAS follows the MusicOpen key, the same pairing
        // that SetSoundOpen (BgAS) and SetMusicOpen (EffAS) use later.
        BgAS.mute = !soundOpen;
        EffAS.mute = !musicOpen;        
        isOpenShock = Singleton<GamePlayerPrefsManager>.Instance.GetIntData("ShockOpen") == 1;
    }

    private void Update()
    {
    }

    /// <summary>
    /// 加载所有的音效
    /// </summary>
    public void LoadClip()
    {
        string _path = string.Empty;
        string _resource = string.Empty;
        AudioClip _clip;
        foreach (int _id in GameStaticDataManager.audioDataDic.Keys)
        {
            _path = GameStaticDataManager.audioDataDic[_id].Path;
            _resource = GameStaticDataManager.audioDataDic[_id].Resource;
            // Each clip is loaded from a Resources path built as Path/Resource, for example Path
            // "Audio" and Resource "Click" give "Audio/Click". If nothing is found there,
            // Resources.Load yields null, which is stored and later skipped by both play methods.
            _clip = Resources.Load<AudioClip>(string.Format("{0}/{1}",_path,_resource));
            // The key is the entry's Index, not the outer dictionary id, and Dictionary.Add throws
            // if two entries share an Index, so Index values must be unique.
            clipDic.Add(GameStaticDataManager.audioDataDic[_id].Index, _clip);
        }

    }

    /// <summary>
    /// 获得音效文件,通过索引
    /// </summary>
    /// <param name="_index">索引</param>
    /// <returns>音效文件</returns>
    public AudioClip GetAudioClipBaseIndex(int _index)
    {
        // Returns null for an unknown index instead of throwing, so PlaySound and PlayMusic treat
        // a missing clip as a silent no-op.
        if (clipDic.Count <= 0 || !clipDic.ContainsKey(_index))
        {
            return null;
        }
        return clipDic[_index];
    }

    /// <summary>
    /// 播放音效
    /// </summary>
    /// <param name="_index">ID</param>
    public void PlaySound(int _index)
    {
        PlaySound(GetAudioClipBaseIndex(_index));
    }

    /// <summary>
    /// 播放音效
    /// </summary>
    /// <param name="_clip">音乐文件</param>
    public void PlaySound(AudioClip _clip)
    {
        if (BgAS == null)
        {
            return;
        }
        if (_clip == null)
        {
            return;
        }
        // The clip is assigned before the mute check, so while sound is off a later
        // SetSoundOpen(true) resumes this most recent clip through BgAS.Play().
        BgAS.clip = _clip;
        if (BgAS.mute)
        {
            return;
        }
        // Play restarts the clip from the beginning even if it was already playing, and because
        // loop was set in Init the clip repeats until it is replaced.
        BgAS.Play();
    }

    /// <summary>
    /// 播放音乐
    /// </summary>
    /// <param name="_index">ID</param>
    public void PlayMusic(int _index)
    {
        PlayMusic(GetAudioClipBaseIndex(_index));
    }

    /// <summary>
    /// 播放音乐
    /// </summary>
    /// <param name="_clip">音乐文件</param>
    public void PlayMusic(AudioClip _clip)
    {
        if (EffAS == null)
        {
            return;
        }
        if (_clip == null)
        {
            return;
        }
        // While EffAS is muted the one-shot is dropped rather than queued, so turning music back
        // on does not replay the missed clips.
        if (EffAS.mute)
        {
            return;
        }
        // PlayOneShot leaves EffAS.clip untouched and lets several clips overlap on the same
        // source.
        EffAS.PlayOneShot(_clip);
    }

    /// <summary>
    /// 设置音效的声音大小
    /// </summary>
    /// <param name="_vol">声音大小</param>
    public void SetSoundVolume(float _vol)
    {
        if (BgAS == null)
        {
            return;
        }
        BgAS.volume = _vol;
    }

    /// <summary>
    /// 设置音乐的声音大小
    /// </summary>
    /// <param name="_vol">声音大小</param>
    public void SetMusicVolume(float _vol)
    {
        if (EffAS == null)
        {
            return;
        }
        EffAS.volume = _vol;
    }

    /// <summary>
    /// 音效开启,关闭
    /// </summary>
    /// <param name="_open">开关</param>
	public void SetSoundOpen(bool _open)
    {
        if (BgAS == null)
        {
            return;
        }
        BgAS.mute = !_open;
        if (BgAS.mute)
        {
            return;
        }
        // Unmuting restarts BgAS from the start of its current clip, which is the one last given
        // to PlaySound.
        BgAS.Play();
    }

    /// <summary>
    /// 音乐开启开关
    /// </summary>
    /// <param name="_open">开关</param>
    public void SetMusicOpen(bool _open)
    {
        if (EffAS == null)
        {
            return;
        }
        if (!_open)
        {
            // Stop runs before the mute so that one-shots already playing are cut off rather than
            // carrying on silently.
            EffAS.Stop();
        }
        EffAS.mute = !_open;
    }

    /// <summary>
    /// 播放震动
    /// </summary>
    public void PlayShock()
    {
        if (!isOpenShock)
        {
            return;
        }
        // When GameLogic.isDebug is set, Handheld.Vibrate is used, and it takes no duration.
        // Otherwise PlatformUtil is called with a fixed length of 0.5.
        if (GameLogic.isDebug)
        {
            Handheld.Vibrate();
            return;
        }
        PlatformUtil.Instance().OnShock(0.5f);
    }

    /// <summary>
    /// 播放震动,带震动时间
    /// </summary>
    /// <param name="_lenght">震动时间</param>
    public void PlayShock(float _lenght)
    {
        if (!isOpenShock)
        {
            return;
        }
        // In this branch _lenght is ignored, because Handheld.Vibrate has no duration parameter.
        if (GameLogic.isDebug)
        {
            Handheld.Vibrate();
            return;
        }
        PlatformUtil.Instance().OnShock(_lenght);
    }

    /// <summary>
    /// 设置震动开启关闭
    /// </summary>
    /// <param name="_open">开关</param>
    public void SetShockOpen(bool _open)
    {
        // Only the in-memory flag changes here, and nothing in this method writes ShockOpen back
        // for InitSet to read.
        isOpenShock = _open;
    }

    private void UpdateShock()
    {
        if (!isOpenShock)
        {
            return;
        }
        if (shockTime <= 0)
        {
            return;
        }
        shockTime -= Time.deltaTime;
        curShockTime += Time.deltaTime;
        if (curShockTime >= 0.5f)
        {
            PlayShock();
            curShockTime = 0;
        }
    }
}
