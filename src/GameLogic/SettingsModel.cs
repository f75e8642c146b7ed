/*
 * Empty model for the settings panel that holds no state.
 */
namespace GameLogic
{
    using GameCore;

    public class SettingsModel : UIModel
    {
        public SettingsModel()
        {
        }
    }
}
