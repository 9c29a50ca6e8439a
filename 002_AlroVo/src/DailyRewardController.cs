/*
 * Daily reward popup driven by one Animation. StartDailyReward plays the clip forward, then awards
 * the box indexed by DataManager.DayPlayed. The continue button plays the clip in reverse and
 * destroys the popup. While either routine runs, _isAnimating makes the continue button do
 * nothing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DailyRewardController : IButtonListener
{
    #region Privates
    [SerializeField]
    private TextMesh _titleText = null;
    [SerializeField]
    private TextMesh _titleTextBack = null;
    [SerializeField]
    private Animation _animation = null;
    [SerializeField]
    private List<DailyRewardBoxController> _dailyRewardBoxes = null;

    private bool _isAnimating = false;
    #endregion

    #region Overriden Methods
    public override void ButtonUnpressed(GUIButton button)
    {
        if (button.name == "ContinueButton")
        {
            if (!_isAnimating)
            {
                StartCoroutine(DisappearRoutine());
            }
        }
    }
    #endregion

    #region Methods
    public void StartDailyReward()
    {
        StartCoroutine(AppearRoutine());
    }

    private void Reward()
    {
        // DayPlayed is used as a 0-based index. A value of 2 awards the third box, and values at
        // or past the box count award nothing.
        if (DataManager.Instance.DayPlayed < _dailyRewardBoxes.Count)
        {
            _dailyRewardBoxes[DataManager.Instance.DayPlayed].Award();
        }
    }
    #endregion

    #region IEnumerators
    private IEnumerator DisappearRoutine()
    {        
        // Setting Time.timeScale to 3 makes the clip play at triple speed. Neither routine sets
        // the scale back.
        Time.timeScale = 3.0f;
        _isAnimating = true;
        yield return null;
                
        // Starting at the clip's full length with speed -1 makes the clip run from end to start.
        _animation[_animation.clip.name].time = _animation[_animation.clip.name].length; // jump to the end            
        _animation[_animation.clip.name].speed = -1; // and set it to go backwards
        _animation.Play();

        while (_animation.isPlaying)
        {
            yield return null;
        }

        // One more frame passes after playback stops before the flag is cleared and the popup is
        // destroyed.
        yield return null;
        _isAnimating = false;

        Destroy(this.gameObject);
    }

    private IEnumerator AppearRoutine()
    {
        Time.timeScale = 3.0f;
        _isAnimating = true;
        yield return null;
        
        _animation.Play();

        while (_animation.isPlaying)
        {
            yield return null;
        }

        _isAnimating = false;

        // The reward is given only after the appear animation finishes, and its result is saved by
        // the box's Award.
        Reward();
    }
    #endregion
}
