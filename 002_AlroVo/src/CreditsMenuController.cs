/*
 * Builds a scrolling credits list. Awake spawns one text prefab per entry under _scrollObject,
 * spaced by _lineSpace. Start's coroutine then moves the list upward until _scrollEndY and
 * destroys this menu. The back button destroys it early.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CreditsMenuController : IButtonListener 
{
	[SerializeField]
	private float _lineSpace = -30f;
	[SerializeField]
	private float _scrollSpeed = 10f;
	[SerializeField]
	private float _scrollEndY = 1000f;
	[SerializeField]
	private Transform _scrollObject;
	[SerializeField]
	private List<GameObject> _textmeshPrefabs;
	
	[SerializeField]
	private List<string> _creditsList;
		
	private void Awake()
	{
		SpawnCredits();
	}
	
	private void Start()
	{
		StartCoroutine(ScrollRoutine());
	}
	
	private void SpawnCredits()
	{
		for(int i = 0; i < _creditsList.Count; i++)
		{
			string str = _creditsList[i];
			GameObject prefab = _textmeshPrefabs[0];
			
			// A line like "#2Team" uses prefab 2 if it exists and shows "Team". Index 0, a missing
			// index or an unparsed digit keeps prefab 0, but the two characters are still removed.
			if(str.Length > 1 && str[0] == '#')
			{
				int? index = SkyVu.Common.Parsers.ParseInt(str[1]);
				if(index != null && _textmeshPrefabs.Count > index.Value && index.Value > 0)
				{
					prefab = _textmeshPrefabs[index.Value];
				}
				str = str.Remove(0, 2);
			}
			
			GameObject go = Instantiate(prefab) as GameObject;
			go.transform.parent = _scrollObject;
			go.transform.localPosition = new Vector3(0,0 + (i * _lineSpace), 0);
			
			//do the formatting after we instantiate
			foreach(TextMesh t in go.GetComponentsInChildren<TextMesh>())
			{
				t.text = str;
			}
		}
	}
	
	IEnumerator ScrollRoutine()
	{
		// Scrolling uses Time.deltaTime, so a paused time scale would otherwise stop it.
		Time.timeScale = 1;
		Vector3 position = _scrollObject.transform.localPosition;
		Transform scrollTransform = _scrollObject.transform;
		// Waits one frame before moving.
		yield return null;
		
		while(position.y < _scrollEndY)
		{
			position.y += _scrollSpeed * Time.deltaTime;
			scrollTransform.localPosition = position;
			yield return null;
		}
		
		Destroy(gameObject);
	}
	
	public override void ButtonUnpressed (GUIButton button)
	{
		if(button.name == "BackButton")
		{
			Destroy(gameObject);
		}
	}
}
