/*
 * Static slots for the local and opponent heroes, which ResetHeros clears together.
 */
using UnityEngine;

public class MultiplayerHeroManager 
{
	/* ACCESSORS **********************/
	public static HeroBase LocalHero { get; set; }
	public static HeroBase OpponentHero { get; set; }
	
	/* PUBLIC FUNCTIONS **********************/
	public static void ResetHeros()
	{
		LocalHero = null;
		OpponentHero = null;
	}
}
