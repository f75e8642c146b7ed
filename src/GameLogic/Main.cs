using GameCore;

namespace GameLogic
{
    /// <summary>
    /// The game logic's entry, started when the launch screen has filled its bar: registers the states and enters LaunchState.
    /// </summary>
    public class Main
    {
        public static readonly Main Instance = new Main();

        public void Start()
        {
            UniHttp.mono = GameMain.Instance;
            GameStateMgr mgr = Singleton<GameStateMgr>.Instance;
            mgr.RegisterState(new LaunchState());
            mgr.RegisterState(new MapState());
            mgr.RegisterState(new GameState());
            mgr.RegisterState(new LoadingState());
            mgr.GotoState(LaunchState.StateName);
        }
    }
}
