/*
 * Same credits page, with scrolling driven from FixedUpdate instead of Update.
 */
using UnityEngine;

public class EndrollEx : Endroll {
	void Update(){
		
	}

	void FixedUpdate() {
		internalUpdate();
	}
}
