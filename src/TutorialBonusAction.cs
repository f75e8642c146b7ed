using UnityEngine;

/// <summary>
/// Tutorial step tied to a bonus type. It completes only through the base completion flag.
/// </summary>
public class TutorialBonusAction: TutorialAction
{
    private BonusType _bonusType;

    public BonusType bonusType { get { return _bonusType; } }

    /// <summary>
    /// 点击道具引导
    /// </summary>
    /// <param name="type">道具类型</param>
    /// <param name="name">预制件名称</param>
    /// <param name="assetName">提示文本</param>
    public TutorialBonusAction(BonusType type, string name = null, string assetName=null)
    {
        _bonusType = type;

    }
}
