/*
 * Tutorial step tied to a booster type, carrying a point and a circle size for whatever displays
 * it. The constructor stores only the type. The circle size stays 0.75 and the point stays zero
 * until SetProperties is called.
 */
using UnityEngine;

public class TutorialBoosterAction : TutorialAction 
{
    private Vector2 _point;

    private float _circleSize = 0.75f;

    private BoosterType _boosterType;

    public Vector2 point
    {
        get
        {
            return _point;
        }
    }

    public float circleSize
    {
        get
        {
            return _circleSize;
        }
    }

    public BoosterType boosterType { get { return _boosterType; } }

    /// <summary>
    /// 点击道具引导
    /// </summary>
    /// <param name="type">道具类型</param>
    /// <param name="name">预制件名称</param>
    /// <param name="assetName">提示文本</param>
    public TutorialBoosterAction(BoosterType type, string name = null, string assetName=null)
    {
        _boosterType = type;
    }

    public void SetProperties(Vector2 point, float circleSize)
    {
        _point = point;
        _circleSize = circleSize;
    }
}
