/*
 * Animates a short dash that travels along the line from StartPosition to EndPosition and then
 * repeats, with both points shifted down by a fixed vertical offset. Update rebuilds both renderer
 * points each frame from the current positions. The color setters always replace alpha with one
 * fixed value.
 */
using Mole.Management;
using UnityEngine;

[RequireComponent(typeof(LineRenderer))]
public class DashLine : MonoBehaviour
{
    [SerializeField] 
    private float _yOffset = -0.791f;
    [SerializeField] 
    private float _animationSpeed = 1;
    [SerializeField, Range(0,1f)] 
    private float _size = 0.25f;
    [SerializeField] 
    private float _colorAlpha = 0.75f;
    
    [SerializeField] private LineRenderer _lineRenderer;
    
    public Vector3 StartPosition { get; set; }
    public Vector3 EndPosition { get; set; }
    
    private Vector3 _startPosAnim;
    private Vector3 _endPosAnim;
    
    private float _currentProgress01 = 0;
    
    private void Awake()
    {
        _lineRenderer = GetComponent<LineRenderer>();
    }

    private void OnEnable()
    {
        _currentProgress01 = 0;
        
        _startPosAnim = Vector3.zero;
        _endPosAnim = Vector3.zero;
    }

    private void Update()
    {
        _currentProgress01 += _animationSpeed * Time.deltaTime;
        // Wrapping keeps progress in [0,1), so the dash restarts at the start after each cycle;
        // with speed 1 a cycle lasts one second.
        _currentProgress01 %= 1;

        float distance = Vector3.Distance(StartPosition, EndPosition);
        var direction = (EndPosition - StartPosition).normalized;
        
        // Progress is doubled, so the head reaches the end at progress 0.5 and the tail catches up
        // during the second half. For example, progress 0.3 with size 0.25 puts the tail at 35%
        // and the head at 60% of the distance.
        _startPosAnim = StartPosition + direction * (distance * Mathf.Clamp01(_currentProgress01 * 2 - _size));
        _endPosAnim = StartPosition +  direction * (distance * Mathf.Clamp01(_currentProgress01 * 2));
        
        SetPosition(0, _startPosAnim);
        SetPosition(1, _endPosAnim);
    }

    public void SetPosition(int idx, Vector3 pos)
    {
        // pos is a value copy, so this offset does not change the caller's vector.
        pos.y += _yOffset;
        _lineRenderer.SetPosition(idx, pos);
    }

    public void SetColor(Color c)
    {
        c.a = _colorAlpha;
        _lineRenderer.startColor = c;
        _lineRenderer.endColor = c;
    }
    
    public void SetColors(Color c1, Color c2)
    {
        c1.a = _colorAlpha;
        c2.a = _colorAlpha;
        _lineRenderer.startColor = c1;
        _lineRenderer.endColor = c2;
    }
}
