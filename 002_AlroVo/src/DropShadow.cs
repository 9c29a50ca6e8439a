/*
 * On start, negates the local z offset when the parent has a nonzero y rotation; unparented
 * objects are left unchanged.
 */
using UnityEngine;

public class Dropshadow : MonoBehaviour
{
		void Start ()
		{
			if (this.transform.parent != null) 
				{
					if(this.transform.parent.rotation.eulerAngles.y != 0){
						transform.localPosition = new Vector3(transform.localPosition.x , transform.localPosition.y, transform.localPosition.z* -1);
					}
				}
		}
}
