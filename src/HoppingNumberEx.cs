/*
 * Runs the same animation from FixedUpdate. Its empty Update stops the per-frame call, so
 * internalUpdate runs once per physics step.
 */
using UnityEngine;

//======================================
// FixedUpdateで呼ぶ為に、継承し関数を再定義。
//	Unity(+Android)具合で処理落ちを検証する為で、
//	今はコストが掛かるので、本当は使わない方が良い。
//======================================
public class HoppingNumberEx : HoppingNumber
{
	public	HoppingNumberEx(){}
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
