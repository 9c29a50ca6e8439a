/*
 * One day's reward tile. Setting Amount updates both text meshes. Award highlights the tile, adds
 * the serialized amount to the DataManager counter chosen by the serialized reward type, and
 * saves.
 */
using UnityEngine;

public class DailyRewardBoxController : MonoBehaviour
{
    #region Privates
    [SerializeField]
    private TextMesh _amountText = null;
    [SerializeField]
    private TextMesh _amountTextBack = null;
    [SerializeField]
    private TextMesh _dayText = null;
    [SerializeField]
    private TextMesh _dayTextBack = null;
    [SerializeField]
    private Renderer _highlightRenderer = null;

    [SerializeField]
    private DailyRewardType _rewardType = DailyRewardType.Freemium;
    [SerializeField]
    private int _awardAmount = 0;

    private enum DailyRewardType
    {
        Freemium,
        Premium,
        Grenade
    }
    #endregion

    #region Properties
    public string RewardType
    {
        get { return _awardAmount.ToString(); }
    }

    public int Amount 
    {
        get { return _awardAmount; }
        set 
        { 
            // The same string goes to both text meshes, so an amount of 250 shows "250" on each.
            _awardAmount = value;
            _amountText.text = _awardAmount.ToString();
            _amountTextBack.text = _amountText.text;
        }
    }
    #endregion

    #region Methods
    public void Highlight()
    {
        _highlightRenderer.enabled = true;
    }

    public void Award()
    {
        Highlight();

        // An amount of 0 still highlights the tile and saves without changing any counter.
        switch (_rewardType)
        {
            case DailyRewardType.Freemium:
                {
                    DataManager.Instance.Freemium += _awardAmount;   
                }
                break;

            case DailyRewardType.Premium:
                {
                    DataManager.Instance.Premium += _awardAmount;                      
                }
                break;
                
            case DailyRewardType.Grenade:
                {
                    DataManager.Instance.ConsumableGrenade += _awardAmount;                      
                }
                break;  
        }

        // Saved after the switch, so every reward type is persisted.
        DataManager.Instance.SaveDataLocally();
    }
    #endregion
}
