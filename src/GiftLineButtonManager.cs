/*
 * Passes a click on to man.DoAction, which picks the action from the row's mode.
 */
using UnityEngine;

public class GiftLineButtonManager : MonoBehaviour {
	
	public GiftLineManager 	man;


	void OnClick() {
		
		man.DoAction();
		
	}
	
}
