/*
 * Empty UIModel subclass for the loader screen; it adds no state or behavior.
 */
namespace GameLogic
{
    class GameLoaderModel : UIModel
    {

    }
}
