/*
 * Keeps escape-key callbacks in a list ordered by their enumEscKeyHandlerSort value, highest
 * first. HandlerESC offers the key press to each callback in that order until one returns true.
 * Only one callback can be registered per sort value. Both registering and unregistering re-sort
 * the list, so the order stays correct after any change.
 */
using System.Collections.Generic;

public class EscKeyHandlerMgr : GameCore.CSingleton<EscKeyHandlerMgr>
{
    public class BackupKeyHandler : System.IComparable<BackupKeyHandler>
    {
        public enumEscKeyHandlerSort nSort = 0;
        public ESCKeyCallBack action;

        /// <summary>
        /// This compares other against this, which reverses the usual order, so List.Sort puts
        /// larger nSort values first; for example, handlers with sorts 1, 3 and 2 end up ordered 3,
        /// 2, 1.
        /// </summary>
        public int CompareTo(BackupKeyHandler other)
        {
            return other.nSort.CompareTo(this.nSort);
        }
    }

    public delegate bool ESCKeyCallBack();

    /// <summary>
    /// The loop walks from the highest priority down, and the first callback that returns true
    /// consumes the key so later ones never run. With an empty list nothing happens.
    /// </summary>
    public void HandlerESC()
    {
        for (int i = 0; i < listHandlers.Count; i++)
        {
            if (listHandlers[i].action())
            {
                break;
            }
        }
    }
    public List<BackupKeyHandler> listHandlers = new List<BackupKeyHandler>();

    /// <summary>
    /// 注册返回键方法
    /// </summary>
    /// <param name="action"></param>
    /// <param name="nSort"></param>
    public void RegisterBackupKey(ESCKeyCallBack action, enumEscKeyHandlerSort nSort)
    {
        // If a handler with the same nSort already exists, the call returns and the existing
        // callback is kept; the new action is not stored.
        for (int i = 0; i < this.listHandlers.Count; i++)
        {
            if (this.listHandlers[i].nSort == nSort)
            {
                return;
            }
        }

        BackupKeyHandler tmpHandler = new BackupKeyHandler();
        tmpHandler.action = action;
        tmpHandler.nSort = nSort;
        this.listHandlers.Add(tmpHandler);
        this.listHandlers.Sort();
    }

    public void UnRegisterBackupKey(enumEscKeyHandlerSort nSort)
    {
        // Only the first match is removed; if no handler has this nSort, the list is left as it
        // was.
        for (int i = 0; i < this.listHandlers.Count; i++)
        {
            if (this.listHandlers[i].nSort == nSort)
            {
                this.listHandlers.RemoveAt(i);
                break;
            }
        }
        this.listHandlers.Sort();
    }
}
