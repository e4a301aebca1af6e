/*
 * Swaps a level-select sprite between a selected image and an unlocked image. The level text comes
 * from the GameObject name after the "Selected" prefix, so Awake must run first. One-character
 * text gets a leading zero for the selected image, so "Selected7" uses "Select07" and
 * "unlocked_7".
 */
using UnityEngine;

public class LevelSelectGfx :MonoBehaviour {

    private tk2dSprite _sprite;
    private string _level;

    void Awake() {
        _sprite = GetComponent<tk2dSprite>();
        _level = gameObject.name.Substring("Selected".Length);
    }

    public void SetState(bool on) {
        if (on) {
            if (_level.Length == 1) {
                //we need to add a zero
                _sprite.spriteId = _sprite.GetSpriteIdByName("Select0" + _level);
            } else {
                _sprite.spriteId = _sprite.GetSpriteIdByName("Select" + _level);
            }
        } else {
            _sprite.spriteId = _sprite.GetSpriteIdByName("unlocked_" + _level);
        }
    }
}
