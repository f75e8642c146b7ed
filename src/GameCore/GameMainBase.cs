using UnityEngine;

namespace GameCore
{
    /// <summary>
    /// The game's entry behaviour: Init once at start, after every object of the launch scene is awake, which prepares
    /// the game systems; then the per-frame calls.
    /// </summary>
    public class GameMainBase : MonoBehaviour
    {
        protected bool m_isSystemPrepared;

        void Awake()
        {
            DontDestroyOnLoad(gameObject);
        }

        void Start()
        {
            Init();
        }

        protected virtual void Init()
        {
            PrepareGameSystem();
        }

        protected virtual void PrepareGameSystem()
        {
        }

        void Update()
        {
            if (m_isSystemPrepared)
            {
                OnUpdate();
            }
        }

        void LateUpdate()
        {
            if (m_isSystemPrepared)
            {
                OnLateUpdate();
            }
        }

        protected virtual void OnUpdate()
        {
        }

        protected virtual void OnLateUpdate()
        {
        }

        protected virtual void OnApplicationPause(bool pauseStatus)
        {
        }

        protected virtual void OnApplicationQuit()
        {
        }
    }
}
