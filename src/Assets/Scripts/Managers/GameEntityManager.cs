/*
 * Keeps a registry of every live BaseCtrl entity and drives it. The Update, FixedUpdate and
 * LateUpdate methods forward each hook to every registered entity in list order, and skip all of
 * them while GameManager.isPause is set. Each Create method takes a GameObject from
 * GamePoolManager under the given parent, resets its transform, wraps it in a matching controller
 * and registers that controller. Each Recovery method goes through RecoveryEntity, which
 * unregisters the controller and calls its Destroy. ClearEntity destroys everything at once.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameEntityManager : Singletion<GameEntityManager>
{
	/// <summary>
	/// Only controllers made by the Create methods here are added, so this list sets which entities
	/// get the frame hooks, pause and continue calls.
	/// </summary>
	private List<BaseCtrl> entitys = new List<BaseCtrl>();
	public void InitScene() { }

       

    /// <summary>
    /// 执行实例的Update
    /// </summary>
    public void Update()
    {
        // These are plain methods, so entities advance only when a caller invokes them. The pause
        // check covers every entity at once.
        if (Singletion<GameManager>.Instance.isPause) { return; }
        for (int i = 0; i < entitys.Count; i++)
		{
			entitys[i].Update();
		}
	}

	/// <summary>
	/// 执行实例的FixedUpdate
	/// </summary>
	public void FixedUpdate()
	{
        if (Singletion<GameManager>.Instance.isPause) { return; }
        for (int i = 0; i < entitys.Count; i++)
		{
			entitys[i].FixedUpdate();
		}
	}

	/// <summary>
	/// 执行实例的LateUpdate
	/// </summary>
	public void LateUpdate()
	{
        if (Singletion<GameManager>.Instance.isPause) { return; }
        for (int i = 0; i < entitys.Count; i++)
		{
			entitys[i].LateUpdate();
		}
	}

	/// <summary>
	/// 清零所有实例
	/// </summary>
	public void ClearEntity()
	{
		// Destroy runs on each entity before the list is emptied, so no controller stays
		// registered after a clear.
		for (int i = 0; i < entitys.Count; i++)
		{
			entitys[i].Destroy();
		}
		entitys.Clear();
	}

    /// <summary>
    /// 所有实例暂停
    /// </summary>
    public void AllPause()
    {
        // Unlike the frame hooks, pause and continue reach every entity without checking
        // GameManager.isPause.
        for (int i = 0; i < entitys.Count; i++)
        {
            entitys[i].OnPause();
        }
    }
    /// <summary>
    /// 所有实例继续
    /// </summary>
    public void AllContinue()
    {
        for (int i = 0; i < entitys.Count; i++)
        {
            entitys[i].OnContinue();
        }
    }

 

    /// <summary>
    /// 回收实例
    /// </summary>
    /// <param name="_ctrl"></param>
    public void RecoveryEntity(BaseCtrl _ctrl)
    {
        // Destroy is called even when the controller was not registered, so recovering an
        // unregistered controller still tears it down.
        if (entitys.Contains(_ctrl))
        {
            entitys.Remove(_ctrl);
        }
        _ctrl.Destroy();
    }
    #region 数字项
    /// <summary>
    /// 创建数字项
    /// </summary>
    /// <returns></returns>
    public MergeItemCtrl CreateMergeItem(Transform _parent,int _num,Transform _effParent)
    {
        // The scale is reset because the pooled object may come back with a leftover scale; the
        // controller gets the number and the effect parent.
        GameObject item = GamePoolManager.CreateMergeItem(_parent);
        item.transform.localScale = Vector3.one;
        MergeItemCtrl ctrl = new MergeItemCtrl(item, _num,_effParent);
        entitys.Add(ctrl);
        return ctrl;
    }
    /// <summary>
    /// 回收数字项
    /// </summary>
    /// <param name="_ctrl"></param>
    public void RecoveryMergeItem(MergeItemCtrl _ctrl)
    {
        RecoveryEntity(_ctrl);
    }
    #endregion

    #region 卡牌
    /// <summary>
    /// 创建卡牌
    /// </summary>
    /// <returns></returns>
    public CardCtrl CreateCard(Transform _parent, int _num)
    {
        GameObject card = GamePoolManager.CreateCard(_parent);
        card.transform.localScale = Vector3.one;
        // Moving the card to first sibling makes UI draw it beneath the other children of the same
        // parent.
        card.transform.SetAsFirstSibling();
        CardCtrl ctrl = new CardCtrl(card, _num);
        entitys.Add(ctrl);
        return ctrl;
    }
    /// <summary>
    /// 回收卡牌
    /// </summary>
    /// <param name="_ctrl"></param>
    public void RecoveryCard(CardCtrl _ctrl)
    {
        RecoveryEntity(_ctrl);
    }

    #endregion
    #region 得分
    /// <summary>
    /// 创建得分
    /// </summary>
    /// <returns></returns>
    public MergeScoreCtrl CreateScore(Transform _parent, int _num, Vector3 _pos)
    {
        GameObject score = GamePoolManager.CreateScore(_parent);
        score.transform.localScale = Vector3.one;
        // Score, effect, diamond and eliminate objects are placed by world position. The star
        // below uses localPosition relative to its parent instead.
        score.transform.position = _pos;
        MergeScoreCtrl ctrl = new MergeScoreCtrl(score, _num);
        entitys.Add(ctrl);
        return ctrl;
    }
    /// <summary>
    /// 回收得分
    /// </summary>
    /// <param name="_ctrl"></param>
    public void RecoveryScore(MergeScoreCtrl _ctrl)
    {
        RecoveryEntity(_ctrl);
    }
    #endregion
    #region EFF_Bouncing_Yes
    /// <summary>
    /// 创建特效
    /// </summary>
    /// <returns></returns>
    public MergeEffectCtrl CreateMergeEffect(Transform _parent, int _num, Vector3 _pos)
    {
        GameObject eff = GamePoolManager.CreateMergeEffect(_parent);
        eff.transform.localScale = Vector3.one;
        eff.transform.position = _pos;
        MergeEffectCtrl ctrl = new MergeEffectCtrl(eff, _num);
        entitys.Add(ctrl);
        return ctrl;
    }
    /// <summary>
    /// 回收特效
    /// </summary>
    /// <param name="_ctrl"></param>
    public void RecoveryMergeEffect(MergeEffectCtrl _ctrl)
    {
        RecoveryEntity(_ctrl);
    }
    #endregion
    #region iteme_Star
    /// <summary>
    /// 创建星星
    /// </summary>
    /// <returns></returns>
    public MergeStarCtrl CreateMergeStar(Transform _parent,Vector3 _pos, Transform _effParent)
    {
        GameObject star = GamePoolManager.CreateMergeStar(_parent);
        star.transform.localScale = Vector3.one;
        // Here _pos is read as a position local to _parent, not as a world position.
        star.transform.localPosition = _pos;
        MergeStarCtrl ctrl = new MergeStarCtrl(star, _effParent);
        entitys.Add(ctrl);
        return ctrl;
    }
    /// <summary>
    /// 回收星星
    /// </summary>
    /// <param name="_ctrl"></param>
    public void RecoveryMergeStar(MergeStarCtrl _ctrl)
    {
        RecoveryEntity(_ctrl);
    }
    #endregion

    #region 钻石
    /// <summary>
    /// 创建钻石
    /// </summary>
    /// <returns></returns>
    public DiamondCtrl CreateDiamond(Transform _parent, Vector3 _pos)
    {
        GameObject diamond = GamePoolManager.CreateDiamond(_parent);
        diamond.transform.localScale = Vector3.one;
        diamond.transform.position = _pos;
        DiamondCtrl ctrl = new DiamondCtrl(diamond);
        entitys.Add(ctrl);
        return ctrl;
    }
    /// <summary>
    /// 回收钻石
    /// </summary>
    /// <param name="_ctrl"></param>
    public void RecoveryDiamond(DiamondCtrl _ctrl)
    {
        RecoveryEntity(_ctrl);
    }
    #endregion
    #region 消除特效
    /// <summary>
    /// 创建特效
    /// </summary>
    /// <returns></returns>
    public EliminateEffectCtrl CreateEliminate(Transform _parent, Vector3 _pos)
    {
        GameObject eff = GamePoolManager.CreateEliminate(_parent);
        eff.transform.localScale = Vector3.one;
        eff.transform.position = _pos;
        EliminateEffectCtrl ctrl = new EliminateEffectCtrl(eff);
        entitys.Add(ctrl);
        return ctrl;
    }
    /// <summary>
    /// 回收特效
    /// </summary>
    /// <param name="_ctrl"></param>
    public void RecoveryEliminate(EliminateEffectCtrl _ctrl)
    {
        RecoveryEntity(_ctrl);
    }
    #endregion

    #region 卡片搬运
    /// <summary>
    /// 创建搬运方块
    /// </summary>
    /// <returns></returns>
    public CarryCtrl CreateCarry(Transform _parent, Vector3 _pos)
    {
        GameObject carry = GamePoolManager.CreateCarry(_parent);
        // Carry and debris objects get a world position but, unlike the others, no scale reset.
        carry.transform.position = _pos;
        CarryCtrl ctrl = new CarryCtrl(carry);
        entitys.Add(ctrl);
        return ctrl;
    }
    /// <summary>
    /// 回收搬运方块
    /// </summary>
    /// <param name="_ctrl"></param>
    public void RecoveryCarry(CarryCtrl _ctrl)
    {
        RecoveryEntity(_ctrl);
    }
    #endregion

    #region 碎片
    /// <summary>
    /// 创建搬运碎片
    /// </summary>
    /// <returns></returns>
    public DebrisCtrl CreateDebris(Transform _parent,int _nCount,Vector3 _pos)
    {
        GameObject debris = GamePoolManager.CreateDebris(_parent);
        debris.transform.position = _pos;
        // _nCount goes to the DebrisCtrl constructor. GameManager.GetDebrisCount produces a
        // weighted count of 1 to 3 for it.
        DebrisCtrl ctrl = new DebrisCtrl(debris, _nCount);
        entitys.Add(ctrl);
        return ctrl;
    }
    /// <summary>
    /// 回收碎片
    /// </summary>
    /// <param name="_ctrl"></param>
    public void RecoveryDebris(DebrisCtrl _ctrl)
    {
        RecoveryEntity(_ctrl);
    }
    #endregion
}
