/*
 * Base for cloud saving: status properties that drivers set through protected setters, a factory
 * choosing folder and driver, and empty coroutine operations for drivers to override.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Zenrefen;

public class UnityCloud
{
    /// <summary>
    /// Static and shared by every driver; Create overwrites it for a nonzero language count, which
    /// also affects drivers made earlier.
    /// </summary>
    public static string folderName = "DQ6J";
    public bool isSucceeded { get; protected set; }
	public bool isAuthorized { get; protected set; }
	public byte[] bytes { get; protected set; }
	public bool result { get; protected set; }
	public int errorCode { get; protected set; }
	public string errorMessage { get; protected set; }

	/// <summary>
	/// errorCode values; other codes are HTTP-like (401, 404, 408).
	/// </summary>
	public static class ErrorCode
	{
		public const int SUCCEEDED = 0;
	}

	protected UnityCloud ()
	{
	}

	public void ClearBytes ()
	{
		bytes = null;
	}


	/// <summary>
	/// Both branches build the same driver; they differ only in the folder name set for a nonzero
	/// language count.
	/// </summary>
	public static UnityCloud Create ()
	{
		if (GetLangages.m_langagesNumber != 0) {
			UnityCloud.folderName = "DQ6";
			return new GoogleDriveDriver ( "YOUR_GOOGLE_CLIENT_ID.apps.googleusercontent.com" );
		}
		return new GoogleDriveDriver ( "YOUR_GOOGLE_CLIENT_ID.apps.googleusercontent.com" );
	}

	public virtual IEnumerator Auth () { yield break; }

	public virtual IEnumerator Upload ( string title, byte[] data ) { yield break; }
	public virtual IEnumerator Download ( string title ) { yield break; }
	public virtual IEnumerator IsNewer ( string title, DateTime local ) { yield break; }
	public virtual IEnumerator Delete ( string title ){ yield break; }
}
