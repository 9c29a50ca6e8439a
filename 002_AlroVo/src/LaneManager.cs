/*
 * Keeps the lane lists of both players and finds lanes and tiles in them by GameObject name. The
 * lists and their set flags are assigned from outside. This class only reads them, except for a
 * coroutine that reorders each lane's tiles by horizontal position once the tiles exist.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LaneManager : MonoBehaviour
{
    /// <summary>
    /// Set by the first LaneManager to run Start; later ones leave it unchanged.
    /// </summary>
    private static LaneManager _instance = null;

    public static LaneManager Instance
    {
        get { return LaneManager._instance; }
    }

    public List<Lane> Player1Lanes { get; set; }
    public List<Lane> Player2Lanes { get; set; }
    public bool Player1LanesSet { get; set; }
	public bool Player2LanesSet { get; set; }

    public void Start()
    {
        if (_instance != null)
            return;

	    Player1LanesSet = false;
	    Player2LanesSet = false;

        _instance = this;
    }

    public Lane GetLaneByName(string name)
    {
        // In Campaign mode every lookup searches Player1Lanes whatever the name. Otherwise only
        // names containing "Player1" search Player1Lanes and the rest search Player2Lanes. A null
        // list or no exact name match returns null.
        if (FortressGameManager.Instance.CurrentGameMode == 
            SkyVuEngine.Core.Enums.GameMode.Campaign ||
            name.Contains("Player1"))
        {
            if (Player1Lanes != null)
            {
                foreach (Lane lane in Player1Lanes)
                {
                    if (lane.name == name)
                    {
                        return lane;
                    }
                }
            }
        }
        else
        {
            if (Player2Lanes != null)
            {
                foreach (Lane lane in Player2Lanes)
                {
                    if (lane.name == name)
                    {
                        return lane;
                    }
                }
            }
        }

        return null;
    }

    public Tile GetTileByName(string tileName)
    {
        // Player two tiles may be named with or without the "Player2" marker: "Player2Tile3"
        // matches a tile named "Player2Tile3" or "Tile3". Names without the marker search player
        // one the same way after removing "Player1".
        if (tileName.Contains("Player2"))
        {
            string tileNameMatch = tileName.Replace("Player2", String.Empty);

            foreach (var lane in Player2Lanes)
            {
                foreach (var tile in lane.Tiles)
                {
                    if (tile.name == tileName || tile.name == tileNameMatch)
                        return tile;
                }
            }
        }
        else
        {
            string tileNameMatch = tileName.Replace("Player1", String.Empty);

            foreach (var lane in Player1Lanes)
            {
                foreach (var tile in lane.Tiles)
                {
                    if (tile.name == tileName || tile.name == tileNameMatch)
                        return tile;
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Waits for each lane in turn to report tiles, then sorts that lane's Tiles in place in
    /// ascending local x. Any player number other than 1 sorts player two.
    /// </summary>
    public IEnumerator SortLanesByXPosition(int playerNumber)
    {
        if (playerNumber == 1)
        {
            foreach (Lane lane in Player1Lanes)
            {
                while (!lane.HasTiles)
                    yield return null;

                // After pass i, position i holds the smallest x among positions i and later; x
                // values 5, 2, 8 become 2, 5, 8.
                for (int i = 0; i < lane.Tiles.Count; i++)
                {
                    for (int j = i; j < lane.Tiles.Count; j++)
                    {
                        if (lane.Tiles[i].transform.localPosition.x > lane.Tiles[j].transform.localPosition.x)
                        {
                            Tile temp = lane.Tiles[i];
                            lane.Tiles[i] = lane.Tiles[j];
                            lane.Tiles[j] = temp;
                        }
                    }
                }
            }
        }
        else
        {
            foreach (Lane lane in Player2Lanes)
            {
                while (!lane.HasTiles)
                    yield return null;

                for (int i = 0; i < lane.Tiles.Count; i++)
                {
                    for (int j = i; j < lane.Tiles.Count; j++)
                    {
                        if (lane.Tiles[i].transform.localPosition.x > lane.Tiles[j].transform.localPosition.x)
                        {
                            Tile temp = lane.Tiles[i];
                            lane.Tiles[i] = lane.Tiles[j];
                            lane.Tiles[j] = temp;
                        }
                    }
                }
            }
        }
    }
}
