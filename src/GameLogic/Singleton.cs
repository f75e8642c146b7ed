namespace GameLogic
{
    /// <summary>
    /// The game logic's singleton: created on first use of Instance, with Init on creation.
    /// </summary>
    public class Singleton<T> where T : Singleton<T>, new()
    {
        private static T s_instance;

        public static T Instance
        {
            get
            {
                if (s_instance == null)
                {
                    s_instance = new T();
                    s_instance.Init();
                }
                return s_instance;
            }
        }

        public static bool HasInstance()
        {
            return s_instance != null;
        }

        protected virtual void Init()
        {
        }
    }
}
