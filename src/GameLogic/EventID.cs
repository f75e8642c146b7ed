/*
 * Holds the string names of events, currently the item-update event.
 */
namespace GameLogic {
    public static class EventID {
        public static readonly string ON_ITEM_UPDATE = "ON_ITEM_UPDATE";
    }
}
