// Stand-in for PigeonCoopToolkit.Effects.Trails.SmoothTrail (Pigeon Coop trails plug-in): a plain component holding its emit switch; nothing is drawn.
using UnityEngine;

namespace PigeonCoopToolkit.Effects.Trails
{
    public class SmoothTrail : MonoBehaviour
    {
        public bool Emit = true;
    }
}
