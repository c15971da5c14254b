/*
 * Every frame, removes target-group entries whose target is null or destroyed, so the group only
 * frames objects that still exist.
 */
using System.Linq;
using Cinemachine;
using UnityEngine;

[RequireComponent(typeof(CinemachineTargetGroup))]
public class CinemachineNullRemover : MonoBehaviour
{
    private CinemachineTargetGroup _targetGroup;

    private void Awake()
    {
        _targetGroup = GetComponent<CinemachineTargetGroup>();
    }

    private void Update()
    {
        _targetGroup.m_Targets = _targetGroup.m_Targets.Where(x => x.target != null).ToArray();
    }
}
