/*
 * Moves the world map avatar between numbered nodes by playing Animation clips, one clip per
 * segment. Clip i carries the avatar from node i to node i+1. Moving forward plays the current
 * node's clip forwards; moving back plays the previous clip in reverse. MoveToNodeRoutine steps
 * one node at a time and restarts itself until the target is reached. _isWalking blocks new moves
 * meanwhile and lets Update fall back to the idle sprite. The sprite is mirrored per node from the
 * two direction lists.
 */
using UnityEngine;

using System.Collections.Generic;
using System.Linq;
using System.Collections;


public class WorldMapPlayerController : MonoBehaviour {
	
		
		[SerializeField] private Transform _spriteTransform;
		[SerializeField] private tk2dAnimatedSprite _sprite;
		[SerializeField] private Animation _animation;
		/// <summary>
		/// Indexed by node; 0 keeps the original sprite scale and any other value mirrors it on x.
		/// </summary>
		[SerializeField] private List<int> _walkToDirection;
		[SerializeField] private List<int> _walkBackDirection;
		
		/// <summary>
		/// Filled in Awake in the Animation component's enumeration order, which sets which clip
		/// belongs to which segment.
		/// </summary>
		private List<string> _clipNames = new List<string>();
		
		[SerializeField] private string _walkSound = "sfx_map_travel";
		
		private bool _isWalking;
		
		private int _currentNode;
		
		private Vector3 _spriteScale;
		
		public int Node { get{ return _currentNode;} }
		
		public bool IsWalking { get{ return _isWalking;} }
		
		void Update ()
		{
			if(!_isWalking && !_sprite.isPlaying())
			{
				_sprite.Play("Idle");
			}
		}
		 
		void Awake()
		{
			LoadingMenuController.Instance.Disable();
			
			AudioController.Instance.LoadSound(_walkSound);
			
			foreach (AnimationState animationState in _animation) 
			{
           		_clipNames.Add(animationState.clip.name);
        	}
			
			_spriteScale = _spriteTransform.localScale;
			
			// Starting node from the current campaign and level, in blocks of ten per campaign.
			int current = ( CampaignManager.Instance.CurrentCampaign - 1 ) * 10 + ( CampaignManager.Instance.CurrentLevel - 1 );
			
			PlayFirstFrameOfAnimation(current);
			
			_sprite.Play("Idle");
			
			
		}
		
		public void MoveToNode(int node)
		{
			if(!_isWalking)
			{
				StartCoroutine(MoveToNodeRoutine(node));
			}
		}
		
		private void ChangeDirection(int direction)
		{
			if(direction == 0)
			{
				_spriteTransform.localScale = _spriteScale;
			}
			else
			{
				Vector3 test = _spriteScale;
				test.x = -test.x;
				_spriteTransform.localScale =  test;
			}
		}
		
		/// <summary>
		/// Poses the avatar at a node by playing that node's clip from time 0 at speed -1. A node
		/// past the last clip is clamped to it: with 20 clips, node 25 becomes 19, and _currentNode
		/// takes the clamped value. With no clips, nothing happens and _currentNode is unchanged.
		/// </summary>
		private void PlayFirstFrameOfAnimation(int node)
		{
			if(_clipNames.Count <= 0)
			{
				return;
			}
			
			if(_clipNames.Count <= node)
			{
				node = (_clipNames.Count - 1);
			}
			
			
			_animation[_clipNames[node]].time = 0.0f;
			_animation[_clipNames[node]].speed = -1.0f;
			_animation.Play(_clipNames[node]);
			_currentNode = node;	
			
		
		}
		
		/// <summary>
		/// Each run moves one node. Example: from node 2 to node 5 it plays clips 2, 3 and 4
		/// forwards; from 5 back to 3 it plays clips 4 and then 3 in reverse.
		/// </summary>
		private IEnumerator MoveToNodeRoutine(int node)
		{
			if(node > _currentNode)
			{
				AudioController.Instance.PlayCachedSound(_walkSound, 0.1f);
				
				if(!_isWalking)
				{
					_sprite.Play("Walk");
				}
				
				_isWalking = true;
				_animation[_clipNames[_currentNode]].time = 0.0f;
				_animation[_clipNames[_currentNode]].speed = 1.0f;
				_animation.Play(_clipNames[_currentNode]);
				
				_currentNode++;
				
				// The direction lookup is clamped, so nodes beyond the list reuse its last entry.
				ChangeDirection(_walkToDirection[Mathf.Clamp(_currentNode,0, _walkToDirection.Count - 1)]);
				
				// The step ends only when the path clip finishes. The walk sprite is restarted
				// whenever its animation stops in the meantime.
				while(_animation.isPlaying)
				{
					if(!_sprite.isPlaying())
					{
						_sprite.Play("Walk");
					}
					yield return null;
				}
				
				if(_currentNode < node)
				{
					StartCoroutine(MoveToNodeRoutine(node));
				}
				else
				{
					_isWalking = false;		
					_sprite.Play("Idle");			
				}
			}
			else if(node < _currentNode)
			{
				AudioController.Instance.PlayCachedSound(_walkSound, 0.1f);
				
				if(!_isWalking)
				{
					_sprite.Play("Walk");
				}
				_isWalking = true;
				// Reversing clip _currentNode-1 from its end carries the avatar back along the
				// segment it last walked.
				PlayReverseAnimation(_animation, _clipNames[_currentNode-1]);
			
				_currentNode--;
				
				ChangeDirection(_walkBackDirection[Mathf.Clamp(_currentNode,0, _walkBackDirection.Count - 1)]);
				
				while(_animation.isPlaying)
				{
					if(!_sprite.isPlaying())
					{
						_sprite.Play("Walk");
					}
					yield return null;
				}
				
				if(_currentNode > node)
				{
					StartCoroutine(MoveToNodeRoutine(node));
				} 
				else
				{
					_isWalking = false;	
					_sprite.Play("Idle");				
				}
			}
			else
			{
				// A target equal to the current node just clears the walking flag without moving.
				_isWalking = false;
			}
						
		}
		
		private void PlayReverseAnimation(Animation anim, string clipname)
	    {
	        anim[clipname].time = anim[clipname].length;
	        anim[clipname].speed = -1.0f;
	        anim.Play(clipname);
	    }
}
