// Stand-in for Holoville.HOTween.Tweener (HOTween): tweens fields and properties of a target found by name through reflection.
using System;
using System.Collections.Generic;
using System.Reflection;
using Holoville.HOTween.Core;
using UnityEngine;

namespace Holoville.HOTween
{
    public class Tweener : ABSTweenComponent
    {
        internal readonly List<PropTween> props = new List<PropTween>();
        readonly bool isFrom;

        internal Tweener(object target, float duration, TweenParms parms, bool isFrom)
        {
            this.target = target;
            this.duration = duration;
            this.isFrom = isFrom;
            parms.ApplyTo(this);
            foreach (KeyValuePair<string, object> p in parms.props)
            {
                var plug = PropTween.Find(target, p.Key, p.Value);
                if (plug != null) props.Add(plug);
            }
            if (isFrom) Startup();
        }

        // A From tween takes its values at once: the given value now, back to the current one.
        internal override void Startup()
        {
            if (isFrom && started) return;
            foreach (PropTween p in props) p.Startup(isFrom);
            if (isFrom) Apply(0f);
            else if (parent == null) HOTween.Overwrite(this);
        }

        internal override void Apply(float easedTime) { foreach (PropTween p in props) p.Apply(easedTime); }
    }

    internal sealed class PropTween
    {
        internal readonly string name;
        readonly object target;
        readonly FieldInfo field;
        readonly PropertyInfo property;
        object from, to;

        PropTween(object target, string name, FieldInfo field, PropertyInfo property, object to)
        {
            this.target = target;
            this.name = name;
            this.field = field;
            this.property = property;
            this.to = to;
        }

        // The most derived public property or field of that name; HOTween warns and skips a name it cannot find.
        internal static PropTween Find(object target, string name, object value)
        {
            const BindingFlags flags = BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly;
            for (Type t = target.GetType(); t != null; t = t.BaseType)
            {
                PropertyInfo p = t.GetProperty(name, flags);
                if (p != null) return new PropTween(target, name, null, p, Convert(value, p.PropertyType));
                FieldInfo f = t.GetField(name, flags);
                if (f != null) return new PropTween(target, name, f, null, Convert(value, f.FieldType));
            }
            Debug.LogWarning("HOTween: " + target.GetType().Name + " has no property or field named " + name);
            return null;
        }

        static object Convert(object value, Type type)
        {
            if (type == typeof(float)) return System.Convert.ToSingle(value);
            if (type == typeof(int)) return System.Convert.ToInt32(value);
            return value;
        }

        object Get() { return field != null ? field.GetValue(target) : property.GetValue(target); }

        void Set(object v)
        {
            if (field != null) field.SetValue(target, v);
            else property.SetValue(target, v);
        }

        internal void Startup(bool isFrom)
        {
            if (isFrom) { from = to; to = Get(); }
            else from = Get();
        }

        internal void Apply(float t)
        {
            // Only these six types ever move. A property of any other type, such as a string, a
            // Rect or a Vector4, is found and kept but never set, while HOTween has plug-ins that
            // tween such values.
            switch (from)
            {
                case float a: Set(a + ((float)to - a) * t); break;
                case int a: Set((int)Math.Round(a + ((int)to - a) * t)); break;
                case Vector2 a: Set(Vector2.LerpUnclamped(a, (Vector2)to, t)); break;
                case Vector3 a: Set(Vector3.LerpUnclamped(a, (Vector3)to, t)); break;
                case Quaternion a: Set(Quaternion.SlerpUnclamped(a, (Quaternion)to, t)); break;
                case Color a: Set(Color.LerpUnclamped(a, (Color)to, t)); break;
            }
        }
    }
}
