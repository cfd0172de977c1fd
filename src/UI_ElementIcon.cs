/*
 * Shows one element icon under this object, picked by using the element type's numeric value as an
 * index into Icons. Setting a new type destroys the previous icon first.
 */
using UnityEngine;

public class UI_ElementIcon : MonoBehaviour {

	public UIButton[] Icons;
	private UIButton mIcon;

	public void SetElementType(ELEMENT_TYPE iType) {
		
		RemoveIcon();
		
		mIcon = (UIButton)Instantiate(Icons[(int)iType], Vector3.zero, Quaternion.identity);
		Vector3 prefabScale = mIcon.transform.localScale;
		mIcon.transform.parent = this.transform;
		mIcon.transform.localPosition = Vector3.zero;
		mIcon.transform.localRotation = Quaternion.identity;
		mIcon.transform.localScale = prefabScale;
		
	}
	
	public void RemoveIcon() {
		
		if (mIcon != null) {
			Destroy(mIcon.gameObject);
			mIcon = null;
		}
		
	}

}
