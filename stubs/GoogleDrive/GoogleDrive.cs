// Stand-in for the Google Drive plugin: the drive is the local folder named by GOOGLE_DRIVE_PATH, and sign-in is a plain switch.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;

public class GoogleDrive
{
	public const string FolderMimeType = "application/vnd.google-apps.folder";

	/// <summary>
	/// An item of the drive. Its ID is its path under the drive folder ("." is the drive itself).
	/// </summary>
	public class File
	{
		public string ID { get; private set; }
		public string Title { get; private set; }
		public string MimeType { get; private set; }
		public List<string> Parents { get; private set; }
		public DateTime ModifiedDate { get; private set; }
		// Deleting removes an item for good, so nothing is ever in the trash.
		public bool IsTrashed { get { return false; } }

		/// <summary>
		/// Metadata of an item not yet on the drive: title, mimeType and parents (each {"id": ...}).
		/// </summary>
		public File(Dictionary<string, object> metadata)
		{
			Title = (string)metadata["title"];
			MimeType = (string)metadata["mimeType"];
			Parents = new List<string>();
			foreach (var parent in (Dictionary<string, object>[])metadata["parents"])
				Parents.Add((string)parent["id"]);
		}

		internal File(string root, string path)
		{
			ID = Path.GetRelativePath(root, path);
			Title = Path.GetFileName(path);
			MimeType = Directory.Exists(path) ? FolderMimeType : "application/octet-stream";
			Parents = new List<string> { Path.GetRelativePath(root, Path.GetDirectoryName(path)) };
			ModifiedDate = Directory.GetLastWriteTime(path);
		}
	}

	/// <summary>
	/// Last value of a call that worked.
	/// </summary>
	public class AsyncSuccess
	{
		public object Result { get; private set; }
		public AsyncSuccess(object result) { Result = result; }
	}

	/// <summary>
	/// Last value of a call that failed; Code is the HTTP status the web API would give.
	/// </summary>
	public class Exception : System.Exception
	{
		public int Code { get; private set; }
		public Exception(int code, string message) : base(message) { Code = code; }
	}

	public string ClientID { get; set; }
	public string ClientSecret { get; set; }

	// The drive folder while signed in, null while signed out.
	string root;

	public bool IsAuthorized { get { return root != null; } }
	public bool IsValidAccount() { return IsAuthorized; }

	/// <summary>
	/// Signs in when the setting names a folder, making it if it is not there yet.
	/// </summary>
	public IEnumerator Authorize()
	{
		root = Environment.GetEnvironmentVariable("GOOGLE_DRIVE_PATH");
		return Run(delegate { Directory.CreateDirectory(root); return null; });
	}

	public IEnumerator Unauthorize()
	{
		root = null;
		yield return new AsyncSuccess(null);
	}

	/// <summary>
	/// Every item of the drive that matches the query's title, mimeType and trashed terms, e.g.
	/// "mimeType='application/vnd.google-apps.folder' and title='Saves' and trashed=false".
	/// </summary>
	public IEnumerator ListFilesByQueary(string query)
	{
		return Run(delegate { return List(root, SearchOption.AllDirectories, query); });
	}

	public IEnumerator ListFiles(File parentFolder)
	{
		return Run(delegate { return List(PathOf(parentFolder.ID), SearchOption.TopDirectoryOnly, string.Empty); });
	}

	/// <summary>
	/// A null parentFolder puts the folder at the top of the drive.
	/// </summary>
	public IEnumerator InsertFolder(string title, File parentFolder)
	{
		return Run(delegate {
			string path = Path.Combine(PathOf(parentFolder != null ? parentFolder.ID : "."), title);
			Directory.CreateDirectory(path);
			return new File(root, path);
		});
	}

	/// <summary>
	/// A file from the drive gets new contents; one made from metadata is written into its first parent.
	/// </summary>
	public IEnumerator UploadFile(File file, byte[] data)
	{
		return Run(delegate {
			string path = file.ID != null ? PathOf(file.ID) : Path.Combine(PathOf(file.Parents[0]), file.Title);
			System.IO.File.WriteAllBytes(path, data);
			return new File(root, path);
		});
	}

	public IEnumerator DownloadFile(File file)
	{
		return Run(delegate { return System.IO.File.ReadAllBytes(PathOf(file.ID)); });
	}

	public IEnumerator DeleteFile(File file)
	{
		return Run(delegate {
			string path = PathOf(file.ID);
			if (Directory.Exists(path))
				Directory.Delete(path, true);
			else
				System.IO.File.Delete(path);
			return null;
		});
	}

	/// <summary>
	/// The result of a finished call, or default(T) when it failed.
	/// </summary>
	public static T GetResult<T>(IEnumerator async)
	{
		var success = async.Current as AsyncSuccess;
		return success != null ? (T)success.Result : default(T);
	}

	string PathOf(string id) { return Path.Combine(root, id); }

	/// <summary>
	/// One step that does the work and yields an AsyncSuccess, or an Exception: 401 while signed
	/// out, 404 for a missing item, 500 for any other file error.
	/// </summary>
	IEnumerator Run(Func<object> work)
	{
		object last;
		if (root == null) {
			last = new Exception(401, "Not signed in.");
		} else {
			try {
				last = new AsyncSuccess(work());
			} catch (IOException e) {
				last = new Exception(e is FileNotFoundException || e is DirectoryNotFoundException ? 404 : 500, e.Message);
			}
		}
		yield return last;
	}

	List<File> List(string folder, SearchOption option, string query)
	{
		var terms = Regex.Matches(query, @"(\w+)\s*=\s*(?:'([^']*)'|(\w+))");
		var list = new List<File>();
		foreach (string path in Directory.EnumerateFileSystemEntries(folder, "*", option)) {
			var file = new File(root, path);
			bool match = true;
			foreach (Match term in terms) {
				string value = term.Groups[2].Success ? term.Groups[2].Value : term.Groups[3].Value;
				switch (term.Groups[1].Value) {
				case "title":		match &= file.Title == value; break;
				case "mimeType":	match &= file.MimeType == value; break;
				case "trashed":		match &= (file.IsTrashed ? "true" : "false") == value; break;
				default:			match = false; break;
				}
			}
			if (match)
				list.Add(file);
		}
		return list;
	}
}
