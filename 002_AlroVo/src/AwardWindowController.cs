/*
 * Shows a reward popup that grows out from the main camera, lists what was awarded and credits it
 * to the player's stored data. Start sorts the string list passed in through AwardedItems: grenade
 * and gem entries are counted, avatar entries are granted and shown as models, and the rest are
 * looked up as tower names. Each displayed item takes the next free entry of _awardPositions, and
 * all the names are joined into one wrapped text. StartAwardWindow parents the window to the
 * camera and runs ScaleRoutine to grow it. The AwardButton runs EndRoutine to shrink and destroy
 * it, while _scaling blocks a second close.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class AwardWindowController : IButtonListener
{
    enum AwardWindowType
    {
        TowerAward = 0,
        LevelUp
    }


	
	[SerializeField]
    private AwardWindowType _awardWindowType;

    [SerializeField]
    private float _scaleDivisor = 20f;

    [SerializeField]
    private Vector2 _screenPosition = new Vector2(480f, 330f);
	
    [SerializeField]
    private Transform _transform;

    [SerializeField]
    private WrappedTextMesh _textWrapper;

    [SerializeField]
    private Vector3 _startScale = new Vector3(0.1f, 0.1f, 1f);

    [SerializeField]
    private Vector3 _endScale = new Vector3(1f, 1f, 1f);

    [SerializeField]
    private Transform _grenadeBoxTransform;
    
	[SerializeField]
    private TextMesh _grenadeText1;
	
	[SerializeField]
    private TextMesh _grenadeText2;
	
    [SerializeField]
    private TextMesh _levelText;
    [SerializeField]
    private List<Transform> _awardPositions;
	
	[SerializeField]
	private Renderer _grenadeRenderer;
	
	[SerializeField]
	private Renderer _gemRenderer;

    // Members that are not serialized
	
    private bool _scaling;
    /// <summary>
    /// Current scale while animating; ScaleRoutine writes it to _transform every frame.
    /// </summary>
    private Vector3 _scale;
    private List<string> _awardedItems = new List<string>();
	private int _grenadesAwarded;
	private int _gemsAwarded;
	

    /// <summary>
    /// Write-only. Start removes grenade, gem and avatar entries from this list, and since the
    /// setter keeps the reference, the caller's list changes too.
    /// </summary>
    public List<string> AwardedItems
    {
        set { _awardedItems = value; }
    }

    private void Start()
    {
		// Collects the comma-separated names that Start passes to _textWrapper at the end.
		var itemAwardError = "";
		
        if (_awardWindowType == AwardWindowType.LevelUp)
        {
            _levelText.text = PlayerController.Instance.CurrentLevel.ToString();
        }

        // Every Start adds one to Premium before any award is handled, whatever the list holds.
        ++DataManager.Instance.Premium;
		
		
		List<string> removeItems = new List<string>();
        if (_awardedItems != null)
        {
            // Counts the award slots in use. It indexes _awardPositions and guards against running
            // past its end.
            int loadedPrefabs = 0;

            // Taken before any removal, so later checks use the original total.
            int itemCount = _awardedItems.Count;
			int avatarAwardCount = 0;
			
			// count amount of avatars awarded this session
			foreach (string item in _awardedItems) {
				if(item.ToLower().Contains("avatar")) {
					avatarAwardCount++;
				}
				
			}
			
			
            // show backwards
            for (int i = _awardedItems.Count - 1; i >= 0; --i)
            {
                string awardedItem = _awardedItems[i];
				
				
				// if grenade
                if (awardedItem.ToLower().Contains("grenade")) {
                    _grenadesAwarded++;

					_awardedItems.RemoveAt(i);
				} else if (awardedItem.ToLower().Contains("gem")) { // if gems
					_gemsAwarded++;
					
                    _awardedItems.RemoveAt(i);
				} else if (awardedItem.ToLower().Contains("avatar")) { // if avatar
                    GameObject loadedPrefab = Resources.Load(awardedItem) as GameObject;
                    if (loadedPrefab != null)
                    {
                        // Granted only when its prefab loads. CurrentAvatar is filled only if it
                        // was empty.
                        PlayerController.Instance.AddAvatar(awardedItem);

                        if (DataManager.Instance.CurrentAvatar == string.Empty)
                        {
                            DataManager.Instance.CurrentAvatar = awardedItem;
                        }

                        GameObject loadedObject = UnityEngine.Object.Instantiate(loadedPrefab) as GameObject;

                        if (loadedObject != null && loadedPrefabs < _awardPositions.Count)
                        {
                            if (itemCount == 1 || avatarAwardCount == 1)
                            {
                                // A lone item sits midway between the first two slots instead of
                                // on slot 0.
                                loadedObject.transform.position = (_awardPositions[0].position + _awardPositions[1].position)/2f;	
                            }
                            else
                            {
                                // Uses the next free award position.
                                loadedObject.transform.position = _awardPositions[loadedPrefabs].position;
                            }
                            
                            loadedObject.transform.parent = _transform;
                            ++loadedPrefabs;
                        if (itemAwardError.Length > 0)
                        {
                            itemAwardError += ", ";
                        }
                        // Cuts the last six characters before upper-casing; for example,
                        // "NinjaAvatar" becomes "NINJA AVATAR".
                        string avatarAwardedMessage = awardedItem.Substring(0, awardedItem.Length - 6).ToUpper() + " AVATAR";
                            itemAwardError += avatarAwardedMessage;
                        }
                    }
                    removeItems.Add(awardedItem);
                    // Avatar entries leave the list whether or not their prefab loaded.
                    _awardedItems.RemoveAt(i);
                }
            }
			
			// for grenades awarded
            if (_grenadesAwarded > 0 && loadedPrefabs < _awardPositions.Count) {
                if (itemAwardError.Length > 0)
                {
                    itemAwardError += ", ";
                }

                itemAwardError += _grenadesAwarded + " Grenades";

                if (_awardWindowType == AwardWindowType.LevelUp)
                {
                    // LevelUp windows always put the box at slot 2.
                    _grenadeBoxTransform.position = _awardPositions[2].position;
                }
                else
                {
                    _grenadeBoxTransform.position = _awardPositions[loadedPrefabs].position;
                }

                _grenadeText1.text = "x" + _grenadesAwarded;
                _grenadeText2.text = _grenadeText1.text;
                ++loadedPrefabs;
                
                DataManager.Instance.ConsumableGrenade += _grenadesAwarded;
                
            }
			
			else
			{
				DataManager.Instance.ConsumableGrenade += _grenadesAwarded;
			}
			
			// for gems awarded
			if(_gemsAwarded > 0) {
				
				// Gems reuse the grenade box and its labels and swap which renderer is visible.
				_grenadeRenderer.enabled = false;
				_gemRenderer.enabled = true;
                if (_awardWindowType == AwardWindowType.LevelUp)
                {
                    _grenadeBoxTransform.position = _awardPositions[2].position;
                }
                else if (loadedPrefabs < _awardPositions.Count)
                {
                    _grenadeBoxTransform.position = _awardPositions[loadedPrefabs].position;
                }
				_grenadeText1.text = "x" + _gemsAwarded;
				_grenadeText2.text = _grenadeText1.text;
                loadedPrefabs++;
				
                // Gems go into Premium on top of the one added at the start.
                DataManager.Instance.Premium += _gemsAwarded;
				
			}

            // Whatever remains is looked up as a tower name, front to back; entries that match no
            // tower are skipped.
            for (int i = 0; i < _awardedItems.Count; ++i)
            {
                Tower tower;

                string awardedItemTowerName = _awardedItems[i];

                if (TowerInfo.Instance.GetTower(awardedItemTowerName, out tower))
                {
                    if (itemAwardError.Length > 0)
                    {
                        itemAwardError += ", ";
                    }

                    // The title is listed even when no slot or box prefab is available.
                    itemAwardError += tower.TowerTitle;

                    if (tower.BoxPrefabName.Length > 0 && loadedPrefabs < _awardPositions.Count)
                    {
                        GameObject loadedPrefab = Resources.Load(tower.BoxPrefabName) as GameObject;
                        if (loadedPrefab != null)
                        {
                            GameObject loadedObject = UnityEngine.Object.Instantiate(loadedPrefab) as GameObject;
                            if (loadedObject != null)
                            {
                                // Centres the box based on the original item count only, whereas
                                // the avatar case also checks the avatar count.
                                if (itemCount == 1)
                                {
                                    loadedObject.transform.position = (_awardPositions[0].position + _awardPositions[1].position)/2f;
                                }
                                else
                                {
                                    loadedObject.transform.position = _awardPositions[loadedPrefabs].position;
                                }
                            loadedObject.transform.parent = _transform;
                                ++loadedPrefabs;
                            }
                        }
                    }
                }
            }
        }

        _textWrapper.Text = itemAwardError;
        _textWrapper.CalculateTextWrap();
		
    }

    /// <summary>
    /// Grows or shrinks _transform linearly by (end - start) * deltaTime * 3 per frame, so the
    /// change takes about a third of a second at any frame rate. Only x decides when to stop, and
    /// the direction comes from comparing the start and end x; equal x values skip the loop. From
    /// 0.1 to 1 at 60 frames a second, each frame adds about 0.045, so it takes about 20 frames
    /// before the scale snaps to the end value.
    /// </summary>
    IEnumerator ScaleRoutine(Vector3 startScale, Vector3 endScale, float divisor)
    {
        _scaling = true;

        _scale = startScale;
        _transform.localScale = startScale;
        Vector3 scaleChange = (endScale - startScale);
        while ((startScale.x > endScale.x && _scale.x > endScale.x) || (startScale.x < endScale.x && _scale.x < endScale.x))
        {
            yield return null;
            _scale += scaleChange*Time.deltaTime*3f;
            _transform.localScale = _scale;
        }
        _transform.localScale = endScale;

        _scaling = false;
    }

    IEnumerator EndRoutine()
    {
        // Shrinks from the end scale back to the start scale before the window is destroyed.
        yield return StartCoroutine(ScaleRoutine(_endScale, _startScale, _scaleDivisor));

        // ScaleRoutine clears _scaling when it finishes; setting it again stops the AwardButton
        // from starting a second close.
        _scaling = true;
        
        // for one frame, do nothing to avoid confusing the GUI Controller
        yield return null;
        
        GameObject.Destroy(gameObject);
    }

    public override void ButtonUnpressed(GUIButton button)
    {
        // Button names are matched exactly.
        switch (button.name)
        {
            case "AwardButton":
                if (!_scaling)
                {
                    StartCoroutine(EndRoutine());
                }
                break;

            case "shareFacebook":
                FortressSharingManager.Instance.FacebookScreenShare();
                break;

            case "shareEmail":
                EmailButton();
                break;
        }
    }

    private void EmailButton()
    {
        // The attachment name is the first eight characters of a new Guid string plus ".png", so
        // every share gets a random name.
        FortressSharingManager.Instance.EmailScreenshot(
                DataManager.Instance.EmailShareSubject,
                DataManager.Instance.EmailShareMessage,
                Guid.NewGuid().ToString().Substring(0, 8) + ".png");
    }

    public void StartAwardWindow()
    {
        var camera = CameraManager.MainCamera;

        // Parenting to the main camera keeps the popup fixed on screen; a local z of 5 places it
        // in front of the camera.
        _transform.parent = camera.transform;

        _transform.localPosition = new Vector3(_screenPosition.x, _screenPosition.y, 5f);

        StartCoroutine(ScaleRoutine(_startScale, _endScale, _scaleDivisor));

        // Saves the data once the window opens.
        DataManager.Instance.SaveDataLocally();
    }


}
