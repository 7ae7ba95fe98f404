/*
 * Loads the scene named in the static NextLevel, or Menu when unset, with activation held back.
 * The scene activates once loading passes 0.8 and either a key is pressed or MinTime seconds have
 * passed since the first Update.
 */
using UnityEngine;

[AddComponentMenu("FlightSys/Components/Loading Manager")]
public class LoadingManager : MonoBehaviour {
	public float MinTime = 4;
	
	public static string NextLevel = null;
	
	private float? m_timer = null;
	
	private AsyncOperation m_asyncOp;
	
	private string m_nextLevel;

	// Use this for initialization
	private void Start () {
		Resources.UnloadUnusedAssets();
		System.GC.Collect();
		
		m_nextLevel = NextLevel;
		if(string.IsNullOrEmpty(m_nextLevel)) {
			m_asyncOp = Application.LoadLevelAsync("Menu");
		} else {
			m_asyncOp = Application.LoadLevelAsync(m_nextLevel);
		}
		
		m_asyncOp.allowSceneActivation = false;
	}
	
	private void Update() {
		if(!m_timer.HasValue) {
			m_timer = Time.time + MinTime;
		}
		// Unity holds progress at 0.9 while activation is held back, so this checks that loading
		// is nearly or fully done.
		if(m_asyncOp.progress > 0.8f) {
			if(Input.anyKeyDown || Time.time > m_timer.Value) {
				m_asyncOp.allowSceneActivation = true;
				m_timer = float.MaxValue;
			}
		}
	}
}
