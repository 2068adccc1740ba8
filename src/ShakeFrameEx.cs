using UnityEngine;

//======================================
// Steps the shake in FixedUpdate, as HoppingNumberEx does, for Boot.s_useFixedUpdate.
//======================================
public class ShakeFrameEx : ShakeFrame
{
	//======================================
	void Update()
	{
	}
	//======================================
	void FixedUpdate()
	{
		internalUpdate();
	}
}
