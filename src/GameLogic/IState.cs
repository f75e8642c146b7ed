namespace GameLogic
{
    /// <summary>
    /// A state of the game's state machine.
    /// </summary>
    public interface IState
    {
        string name { get; }
        void OnStateEnter();
        void OnStateLeave();
        void OnStateOverride();
        void OnStateResume();
    }
}
