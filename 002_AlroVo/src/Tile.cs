using System.Collections;
using UnityEngine;
using SkyVuEngine.Core.Enums;

public class Tile : MonoBehaviour 
{
	/// <summary>
	/// Gets the state of if tile can be traversed.
	/// </summary>
	public bool IsTraversable { get { return _isTraversable; } }

	/// <summary>
	/// Gets or sets state of if tower is currently on tile.
	/// </summary>
	public bool HasTower
	{
		get { return _hasTower; }
		set { _hasTower = value; }
	}

	/// <summary>
	/// Gets or sets reference to tower on tile.
	/// </summary>
	public GameObject PlacedTower
	{
		get { return _placedTower; }
		set { _placedTower = value; }
	}

	/// <summary>
	/// Gets current lane tile is on.
	/// </summary>
	public Lane CurrentLane { get { return _currentLane; } }

	private bool _hasTower;
	private GameObject _placedTower;
	private Lane _currentLane;

	[SerializeField] private bool _isTraversable;
	[SerializeField] private int _texture;
	[SerializeField] private int _width;
	[SerializeField] private int _height;
	[SerializeField] private string _laneName;

	private void Start()
	{
		StartCoroutine(WaitForLanes());
		
		_hasTower = false;
	}

	/// <summary>
	/// Wait until LaneManager is setup before setting lane reference.
	/// </summary>
	/// <returns></returns>
	private IEnumerator WaitForLanes()
	{
		// Local versus only waits for player 1 lanes; every other mode waits for both players.
		if (FortressGameManager.Instance.CurrentGameMode == GameMode.Campaign)
		{
			while (!LaneManager.Instance.Player1LanesSet)
			{
				yield return null;
			}
		}
		else
		{
			while (!LaneManager.Instance.Player1LanesSet || !LaneManager.Instance.Player2LanesSet)
			{
				yield return null;
			}
		}

		if (!_currentLane)
		{
			_currentLane = LaneManager.Instance.GetLaneByName(_laneName);
		}

		// Each lane expects exactly nine tiles; once the ninth registers, the lane is complete and
		// its starting tile can be found.
		_currentLane.Tiles.Add(this);

		if (_currentLane.Tiles.Count == 9)
		{
			_currentLane.HasTiles = true;
			_currentLane.FindBeginningTile();
		}
	}

	/// <summary>
	/// Check hierarchy of towers against type of tower on tile.
	/// </summary>
	/// <param name="towerToPlace"> Tower type to place </param>
	/// <returns></returns>
	public bool CanTowerBePlaced(BaseTowerController towerToPlace)
	{
		if (towerToPlace == null)
		{
			return false;
		}

		// In online and multiplayer AI matches, players may place only on tiles whose name marks
		// their own side.
		if (FortressGameManager.Instance.CurrentGameType == GameType.Multiplayer || FortressGameManager.Instance.IsMultiplayerAIMatch)
		{
			if (name.Contains("Player1") && FortressGameManager.Instance.MyNumber != 1)
			{
				return false;
			}

			if (name.Contains("Player2") && FortressGameManager.Instance.MyNumber != 2)
			{
				return false;
			}
		}
		
		
		if (towerToPlace.tag == "Satellite")
		{
			if (_hasTower)
			{
				//Otherwise we are checking the tower that is here before we add the upgrade to it.
				BaseTowerController tower = _placedTower.GetComponent<BaseTowerController>();
				
				return tower.CanReceiveSatellite();
			}
			else
			{
				//A satellite can only be placed on a tile that already has a tower.
				return false;
			}
		}
		else
		{
			// Turtle bombs and siege towers may go on occupied tiles; other non-satellite towers
			// need an empty tile.
			return  (!_hasTower || towerToPlace is TurtleBombController || towerToPlace is SiegeTowerController);
		}
	}
}
