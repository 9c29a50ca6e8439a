using System.Collections;
using UnityEngine;

public class TileHighlight : MonoBehaviour 
{
	[SerializeField] private GameObject _arrow;
	[SerializeField] private GameObject _particleController;
	[SerializeField] private tk2dSprite _boxSprite;
	[SerializeField] private tk2dSprite _arrowSprite;
	[SerializeField] private ParticleSystem _particleSystem;

	[SerializeField] private float _timeToWaitUntilVisible = 0.05f;

	private Tile _currentTile;
	private bool _isVisible;

    /// <summary>
    /// Gets and sets the current tower.
    /// </summary>
    public BaseTowerController CurrentTower {get;set;}

    /// <summary>
    /// Gets and sets the current Tile.
    /// </summary>
    public Tile CurrentTile
    {
        get { return _currentTile; }
        set
        {
            // The tile is assigned after the colour check, so during the setter the field still
            // holds the previous tile.
            if (value != null)
            {
                ShowTileHighlight();

                Vector3 newPosition = value.transform.position;
                // z of -2 draws the highlight in front of the tile.
                newPosition.z = -2f;

                transform.position = newPosition;

                if (value.CanTowerBePlaced(CurrentTower))
                {
                    ShowTowerCanBePlaced();
                }
                else
                {
                    ShowTowerCanNotBePlaced();
                }
            }
            else
            {
                HideTileHighlight();
            }

            _currentTile = value;
        }
    }

	private void Start()
	{
		// Setting visible first forces HideTileHighlight to really disable the renderers at start,
		// whatever their scene state.
		_isVisible = true;
		
		HideTileHighlight();

		_isVisible = false;
	}
	
	/// <summary>
	/// Show tile highlight
	/// </summary>
	public void ShowTileHighlight()
	{
		if (!_isVisible)
		{
			gameObject.renderer.enabled = true;
			_arrow.renderer.enabled = true;
			_particleController.renderer.enabled = true;
			
			_isVisible = true;
		}
	}

	/// <summary>
	/// Hide tile highlight
	/// </summary>
	public void HideTileHighlight()
	{
		if (_isVisible)
		{
		    gameObject.renderer.enabled = false;
            _arrow.renderer.enabled = false;
            _particleController.renderer.enabled = false;

            _isVisible = false;

		}
	}

    /// <summary>
    /// Set highlight color to white.
    /// </summary>
    public void ShowTowerCanBePlaced()
    {
        // The colour is only written on change, so it is not reset every frame while dragging.
        if (_boxSprite.color != Color.white)
        {
            _boxSprite.color = Color.white;
            _arrowSprite.color = Color.white;
            _particleSystem.startColor = Color.white;
        }
    }

    /// <summary>
    /// Set highlight color to red.
    /// </summary>
    public void ShowTowerCanNotBePlaced()
    {
        if (_boxSprite.color != Color.red)
        {
            _boxSprite.color = Color.red;
            _arrowSprite.color = Color.red;
            _particleSystem.startColor = Color.red;
        }
    }

	
	/// <summary>
	/// Wait for x seconds before showing. This is a safety measure, if player drags fingers too quickly.
	/// </summary>
	/// <returns></returns>
	private IEnumerator WaitToBecomeVisible()
	{
		yield return new WaitForSeconds(_timeToWaitUntilVisible);
		
		// The tile is checked again after the wait, so a highlight cleared during the delay is not
		// shown.
		if (_currentTile != null)
		{
			ShowTileHighlight();
		}

	}
}
