using System.Collections;
using SkyVuEngine.Core.Enums;
using UnityEngine;

/// <summary>
/// An enemy that vaults over the first tower in its way instead of attacking it, then walks on and
/// fights the next ones. In a versus match the enemy's owner starts and ends the vault for both
/// players.
/// </summary>
public class EnemyTowerVault : EnemyBase
{
	[SerializeField] private float _vaultTime = 1f;
	[SerializeField] private float _landingDistance = 20f;
	[SerializeField] private string _vaultClip = string.Empty;

	private bool _hasVaulted;
	private bool _isVaulting;

	protected override void Update()
	{
		if (!_isVaulting)
		{
			base.Update();
		}
	}

	protected override void FindTower()
	{
		if (_hasVaulted)
		{
			base.FindTower();
			return;
		}

		GameObject tower = GetTowerInRange();
		if (tower == null)
		{
			return;
		}
		_hasVaulted = true;
		if (FortressGameManager.Instance.CurrentGameType == GameType.Multiplayer)
		{
			PhotonView view = GetComponent<PhotonView>();
			if (view == null || view.isMine)
			{
				RPCManager.Instance.EnemyVaulted(name, tower.name);
			}
		}
		else
		{
			BeginVault(tower.collider);
		}
	}

	/// <summary>
	/// Jumps over the tower's collider, landing past its far side.
	/// </summary>
	public void BeginVault(Collider towerCollider)
	{
		if (IsDead || _isVaulting)
		{
			return;
		}
		_hasVaulted = true;
		_isVaulting = true;
		CanBeAttacked = false;
		PlayAnimation(_vaultClip);
		float halfWidth = towerCollider.bounds.extents.x;
		float towerX = towerCollider.transform.position.x;
		float landingX = IsTravelingLeft ? towerX - halfWidth - _landingDistance : towerX + halfWidth + _landingDistance;
		StartCoroutine(Vault(landingX));
	}

	private IEnumerator Vault(float landingX)
	{
		float startX = transform.position.x;
		for (float time = 0; time < _vaultTime; time += Time.deltaTime)
		{
			Vector3 position = transform.position;
			position.x = startX + (landingX - startX) * (time / _vaultTime);
			transform.position = position;
			yield return null;
		}
		Vector3 landing = new Vector3(landingX, transform.position.y, transform.position.z);
		transform.position = landing;

		if (FortressGameManager.Instance.CurrentGameType == GameType.Multiplayer)
		{
			PhotonView view = GetComponent<PhotonView>();
			if (view == null || view.isMine)
			{
				RPCManager.Instance.EndVault(name, landing);
			}
		}
		else
		{
			EndVault();
		}
	}

	/// <summary>
	/// Back on the ground: walks and can be hit again.
	/// </summary>
	public void EndVault()
	{
		_isVaulting = false;
		if (!IsDead)
		{
			CanBeAttacked = true;
			PlayAnimation(_walkClip);
		}
	}
}
