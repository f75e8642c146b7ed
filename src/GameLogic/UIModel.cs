/*
 * Base model that only holds a back-reference to its controller.
 */
namespace GameLogic {
    public abstract class UIModel {
        public UIController ctrl { get; protected set; }
        public void SetController(UIController c) {
            ctrl = c;
        }
    }
}
