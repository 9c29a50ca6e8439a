/*
 * Map picker. Releasing a map button opens the create-room menu as a child and hands it the chosen
 * map. XButton closes the picker.
 */
using UnityEngine;

public class MultiplayerSelectMapMenuController : IButtonListener
{
	[SerializeField]
	private	GameObject _createRoomMenuPrefab;
	
	public override void ButtonUnpressed (GUIButton button)
	{
		if (button.name.Contains ("FieldButton")) 
		{
			SelectMap (MatchMakingMap.Field);
		} else
		if (button.name.Contains ("CanyonButton")) 
		{
			SelectMap (MatchMakingMap.Canyon);
		} else
		if (button.name.Contains ("JungleButton")) 
		{
			SelectMap (MatchMakingMap.Jungle);
		} else 
		if (button.name.Contains ("RandomButton"))
		{
			// Truncating gives 0 to 3, and adding 1 gives 1 to 4, so case 0 is never reached. A 1
			// picks Canyon, a 2 picks Jungle, and 3 or 4 fall to Field. For example, 0.8 * 3 = 2.4
			// becomes 2, plus 1 is 3, which gives Field.
			int random = (int) (Random.value * 3) + 1;
			
			switch (random)
			{
				case 0:
					SelectMap(MatchMakingMap.Field);
					break;
				case 1:
					SelectMap(MatchMakingMap.Canyon);
					break;
				case 2:
					SelectMap(MatchMakingMap.Jungle);
					break;
				default:
					SelectMap(MatchMakingMap.Field);
					break;
			}
		} else if (button.name.Contains ("XButton")) 
		{
			Destroy(gameObject);
		}
	}
	
	private void SelectMap (MatchMakingMap map)
	{
		GameObject instance = (GameObject)Instantiate(_createRoomMenuPrefab);
		instance.transform.parent = transform;
		instance.transform.localPosition = new Vector3(0,0,-2);
		
		MultiplayerCreateRoomMenuController menu = instance.GetComponent<MultiplayerCreateRoomMenuController>();
		
		menu.Map = map;
	}
}
