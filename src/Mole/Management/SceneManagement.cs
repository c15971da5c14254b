/*
 * Persistent singleton that switches scenes, either at once through LoadScene or through a loading
 * sequence for levels. The sequence stops all playing audio, starts the loading sound and fades
 * in. It then shows a loading screen with the level preview and loads the scene in the background,
 * while Update eases the bar toward _progress. Finally it waits for any playing player to press a
 * button, lets the scene activate and fades out.
 */
using System.Collections;
using System.Linq;
using DG.Tweening;
using Mole.Controller;
using Rewired;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.UI.ProceduralImage;
using UnitySceneReference;

namespace Mole.Management
{
  public class SceneManagement : MonoBehaviour
  {
    [SerializeField]
    private SceneReference _mainMenu;

    [SerializeField]
    private SceneReference _lobby;

    [SerializeField]
    private LevelData[] _levels;

    [SerializeField]
    private Image _fade;

    [SerializeField]
    private GameObject _loadingScreen;

    [SerializeField]
    private Image _backGroundImage;

    [SerializeField]
    private ProceduralImage _loadingBar;

    [SerializeField]
    private GameObject _buttons;

    [SerializeField]
    private AudioSource _loadingAudioSource;

    [SerializeField]
    private float _fadeDuration = 0.25f;

    private float _progress = 0;

    #region Statics

    /// <summary>
    /// Call SceneManagement.Instance to access public methods and
    /// fields in SceneManagement
    /// </summary>
    public static SceneManagement Instance
    {
      get
      {
        // Logs an error but still returns null when no instance has registered.
        if (_instance == null)
          Debug.LogError("[SceneManagement] Instance is null, this Monobehaviour is not attached to a GameObject!");
        return _instance;
      }
    }

    private static SceneManagement _instance;

    private void Awake()
    {
      if (_instance != null)
      {
        // Destroy(this) removes only the duplicate component, not its GameObject.
        Destroy(this);
        return;
      }
      _instance = this;
      // Keeps this object across scene loads, so the loading coroutine keeps running through the
      // scene switch it starts.
      DontDestroyOnLoad(gameObject);
    }

    #endregion
    public void LoadLobby()
    {
      LoadScene(_lobby);
    }

    public void LoadMainMenu()
    {
      LoadScene(_mainMenu);
    }

    public void LoadLevel(LevelData data)
    {
      // Runs on this persistent object, so the sequence is not cut short when the scene changes.
      StartCoroutine(LoadSceneAsync(data.scene, data.previewImage));
    }

    public void LoadRandomLevel()
    {
      // Picks uniformly among all configured levels; the int overload's upper bound is exclusive.
      LoadLevel(_levels[Random.Range(0, _levels.Length)]);
    }

    public void LoadScene(SceneReference scene)
    {
      // Loads directly, with no fade, loading screen or button wait.
      SceneManager.LoadScene(scene.ScenePath);
    }

    private IEnumerator LoadSceneAsync(SceneReference scene, Sprite background = null)
    {
      foreach (var source in FindObjectsOfType<AudioSource>())
      {
        source.Stop();
        _loadingAudioSource.Play();
      }

      _fade.gameObject.SetActive(true);
      _fade.DOFade(1, _fadeDuration);
      // Waiting for the tween's duration lets the fade finish before the loading screen is shown.
      yield return new WaitForSeconds(_fadeDuration);
      _fade.gameObject.SetActive(false);

      _progress = 0;
      _loadingBar.fillAmount = 0;

      if (background != null)
      {
        _backGroundImage.color = Color.white;
        _backGroundImage.sprite = background;
      }
      else
      {
        _backGroundImage.color = Color.black;
      }

      var loadAsync = SceneManager.LoadSceneAsync(scene.ScenePath);
      // Holding activation keeps the current scene until a player confirms; while it is held,
      // Unity reports progress no higher than 0.9.
      loadAsync.allowSceneActivation = false;
      _loadingScreen.SetActive(true);

      do
      {
        yield return new WaitForEndOfFrame();
        _progress = loadAsync.progress;
      } while (loadAsync.progress < 0.9f);

      // A target of 1 fills the bar. Update moves fillAmount by at most Time.deltaTime per frame,
      // so going from 0.9 to 1 takes at least 0.1 s, well inside the one-second wait.
      _progress = 1;
      yield return new WaitForSeconds(1);

      _buttons.gameObject.SetActive(true);

      // Continues on a button press from any Rewired player who is playing.
      yield return new WaitUntil(() => ReInput.players.Players.Any(p => p.isPlaying && p.GetAnyButtonDown()));
      _buttons.gameObject.SetActive(false);
      _loadingAudioSource.Stop();

      // Lets the loaded scene replace the current one; the fade-out below runs while it does.
      loadAsync.allowSceneActivation = true;

      _fade.gameObject.SetActive(true);
      _loadingScreen.SetActive(false);
      _fade.DOFade(0, _fadeDuration);
      yield return new WaitForSeconds(_fadeDuration);
      _fade.gameObject.SetActive(false);
    }

    private void Update()
    {
      // Moves the bar toward _progress at a rate of one full bar per second, which smooths the
      // jumps in load progress.
      _loadingBar.fillAmount = Mathf.MoveTowards(_loadingBar.fillAmount, _progress, Time.deltaTime);
    }
  }

}
