/*
 * Base listener with empty virtual button callbacks for subclasses to override; TextInput only
 * waits one frame.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class IButtonListener : MonoBehaviour 
{
	public virtual void ButtonPressed(GUIButton button){}
	public virtual void ButtonUnpressed(GUIButton button){}
	public virtual void ButtonReleased(GUIButton button){}
	
	protected IEnumerator TextInput(TextMesh inputField){
		yield return null;
	}
}
