// Stand-in for Holoville.HOTween.Core.TweenDelegate and Holoville.HOTween.TweenEvent (HOTween): callback types.
namespace Holoville.HOTween.Core
{
    public class TweenDelegate
    {
        public delegate void TweenCallback();
        public delegate void TweenCallbackWParms(TweenEvent p_callbackData);
    }
}

namespace Holoville.HOTween
{
    public class TweenEvent
    {
        public readonly object[] parms;
        internal TweenEvent(object[] parms) { this.parms = parms; }
    }
}
