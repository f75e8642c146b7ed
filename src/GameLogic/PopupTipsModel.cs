/*
 * Empty model for the tips popup that holds no state.
 */
namespace GameLogic
{
    using GameCore;

    public class PopupTipsModel : UIModel
    {
        public PopupTipsModel()
        {
        }
    }
}
