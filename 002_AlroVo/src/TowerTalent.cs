/*
 * Serializable data for one talent: its kind, text, icon and three per-level lists that Tower
 * reads and overwrites from server strings.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable]
public class TowerTalent
{
	[SerializeField]
	private TowerTalentName _talent;
	[SerializeField]
	private string _title = "Talent";
	[SerializeField]
	private string _description = "Talent Description";
	/// <summary>
	/// The index is the talent level minus one; Tower reads one entry as a cost or cooldown
	/// modifier.
	/// </summary>
	[SerializeField]
	private List<float> _statIncreases = new List<float> {1, 2, 3, 4, 5};
	[SerializeField]
	private string _talentIcon;
	/// <summary>
	/// Freemium and premium prices per level, which Tower overwrites in place after applying any
	/// sale.
	/// </summary>
	[SerializeField]
	private List<int> _freemiumCosts = new List<int> {1000, 1500, 2000, 3000, 4000};
	[SerializeField]
	private List<int> _premiumCosts = new List<int> {0, 0, 0, 1, 2};

	public TowerTalent ()
	{
	
	}
	
	public string Title
	{
		get { return _title; }	
	}
	
	public string Description
	{
		get { return _description; }	
	}
	
	/// <summary>
	/// The setter replaces the list reference. Tower edits the returned list in place before
	/// assigning it back.
	/// </summary>
	public List<float> StatIncreases
	{
		get { return _statIncreases; }
		set { _statIncreases = value; }
	}
	
	public List<int> FreemiumCosts
	{
		get { return _freemiumCosts; }
		set { _freemiumCosts = value; }
	}
	
	public List<int> PremiumCosts
	{
		get { return _premiumCosts; }
		set { _premiumCosts = value; }
	}
	
	public TowerTalentName Talent
	{
		get { return _talent; }	
	}
	
	public string TalentIcon
	{
		get { return _talentIcon; }
	}
}
