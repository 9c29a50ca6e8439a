using UnityEngine;
using System.Collections.Generic;

public class BadgeRendererController : MonoBehaviour 
{
	[SerializeField]
	private List<tk2dSprite> _badgeBaseSprites;
	
	[SerializeField]
	private List<Renderer> _badgeRenderers;
	
	//badge percentages depend on this number.
	[SerializeField]
	private int _achievementPointCeiling = 100;
	
	[SerializeField]
	private int _badgeRenderFloor = 10;

	public void SetupBadge( int points ) 
	{
		if( _badgeRenderers.Count > 0 )
		{
			// Example with floor 10 and ceiling 100: 55 points gives (55-10)/90 = 0.5, and with 4
			// renderers that is index 2, so renderers 0 to 2 show.
			float percentBadge = (float)(points - _badgeRenderFloor)/(float)(_achievementPointCeiling - _badgeRenderFloor);
			// Below the floor the value becomes -1 so the truncated index is negative and
			// none show.
			if(points < _badgeRenderFloor)
				percentBadge = -1f;
			int rendersToUse = (int)(percentBadge * _badgeRenderers.Count);
		
			for( int i = 0; i < _badgeRenderers.Count;++i )
			{
				// Comparing with <= means at least renderer 0 shows once points reach the floor.
				_badgeRenderers[i].enabled = i <= rendersToUse;
		
			}
		}
		
	}
	
	
	
	
	public void HideBadge()
	{
		foreach( Renderer r in _badgeRenderers)
		{
			r.enabled = false;
		}
		foreach(tk2dSprite s in _badgeBaseSprites)
		{
			s.color = new Color(1,1,1,0.5f);
		}
	}
	
}
