// Stand-in for Unity Atoms (a Unity package, not served by any registry): event assets that call
// their listeners when raised, event references, and the int and float references.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UnityAtoms
{
    public abstract class AtomEventBase : ScriptableObject
    {
        readonly List<Action> _listeners = new List<Action>();
        public void Register(Action del) => _listeners.Add(del);
        public void Unregister(Action del) => _listeners.Remove(del);
        protected void RaiseListeners() { foreach (var l in _listeners.ToArray()) l(); }
    }

    public class AtomEvent<T> : AtomEventBase
    {
        readonly List<Action<T>> _listeners = new List<Action<T>>();
        public void Register(Action<T> del) => _listeners.Add(del);
        public void Unregister(Action<T> del) => _listeners.Remove(del);

        public void Raise(T item)
        {
            foreach (var l in _listeners.ToArray()) l(item);
            RaiseListeners();
        }
    }
}

namespace UnityAtoms.BaseAtoms
{
    [Serializable]
    public struct IntPair
    {
        public int Item1, Item2;
    }

    public class VoidEvent : AtomEventBase
    {
        public void Raise() => RaiseListeners();
    }

    public class IntEvent : AtomEvent<int> { }
    public class BoolEvent : AtomEvent<bool> { }
    public class IntPairEvent : AtomEvent<IntPair> { }

    [Serializable] public class VoidBaseEventReference { public VoidEvent Event; }
    [Serializable] public class IntEventReference { public IntEvent Event; }
    [Serializable] public class BoolEventReference { public BoolEvent Event; }
    [Serializable] public class IntPairEventReference { public IntPairEvent Event; }

    /// <summary>Components handed the same reference share its value, as with a variable asset.</summary>
    [Serializable] public class IntReference { public int Value; }
    [Serializable] public class FloatReference { public float Value; }
}
