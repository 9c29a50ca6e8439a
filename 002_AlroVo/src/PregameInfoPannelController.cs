/*
 * Info panel with a title and a wrapped description. When a button whose name contains "XButton"
 * is unpressed, it raises InfoPannelClosedEvent, then destroys itself and the InfoCover object.
 */
using System;
using UnityEngine;

public class PregameInfoPannelController : IButtonListener {

	[SerializeField] private TextMesh _titleText;
	[SerializeField] private WrappedTextMesh _descriptionText;
	
	public string Title{ 
		get{ return _titleText.text; }
		set{ _titleText.text = value;}
	}

	public string Description{
		get{ return _descriptionText.Text; }
		set{ _descriptionText.Text = value;}
	}

	public GameObject InfoCover { get; set; }

	private event Action _infoPannelClosedEvent;
	/// <summary>
	/// The explicit add and remove accessors let outside code subscribe and unsubscribe but not
	/// raise the event.
	/// </summary>
	public event Action InfoPannelClosedEvent {
		add {_infoPannelClosedEvent += value;}
		remove {_infoPannelClosedEvent -= value;}
	}

	public override void ButtonUnpressed (GUIButton button)
	{
		if (button.name.Contains("XButton")) {		
			if(_infoPannelClosedEvent != null) {
				_infoPannelClosedEvent();
			}
			Destroy(gameObject);

			Destroy(InfoCover);
		}
	}
}
