using System;
using GameCore;

namespace GameLogic
{
    /// <summary>
    /// Loads a level's assets through the game's asset controller and counts them in, so the loading screen can
    /// show the progress and know when everything has arrived.
    /// </summary>
    public class ResPreLoader
    {
        private int m_total;
        private int m_loaded;

        public bool isPreLoad { get; private set; }

        public void BeginPreLoad()
        {
            isPreLoad = true;
            m_total = 0;
            m_loaded = 0;
        }

        /// <summary>
        /// The asset is kept under the game's tag; onLoaded gets it once the load has finished.
        /// </summary>
        public CAsset PreLoad(enResType type, string assetPath, Action<CAsset> onLoaded = null)
        {
            m_total++;
            CAsset asset = ABSystem.game.LoadAsync(AbTag.Game, type, assetPath, loaded =>
            {
                m_loaded++;
                if (onLoaded != null)
                {
                    onLoaded(loaded);
                }
            });
            return asset;
        }

        public float GetPreLoadProgress()
        {
            if (m_total == 0)
            {
                return 1f;
            }
            return (float)m_loaded / m_total;
        }

        public bool IsPreLoadDone()
        {
            return m_loaded >= m_total;
        }

        public void EndPreLoad()
        {
            isPreLoad = false;
        }
    }
}
