/*
 * Holds string event IDs; each value matches its field name.
 */
namespace GameCore
{
    public class CEventID
    {
        public CEventID() { }

        public static readonly string ON_KEYCODE_BACK = "ON_KEYCODE_BACK";
    }
}
