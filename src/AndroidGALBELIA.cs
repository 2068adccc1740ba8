/*
 * Android side of the UnityGALBELIA operations: each public call returns a GALBELIAOperation at
 * once and fills it from a coroutine on the shared object. The coroutine calls a static method of
 * the Java plugin class, polls the returned Java object each frame, copies its result fields onto
 * the operation and marks it done. The Java method and field names come from small numbers via
 * GetMethodName.
 */
using System;
using System.Collections;

using UnityEngine;

class AndroidGALBELIA : UnityGALBELIA
{
	private const int methodNo_SQMKinit = 0;
	private const int methodNo_getInfo = 1;
	private const int methodNo_getDistCode = 2;
	private const int methodNo_verifyCode = 3;

	private const int memberNo_isDone = 0;
	private const int memberNo_success = 1;
	private const int memberNo_responseCode = 2;
	private const int memberNo_resultMessage = 3;

	private static readonly string GALBELIAPluginClass = "com.evvator.a.a";
	private static readonly string GALBELIAOperationClass = "com.evvator.a.b";
	private AndroidJavaClass androidJavaClass;
	/// <summary>
	/// Static, so plugin init runs once; the flag clears only when init succeeds, so a failed init
	/// is run again by the next instance.
	/// </summary>
	private static bool __internal_require_initialize = true;

	public AndroidGALBELIA()
	{
		if (__internal_require_initialize)
		{
			try
			{
				// If the plugin class cannot be loaded or the init call throws, the exception is
				// swallowed; androidJavaClass may then be null, and later operations end with
				// isDone set but no result copied.
				this.androidJavaClass = new AndroidJavaClass(GALBELIAPluginClass);
				androidJavaClass.CallStatic(GetMethodName(methodNo_SQMKinit));
				__internal_require_initialize = false;
			}
			catch (Exception)
			{
			}
		}
		else
		{
			this.androidJavaClass = new AndroidJavaClass(GALBELIAPluginClass);
		}
	}

	~AndroidGALBELIA()
	{
		// androidJavaClass is null when the plugin class could not be found.
		if (androidJavaClass != null)
		{
			androidJavaClass.Dispose();
		}
	}

	public override GALBELIAOperation GetInfoOperation(int listType)
	{
		GALBELIAOperation operation = new GALBELIAOperation();
		UnitySharedObject.GetSharedObject().StartCoroutine(ExecuteGALBELIAOperation(operation, methodNo_getInfo, listType));

		return operation;
	}

	public override GALBELIAOperation GetDistCodeOperation(string campaignId)
	{
		GALBELIAOperation operation = new GALBELIAOperation();
		UnitySharedObject.GetSharedObject().StartCoroutine(ExecuteGALBELIAOperation(operation, methodNo_getDistCode, campaignId));

		return operation;
	}

	public override GALBELIAOperation VerifyCodeOperation(string campaignId, string passCode)
	{
		GALBELIAOperation operation = new GALBELIAOperation();
		UnitySharedObject.GetSharedObject().StartCoroutine(ExecuteGALBELIAOperation(operation, methodNo_verifyCode, campaignId, passCode));

		return operation;
	}

	/// <summary>
	/// args are passed straight to the plugin call, so their count and types must match the Java
	/// method chosen by pluginMethodNameNo.
	/// </summary>
	private IEnumerator ExecuteGALBELIAOperation(GALBELIAOperation operation, int pluginMethodNameNo, params object[] args)
	{
		try
		{
			using (AndroidJavaObject instance = this.androidJavaClass.CallStatic<AndroidJavaObject>(GetMethodName(pluginMethodNameNo), args))
			{
				// Checked once per frame; the operation stays pending until the Java side sets
				// this flag.
				while (!instance.Get<bool>(GetMemberName(memberNo_isDone)))
				{
					yield return null;
				}
				operation.success = instance.Get<bool>(GetMemberName(memberNo_success));
				operation.responseCode = instance.Get<int>(GetMemberName(memberNo_responseCode));
				operation.resultMessage = instance.Get<string>(GetMemberName(memberNo_resultMessage));
			}
		}
		finally
		{
			// Set in finally so callers waiting on isDone are released even when the plugin call
			// or polling throws.
			operation.isDone = true;
		}
	}

	private string GetMethodName(int methodNo)
	{
		// Maps 0 to "a", 1 to "b" and so on; for example methodNo_verifyCode (3) gives "d".
		return "" + (char)('a' + methodNo);
	}

	private string GetMemberName(int memberNo)
	{
		// Members use the same letter scheme, so memberNo_responseCode (2) reads the Java field
		// "c".
		return GetMethodName(memberNo);
	}
}
