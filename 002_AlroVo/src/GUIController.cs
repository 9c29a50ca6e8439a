using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A GUI controller has control over all gui elements whose root in the hierarchy is the object that the controller
/// exists on. The controller does ray casting to detect when a gui object has been pressed.
/// </summary>
public class GUIController : MonoBehaviour
{
    /// <summary>
    /// A serialized field that stores the reference to <see cref="IButtonListener"/> instance that will be invoked when
    /// a button managed by the GUICOntroller is pressed.
    /// </summary>
    [SerializeField]
    private IButtonListener _listener;

    /// <summary>
    /// A serialized field that stores the <see cref="LayerMask"/> that will be used during the ray cast done to detect
    /// a button press. This LayerMask should contain only the layers where gui elements will reside in.
    /// </summary>
    [SerializeField]
    private LayerMask layerMask;

    /// <summary>
    /// A serialized <see cref="Camera"/> instance that is used during raycasting to detect button presses.
    /// </summary>
    [SerializeField]
    private Camera guiCamera;

    /// <summary>
    /// A flag that indicates whether this GUIController is active.
    /// </summary>
    public bool isActive = false;

    /// <summary>
    /// A static stack that holds all the active GUI controllers. During the initial creation of this GUIController, if
    /// there are any pre-existing GUIControllers in the stack, the controller in front of the stack will be disabled.
    /// When this GUIController is destroyed, it will be removed from the stack, and the next active controller in the
    /// stack will be enabled.
    /// </summary>
    static Stack<GUIController> controllerStack;

    /// <summary>
    /// Gets or sets the active GUI <see cref="Camera"/>.
    /// </summary>
    /// <value>The GUI <see cref="Camera"/>.</value>
    public Camera GUICamera
    {
        get
        {
            return guiCamera;
        }

        set
        {
            guiCamera = value;
        }
    }

    /// <summary>
    /// The currently selected button by this instance of the gui controller.
    /// </summary>
    private GameObject currentlySelectedButton;

    /// <summary>
    /// Gets the active GUI controller;
    /// </summary>
    /// <returns>The active controller.</returns>
    public static GUIController GetActiveController()
    {
        // Throws if no controller has started yet, because the stack is still null then. It also
        // throws once every controller has been destroyed and the stack is empty.
        return controllerStack.Peek();
    }

	/// <summary>
    /// Start this instance.
    /// </summary>
    void Start()
    {
        // The stack is static and shared by all controllers. The first controller to start creates
        // it.
        if (controllerStack == null)
        {
            controllerStack = new Stack<GUIController>();
        }

        if (controllerStack.Count > 0)
        {
            // Only the previous top needs deactivating; controllers deeper down were deactivated
            // when they were covered.
            controllerStack.Peek().isActive = false;
        }

        controllerStack.Push(this);
        isActive = true;

        // A camera assigned in the inspector or through GUICamera before Start skips this lookup.
        if (guiCamera == null)
        {
            // Looks for a child named "Camera" under the hierarchy root. It falls back to the main
            // camera when there is none.
            Transform cameraTransfrom = transform.root.Find("Camera");
            if (cameraTransfrom != null)
            {
                guiCamera = cameraTransfrom.camera;
            }
            else
            {
                guiCamera = CameraManager.MainCamera;
            }
        }
    }

    /// <summary>
    /// Called when this instance of the script is destroyed. Pops itself off the controllerStack and enables the next
    /// controller on the stack.
    /// </summary>
    void OnDestroy()
    {
        isActive = false;
        if (controllerStack == null || !controllerStack.Contains(this))
        {
            return;
        }

        Stack<GUIController> controllerTempStack = new Stack<GUIController>();
        // A controller whose Start never ran is not in the stack and has returned above. Entries
        // above it are moved aside and then pushed back, so their order is kept. Example:
        // destroying B in A,B,C (C on top) leaves A,C.
        while (controllerStack.Peek() != this)
        {
            controllerTempStack.Push(controllerStack.Peek());
            controllerStack.Pop();
        }

        controllerStack.Pop();

        while (controllerTempStack.Count > 0)
        {
            controllerStack.Push(controllerTempStack.Peek());
            controllerTempStack.Pop();
        }

        if (controllerStack.Count > 0)
        {
            GUIController controller = controllerStack.Peek();
            // A controller that Unity has already destroyed compares equal to null, so it stays
            // listed but is not reactivated.
            if (controller != null)
            {
                controller.isActive = true;
            }
        }
    }

    /// <summary>
    /// Releases the buttons.
    /// </summary>
    public void ReleaseButtons()
    {
        if (currentlySelectedButton != null)
        {
            currentlySelectedButton.SendMessage("OnButtonReleased", SendMessageOptions.DontRequireReceiver);
            currentlySelectedButton = null;
        }
    }

	/// <summary>
    /// Update this instance.
    /// </summary>
    void Update()
    {
        if (!isActive)
        {
            return;
        }
        
        // isActive is public and can be set from outside, so being top of the stack is checked as
        // well.
        if (this != controllerStack.Peek())
        {
            return;
        }

        if (Input.touchCount > 0)
        {
            // Only the first touch is used, and touch input takes precedence over the mouse.
            // Stationary and Canceled touches pass all flags false, which leaves the selection
            // unchanged.
            Touch touch = Input.touches[0];

            // Generate the ray to raycast against for this
            CheckPress(
                guiCamera.ScreenToWorldPoint(touch.position),
                touch.phase == TouchPhase.Began,
                touch.phase == TouchPhase.Moved,
                touch.phase == TouchPhase.Ended);
        }
        else if (Input.GetMouseButtonUp(0) || Input.GetMouseButtonDown(0) || Input.GetMouseButton(0))
        {
            // CheckPress tests began before moved and ended. If the button goes down and up in the
            // same frame, only the press is handled.
            CheckPress(
                guiCamera.ScreenToWorldPoint(Input.mousePosition),
                Input.GetMouseButtonDown(0),
                Input.GetMouseButton(0) && !Input.GetMouseButtonDown(0) && !Input.GetMouseButtonUp(0),
                Input.GetMouseButtonUp(0));
        }
    }

    /// <summary>
    /// Checks the press that was made and send the message to the button, if it exists.
    /// </summary>
    /// <param name="point">The touch or click point.</param>
    /// <param name="began">If set to <c>true</c> the press began this frame.</param>
    /// <param name="moved">If set to <c>true</c> the press moved this frame.</param>
    /// <param name="ended">If set to <c>true</c> the press ended this frame.</param>
    void CheckPress(Vector3 point, bool began, bool moved, bool ended)
    {
        // If the press just began, we want to check if we are pressing any buttons
        if (began)
        {
            // Create the ray to raycast against
            Ray ray = new Ray();
            // The ray starts 10 units back along z from the converted point and runs unbounded
            // along +z. This catches GUI colliders lying slightly in front of that point.
            ray.origin = point + new Vector3(0, 0, -10);
            ray.direction = new Vector3(0, 0, 1);

            RaycastHit hit;

            // Do the raycast
            if (Raycast(ray.origin, ray.direction, out hit, Mathf.Infinity, this.layerMask))
            {
                GUIButton button = hit.collider.gameObject.GetComponent<GUIButton>();

                // If button isn't null, then we raycasted into a button
                if (button != null)
                {
                    // If we still have a button currently selected that we didn't release, release it first 
                    // before handling the new button
                    if (currentlySelectedButton != null)
                    {
                        // Touching the already selected button again sends nothing, so
                        // OnButtonPressed is not repeated.
                        if (currentlySelectedButton.GetComponent<GUIButton>() != button)
                        {
                            currentlySelectedButton.SendMessage("OnButtonReleased", SendMessageOptions.DontRequireReceiver);
                            currentlySelectedButton = button.gameObject;
                            // The listener is reassigned on every press, so a button shared by
                            // several controllers reports to whichever one pressed it last.
                            button.Listener = _listener;
                            currentlySelectedButton.SendMessage("OnButtonPressed", SendMessageOptions.DontRequireReceiver);
                        }
                    }
                    else
                    {
                        currentlySelectedButton = button.gameObject;
                        button.Listener = _listener;
                        currentlySelectedButton.SendMessage("OnButtonPressed", SendMessageOptions.DontRequireReceiver);
                    }
                }
                // If we didn't raycast into a button, but still have a currently selected button, release it
                else if (currentlySelectedButton != null)
                {
                    currentlySelectedButton.SendMessage("OnButtonReleased");
                    currentlySelectedButton = null;
                }
            }
            else
            {
                // If we didn't raycast into a button, but still have a currently selected button, release it
                if (currentlySelectedButton != null)
                {
                    currentlySelectedButton.SendMessage("OnButtonReleased", SendMessageOptions.DontRequireReceiver);
                    currentlySelectedButton = null;
                }
            }
        }
        else if (moved)
        {
            Ray ray = new Ray();
            ray.origin = point + new Vector3(0, 0, -10);
            ray.direction = new Vector3(0, 0, 1);

            RaycastHit hit;

            if (Raycast(ray.origin, ray.direction, out hit, Mathf.Infinity, this.layerMask))
            {
                // Only the began branch selects a button. Sliding onto a button while none is
                // selected never presses it.
                if (currentlySelectedButton != null)
                {
                    GUIButton newButton = hit.collider.gameObject.GetComponent<GUIButton>();
                    GUIButton oldButton = currentlySelectedButton.GetComponent<GUIButton>();

                    //If the new button is not the same as the old button, release the button
                    if (newButton != oldButton || newButton == null)
                    {
                        currentlySelectedButton.SendMessage("OnButtonReleased", SendMessageOptions.DontRequireReceiver);
                        currentlySelectedButton = null;
                    }
                }
            }
            else
            {
                // If we didn't raycast into a button, but still have a currently selected button, release it
                if (currentlySelectedButton != null)
                {
                    currentlySelectedButton.SendMessage("OnButtonReleased", SendMessageOptions.DontRequireReceiver);
                    currentlySelectedButton = null;
                }
            }
        }
        else
        {
            // If the ended is true, we want to check if we are have a selected button to release
            if (ended)
            {
                if (currentlySelectedButton != null)
                {
                    // Only a press that stays on its button until the lift reaches here, and only
                    // that path sends OnButtonDepressed. Leaving the button or pressing another
                    // sends OnButtonReleased instead.
                    currentlySelectedButton.SendMessage("OnButtonDepressed", SendMessageOptions.DontRequireReceiver);
                    currentlySelectedButton = null;
                }
            }
        }
    }

    /// <summary>
    /// Does a ray cast.
    /// </summary>
    /// <returns><c>true</c>, if there was a hit, <c>false</c> otherwise.</returns>
    /// <param name="origin">The point of origin where the raycast will go from.</param>
    /// <param name="direction">The direction of the raycast.</param>
    /// <param name="hit">A <see cref="RaycastHit"/> instance.</param>
    /// <param name="distance">The distance that the raycast will go.</param>
    /// <param name="layerMask">The <see cref="LayerMask"/> that will be used during the raycast.</param>
    bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float distance, int layerMask)
    {
		// Do the raycast
		if (Physics.Raycast(origin, direction, out hit, distance, layerMask))
		{		
			GUIViewPortRayCastController viewportController = hit.collider.GetComponent<GUIViewPortRayCastController>();
            GUIFriendsMenuViewportCollider friendsMenuViewportController = hit.collider.GetComponent<GUIFriendsMenuViewportCollider>();
			
			if (viewportController != null)
			{
				// A hit on a viewport collider is not final. A second cast inside that viewport
				// replaces both the result and hit. The plain viewport controller wins if a
				// collider carries both components.
				return viewportController.RaycastInViewport(origin, direction, out hit, distance, layerMask);
			}

            if (friendsMenuViewportController != null)
            {
                return friendsMenuViewportController.RayCastInViewport(origin, direction, out hit, distance, layerMask);
            }

			return true;
		}

		return false;
    }
}
