// Stand-in for HedgehogTeam.EasyTouch.Gesture (EasyTouch plug-in): one finger's touch data, with picking through the touch cameras.
using UnityEngine;

namespace HedgehogTeam.EasyTouch
{
    public class Gesture
    {
        readonly EasyTouch m_Owner;
        public Vector2 startPosition;
        public Vector2 position;

        internal Gesture(EasyTouch owner, Vector2 start)
        {
            m_Owner = owner;
            startPosition = position = start;
        }

        public GameObject GetCurrentPickedObject() { return m_Owner.Pick(position); }
    }
}
