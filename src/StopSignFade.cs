/*
 * Fades all of a sign's child renderers by distance to the nearest player who is not Dead,
 * searched within 5 units and a 180-degree angle. When no such player is found, the renderers
 * become fully transparent. Alpha rises from the minimum at the max distance to the maximum at the
 * min distance.
 */
using System.Collections.Generic;
using Mole.Util;
using UnityEngine;
using static Mole.Controller.KinematicCharacterController;

public class StopSignFade : MonoBehaviour
{
    [SerializeField] 
    private float _minAlpha;
    [SerializeField] 
    private float _maxAlpha = 1f;
    [SerializeField] 
    private float _maxDistance = 4f;
    [SerializeField] 
    private float _minDistance = 0.5f;
    
    private Renderer[] _renderer;

    private float _distanceRange;
    
    private void Awake()
    {
        _renderer = GetComponentsInChildren<Renderer>();
        SetAlpha(0);
        // This is the span over which the fade runs; the defaults 4 and 0.5 give 3.5.
        _distanceRange = _maxDistance - _minDistance;
    }

    private void Update()
    {
        float range = 5f;
        float angle = 180f;
        var ignoredStates = new List<State>{State.Dead};
        var nearestPlayerTransform = transform.FindNearestPlayer(range, angle, ignoredStates);
        if (nearestPlayerTransform)
        {
            var distance = Vector3.Distance(transform.position, nearestPlayerTransform.position);
            // With the defaults, a player 2.25 units away gives (4 - 2.25) / 3.5 = 0.5, halfway
            // between the two alphas. Anything nearer than the min distance clamps to 1.
            var factor = Mathf.Clamp01(((_maxDistance - distance) / _distanceRange));
            var alpha = Mathf.Lerp(_minAlpha, _maxAlpha, factor);
            SetAlpha(alpha);
        }
        else
        {
            SetAlpha(0);
        }
    }
    private void SetAlpha(float alpha)
    {
        foreach (var r in _renderer)
        {
            // Renderer.material returns a per-renderer material instance, so this fade leaves
            // shared materials untouched.
            var col = r.material.color;
            r.material.color = new Color(col.r, col.g, col.b, alpha);
        }
    }
    
}
