// Stand-in for Cinemachine (a Unity package, not served by any registry). Nothing is drawn: the target
// group keeps its members, and a virtual camera is live while its GameObject is active.
using System;
using System.Linq;
using UnityEngine;

namespace Cinemachine
{
    public class CinemachineTargetGroup : MonoBehaviour
    {
        [Serializable]
        public struct Target
        {
            public Transform target;
            public float weight, radius;
        }

        public Target[] m_Targets = new Target[0];

        public void AddMember(Transform t, float weight, float radius)
        {
            if (m_Targets.Any(x => x.target == t)) return;
            m_Targets = m_Targets.Append(new Target { target = t, weight = weight, radius = radius }).ToArray();
        }

        public void RemoveMember(Transform t) => m_Targets = m_Targets.Where(x => x.target != t).ToArray();
    }

    public class CinemachineVirtualCamera : MonoBehaviour { }
}
