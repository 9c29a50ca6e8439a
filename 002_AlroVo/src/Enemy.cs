using System;
using UnityEngine;

/// <summary>
/// One enemy of the catalogue: its name, the label id the player owns it under, and its joule cost
/// to send in a versus match.
/// </summary>
[Serializable]
public class Enemy
{
	[SerializeField] private EnemyName _enemyName;
	[SerializeField] private int _labelId = -1;
	[SerializeField] private int _cost;

	public EnemyName EnemyName
	{
		get { return _enemyName; }
	}

	public int LabelId
	{
		get { return _labelId; }
	}

	public int Cost
	{
		get { return _cost; }
	}
}
