/*
 * Rescales a panel's children to the current screen once the screen height is known. The factor
 * koef combines multy, dialogsResolution and pixelSize. Each descendant except the root gets its
 * position scaled and rounded when it has one, its scale adjusted or made pixel perfect, its box
 * collider resized and any label's line width scaled.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PanelPositionInit : MonoBehaviour {
	private bool inited = false;
	
	void Start() {
		StartCoroutine(Init());
	}
	
	IEnumerator Init() {
		do {
			yield return new WaitForEndOfFrame();
		} while(GameController.Instance.screenHeight == 0);
		
		if ( !inited ) {
			inited = true;
			
			InitPositionsToScreen();
		}
	}
	
	public void InitPositionsToScreen() {
		float koef = (GameController.Instance.multy / GameController.Instance.dialogsResolution) * GameController.Instance.pixelSize;
		// A factor of exactly 1 leaves nothing to change.
		if (koef == 1f) {
			return;
		}
		
		Vector3 zeroVector = new Vector3(0f, 0f, 0f);
		Transform[] childs = gameObject.GetComponentsInChildren<Transform>();
		
		foreach(Transform childTransform in childs) {
			if (childTransform.transform == transform) {
				continue;
			}
			
			// Only children offset from their parent's origin are moved, with rounding, e.g. koef
			// 1.5 turns (10, -6) into (15, -9).
			if (childTransform.transform.localPosition.magnitude != zeroVector.magnitude) {
				Vector3 tempVector = childTransform.transform.localPosition;
				tempVector.x = Mathf.Round(tempVector.x * koef);
				tempVector.y = Mathf.Round(tempVector.y * koef);
				childTransform.transform.localPosition = tempVector;
				
				UITexture uiTexture = childTransform.transform.gameObject.GetComponent<UITexture>();
				
				// Textures get their scale multiplied and rounded; other objects are multiplied
				// only when their scale magnitude differs from that of (1,1,1), then NGUI
				// pixel-perfect sizing is applied.
				if (uiTexture != null) {
					tempVector = childTransform.transform.localScale;
					tempVector.x = Mathf.Round(tempVector.x * koef);
					tempVector.y = Mathf.Round(tempVector.y * koef);
					childTransform.transform.localScale = tempVector;
				} else {
					Vector3 temp = childTransform.transform.localScale;
					if (temp.magnitude != Vector3.one.magnitude) {
						childTransform.transform.localScale *= koef;
					}
					NGUITools.MakePixelPerfect(childTransform.transform);
				}
			} else {
				Vector3 temp = childTransform.transform.localScale;
				if (temp.magnitude != Vector3.one.magnitude) {
					childTransform.transform.localScale *= koef;
				}
				NGUITools.MakePixelPerfect(childTransform.transform);
			}
			
			BoxCollider collider = childTransform.transform.gameObject.GetComponent<BoxCollider>();
			if (collider != null) {
				collider.size *= koef;
			}
			
			UILabel label = childTransform.transform.gameObject.GetComponent<UILabel>();
			if (label != null) {
				label.lineWidth = (int)(label.lineWidth * koef);
			}
		}
	}
}
