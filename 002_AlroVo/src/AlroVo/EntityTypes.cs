/*
 * Declares the EntityTypes enumeration, with Error fixed at zero as its default value.
 */
namespace AlroVo {
    public enum EntityTypes
    {
    	Error = 0, 
    	/// <summary>
    	/// Account and each later member count up from 1, so reordering renumbers them.
    	/// </summary>
    	Account, 
    	Achievement, 
    	BuddyListBatch, 
    	BuddyList, 
    	Category, 
    	GameCurrencyConversion, 
    	GameItemAttribute, 
    	GameItem, 
    	GameSale, 
    	GameSetting, 
    	IapPackage, 
    	LeaderBoard, 
    	NewsFeed, 
    	Ping, 
    	RankingSystem, 
    	UserAchievement, 
    	UserEconomy, 
    	UserEconomyHistory, 
    	User, 
    	UserGameItem, 
    	UserLeaderBoard
    }
}
