/*
 * Shows one player's scoreboard entry. Init stores the id, name and bar color. Show activates the
 * entry and tweens the progress fill toward the player's share of the winning score. A match-start
 * event resets the fill to zero; it is registered in Awake and unregistered in OnDestroy.
 */
using DG.Tweening;
using Mole.Management;
using TMPro;
using UnityAtoms.BaseAtoms;
using UnityEngine;
using UnityEngine.UI;

public class ScoreViewItem : MonoBehaviour
{
    [SerializeField] 
    private IntReference _pointsToWin;
    
    [SerializeField] 
    private VoidBaseEventReference _startMatch;
    
    [SerializeField] 
    private TMP_Text _label;
    [SerializeField] 
    private Image _background;
    [SerializeField] 
    private Image _bar;
    [SerializeField] 
    private Image _scoreProgress;
    
    [SerializeField] 
    private float _tweenTime = 1f;
    
    private int _id;

    private void Awake()
    {
        _startMatch.Event?.Register(ResetSlider);
    }

    public void Init(int id, string name, Color color)
    {
        _id = id;
        _label.text = name;
        _bar.color = color;
    }

    public void Show()
    {
        gameObject.SetActive(true);
        if (ScoreManagement.Instance.PlayerScores.TryGetValue(_id, out int playerScore))
        {
            // The float cast avoids integer division, so 3 points out of 5 gives a 0.6 fill. If
            // the player has no score entry, the fill is left where it was.
            var factor = playerScore / (float)_pointsToWin.Value;
            _scoreProgress.DOFillAmount(factor, _tweenTime);
        }
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    private void ResetSlider()
    {
        _scoreProgress.fillAmount = 0;
    }
    
    private void OnDestroy()
    {
        _startMatch.Event?.Unregister(ResetSlider);
    }
}
