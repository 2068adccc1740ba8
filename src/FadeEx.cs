/*
 * Fade variant that steps both planes in FixedUpdate once they exist.
 */
using UnityEngine;

public class FadeEx : Fade {
		void Update(){
		}

		void FixedUpdate() {
			if( Fade.l_fade[1] != null ){
				l_fade[0].Update();
				l_fade[1].Update();
			}
		}
}
