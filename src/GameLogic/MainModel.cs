/*
 * Empty UIModel subclass for the main menu; it adds no state or behavior.
 */
namespace GameLogic
{
    internal class MainModel : UIModel
    {
    }
}
