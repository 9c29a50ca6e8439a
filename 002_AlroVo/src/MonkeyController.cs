/*
 * Drives a monkey that moves onto a tower and stays there until the player removes it by rubbing
 * or tapping it. Start takes the target tower from network instantiation data when present,
 * subscribes the touch handler that matches _touchType, and registers with the level environment.
 * Update then eases the monkey toward the tower each frame. Each tower holds at most one monkey
 * through its Monkey field. Die runs locally outside multiplayer and through an RPC to all clients
 * in multiplayer; each copy unsubscribes, frees the tower and plays the death routine.
 */
using UnityEngine;
using System.Collections;
using SkyVuEngine.Core.Enums;

public class MonkeyController : MonoBehaviour 
{
	[SerializeField] private int _numberOfWipesToRemoveMonkey;
	[SerializeField] private int _numberOfTapsToRemoveMonkey = 3;
	[SerializeField] private tk2dAnimatedSprite _monkeySprite;
	[SerializeField] private string _deathAnimation = "Death";
    [SerializeField] private string _attackAnimation = "Attack";
    [SerializeField] private string _walkAnimation = "Walk";
	[SerializeField] private float _moveSpeed = 2f;
	[SerializeField] private string _monkeySfx = "sfx_monkey";
	private float _wipeRange;

	[SerializeField] private TouchType _touchType;
	[SerializeField] private MonkeyColor _color;

	[SerializeField] private PhotonView _photonView;
	
	private int _numberOfWipes;
	private Vector3 _previousWipe;
	private float _minimumDistanceBetweenWipes;
	private BaseTowerController _targetedTower;
	private bool _atDestination;
	private Vector3 _targetPosition;
	private bool _targetWasSet;

    private enum TouchType
    {
        Rub,
        Tap
    }

    private enum MonkeyColor
	{
		Purple,
		Orange
	}

	private void Start()
	{
		AudioController.Instance.LoadSound(_monkeySfx);

		if (_photonView != null && _photonView.instantiationData != null)
		{
			// The first instantiation-data element is the name of the target tower.
			string towerName = (string) _photonView.instantiationData[0];
			SetTargetTower(FortressGameManager.Instance.GetTowerComponent(towerName));
		}

		if (_touchType == TouchType.Rub)
		{
			InteractionController.Instance.CastTouchMovedEvent += TouchMoved;
		}
		else if (_touchType == TouchType.Tap)
		{
			InteractionController.Instance.CastTouchEndedEvent += TouchUp;
		}

		LevelManager.Instance.Environment.AddEnvironmentObject(gameObject);

		// A touch counts as on the monkey when it falls within half the collider's width of the
		// monkey's centre.
		_wipeRange = collider.bounds.extents.x;
		_minimumDistanceBetweenWipes = 5f;
	}

	public void SetTargetTower(BaseTowerController tower)
	{
		// Set even when the tower is null, so that Update runs MoveToTower from now on.
		_targetWasSet = true;

		if (tower != null)
		{
			AudioController.Instance.PlayCachedSound(_monkeySfx, 1f);

			_targetedTower = tower;
            _atDestination = false;
		    _targetPosition = tower.transform.position;
			_targetPosition.z--;

			// A different monkey already on the tower is killed, keeping one monkey per tower.
			if (tower.Monkey != null && tower.Monkey != this)
			{
				tower.Monkey.Die();
			}

			tower.Monkey = this;

            if (_color == MonkeyColor.Orange)
            {
                _monkeySprite.Play(_walkAnimation);
            }
            else
			{
				_monkeySprite.Play(_attackAnimation);
			}
        }
		else
		{
            Die();
        }
    }

    private void Update()
	{
        if (_targetWasSet)
        {
            MoveToTower();
        }
    }

    private void MoveToTower()
	{
        if (_atDestination)
        {
            return;
        }

		if (_targetedTower != null)
		{
		    Vector3 position = transform.position;
            // Moves a fixed fraction of the remaining gap each frame, so the monkey slows on
            // approach: with _moveSpeed 2 and a 0.02 s frame, it covers 4% of the gap.
            position += (_targetPosition - position) * _moveSpeed * Time.deltaTime;

            transform.position = position;

            // Arrival is declared within 30 units; taps and wipes count only after this point.
            if (Vector3.Distance(position, _targetPosition) < 30f)
	        {

		        _atDestination = true;
			
		        if (_color == MonkeyColor.Orange)
		        {
		            _monkeySprite.Play(_attackAnimation);
		        }
		        else
		        {
			        _monkeySprite.renderer.enabled = false;
			        _monkeySprite.enabled = false;
			
			        GameObject dust = Instantiate(Resources.Load("Dust")) as GameObject;
			        dust.transform.position = gameObject.transform.position;
			        dust.transform.parent = gameObject.transform;
		        }
            }
        } 
		else {
            Die();
        }
	}

    private void TouchMoved(Vector3 point)
	{
		// Unity's null check catches a destroyed monkey that is still subscribed, and unsubscribes
		// it.
		if (this == null)
		{
			InteractionController.Instance.CastTouchMovedEvent -= TouchMoved;
		}
		else if (gameObject != null)
		{
			// Projects the touch onto the monkey's depth so that only the in-plane distance is
			// compared.
			point.z = transform.position.z;

			if (Vector3.Distance(transform.position, point) <= _wipeRange)
			{
				CheckWipe (point);
			}
		}
	}

	private void TouchUp(Vector3 point)
	{
		if (_atDestination)
		{
			point.z = transform.position.z;
			
			if (Vector3.Distance(transform.position, point) <= _wipeRange)
			{
				_numberOfTapsToRemoveMonkey--;
			}

			// Checked on every tap, but the count drops only for taps in range: with the default
			// of 3, the third tap on the monkey kills it.
			if (_numberOfTapsToRemoveMonkey == 0)
			{
				Die();
			}
		}
	}

	private void CheckWipe(Vector3 point)
	{
		if (_atDestination)
		{
			if (_numberOfWipes == 0)
			{
				_numberOfWipes++;
				_previousWipe = point;
			}
			else
			{
				// After the first wipe, a point counts only if it is at least 5 units from the
				// last counted point, so small jitter does not add up.
				if (Vector3.Distance(_previousWipe, point) >= _minimumDistanceBetweenWipes)
				{
					_numberOfWipes++;
					_previousWipe = point;
				}
			}

			if (_numberOfWipes >= _numberOfWipesToRemoveMonkey)
			{
				Die();
			}
		}
	}

	private IEnumerator DieRoutine()
	{
		AudioController.Instance.PlayCachedSound(_monkeySfx, 1f);

		_monkeySprite.Play(_deathAnimation);

		yield return new WaitForSeconds(1f);

		// Networked orange monkeys are destroyed through Photon, and only by their owner; purple
		// ones are destroyed locally.
		if (_color == MonkeyColor.Orange && gameObject.GetComponent<PhotonView>().isMine)
		{
			PhotonNetwork.Destroy(gameObject);
		}
		else if (_color == MonkeyColor.Purple)
		{
			Destroy(gameObject);
		}
	}

	public void Die()
	{
		if(FortressGameManager.Instance.CurrentGameMode != GameMode.Multiplayer)
		{
			if (_targetedTower != null)
			{
				_targetedTower.Monkey = null;
			}

			InteractionController.Instance.CastTouchMovedEvent -= TouchMoved;
			InteractionController.Instance.CastTouchEndedEvent -= TouchUp;
			StartCoroutine("DieRoutine");
		}
		else
		{
			gameObject.GetComponent<PhotonView>().RPC("RPCDie", PhotonTargets.All);
		}
	}

	[RPC]
	private void RPCDie()
	{
		if (_targetedTower != null)
		{
			_targetedTower.Monkey = null;
		}
		
		InteractionController.Instance.CastTouchMovedEvent -= TouchMoved;
		InteractionController.Instance.CastTouchEndedEvent -= TouchUp;
		StartCoroutine("DieRoutine");
	}
}
