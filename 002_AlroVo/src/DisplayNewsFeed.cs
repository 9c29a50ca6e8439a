/*
 * Requests news feed item 2 once at start. When a reply with a body arrives, each GUI pass draws
 * its title in a 100-pixel box near the top-right corner.
 */
using UnityEngine;
using SkyVuEngine.SkyVuNetwork.Client.Entities;

public class DisplayNewsFeed : MonoBehaviour {
    [SerializeField]
    private GUIStyle _style;

    private NewsFeedEntity _feed;
    private AlroVo.CallMethods _callMethods = new AlroVo.CallMethods();
	
    void Start () {
        _callMethods.GetNewsFeed(2, ".", ".", (NewsFeedEntity str) => _feed = str, null);
    }
	
    void Update () {
	
    }

    void OnGUI() {
        if(_feed != null && _feed.Body != null) {
            GUI.Box(new Rect(Screen.width - 110, 10, 100, 100), _feed.Title, _style);
        }
    }
}
