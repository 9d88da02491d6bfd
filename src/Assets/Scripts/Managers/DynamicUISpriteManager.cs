/*
 * Caches UI sprites by category and sprite name behind a lazily created singleton. The constructor
 * maps each category key to a Resources path: every skin id from GameStaticDataManager.skinDataDic
 * goes to its AtlasName, plus the SkinIcon and Gray paths. LoadSprite fills spriteDic from those
 * paths once until ClearSpriteDic resets it. Both getters first run DetectionNull, which reloads
 * when the cache does not hold one entry per path.
 */
using System.Collections.Generic;
using UnityEngine;

public class DynamicUISpriteManager
{
    protected static DynamicUISpriteManager _instance;
    public const string NumberIcon = "NumberIcon";
    public const string SkinIcon = "SkinIcon";
    public const string Gray = "Gray";

    /// <summary>
    /// Outer key is the category key from pathDic; inner key is the sprite's name within that
    /// category's Resources path.
    /// </summary>
    Dictionary<string, Dictionary<string, Sprite>> spriteDic =
        new Dictionary<string, Dictionary<string, Sprite>>();

    /// <summary>
    /// Skin keys are the integer skin ids turned to strings, so they cannot collide with the
    /// SkinIcon or Gray names.
    /// </summary>
    Dictionary<string, string> pathDic = new Dictionary<string, string>();
    private bool isLoaded;

    public static DynamicUISpriteManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new DynamicUISpriteManager();
            }

            return _instance;
        }
    }

    private DynamicUISpriteManager()
    {
        InitPathInfo();
    }

    private void InitPathInfo()
    {

        foreach (int key in GameStaticDataManager.skinDataDic.Keys)
        {
            pathDic.Add(key.ToString(), GameStaticDataManager.skinDataDic[key].AtlasName);
        }
        pathDic.Add(SkinIcon, "Sprites/Skin/GameUI_SkinIcon");
        pathDic.Add(Gray, "Sprites/Box/Game_Box_TragetGray");
    }


    /// <summary>
    /// 清空 动态UI 的图集 资源
    /// </summary>
    public void ClearSpriteDic()
    {

        // Resetting isLoaded lets the next LoadSprite call load every category again.
        isLoaded = false;
        spriteDic.Clear();

    }


    public void LoadSprite()
    {
        // The isLoaded guard makes repeat calls no-ops until ClearSpriteDic runs.
        if (isLoaded) return;
        isLoaded = true;
        Sprite[] sprites;
        Sprite curSprite;

        foreach (string key in pathDic.Keys)
        {
            if (spriteDic.ContainsKey(key)) continue;
            Dictionary<string, Sprite> curDic = new Dictionary<string, Sprite>();

            sprites = Resources.LoadAll<Sprite>(pathDic[key]);

            for (int i = 0; i < sprites.Length; i++)
            {
                curSprite = sprites[i];
                // When two sprites under one path share a name, the first one loaded is kept and
                // later ones are only logged.
                if (!curDic.ContainsKey(curSprite.name))
                {
                    curDic.Add(curSprite.name, curSprite);
                }
                else
                {
                    Debug.Log("dySpriteDic中已经存在：" + curSprite.name + "这个Key了");
                }
            }
            spriteDic.Add(key, curDic);
        }
    }




    private void DetectionNull()
    {
        // The cache counts as complete only when it has exactly one category per path entry.
        if (spriteDic.Count == pathDic.Count)
        {
            return;
        }
        spriteDic.Clear();
        LoadSprite();

    }

    /// <summary>
    /// 根据图片的类型 和 图片名 获取Sprite
    /// </summary>
    /// <param name="_type">图集类型</param>
    /// <param name="_name">图片名</param>
    /// <returns></returns>
    public Sprite BaseNameAndTypeGetSprite(string _type, string _name)
    {
        DetectionNull();

        // Returns null both for an unknown category and for an unknown sprite name, so callers
        // must check the result.
        if (!spriteDic.ContainsKey(_type))
        {
            return null;
        }
        if (!spriteDic[_type].ContainsKey(_name))
        {
            return null;
        }
        return spriteDic[_type][_name];
    }


    public Dictionary<string, Sprite> BaseTypeGetSpriteDic(string _type)
    {
        DetectionNull();
        if (!spriteDic.ContainsKey(_type))
        {
            return null;
        }
        return spriteDic[_type];
    }
}
