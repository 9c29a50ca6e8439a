using System.Collections;
using SkyVuEngine.Core.Enums;
using UnityEngine;

/// <summary>
/// A bought item used from its HUD button: resetting the tower cooldowns, freezing the enemies for
/// a while, or a grenade dragged from the button and thrown where the finger lets go.
/// </summary>
public class Consumable : MonoBehaviour
{
	[SerializeField] private ConsumableType _type;
	[SerializeField] private float _duration = 5f;
	[SerializeField] private GameObject _dragPrefab;

	private bool _isDragging;

	public void Activate()
	{
		switch (_type)
		{
		case ConsumableType.ResetCooldowns:
			GameHUDMenuController.Instance.ResetAllCooldowns();
			DataManager.Instance.ConsumableCooldown--;
			break;
		case ConsumableType.FreezeEnemies:
			if (FortressGameManager.Instance.CurrentGameType == GameType.Multiplayer)
			{
				RPCManager.Instance.ActivateConsumable(ConsumableType.FreezeEnemies, _duration, transform.position);
			}
			else
			{
				StartCoroutine(FreezeEnemies());
			}
			DataManager.Instance.ConsumableFreeze--;
			break;
		case ConsumableType.Grenade:
			if (!_isDragging)
			{
				StartCoroutine(DragGrenade());
			}
			break;
		}
	}

	private IEnumerator FreezeEnemies()
	{
		FortressGameManager.Instance.EnemyFreezeConsumableIsActive = true;
		yield return new WaitForSeconds(_duration);
		FortressGameManager.Instance.EnemyFreezeConsumableIsActive = false;
	}

	/// <summary>
	/// The grenade follows the finger (or mouse) while it is held and explodes where it is let go.
	/// The grenade tutorial moves on at the drag and at the drop, and a grenade used marks it done.
	/// </summary>
	private IEnumerator DragGrenade()
	{
		_isDragging = true;
		if (TutorialManager.Instance.Tutorial == Tutorial.Grenade)
		{
			StartCoroutine(TutorialManager.Instance.NextTutorialState());
		}
		GameObject grenade = _dragPrefab != null ? Instantiate(_dragPrefab) as GameObject : null;
		Vector3 position = transform.position;
		while (Input.touchCount > 0 || Input.GetMouseButton(0))
		{
			Vector3 screen = Input.touchCount > 0 ? (Vector3)Input.touches[0].position : Input.mousePosition;
			position = CameraManager.MainCamera.ScreenToWorldPoint(screen);
			position.z = transform.position.z;
			if (grenade != null)
			{
				grenade.transform.position = position;
			}
			yield return null;
		}
		if (grenade != null)
		{
			Destroy(grenade);
		}

		if (FortressGameManager.Instance.CurrentGameType == GameType.Multiplayer)
		{
			RPCManager.Instance.ActivateConsumable(ConsumableType.Grenade, 0f, position);
		}
		else
		{
			GameObject explosion = Instantiate(Resources.Load("Explosion")) as GameObject;
			explosion.transform.position = position;
		}
		GameHUDMenuController.Instance.UseGrenade();
		DataManager.Instance.GrenadeTutorialDone = true;
		if (TutorialManager.Instance.Tutorial == Tutorial.Grenade)
		{
			StartCoroutine(TutorialManager.Instance.NextTutorialState());
		}
		_isDragging = false;
	}
}
