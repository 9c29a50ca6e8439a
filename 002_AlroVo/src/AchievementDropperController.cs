/*
 * Shows queued achievement banners one at a time through a persistent singleton. ShowAchievement
 * appends an achievement that is not already queued, and starts the display coroutine when none is
 * running. The coroutine fills the title, points and description texts from the head of the queue.
 * It plays the drop animation forward, holds it, plays it in reverse, then dequeues the entry and
 * restarts itself for the next one. The camera stays on only while the queue is being shown.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Object = SkyVuEngine.SkyVuNetwork.Client.IO.Object;

public class AchievementDropperController : MonoBehaviour 
{
	[SerializeField] private List<TextMesh> _titleText;
	[SerializeField] private List<TextMesh> _pointsText;
	[SerializeField] private WrappedTextMesh _descriptionText;
	[SerializeField] private Animation _animation;
	[SerializeField] private Camera _camera;
	[SerializeField] private BadgeRendererController _badgeRendererController;

	private bool _isShowing;
	[SerializeField] private float _achievementDisplayTime = 4f;
	[SerializeField] private string _achievementSound = "sfx_achievement";
	[SerializeField] private string _bottomAnimation = "AchievementDrop";
	[SerializeField] private string _topAnimation = "AchievementDropTop";
	
	private List<GameAchievement> _achievements = new List<GameAchievement>();

	/// <summary>
	/// Gets instance of AchievementDropper.
	/// </summary>
	public static AchievementDropperController Instance { get; private set; }

	private void Start()
	{
		if (Instance == null)
		{
			Instance = this;
		}
		else
		{
			// Keeps the first instance; any later copy, such as one from a reloaded scene, removes
			// itself.
			Destroy(gameObject);
			return;
		}
		
		DontDestroyOnLoad(gameObject);
	}

	/// <summary>
	/// Show achievement animation.
	/// </summary>
	/// <param name="achievement"> Achievement to show </param>
	/// <param name="delay"> Seconds to wait before showing </param>
	/// <param name="onTop"> Whether to drop from the top </param>
	public void ShowAchievement(GameAchievement achievement, float delay = 0, bool onTop = false)
	{
		AudioController.Instance.LoadSound(_achievementSound);

		if (!_achievements.Contains(achievement))
		{
			_achievements.Add(achievement);

			// The chosen animation takes effect only if this call starts the coroutine; entries
			// queued while it runs reuse the animation already playing.
			string currentAnimation = _bottomAnimation;
			if (onTop) 
			{
				currentAnimation = _topAnimation;
			}

			if (!_isShowing)
			{
				_isShowing = true;

				StartCoroutine(ShowAchievementRoutine(currentAnimation, delay));
			}
		}
	}

	private IEnumerator ShowAchievementRoutine(string anim, float delay = 0)
	{
		_isShowing = true;

		_camera.enabled = true;

		yield return new WaitForSeconds(delay);

		if (_achievements.Count > 0)
		{
			GameAchievement achievement = _achievements[0];

			_badgeRendererController.SetupBadge(achievement.Score);

			foreach (TextMesh txt in _titleText)
			{
				txt.text = achievement.Title.ToUpper();
			}

			foreach (TextMesh txt in _pointsText)
			{
				txt.text = achievement.Score.ToString();
			}

			_descriptionText.Text = achievement.Description.ToUpper();

	        _animation[anim].time = 0f;
	        _animation[anim].speed = 1;

	        _animation.Play(anim);

			AudioController.Instance.PlayCachedSound(_achievementSound, 0.1f);
			
			// With an animation of length L and the default 4 s hold, each banner takes L + 4 + L
			// seconds in total.
			yield return new WaitForSeconds(_animation[anim].length);
			
			yield return new WaitForSeconds(_achievementDisplayTime);
			
			// Starting at the end with speed -1 plays the same clip backwards to retract the
			// banner.
			_animation[anim].time = _animation[anim].length;
	        _animation[anim].speed = -1;
			
			_animation.Play(anim);
			
			yield return new WaitForSeconds(_animation[anim].length);
			
			_achievements.RemoveAt(0);
			
			if (_achievements.Count > 0)
			{
				// The next entry follows after a 1 s gap; breaking here leaves _isShowing and the
				// camera on for it.
				StartCoroutine(ShowAchievementRoutine(anim, 1.0f));
				yield break;
			}
			else
			{
				yield return null;
			}
		}

		_isShowing = false;

		_camera.enabled = false;
	}
}
