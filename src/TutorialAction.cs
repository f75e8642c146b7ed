using miraTo;

/// <summary>
/// One tutorial step. It keeps running while OnUpdate returns true, and subclasses end it by
/// setting isCompleted.
/// </summary>
public class TutorialAction
{
    /// <summary>
    /// 是否开启遮罩。true开启遮罩。
    /// </summary>
    public bool isMaskEnabled = true;

    /// <summary>
    /// 是否已完成
    /// </summary>
    public bool isCompleted;

    /// <summary>
    /// 渲染（渲染间的执行时间并不等于渲染的时间差距）
    /// </summary>
    /// <returns>返回true渲染未完成，返回false渲染已完成</returns>
    public virtual bool OnUpdate()
    {
        return !isCompleted;
    }

    /// <summary>
    /// 进入指向下一个对象
    /// </summary>
    public virtual void OnEnter()
    {
    }

    /// <summary>
    /// 离开指向下一个对象
    /// </summary>
    public virtual void OnExit()
    {
    }

    /// <summary>
    /// 引导中止
    /// </summary>
    public void Abort()
    {
        // An aborted step stays not completed, but OnExit still runs so subclasses undo what
        // OnEnter set.
        isCompleted = false;
        OnExit();
    }

    /// <summary>
    /// 是否正确的切割
    /// </summary>
    /// <param name="slicePoint1"></param>
    /// <param name="slicePoint2"></param>
    /// <returns></returns>
    public virtual bool IsCorrectSlice(IntersectionPoint slicePoint1, IntersectionPoint slicePoint2)
    {
        // By default any slice is accepted.
        return true;
    }

    /// <summary>
    /// 指定引导完成
    /// </summary>
    public void SetComplete()
    {
        isCompleted = true;
    }
}
