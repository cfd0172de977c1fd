using UnityEngine;

public class UI_NewIconMonster : MonoBehaviour {
	public UIButton IconNew;
	private bool mIsNew;

	// Use this for initialization
	void Awake() {
		// Starting as true means the first Update hides the icon whenever nothing is new.
		mIsNew = true;
	}
	
	// Update is called once per frame
	void Update() {
		if (IconNew == null) {
			return;
		}
		
		// Shown when either a new monster or a new scenario exists.
		bool tIsNew = Enemies.IsNewMonster() || Enemies.IsNewScenario();
		
		if (mIsNew != tIsNew) {
			IconNew.Hide(tIsNew ? false : true);
			mIsNew = tIsNew;
		}
	}
}
