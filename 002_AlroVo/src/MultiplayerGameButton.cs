/*
 * Shows one joinable room as a list entry. Populate stores the room's full name, map, lock state
 * and password, and sets the label, map animation and lock icon from them. The list menu reads
 * these back through the getters when joining and calls Select or Deselect to move the highlight.
 */
using UnityEngine;
using System.Collections.Generic;

public class MultiplayerGameButton : MonoBehaviour {
    [SerializeField]
    private tk2dAnimatedSprite _levelAnimatedSprite;

    [SerializeField]
    private tk2dSprite _backgroundSprite;

    /// <summary>
    /// This needs to be a list since there's one in the front and one on the back
    /// </summary>
    [SerializeField]
    private List<TextMesh> _gameNameTextMeshes;

    [SerializeField]
    private Renderer _lockRenderer;

    [SerializeField]
    private Material _textSelectedMaterial, _textNormalMaterial;

    [SerializeField]
    private int _maxDisplayedCharacters = 9;

    private string _gameName, _password;

    private MatchMakingMap _map;

    /// <summary>
    /// Lock state has no field of its own; it is read from whether the lock icon renderer is
    /// enabled, as set by Populate.
    /// </summary>
    public bool IsLocked {
        get {
            return _lockRenderer.enabled;
        }
    }

    public string GameName {
        get {
            return this._gameName;
        }
    }

    public string Password {
        get {
            return this._password;
        }
    }

    public MatchMakingMap Map {
        get {
            return _map;
        }
    }

    public void Select() {
        SetSelectedMaterial();
    }

    public void Deselect() {
        SetNormalMaterial();
    }

    public void Populate(string name, MatchMakingMap map, bool locked, string password) {
        SetGameName(name);
        SetMap(map);
        SetLockRenderer(locked);
        _password = password;
    }

    private void SetMap(MatchMakingMap map) {
        _map = map;
        // Only Canyon and Jungle have their own animation clips; every other map value plays the
        // "Field" clip.
        switch(map) {
            case MatchMakingMap.Canyon:
                _levelAnimatedSprite.Play("Canyon");
                break;
            case MatchMakingMap.Jungle:
                _levelAnimatedSprite.Play("Jungle");
                break;
            default:
                _levelAnimatedSprite.Play("Field");
                break;
        }
    }

    /// <summary>
    /// The full name is kept for joining, but the label is cut: with the default limit of 9, an
    /// 11-character name shows its first 9 characters followed by "...".
    /// </summary>
    private void SetGameName(string name) {
        _gameName = name;
        if(name.Length > _maxDisplayedCharacters)
            name = name.Substring(0, _maxDisplayedCharacters) + "...";

        foreach(TextMesh textMesh in _gameNameTextMeshes)
            textMesh.text = name;
    }

    private void SetLockRenderer(bool val) {
        _lockRenderer.enabled = val;
    }

    /// <summary>
    /// The background goes to full white, and a text switches to the selected material only if its
    /// current color matches the normal material's color, so texts in any other material are left
    /// alone.
    /// </summary>
    private void SetSelectedMaterial() {
        _backgroundSprite.color = new Color(1, 1, 1, 1);

        foreach(TextMesh textMesh in _gameNameTextMeshes) {
            if(textMesh.renderer.material.color == _textNormalMaterial.color)
                textMesh.renderer.material = _textSelectedMaterial;
        }
    }

    /// <summary>
    /// This reverses Select: the background is dimmed to 80% gray, and only texts colored like the
    /// selected material go back to the normal one.
    /// </summary>
    private void SetNormalMaterial() {
        _backgroundSprite.color = new Color(0.8f, 0.8f, 0.8f, 1);

        foreach(TextMesh textMesh in _gameNameTextMeshes) {
            if(textMesh.renderer.material.color == _textSelectedMaterial.color)
                textMesh.renderer.material = _textNormalMaterial;
        }
    }
}
