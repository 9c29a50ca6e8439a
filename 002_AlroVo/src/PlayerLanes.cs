/*
 * Hands its lane list to LaneManager as player 1's, or as player 2's for any other number, flags
 * that list as set and starts sorting the lanes by x position.
 */
using UnityEngine;
using System.Collections.Generic;

public class PlayerLanes : MonoBehaviour 
{
	[SerializeField] private List<Lane> _lanes;
	[SerializeField] private int _playerNumber;

	public void Start()
	{
		if (_playerNumber == 1)
		{
			LaneManager.Instance.Player1Lanes = _lanes;
			LaneManager.Instance.Player1LanesSet = true;
			StartCoroutine(LaneManager.Instance.SortLanesByXPosition(1));
		}
		else
		{
			LaneManager.Instance.Player2Lanes = _lanes;
			LaneManager.Instance.Player2LanesSet = true;
			StartCoroutine(LaneManager.Instance.SortLanesByXPosition(2));
		}
	}
}
