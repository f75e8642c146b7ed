using UnityEngine;
using GameCore.UI;

namespace GameLogic
{
    /// <summary>
    /// Plays the game's effects by their GameRes key: 2D ones on the game screen, 3D ones in the world, plus the
    /// finger trail and the hit and buddha effects of the running game. A key whose prefab is not loaded plays
    /// nothing.
    /// </summary>
    public class EffectTools
    {
        public SlashTrail slashTrail = new SlashTrail();

        private GameWrapper m_game;
        private Transform m_buddhaFx;

        public void Init(GameWrapper game)
        {
            m_game = game;
            slashTrail.Init();
        }

        /// <summary>
        /// Shows a short flash where a star hit the blade; the position is on the shape.
        /// </summary>
        public void PlayHitStarFx(Vector3 position)
        {
            GameObject prefab = Singleton<GameLogicMgr>.Instance.res.GetPrefab("Star Hit Anim");
            BoundaryShape shape = m_game.active.boundaryShape;
            if (prefab == null || shape == null)
            {
                return;
            }
            Transform fx = Object.Instantiate(prefab).transform;
            fx.SetParent(shape.fxContainer, false);
            fx.localPosition = new Vector3(position.x, position.y, 0f);
            Object.Destroy(fx.gameObject, 1f);
        }

        /// <summary>
        /// The slow-motion overlay, shown while the buddha power-up runs.
        /// </summary>
        public void ShowBuddhaFx()
        {
            if (m_buddhaFx == null)
            {
                m_buddhaFx = new2DEffect("Buddha Bonus Warning");
                if (m_buddhaFx == null)
                {
                    return;
                }
                m_buddhaFx.gameObject.AddComponent<UIDepth>().ResetOrder();
            }
            m_buddhaFx.gameObject.SetActive(true);
        }

        public void HidBuddhaFx()
        {
            if (m_buddhaFx != null)
            {
                m_buddhaFx.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// A new instance of the effect on the game screen; callers place it in UI space. Null when the key has no
        /// prefab.
        /// </summary>
        public static Transform new2DEffect(string key)
        {
            GameObject prefab = Singleton<GameLogicMgr>.Instance.res.GetPrefab(key);
            if (prefab == null)
            {
                return null;
            }
            GameObject go = Object.Instantiate(prefab, GetUIRoot(), false);
            return go.transform;
        }

        /// <summary>
        /// A 2D effect that removes itself after lifetime seconds.
        /// </summary>
        public static Transform Play2D(string key, float lifetime)
        {
            Transform fx = new2DEffect(key);
            if (fx != null)
            {
                fx.gameObject.AddComponent<UIDepth>().ResetOrder();
                Object.Destroy(fx.gameObject, lifetime);
            }
            return fx;
        }

        /// <summary>
        /// A world effect at its prefab's place (callers move it) that removes itself after lifetime seconds.
        /// </summary>
        public static Transform Play3D(string key, float lifetime)
        {
            GameObject prefab = Singleton<GameLogicMgr>.Instance.res.GetPrefab(key);
            if (prefab == null)
            {
                return null;
            }
            GameObject go = Object.Instantiate(prefab);
            Object.Destroy(go, lifetime);
            return go.transform;
        }

        private static Transform GetUIRoot()
        {
            UIController ctrl = UIMgr.Get(UUID.Game);
            CUIForm form = ctrl != null ? ctrl.GetView().uiform : null;
            return form != null ? form.transform : null;
        }
    }
}
