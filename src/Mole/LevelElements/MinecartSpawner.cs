/*
 * Waits a fixed 10 seconds, then loops forever: it spawns the minecart prefab at a random spawn
 * location, gives it that location's axis and a random speed from its range, then waits a random
 * delay. The delay samples the curve at a uniform random point and scales the result by
 * _frequency; the default constant curve of 0.5 with frequency 10 gives a 5-second interval.
 */
using System.Collections;
using System.Collections.Generic;
using Mole.Controller;
using UnityEngine;

namespace Mole.LevelElements
{
  public class MinecartSpawner : MonoBehaviour
  {

    [System.Serializable]
    private struct SpawnLocation
    {
      public Transform transform;
      public Direction direction;
      public float minMinecartSpeed;
      public float maxMinecartSpeed;
    }

    [SerializeField]
    private GameObject _minecart;

    [SerializeField]
    private SpawnLocation[] _spawnLocations;

    [SerializeField]
    private float _frequency = 10f;

    [SerializeField]
    private AnimationCurve _delayUntilNext = AnimationCurve.Constant(0, 1, 0.5f);

    private void Awake()
    {
      StartCoroutine(SpawnLoop());
    }

    private IEnumerator SpawnLoop()
    {
      yield return new WaitForSeconds(10f);

      while (true)
      {
        // The int overload of Random.Range excludes the upper bound, so the index is always in
        // range.
        var spawnLocation = _spawnLocations[Random.Range(0, _spawnLocations.Length)];
        var go = Instantiate(_minecart, spawnLocation.transform.position, Quaternion.identity);

        var minecartComponent = go.GetComponent<Minecart>();
        // Expects the prefab to carry a Minecart component; the float overload of Random.Range
        // includes both bounds.
        minecartComponent.UpdateSpeedAndDirection(spawnLocation.direction, Random.Range(spawnLocation.minMinecartSpeed, spawnLocation.maxMinecartSpeed));

        var random = Random.Range(0f, 1f);
        var delayUntilNext = _delayUntilNext.Evaluate(random) * _frequency;
        yield return new WaitForSeconds(delayUntilNext);
      }
    }
  }
}
