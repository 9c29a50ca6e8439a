/*
 * A lane with a 1-based number, owned by player 1 or player 2, that holds its tiles and its start
 * and end points. On Start it places itself in the game manager's lane array for its player at
 * index number − 1. It does so only after the level environment has started and the object is
 * active in the hierarchy. It also finds its starting tile by name and fetches the lanes above and
 * below it from the same player's array.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SkyVuEngine.Core.Enums;

public class Lane : MonoBehaviour
{
    [SerializeField]
	private int _number;

    [SerializeField]
    private Vector3 _end, _beginning;

    [SerializeField]
    private bool _isPlayer2;
    
    public List<Tile> Tiles 
	{
		get 
		{ 
			return _tiles; 
		}
		set 
		{ 
			_tiles = value;
		}
	}

    private List<Tile> _tiles = new List<Tile>();
	
	public int Number 
	{
		get
		{
			return _number;
		}
	}

    public Vector3 End
    {
        get
        {
            return _end;
        }
    }

    public Vector3 Beginning
    {
        get
        {
            return _beginning;
        }
    }

    public bool Player2
    {
        get
        {
            return _isPlayer2;
        }
    }

    public bool HasTiles {get; set;}
    public Tile BeginningTile { get; private set; }


    void Start()
    {
		Lane[] lanes = FortressGameManager.Instance.Player1Lanes;
        if (FortressGameManager.Instance.IsMultiplayerAIMatch)
        {
            // In a multiplayer AI match the lane fills its slot in both players' arrays, and the
            // call below then runs once more on whichever array lanes now refers to.
            StartCoroutine(SetLaneWhenActive(lanes));
            lanes = FortressGameManager.Instance.Player2Lanes;
            StartCoroutine(SetLaneWhenActive(lanes));
        }
		if(FortressGameManager.Instance.CurrentGameType == GameType.Multiplayer && _isPlayer2){
			lanes = FortressGameManager.Instance.Player2Lanes;
		}
		StartCoroutine(SetLaneWhenActive(lanes));

    }

    private IEnumerator SetLaneWhenActive(Lane[] lanes)
    {
        // The slot stays null for the whole wait, so code reading the array finds no lane here
        // before the environment has started.
        lanes[_number - 1] = null;
        while (LevelManager.Instance == null || LevelManager.Instance.Environment == null || !LevelManager.Instance.Environment.Started || !gameObject.activeInHierarchy)
            yield return null;

        lanes[_number - 1] = this;
    }

    public void FindBeginningTile()
    {
        // This is heinously ugly, but what to do: We have tiles that match the name format '{Player1 | Player2}Beginning1'
        string playerPrefix = string.Empty;
        if (FortressGameManager.Instance.CurrentGameType == GameType.Multiplayer || FortressGameManager.Instance.IsMultiplayerAIMatch)
            playerPrefix = (!_isPlayer2) ? "Player1" : "Player2";

        // Lane 2 of player 2 in a multiplayer game looks for "Player2Beginning2"; in other game
        // types it looks for "Beginning2". BeginningTile stays null if no tile matches.
        string tileName = playerPrefix + "Beginning" + _number;
        BeginningTile = null;
        foreach (Tile tile in _tiles)
        {
            if (tile.name == tileName)
            {
                BeginningTile = tile;
                break;
            }
        }
    }

    /// <summary>
    /// Lane n sits at array index n − 1, so the lane above is at n − 2 and the lane below is at n.
    /// For lane 1, "above" gives −1, which returns null.
    /// </summary>
    public Lane GetLaneAbove()
    {
        return GetOtherLane(_number - 2);
    }

    public Lane GetLaneBelow()
    {
        return GetOtherLane(_number);
    }

    private Lane GetOtherLane(int index)
    {
        // Both players' indices are checked against Player1Lanes' length. Null comes back outside
        // that range, and also for a slot whose lane has not registered yet.
        if (index >= 0 && index < FortressGameManager.Instance.Player1Lanes.Length)
        {
            return (!_isPlayer2) ? FortressGameManager.Instance.Player1Lanes[index] : FortressGameManager.Instance.Player2Lanes[index];
        }
        return null;
    }
}
