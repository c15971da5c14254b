/*
 * Moves a cart each physics step along one world axis at a signed speed, and pushes any
 * Player-tagged object it hits away from the cart. The per-step vector is derived from direction
 * and speed in Awake, and again whenever UpdateSpeedAndDirection is called, so later changes to
 * the fields alone do not change the motion.
 */
using Mole.Controller;
using UnityEngine;

namespace Mole.LevelElements
{
  [RequireComponent(typeof(Collider))]
  public class Minecart : MonoBehaviour
  {
    [SerializeField]
    private Direction _direction;

    [SerializeField]
    private float _speed = 5f;

    [SerializeField]
    private float _forceMultiplier = 1f;

    private Vector3 _directionPerUpdate = Vector3.zero;

    private void Awake()
    {
      RecalculateDirectionPerUpdate();
    }

    private void FixedUpdate()
    {
      // Lerp from p to p + v with t = fixedDeltaTime gives p + v * fixedDeltaTime, so speed is in
      // units per second; at speed 5 with 0.02 s steps the cart moves 0.1 units each step.
      transform.localPosition = Vector3.Lerp(transform.localPosition, transform.localPosition + _directionPerUpdate, Time.fixedDeltaTime);
    }

    private void OnCollisionEnter(Collision collision)
    {
      if (!collision.gameObject.CompareTag("Player"))
      {
        return;
      }

      var playerForceReceiver = collision.gameObject.GetComponentInChildren<ForceReceiver>();

      if (playerForceReceiver == null)
      {
        return;
      }

      // The offset from cart to player is not normalized, so a player farther from the cart's
      // pivot is pushed harder; Abs stops a negative speed from reversing the push.
      var force = (collision.transform.position - transform.position) * Mathf.Abs(_speed) * _forceMultiplier;
      playerForceReceiver.AddForce(force);
    }

    public void UpdateSpeedAndDirection(Direction direction, float speed)
    {
      _direction = direction;
      _speed = speed;
      RecalculateDirectionPerUpdate();
    }

    private void RecalculateDirectionPerUpdate()
    {
      switch (_direction)
      {
        case Direction.x:
          // A negative speed moves the cart along the negative axis.
          _directionPerUpdate = Vector3.right * _speed;
          break;
        case Direction.y:
          _directionPerUpdate = Vector3.up * _speed;
          break;
        case Direction.z:
          _directionPerUpdate = Vector3.forward * _speed;
          break;
      }
    }
  }
}
