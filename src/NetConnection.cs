/*
 * Bridges the game's menu port to cloud save storage and to GALBELIA campaign services, driving
 * each request as a coroutine pumped one step per frame by Update. NoticeReceive maps incoming
 * command numbers to tasks, and SetTask installs one task at a time and raises the busy bit.
 * Results go back through Send as short arrays: {0, status bits} whenever the bit field changes,
 * {1, error code} on failure, {2, ...} on a verified campaign code, {3} after a maintenance
 * dialog. Cloud sync packs the local save files into one checksummed blob and unpacks downloads
 * back into those files.
 */
using System.Collections;
using System.IO;
using System.Collections.Generic;

/// <summary>
/// ネット通信クラス
/// </summary>
public class NetConnection : MenuPort {

	//============================================================================
	// メンテ
	//============================================================================
	private const string c_maintenanceTitle = "メンテナンス";
	private const string c_maintenanceButton = "ＯＫ";
	private const string c_maintenanceDefault = "只今、サーバーメンテナンス中です。";

	/// <summary>
	/// メンテナンスダイアログを表示
	/// </summary>
	public static void MaintenanceDialog(string msg)
	{
		// Calls a static ShowDialog on an Android Java class with title, message and button text;
		// IsMaintenanceWait polls the same class to learn when it is dismissed.
		using (var cls = new UnityEngine.AndroidJavaClass("com.evvator.unityandroidaccessor.UnityAndroidDialog"))
		{
			cls.CallStatic(
				"ShowDialog",
				c_maintenanceTitle,
				msg,
				c_maintenanceButton,
				null);
		}
	}


	/// <summary>
	/// メンテナンスウェイト中か
	/// </summary>
	public static bool IsMaintenanceWait()
	{
		int result = 0;
		using (var cls = new UnityEngine.AndroidJavaClass("com.evvator.unityandroidaccessor.UnityAndroidDialog"))
		{
			// The Java side's m_result stays 0 while the dialog is open, so a nonzero value ends
			// the wait.
			result = cls.GetStatic<int>("m_result");
		}
		return result == 0;
	}


	/// <summary>
	/// メンテナンスダイアログを表示するタスク
	/// </summary>
	private IEnumerator MaintenanceDialogTask(string msg)
	{
		// Falls back to the default maintenance text when the server message is null or empty,
		// then yields once per frame until the dialog closes.
		MaintenanceDialog(msg == null || msg == string.Empty ? c_maintenanceDefault : msg);
		while(IsMaintenanceWait()) yield return 0;
	}


	/// <summary>
	/// クラウドのエラーチェック
	/// </summary>
	private bool CloudErrorCheck()
	{
		bool ret;
		// A cloud error code takes priority over lost connectivity; only one error is sent per
		// check.
		if(m_cloud != null && m_cloud.errorCode != UnityCloud.ErrorCode.SUCCEEDED)
		{
			Send(new short[]{1, (short)m_cloud.errorCode});
			ret = true;
		}
		else if(UnityEngine.Application.internetReachability == UnityEngine.NetworkReachability.NotReachable)
		{
			Send(new short[]{1, 408});
			ret = true;
		}
		else
		{
			ret = false;
		}
		// Refreshes the authorised bit on every check, whether or not an error was found.
		SetStatus(S_CLOUD_AUTHED, m_cloud != null && m_cloud.isAuthorized);
		return ret;
	}

	private void SetStatus(int no, bool on)
	{
		// Each status index is one bit of m_status; for example index 2 sets 0x0004. Update
		// reports any change to the menu.
		if(on) m_status |= (short)(1 << no);
		else   m_status &= (short)~(1 << no);
	}

	private bool GetStatus(int no)
	{
		return (m_status & (1 << no)) != 0;
	}

	private void SetTask(IEnumerator task)
	{
		// 中断を許さないコルーチン開始
		ApplicationQuit.s_disable = true;
		// Only one task can run; a second call logs, calls Debug.Break, then replaces the running
		// task anyway.
		if(m_nowTask != null)
		{
			UnityEngine.Debug.LogError("override task");
			UnityEngine.Debug.Break();
		}
		UnityEngine.Handheld.SetActivityIndicatorStyle(UnityEngine.AndroidActivityIndicatorStyle.Large);
		UnityEngine.Handheld.StartActivityIndicator();
		m_nowTask = task;
		m_taskResult = null;
		// Delays the first MoveNext by c_defaultWait frames so the indicator and busy bit are
		// shown before work starts.
		m_taskWait = c_defaultWait;
		
		// ビジーオン
		SetStatus(S_BUSY, true);
	}


	/// <summary>
	/// 毎フレームの更新
	/// </summary>
	public override void Update(
		int pushState,
		ref UnityEngine.Ray ray)
	{
		// タスクの処理
		if(m_nowTask == null)
		{
			// After a task finishes, busy and the quit block stay on for another c_defaultWait
			// frames before both are released.
			if(m_taskWait > 0)
			{
				--m_taskWait;
			}
			else
			{
				// 中断許可
				ApplicationQuit.s_disable = false;
				// ビジーオフ
				SetStatus(S_BUSY, false);
			}
		}
		else if(m_taskWait > 0)
		{
			--m_taskWait;
		}
		else
		{
			// Advances the coroutine exactly one step per frame; the yielded value is kept in
			// m_taskResult.
			bool next = m_nowTask.MoveNext();
			m_taskResult = m_nowTask.Current;
			if(!next)
			{
				UnityEngine.Handheld.StopActivityIndicator();
				m_nowTask = null;
				// Restarts the countdown so the idle branch above releases busy 15 frames after
				// completion.
				m_taskWait = c_defaultWait;
			}
			
			// ビジーオン
			SetStatus(S_BUSY, true);
		}
		
		// 通信可フラグ
		SetStatus(S_WIRED, UnityEngine.Application.internetReachability != UnityEngine.NetworkReachability.NotReachable);
		
		// The assignment inside the array updates m_statusOld, so each change is sent once.
		if(m_status != m_statusOld)
		{
			Send(new short[]{0, m_statusOld = m_status});
		}
	}


	/// <summary>
	/// クラウド認証
	/// </summary>
	private IEnumerator CloudAuth()
	{
		if(m_cloud == null) m_cloud = UnityCloud.Create();
		// Authorisation runs only once per instance; an already authorised cloud object is reused.
		if(!m_cloud.isAuthorized)
		{
			IEnumerator ie = m_cloud.Auth();
			while(ie.MoveNext()) yield return ie.Current;
			if(!CloudErrorCheck())
			{
				// Error code 401 is sent only when no other error was reported but authorisation
				// still did not succeed.
				if(m_cloud == null || !m_cloud.isAuthorized)
				{
					Send(new short[]{1, 401});
				}
			}
		}
	}
	
	
	/// <summary>
	/// セーブデータの最終書き込み日時を取得
	/// </summary>
	private System.DateTime GetLastWriteDateTime()
	{
		// Returns the newest write time across existing save files, or MinValue when none exist,
		// which the cloud side compares against.
		System.DateTime ret = System.DateTime.MinValue;
		foreach(string name in c_saveFileList)
		{
			string path = NativeCall.m_savePath + name;
			if(File.Exists(path))
			{
				System.DateTime wk = File.GetLastWriteTime(NativeCall.m_savePath + name);
				if(ret < wk) ret = wk;
			}
		}
		return ret;
	}

	//    12Bytes: ヘッダ
	//             XXXX:魔法
	//             XXXX:バージョン
	//             XXXX:データサイズ
	// c_saveFileList の各ファイル
	//             XXXX:ファイルサイズ
	//             XXXXXXXXXXXXXXXXXXXXXXXXX : データ
	// 末尾4B: チェックサム(全部足しただけ)

	private const int c_saveBinaryMagic   = 0x7c12a6de;
	/// <summary>
	/// StoreSaveData accepts any version up to this value, so older blobs still load.
	/// </summary>
	private const int c_saveBinaryVersion = 0x000000001;
	private string m_cloudSaveName = "DQ6J_SAVEDATA.DAT";

	private byte[] MakeSaveBinary()
	{
		int checksum = 0;
		int byteArySize = 0;
		// Fixed part is 16 bytes (magic, version, size, trailing checksum) plus a 4-byte size
		// field per file; with seven files that is 4*(4+7)=44 bytes before file contents.
		byteArySize = 4 * (4 + c_saveFileList.Length);
		for(int i = 0; i < c_saveFileList.Length; ++i)
		{
			string path = NativeCall.m_savePath + c_saveFileList[i];
			if(File.Exists(path))
			{
				FileInfo fi = new FileInfo(path);
				byteArySize += (int)fi.Length;
			}
		}
		
		byte[] byteAry = new byte[byteArySize];
		MemoryStream ms = new MemoryStream(byteAry);
		BinaryWriter bw = new BinaryWriter(ms);
		bw.Write(c_saveBinaryMagic);
		bw.Write(c_saveBinaryVersion);
		// The size written is the whole blob including the checksum, matching the length check on
		// load.
		bw.Write(byteArySize);

		foreach(string name in c_saveFileList)
		{
			string path = NativeCall.m_savePath + name;
			if(File.Exists(path))
			{
				byte[] readData = File.ReadAllBytes(path);
				bw.Write(readData.Length);
				bw.Write(readData);
			}
			else
			{
				// A missing file is written as a zero size with no data, keeping every file's slot
				// in order.
				bw.Write(0);
			}
		}

		// Sums unsigned byte values of everything but the last 4 bytes, which are still zero here;
		// the sum may wrap as an int.
		for(int i = 0, e = byteArySize-4; i < e; ++i)
		{
			checksum += byteAry[i];
		}
		bw.Write(checksum);
		ms.Close();
		return byteAry;
	}
	
	
	/// <summary>
	/// Returns true only when the blob passes header, checksum and layout checks and its files have
	/// been written.
	/// </summary>
	private bool StoreSaveData(byte[] src)
	{
		bool ret = false;
		MemoryStream ms = new MemoryStream(src);
		BinaryReader br = new BinaryReader(ms);
		// まず魔法と、バージョンと、サイズの確認
		if(src.Length >= 16 &&
		   br.ReadInt32() == c_saveBinaryMagic &&
		   br.ReadInt32() <= c_saveBinaryVersion &&
		   br.ReadInt32() == src.Length)
		{
			// チェックサム確認
			int checksum = 0;
			// After three reads this is 12, the offset of the first file's size field.
			long headerSize = ms.Seek(0, SeekOrigin.Current);
			for(int i = 0, e = src.Length-4; i < e; ++i)
			{
				checksum += src[i];
			}
			ms.Seek(src.Length-4, SeekOrigin.Begin);
			// The layout is walked before any file is written, so a bad size field leaves all
			// local files untouched.
			if(checksum == br.ReadInt32() && IsValidSaveLayout(br, headerSize, src.Length-4))
			{
				for(int i = 0; i < c_saveFileList.Length; ++i)
				{
					ms.Seek(headerSize, SeekOrigin.Begin);
					int fileSize = br.ReadInt32();
					// A zero-size entry writes nothing, so the matching local file keeps its
					// current contents.
					if(fileSize > 0)
					{
						FileStream fs = new FileStream(NativeCall.m_savePath + c_saveFileList[i], FileMode.Create);
						// Position just past the size field, where the file's bytes start;
						// headerSize then moves past the data to the next size field.
						headerSize = ms.Seek(0, SeekOrigin.Current);
						fs.Write(src, (int)headerSize, fileSize);
						fs.Close();
						headerSize += fileSize;
					}
					else
					{
						headerSize += 4;
					}
					// Stops once the data region is used up, leaving any remaining files in the
					// list unchanged.
					if(headerSize >= src.Length-4)
					{
						break;
					}
				}
				ret = true;
			}
		}
		ms.Close();
		return ret;
	}

	/// <summary>
	/// Replays the same walk as StoreSaveData without writing, failing if a size field or its data
	/// would reach past dataEnd (the checksum offset).
	/// </summary>
	private bool IsValidSaveLayout(BinaryReader br, long offset, long dataEnd)
	{
		for(int i = 0; i < c_saveFileList.Length; ++i)
		{
			if(offset + 4 > dataEnd) return false;
			br.BaseStream.Seek(offset, SeekOrigin.Begin);
			int fileSize = br.ReadInt32();
			offset += 4;
			if(fileSize > 0)
			{
				if(fileSize > dataEnd - offset) return false;
				offset += fileSize;
			}
			if(offset >= dataEnd) break;
		}
		return true;
	}
	

	/// <summary>
	/// クラウド上のセーブデータ確認
	/// </summary>
	private IEnumerator CloudSyncFileCheck()
	{
		// クラウド上がよりどれだけ新しいかを聞く
		System.DateTime myTime = GetLastWriteDateTime();
		// Asks whether the cloud copy under m_cloudSaveName is newer than the newest local write
		// time.
		IEnumerator ie = m_cloud.IsNewer(m_cloudSaveName, myTime);
		while(ie.MoveNext()) yield return ie.Current;
		if(CloudErrorCheck()) yield break;
		
		// クラウドに新しいセーブファイルがあるかどうか
		m_bCloudIsNew = m_cloud.isSucceeded && (m_bFirstData || m_cloud.result);

		// クラウドのセーブファイルが無い
		SetStatus(S_CLOUD_NO_DATA, m_bFirstData && !m_cloud.isSucceeded);
		// クラウドのセーブファイルが在る
		SetStatus(S_CLOUD_IS_NEW, m_bCloudIsNew);
	}
	/// <summary>
	/// クラウドとの転送
	/// </summary>
	private IEnumerator CloudSyncFile()
	{
		// The direction is decided by the last CloudSyncFileCheck: download when the cloud copy is
		// newer, otherwise upload.
		if(m_bCloudIsNew)
		{
			IEnumerator ie = m_cloud.Download(m_cloudSaveName);
			while(ie.MoveNext()) yield return ie.Current;
			if(CloudErrorCheck()) yield break;
			
			// ダウンロード完了処理
			if(m_cloud.isSucceeded)
			{
				if(m_cloud.bytes != null)
				{
					if(!StoreSaveData(m_cloud.bytes))
					{
						// -2 means the downloaded blob failed validation; -3 means success was
						// reported but no bytes arrived.
						Send(new short[]{1, -2});
					}	
					m_cloud.ClearBytes();
				}
				else
				{
					Send(new short[]{1, -3});
				}	
			}
			else
			{
				Send(new short[]{1, 408});
			}
		}
		else
		{
			byte[] data = MakeSaveBinary();
			IEnumerator ie = m_cloud.Upload(m_cloudSaveName, data);
			while(ie.MoveNext()) yield return ie.Current;
			data = null;
			if(CloudErrorCheck()) yield break;

			// アップロード終了処理
			if(!m_cloud.isSucceeded)
			{
				Send(new short[]{1, 408});
			}
		}
	}

	//============================================================================
	// メンバーズ
	//============================================================================
	public static string s_inputCode = null;
	
	/// <summary>
	/// Every byte of keys and codes in the campaign cache file is XORed with this value on write
	/// and again on read.
	/// </summary>
	private const byte c_dicXor = 0xA5;
	private const string c_campSaveName = "data7.dat";
	public static PRESENT_CODE[] s_presentcodeList = null;
	private static UnityGALBELIA m_galbelia = null;

	/// <summary>
	/// キャンペーン情報を取得する
	/// </summary>
	private IEnumerator GALBELIA_Auth()
	{
		// The service object is static, so it persists across NetConnection instances.
		if(m_galbelia == null) m_galbelia = UnityGALBELIA.Create();
		if(UnityEngine.Application.internetReachability == UnityEngine.NetworkReachability.NotReachable)
		{
			SetStatus(S_GALBELIA_AUTHED, false);
		}
		else
		{
			GALBELIAOperation ope = m_galbelia.GetInfoOperation(0);
			bool bGALBELIA_auth = false;
			// Cleared before the request so a failed or empty result leaves no stale list for
			// command 1.
			s_presentcodeList = null;
			while(!ope.isDone) yield return 0;
			if(ope.success && ope.resultMessage != null)
			{
				Dictionary<string, string> dic = new Dictionary<string, string>();
				var key = new List<string>();
				var lst = new List<string>();
				var datas = new List<PRESENT_CODE>();

				if(File.Exists(NativeCall.m_savePath + c_campSaveName))
				{
					byte[] dat = File.ReadAllBytes(NativeCall.m_savePath + c_campSaveName);
					MemoryStream ms = new MemoryStream(dat);
					BinaryReader br = new BinaryReader(ms);
					ms.Seek(dat.Length - 4, SeekOrigin.Begin);
					// Cache file layout is a count, then per entry a length-prefixed key and
					// length-prefixed code, then a trailer holding the total file length; the
					// trailer must match or the cache is ignored.
					if(br.ReadInt32() == dat.Length)
					{
						ms.Seek(0, SeekOrigin.Begin);
						int count = br.ReadInt32();
						while(count > 0)
						{
							int size = br.ReadInt32();
							int pos = (int)ms.Seek(0, SeekOrigin.Current);
							// Decodes in place in the read buffer before converting to ASCII.
							for(int i = 0; i<size; ++i) dat[pos+i] ^= c_dicXor;
							string a_key = System.Text.Encoding.ASCII.GetString(dat, pos, size);
							ms.Seek(size, SeekOrigin.Current);
							size = br.ReadInt32();
							pos = (int)ms.Seek(0, SeekOrigin.Current);
							for(int i = 0; i<size; ++i) dat[pos+i] ^= c_dicXor;
							string a_code = System.Text.Encoding.ASCII.GetString(dat, pos, size);
							ms.Seek(size, SeekOrigin.Current);
							dic[a_key] = a_code;
							--count;
						}
					}
				}

				foreach(UnityGALBELIA.AppCampInfoData info in UnityGALBELIA.AppCampInfoData.Parse(ope.resultMessage))
				{
					if(info.campaignType == UnityGALBELIA.CAMPAIGN_TYPE_DISTRIBUTE_PASSCODE
					&& info.status == UnityGALBELIA.STATUS_CAMPAIGN_EXISTS)
					{
						string present_code = null;
						// A cached code for this campaign is reused instead of requesting a new
						// distribution code.
						if(dic.ContainsKey(info.campaignId))
						{
							key.Add(info.campaignId);
							lst.Add(present_code = dic[info.campaignId]);
							bGALBELIA_auth = true;
						}
						else
						{
							GALBELIAOperation send = m_galbelia.GetDistCodeOperation(info.campaignId);
							while(!send.isDone) yield return 0;
							if(send.success && send.resultMessage != null)
							{
								UnityGALBELIA.AppCampDistCdData[] cdat = UnityGALBELIA.AppCampDistCdData.Parse(send.resultMessage);
								if(cdat.Length > 0
								&& cdat[0].status == UnityGALBELIA.STATUS_OK)
								{
									var code = new System.Text.StringBuilder(20);
									int c = 0;
									foreach(char cw in cdat[0].returnCode)
									{
										// Inserts a dash before every fifth character:
										// "ABCDEFGHIJ" becomes "ABCD-EFGH-IJ".
										if(++c == 5) {code.Append('-'); c = 1;}
										code.Append(cw);
									}
									present_code = code.ToString();
									dic[info.campaignId] = present_code;
									key.Add(info.campaignId);
									lst.Add(present_code);
									bGALBELIA_auth = true;
								}
							}
							else
							{
								if(send.responseCode == UnityGALBELIA.RESULT_MAINTENANCE) // メンテナンス
								{
									// Maintenance aborts the whole pass with the campaign bit off;
									// codes fetched so far are not saved.
									IEnumerator ie = MaintenanceDialogTask(send.resultMessage);
									while(ie.MoveNext()) yield return 0;
									SetStatus(S_GALBELIA_AUTHED, false);
									yield break;
								}
								Send(new short[]{1, 800});
							}
						}
						if(present_code != null)
						{
							PRESENT_CODE dat = new PRESENT_CODE();
							var work = new System.Text.StringBuilder(80);
							// Builds rich-text strings with color tags for the title and code; the
							// three message lines are joined with line breaks.
							work.Append("<color=cyan>");
							work.Append(info.campaignName);
							work.Append("</color>");
							dat.m_title = work.ToString();
							work.Length = 0;
							work.AppendLine(info.msg1);
							work.AppendLine(info.msg2);
							work.Append(info.msg3);
							dat.m_msg = work.ToString();
							work.Length = 0;
							work.Append("<color=yellow>");
							work.Append(present_code);
							work.Append("</color>");
							dat.m_code = work.ToString();
							datas.Add(dat);
						}
					}
					else if(info.campaignType == UnityGALBELIA.CAMPAIGN_TYPE_CHECK_PASSCODE
					&& info.status == UnityGALBELIA.STATUS_CAMPAIGN_EXISTS)
					{
						// A code-check campaign only enables authorisation; it adds no code to the
						// list.
						bGALBELIA_auth = true;
					}
				}
				// Only campaigns seen in this pass are written back, so cached entries for
				// campaigns no longer listed are dropped.
				if(key.Count > 0)
				{
					FileStream fs = new FileStream(NativeCall.m_savePath + c_campSaveName, FileMode.Create);
					BinaryWriter bw = new BinaryWriter(fs);
					// Starts at 4 for the count; each entry adds 8 for its two length fields. One
					// key "AB" with code "1234" gives 4+8+2+4=18, and the trailer written is 22,
					// the final file length.
					int writeSize = 4;
					bw.Write(key.Count);
					int i = 0;
					while(i < key.Count)
					{
						byte[] kb = System.Text.Encoding.ASCII.GetBytes(key[i]);
						byte[] cb = System.Text.Encoding.ASCII.GetBytes(lst[i]);
						for(int j = 0; j<kb.Length; ++j) kb[j] ^= c_dicXor;
						for(int j = 0; j<cb.Length; ++j) cb[j] ^= c_dicXor;
						bw.Write(kb.Length);
						bw.Write(kb);
						bw.Write(cb.Length);
						bw.Write(cb);
						writeSize += 8 + kb.Length + cb.Length;
						i++;
					}
					bw.Write(writeSize+4);
					fs.Close();
					s_presentcodeList = datas.ToArray();
				}
				SetStatus(S_GALBELIA_AUTHED, bGALBELIA_auth);
			}
			else
			{
				SetStatus(S_GALBELIA_AUTHED, false);
				if(ope.responseCode == UnityGALBELIA.RESULT_MAINTENANCE) // メンテナンス
				{
					IEnumerator ie = MaintenanceDialogTask(ope.resultMessage);
					while(ie.MoveNext()) yield return 0;
				}
			}
		}
	}
	
	
	/// <summary>
	/// キャンペーンコードを認証する
	/// </summary>
	private IEnumerator GALBELIA_CampaignCodeAuth()
	{
		if(m_galbelia != null)
		{
			// The first four characters of s_inputCode are sent as the campaign identifier along
			// with the full code, so s_inputCode must be set and at least four characters long.
			GALBELIAOperation ope = m_galbelia.VerifyCodeOperation(s_inputCode.Substring(0, 4), s_inputCode);
			while(!ope.isDone) yield return 0;
			if(ope.success && ope.resultMessage != null)
			{
				foreach(var data in UnityGALBELIA.AppCampaignData.Parse(ope.resultMessage))
				{
					if(data.status == UnityGALBELIA.STATUS_OK)
					{
						// returnInfo1 "A,B_C,D_E" yields {2, A, B, C, D, E}: the first field fills
						// slot 1 and each later pair fills two slots.
						string[] param = data.returnInfo1.Split(',');
						short[] prms = new short[param.Length*2];
						prms[0] = 2; // 成功
						prms[1] = short.Parse(param[0]);
						for(int i = 1, ie = param.Length; i < ie; ++i)
						{
							string[] detail = param[i].Split('_');
							prms[i*2  ] = short.Parse(detail[0]);
							prms[i*2+1] = short.Parse(detail[1]);
						}
						Send(prms);
					}
					else if(data.status == UnityGALBELIA.STATUS_CAMPAIGN_IS_OVER)
					{
						Send(new short[]{1, 803});
					}
					else
					{
						Send(new short[]{1, 802});
					}
					// Only the first parsed result is acted on.
					break;
				}
			}
			else
			{
				if(ope.responseCode == UnityGALBELIA.RESULT_MAINTENANCE) // メンテナンス
				{
					IEnumerator ie = MaintenanceDialogTask(ope.resultMessage);
					while(ie.MoveNext()) yield return 0;
					Send(new short[]{3});
					yield break;
				}	
				Send(new short[]{1, 408});
			}
		}
		else
		{
			Send(new short[]{1, 800});
		}
	}

	//============================================================================
	// Notice  レシーブ
	//============================================================================

	public override void NoticeReceive(Param prm)
	{
		// Commands 0 to 2 handle campaigns, 10 to 13 the cloud, and 12 and 80 only open external
		// pages.
		switch(prm[0])
		{
		case 0:
			// Campaign info is fetched only until authorised; command 2 requires that state.
			if(!GetStatus(S_GALBELIA_AUTHED))
			{
				SetTask(GALBELIA_Auth());
			}
			break;
		case 1:
			// Only replies when no present codes are available (801); otherwise nothing is sent.
			if(s_presentcodeList == null)
			{
				Send(new short[]{1, 801});
			}
			break;
		case 2:
			if(GetStatus(S_GALBELIA_AUTHED))
			{
				SetTask(GALBELIA_CampaignCodeAuth());
			}
			break;

		case 10:
			if(!GetStatus(S_CLOUD_AUTHED))
			{
				SetTask(CloudAuth());
			}
			break;
		case 11:
			// Sync commands start tasks without checking the cloud bit, so command 10 must have
			// run first or m_cloud may be null.
			SetTask(CloudSyncFileCheck());
			break;
		case 12:
			UnityEngine.Application.OpenURL("market://details?id=com.google.android.gms");
			break;
		case 13:
			SetTask(CloudSyncFile());
			break;
		case 80:
			UnityEngine.Application.OpenURL("http://campaign-portal.example/?utm_source=DQ6&utm_medium=app");
			break;
		}
	}

	/* ----------------------------------------- */
	private const int c_defaultWait = 15;
	/// <summary>
	/// Bit indices into m_status, reported to the menu as a single short.
	/// </summary>
	private const int S_BUSY        = 0;
	private const int S_WIRED       = 1;
	private const int S_CLOUD_AUTHED = 2;
	private const int S_GALBELIA_AUTHED = 3;
	private const int S_CLOUD_NO_DATA = 4;
	private const int S_CLOUD_IS_NEW = 5;

	private UnityCloud m_cloud;
	private IEnumerator m_nowTask = null;
	private object m_taskResult = null;

	private short m_status    = 0;
	private short m_statusOld = 0;
	/// <summary>
	/// Frames remaining before the next task step or before the busy state is released.
	/// </summary>
	private int m_taskWait;

	/* ----------------------------------------- */
	private const int c_saveSystemFileNo = 6;
	private static string[] c_saveFileList
		= new string[]{"data1.dat", "data2.dat", "data3.dat", "data4.dat", "data5.dat", "data8.dat", "data9.dat"};
	private bool m_bFirstData = false;
	private bool m_bCloudIsNew = false;
	/* ----------------------------------------- */
	public NetConnection(short port) : base(port)
	{
		// ファイルのバージョン取得
		byte[] temp = File.Exists(NativeCall.m_savePath + c_saveFileList[c_saveSystemFileNo]) ? File.ReadAllBytes(NativeCall.m_savePath + c_saveFileList[c_saveSystemFileNo]) : null;
		// The file counts as first data when bytes 8 to 11 match the fixed signature; a missing
		// file is treated the same way.
		if(temp != null)
			m_bFirstData = temp[8] == 0x55 && temp[9] == 0x34 && temp[10] == 0xB3 && temp[11] == 0xE6;
		else
			m_bFirstData = true;
		temp = null;

		// Any language number other than 0 switches to a different cloud file name, keeping
		// separate cloud saves per language setting.
		if(GetLangages.m_langagesNumber != 0)
		{
			m_cloudSaveName = "DQ6_SAVEDATA.DAT";
		}
	}

	/// <summary>
	/// Holds display strings for one campaign, already wrapped in color tags by GALBELIA_Auth.
	/// </summary>
	public class PRESENT_CODE
	{
		public string m_title;
		public string m_msg;
		public string m_code;
	}
}
