// Stand-in for Holoville.HOTween.TweenParms and SequenceParms (HOTween): chained settings for a tween or a sequence.
using System.Collections.Generic;
using Holoville.HOTween.Core;
using UnityEngine;

namespace Holoville.HOTween
{
    public class TweenParms
    {
        internal readonly List<KeyValuePair<string, object>> props = new List<KeyValuePair<string, object>>();
        EaseType ease = EaseType.EaseOutQuad;
        float delay;
        int loops = 1, intId = -1;
        LoopType loopType;
        UpdateType? updateType;
        TweenDelegate.TweenCallback onComplete, onUpdate, onPlay;

        public TweenParms Prop(string p_propName, object p_endVal)
        {
            props.Add(new KeyValuePair<string, object>(p_propName, p_endVal));
            return this;
        }

        public TweenParms Ease(EaseType p_easeType) { ease = p_easeType; return this; }
        public TweenParms Delay(float p_delay) { delay = p_delay; return this; }
        public TweenParms Loops(int p_loops, LoopType p_loopType) { loops = p_loops == 0 ? 1 : p_loops; loopType = p_loopType; return this; }
        public TweenParms IntId(int p_intId) { intId = p_intId; return this; }
        public TweenParms UpdateType(UpdateType p_updateType) { updateType = p_updateType; return this; }
        public TweenParms OnComplete(TweenDelegate.TweenCallback p_function) { onComplete = p_function; return this; }

        public TweenParms OnComplete(TweenDelegate.TweenCallbackWParms p_function, params object[] p_funcParms)
        {
            onComplete = () => p_function(new TweenEvent(p_funcParms));
            return this;
        }

        public TweenParms OnComplete(GameObject p_sendMessageTarget, string p_methodName)
        {
            onComplete = () => p_sendMessageTarget.SendMessage(p_methodName);
            return this;
        }

        public TweenParms OnUpdate(TweenDelegate.TweenCallback p_function) { onUpdate = p_function; return this; }
        public TweenParms OnPlay(TweenDelegate.TweenCallback p_function) { onPlay = p_function; return this; }

        internal void ApplyTo(Tweener t)
        {
            t.ease = ease;
            t.delayLeft = delay;
            t.loops = loops;
            t.loopType = loopType;
            t.intId = intId;
            if (updateType.HasValue) t.updateType = updateType.Value;
            t.onComplete = onComplete;
            t.onUpdate = onUpdate;
            t.onPlay = onPlay;
        }
    }

    public class SequenceParms
    {
        int intId = -1;
        TweenDelegate.TweenCallback onComplete;

        public SequenceParms IntId(int p_intId) { intId = p_intId; return this; }
        public SequenceParms OnComplete(TweenDelegate.TweenCallback p_function) { onComplete = p_function; return this; }

        internal void ApplyTo(Sequence s)
        {
            s.intId = intId;
            s.onComplete = onComplete;
        }
    }
}
