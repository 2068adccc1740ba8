/*
 * Implements cloud saving on Google Drive as Unity coroutines that keep files by title inside the
 * folder named by UnityCloud.folderName. Upload, Download, IsNewer and Delete each look up the
 * folder with a title query, list its children and take the first untrashed file with the wanted
 * title before acting on it. Every drive call goes through GoogleDriveMethod, which resets and
 * then sets isSucceeded, errorCode and errorMessage, so after an operation these describe its last
 * drive call. Two statics let an authorization that timed out continue in a later instance.
 */
using UnityEngine;
using System;
using System.IO;
using System.Text;
using System.Collections;
using JsonFx.Json;
using System.Collections.Generic;
using Ionic.Zlib;
using System.Security.Cryptography;
using Zenrefen;

class GoogleDriveDriver : UnityCloud
{
	protected GoogleDrive drive;
	/// <summary>
	/// Drive and in-progress authorization left by a timed-out Auth; the constructor takes the
	/// drive and Auth reuses the enumerator, so the flow resumes instead of restarting.
	/// </summary>
	static GoogleDrive s_auth_drive;
	static IEnumerator s_auth_ienumerator;

	public GoogleDriveDriver ( string clientID )
	{
		if (s_auth_drive != null) {
			drive = s_auth_drive;
		}
		else{
			drive = new GoogleDrive ();
			drive.ClientID = clientID;
			drive.ClientSecret = string.Empty;
		}
	}

	public override IEnumerator Auth ()
	{
		if (s_auth_ienumerator == null) {
			s_auth_ienumerator = GoogleDriveMethod (drive.Authorize ());
		}

		// Steps the shared authorization at most 900 times per call, yielding a frame between
		// steps; a finished run clears both statics.
		for (int timeout = 900; timeout > 0; timeout--) {
			if (s_auth_ienumerator.MoveNext ()) {
				yield return 0;
			} else {
				isAuthorized = isSucceeded && drive.IsAuthorized;
				s_auth_drive = null;
				s_auth_ienumerator = null;
				yield break;
			}
		}

		// Still unfinished after 900 steps: the drive is kept and the enumerator stays, so a new
		// driver's Auth continues the same flow, and 408 is reported.
		s_auth_drive = drive;
		errorCode = 408;
	}

	public override IEnumerator Upload ( string title, byte[] data )
	{
		IEnumerator ie = null;

		GoogleDrive.File folder = null;

		// An invalid account is unauthorized and reported as 401 without touching the folder.
		if (!drive.IsValidAccount ()) {
			ie = GoogleDriveMethod (drive.Unauthorize ());
			while (ie.MoveNext ()) {
				yield return 0;
			}

			errorCode = 401;
			isAuthorized = false;
			isSucceeded = false;
			errorMessage = string.Empty;
			yield break;
		}

		ie = GoogleDriveMethod (drive.ListFilesByQueary (string.Format ("mimeType='application/vnd.google-apps.folder' and title='{0}' and trashed=false", folderName)));
		while (ie.MoveNext ()) {
			yield return 0;
		}

		if (isSucceeded) {
			var items = GoogleDrive.GetResult<List<GoogleDrive.File>> (ie);
			if (items.Count != 0) {
				folder = items [0];
			}
		}

		// A failed or empty lookup leaves folder null, so the folder is created and that call's
		// outcome replaces the status flags.
		if (folder == null || errorCode == 404) {
			ie = GoogleDriveMethod (drive.InsertFolder (folderName, null));
			while (ie.MoveNext ()) {
				yield return 0;
			}

			if (isSucceeded) {
				// The cast expects InsertFolder's final value to be an AsyncSuccess wrapping the
				// new folder, passed through unchanged by GoogleDriveMethod.
				folder = (ie.Current as GoogleDrive.AsyncSuccess).Result as GoogleDrive.File;
			}
		}

		if (isSucceeded && folder != null) {
			GoogleDrive.File file = null;

			ie = GoogleDriveMethod (drive.ListFiles (folder));
			while (ie.MoveNext ()) {
				yield return 0;
			}

			if (isSucceeded) {
				foreach (var f in GoogleDrive.GetResult<List<GoogleDrive.File>> (ie)) {
					if (f!=null && f.Title == title && !f.IsTrashed) {
						file = f;
						break;
					}
				}
			}

			// With no file of this title, metadata for a new binary file with the folder as its
			// parent is built; otherwise the found file object goes to UploadFile.
			if (file == null) {
				var meta = new Dictionary<string, object> {
					{
						"title",
						title
					},
					{
						"parents",
						new Dictionary<string, object>[]{
							new Dictionary<string, object>{
								{
									"id",
									folder.ID
								}
							}
						}
					},
					{
						"mimeType",
						"application/octet-stream"
					},
				};
				file = new GoogleDrive.File (meta);
			}

			ie = GoogleDriveMethod (drive.UploadFile (file, data));
			while (ie.MoveNext ()) {
				yield return 0;
			}
		}
	}

	public override IEnumerator Download (string title )
	{
		IEnumerator ie = null;

		GoogleDrive.File folder = null;

		// Cleared first so a failed or missing download leaves bytes null rather than an earlier
		// result.
		bytes = null;

		if (!drive.IsValidAccount ()) {
			ie = GoogleDriveMethod (drive.Unauthorize ());
			while (ie.MoveNext ()) {
				yield return 0;
			}

			errorCode = 401;
			isAuthorized = false;
			isSucceeded = false;
			errorMessage = string.Empty;
			yield break;
		}

		ie = GoogleDriveMethod (drive.ListFilesByQueary (string.Format ("mimeType='application/vnd.google-apps.folder' and title='{0}' and trashed=false", folderName)));
		while (ie.MoveNext ()) {
			yield return 0;
		}

		if (isSucceeded) {
			var items = GoogleDrive.GetResult<List<GoogleDrive.File>> (ie);
			if (items.Count != 0) {
				folder = items [0];
			} else {
				// No folder ends with isSucceeded still true and bytes null, the same state as a
				// missing file.
				yield break;
			}
		}

		if (isSucceeded && folder != null) {
			GoogleDrive.File file = null;

			ie = GoogleDriveMethod (drive.ListFiles (folder));
			while (ie.MoveNext ()) {
				yield return 0;
			}

			if (isSucceeded) {
				foreach (var f in GoogleDrive.GetResult<List<GoogleDrive.File>> (ie)) {
					if (f.Title == title && !f.IsTrashed) {
						file = f;
						break;
					}
				}
			}

			if (file != null) {
				ie = GoogleDriveMethod (drive.DownloadFile (file));
				while (ie.MoveNext ()) {
					yield return 0;
				}

				bytes = GoogleDrive.GetResult<byte[]> (ie);
			}
		}
	}


	public override IEnumerator IsNewer (string title, DateTime local)
	{
		IEnumerator ie = null;

		GoogleDrive.File folder = null;

		if (!drive.IsValidAccount ()) {
			ie = GoogleDriveMethod (drive.Unauthorize ());
			while (ie.MoveNext ()) {
				yield return 0;
			}

			errorCode = 401;
			isAuthorized = false;
			isSucceeded = false;
			errorMessage = string.Empty;
			yield break;
		}

		ie = GoogleDriveMethod (drive.ListFilesByQueary (string.Format ("mimeType='application/vnd.google-apps.folder' and title='{0}' and trashed=false", folderName)));
		while (ie.MoveNext ()) {
			yield return 0;
		}

		if (isSucceeded) {
			var items = GoogleDrive.GetResult<List<GoogleDrive.File>> (ie);
			if (items.Count != 0) {
				folder = items [0];
			} else {
				// Here a missing folder or file counts as failure, and result keeps its previous
				// value.
				isSucceeded = false;
			}
		}

		if (isSucceeded && folder != null) {
			GoogleDrive.File file = null;

			ie = GoogleDriveMethod (drive.ListFiles (folder));
			while (ie.MoveNext ()) {
				yield return 0;
			}

			if (isSucceeded) {
				foreach (var f in GoogleDrive.GetResult<List<GoogleDrive.File>> (ie)) {
					if (f!=null && f.Title == title && !f.IsTrashed) {
						file = f;
						break;
					}
				}
			}

			if (file != null) {
                // True when the drive copy changed after the local time: local 10:00 against
                // remote 10:05 gives true, equal times give false.
                result = local < file.ModifiedDate;
			} else {
				isSucceeded = false;
			}
		}
	}

	public override IEnumerator Delete ( string title )
	{
		IEnumerator ie = null;

		GoogleDrive.File folder = null;

		ie = GoogleDriveMethod (drive.ListFilesByQueary (string.Format ("mimeType='application/vnd.google-apps.folder' and title='{0}' and trashed=false", folderName)));
		while (ie.MoveNext ()) {
			yield return 0;
		}

		if (isSucceeded) {
			var items = GoogleDrive.GetResult<List<GoogleDrive.File>> (ie);
			if (items.Count != 0) {
				folder = items [0];
			}else{
				isSucceeded = false;
			}
		}

		if (isSucceeded && folder != null) {
			GoogleDrive.File file = null;

			ie = GoogleDriveMethod (drive.ListFiles (folder));
			while (ie.MoveNext ()) {
				yield return 0;
			}

			if (isSucceeded) {
				foreach (var f in GoogleDrive.GetResult<List<GoogleDrive.File>> (ie)) {
					if (f.Title == title && !f.IsTrashed) {
						file = f;
						break;
					}
				}
			}

			// A missing file is not a failure here: isSucceeded stays true from the listing and
			// nothing is deleted.
			if (file != null) {
				ie = GoogleDriveMethod (drive.DeleteFile (file));
				while (ie.MoveNext ()) {
					yield return 0;
				}
			}
		}
	}

	/// <summary>
	/// Forwards each value the drive coroutine yields, so the caller's ie.Current ends on the inner
	/// final value that GetResult and the casts read.
	/// </summary>
	protected IEnumerator GoogleDriveMethod ( IEnumerator driveMethod )
	{
		var timestamp = DateTime.Now;

		errorCode = ErrorCode.SUCCEEDED;
		errorMessage = null;
		isSucceeded = true;

		while (driveMethod.MoveNext ()) {
			yield return driveMethod.Current;
		}

		// The last value decides: an Exception supplies code and message, null counts as an
		// unknown failure, anything else is success.
		if (driveMethod.Current is GoogleDrive.Exception) {
			var e = driveMethod.Current as GoogleDrive.Exception;
			errorCode = e.Code;
			errorMessage = e.Message;
			isSucceeded = false;
		} else if (driveMethod.Current == null) {
			errorCode = -1;
			errorMessage = "Unknown error.";
			isSucceeded = false;
		}
		// Only a failure still carrying code 0 that took longer than UnityWebResponse.TIMEOUT
		// seconds becomes 408.
		if (!isSucceeded && errorCode == ErrorCode.SUCCEEDED && timestamp + TimeSpan.FromSeconds(UnityWebResponse.TIMEOUT) < DateTime.Now) {
			errorCode = 408;
		}
	}

	/// <summary>
	/// Returns the MD5 of bytes as 32 lowercase hex digits, two per byte, so 0x0A becomes "0a".
	/// </summary>
	protected string MD5Sum ( byte[] bytes )
	{
		StringBuilder sb = new StringBuilder ();

		byte[] hash = new MD5CryptoServiceProvider ().ComputeHash (bytes);
		foreach (byte data in hash) {
			sb.AppendFormat ("{0:x2}", data);
		}

		return sb.ToString ();
	}
}
