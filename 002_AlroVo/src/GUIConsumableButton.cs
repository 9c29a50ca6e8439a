using UnityEngine;
using SkyVuEngine.SkyVuNetwork.Client.Entities;
using SkyVuEngine.Core.Event;
using SkyVuEngine.SkyVuNetwork.Client.Api;

/// <summary>
/// Represents a single consumable button in the GUI shop that manages the consumables.
/// </summary>
public class GUIConsumableButton : GUIButton
{
    /// <summary>
    /// A serialized field that stores the reference to consumable.
    /// </summary>
    [SerializeField]
    private Consumable _consumable;

    /// <summary>
    /// A serialized field that stores the type of consumable associated with this consumable button.
    /// </summary>
    [SerializeField]
    private ConsumableType _consumableType;

    /// <summary>
    /// Gets the type of consumable associated with this consumable button.
    /// </summary>
    public ConsumableType TypeOfConsumable
    {
        get { return _consumableType; }
    }

    /// <summary>
    /// Method that is invoked when a player clicks on the use consumable button.
    /// </summary>
    public void UseConsumable()
    {
        // Only the serialized consumable is activated. TypeOfConsumable plays no part in which
        // item is used, so the two inspector fields are not checked against each other.
        _consumable.Activate();
    }
}
