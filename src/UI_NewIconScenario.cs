using UnityEngine;

public class UI_NewIconScenario : MonoBehaviour {
	public UIButton IconNew;
	private bool mIsNew;
	
	// Use this for initialization
	void Awake() {
		// Starting as true makes the first Update hide the icon when no new scenario exists.
		mIsNew = true;
	}
	
	// Update is called once per frame
	void Update() {
		if (IconNew == null) {
			return;
		}
		
		bool tIsNew = Players.IsNewScenario();
		
		if (mIsNew != tIsNew) {
			IconNew.Hide(tIsNew ? false : true);
			mIsNew = tIsNew;
		}
	}
}
