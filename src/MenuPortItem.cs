/*
 * Runs one menu screen made of MenuParts objects: it shows and hides them, fills them with values,
 * and turns touches on them into input messages. NoticeReceive reads command packets whose first
 * element is an IUC_ code and updates flags or the lookup tables. Update runs each frame: it
 * applies any pending change in visibility, then turns push states on buttons into OUC_Input
 * messages sent through Send. AddParts and the SetTableFor methods must be called before matching
 * SetItemCode or SetItemParam commands arrive, or the dictionary lookups throw.
 */
using UnityEngine;
using System.Collections.Generic;


public class MenuPortItem : MenuPort
{
	/// <summary>
	/// IUC_ codes are incoming commands matched against prm[0] in NoticeReceive; OUC_ codes head
	/// the arrays passed to Send.
	/// </summary>
	public const short IUC_None			= 0;
	public const short IUC_setup		= 1;
	public const short IUC_setItemMenu	= 2;
	public const short IUC_setDirectButton	= 3;
	public const short IUC_setActive	= 4;
	public const short IUC_drawRequest	= 5;
	public const short IUC_inputRequest	= 6;
	public const short IUC_Stop			= 7;
	public const short IUC_ignoreDrawRequest       = 8;
	public const short IUC_setItemParamInt			= 10;
	public const short IUC_setItemParamString		= 11;	
	public const short IUC_setItemCode	= 12;
	public const short IUC_drawCancelRequest	= 13;
	public const short IUC_MenuDebugButtonName = 100;
	public const short IUC_MenuDebugMisc      = 101;
	public const short OUC_None			= 0;
	public const short OUC_Input		= 1;
	
	/// <summary>
	/// Single-bit flags compared with, or ORed from, a part's m_gamepad.
	/// </summary>
	public const  short PAD_NONE = 0;
	public const  short PAD_U   = 1;
	public const  short PAD_D   = 2;
	public const  short PAD_L   = 4; 
	public const  short PAD_R   = 8; 
	public const  short PAD_A   = 16;
	public const  short PAD_B   = 32;
	public const  short PAD_X   = 64;
	public const  short PAD_Y   = 128;

	protected short    m_type;
	protected short    m_menuItemWidth;
	protected short    m_menuItemHeight;
	protected short    m_menuItemNum;
	protected bool     m_bPad;
	protected bool     m_bCancel;
	protected bool     m_bDirectPad;
	protected bool     m_bActive;
	protected bool     m_objectActive;
	protected bool     m_enableInput;
	protected bool     m_bHit;
	/// <summary>
	/// Makes the next Update apply visibility again even when m_bDraw already equals the request.
	/// </summary>
	protected bool     m_bForceDrawRequest = false;
	protected bool     m_bDraw = false;
	/// <summary>
	/// Update clears this every frame, so parts stay visible only while IUC_drawRequest keeps
	/// arriving before each Update.
	/// </summary>
	protected bool     m_bDrawRequest = false;
	protected bool     m_bIgnoreDrawRequest = false;
	protected short    m_active = -1;
	public delegate void FUNC_SetCode(short code);
	/// <summary>
	/// The button held since PUSH_STATE_BEGIN; it is null between presses.
	/// </summary>
	private MenuParts  m_pushing;
	
	public List<MenuParts> m_partsList = new List<MenuParts>();
	public List<MenuParts> m_buttonList = new List<MenuParts>();
	private Dictionary<short, FUNC_SetCode> m_codeControl = new Dictionary<short, FUNC_SetCode>();
	/// <summary>
	/// Keys pack id into the upper 16 bits and no into the lower 16, e.g. id 2, no 3 gives 0x20003.
	/// </summary>
	private Dictionary<int, MenuParts.IBase> m_partsControl = new Dictionary<int, MenuParts.IBase>();
	
	public MenuPortItem(short port, short type) : base(port)
	{
		m_type = type;
		m_objectActive = true;
	}

	// シャルプのフォーマット
	private static string[,] s_colorStr = {
		{"@c0", "</color>"},
		{"@c1", "<color=yellow>"},
		{"@c2", "<color=red>"},
		{"@c3", "<color=gray>"},
		{"@c4", "<color=black>"},
		{"@c5", "<color=cyan>"},
		{"@c6", "<color=lime>"},
	};

	/// <summary>
	/// Returns the part's index in m_partsList, which later serves as partsNo; the first part added
	/// returns 0.
	/// </summary>
	public short AddParts(MenuParts parts, bool bForceButton = false)
	{
		m_partsList.Add(parts);
		if ((parts.m_button != null) || bForceButton) {
			m_buttonList.Add(parts);
		}
		return (short)(m_partsList.Count - 1);
	}
	/// <summary>
	/// The closure captures partsNo; any nonzero code activates that part's objects and zero
	/// deactivates them.
	/// </summary>
	public void SetTableForCode(short id, short partsNo)
	{
		m_codeControl[id] = delegate(short code) {
			m_partsList[partsNo].gameObject.SetActiveRecursively(code != 0);
		};
	}
	public void SetTableForCode(short id, FUNC_SetCode func)
	{
		m_codeControl[id] = func;
	}
	// Codeで設定するとき
	public virtual void SetItemCode(short id, short code)
	{
		// Throws KeyNotFoundException if no callback was registered for id.
		m_codeControl[id](code);
	}
	// 表示テーブルを作成
	public void SetTableForItemParam(short id, short no, int partsNo, int baseNo)
	{
		m_partsControl[((id << 16) | no)] = m_partsList[partsNo].m_list[baseNo];
	}
	public void SetTableForItemParam(short id, short no, MenuParts.IBase ibase)
	{
		m_partsControl[((id << 16) | no)] = ibase;
	}
	public void SetTableForItemParamTextColorChanger(short id, short no, MenuParts parts)
	{
		m_partsControl[((id << 16) | no)] = new MenuParts.ITextColorChanger(parts);
	}
	// Intで設定するとき
	public virtual void SetItemParam(short id, short no, int data)
	{
		m_partsControl[((id << 16) | no)].Change(data);
	}
	// Stringで設定するとき
	public virtual void SetItemParam(short id, short no, string str)
	{
		// シャープ式をUNITY形式に変更する
		for (int i=0; i<7; ++i)
			str = str.Replace(s_colorStr[i, 0], s_colorStr[i, 1]);
		
		// By now each @c0 to @c6 tag has become Unity rich text, e.g. "@c2Hi@c0" becomes
		// "<color=red>Hi</color>".
		m_partsControl[((id << 16) | no)].Change(str);
	}
	public override void Close()
	{
		foreach (MenuParts parts in m_partsList) {
			GameObject.Destroy(parts.gameObject);
		}
	}
	
	public override void SetVisible(bool bShow)
	{
		foreach (MenuParts parts in m_partsList) {
			parts.SetVisible(bShow);
		}
	}
	
	public override void OnGUI()
	{
	}
	
	public override void NoticeReceive(Param prm)
	{
		// Any command except IUC_Stop reactivates a stopped port's objects and forces a redraw
		// before the command itself is handled.
		if (m_objectActive == false) {
			if (prm[0] != IUC_Stop) {
				foreach (MenuParts parts in m_partsList) {
					parts.gameObject.SetActiveRecursively(true);
				}
				m_bForceDrawRequest = true;
				m_objectActive = true;
			}
		}
		switch (prm[0])
		{
		case IUC_setup:
			m_bPad		= (prm[1] != 0);
			m_bCancel	= (prm[2] != 0);
			m_bActive	= (prm[3] != 0);
			break;
		case IUC_setItemMenu:
			m_menuItemWidth  = prm[1];
			m_menuItemHeight = prm[2];
			m_menuItemNum    = prm[3];
			break;
		case IUC_setDirectButton:
			m_bDirectPad = (prm[1] != 0);
			break;
		case IUC_setActive:
			m_active = prm[1];
			break;
		case IUC_drawRequest:
			m_bDrawRequest = true;
			break;
		case IUC_inputRequest:
			m_enableInput = true;
			break;
		case IUC_Stop:
			// Buttons are released first so none is still shown pushed when the port is
			// reactivated.
			if (m_objectActive) {
				foreach (MenuParts parts in m_buttonList) {
						parts.SetPush(false);
				}
				foreach (MenuParts parts in m_partsList) {
					parts.gameObject.SetActiveRecursively(false);
				}
				m_objectActive = false;
			} 
			break;
		case IUC_ignoreDrawRequest:
			m_bIgnoreDrawRequest = (prm[1] != 0) ;
			break;
		// The ushort cast keeps a negative low half from sign-extending over the high half: prm[3]
		// = -1 and prm[4] = 1 give 0xFFFF | 0x10000 = 131071.
		case IUC_setItemParamInt:
			// The int arrives as two shorts, low half in prm[3] and high half in prm[4].
			SetItemParam(prm[1], prm[2], (ushort)prm[3] | ((prm[4]) << 16));
			break;
		case IUC_setItemParamString:
			// When the language number is nonzero, prm[3] is stored in the target's m_sprm before
			// the text from Receive() is applied.
			if (GetLangages.m_langagesNumber != 0) {
				m_partsControl[(prm[1] << 16) | prm[2]].m_sprm = prm[3];
			}
			SetItemParam(prm[1], prm[2], Receive().ConvertString());
			break;
		case IUC_setItemCode:
			SetItemCode(prm[1], prm[2]);
			// Forces Update to apply visibility again after a code changes which parts are active.
			m_bForceDrawRequest = true;
			break;
		case IUC_drawCancelRequest:
			m_bDrawRequest = false;
			break;
		default:
			Debug.Log("Unknown MenuItemPortCode " + prm[0]);
			break;
		}
	}
	
	public override void Update(int pushState, ref Ray ray)
	{
		// パーツ表示更新
		if (m_bIgnoreDrawRequest == false) {
			// Visibility is applied only on a change or when forced; while ignoring is on, nothing
			// is applied, but the request is still cleared.
			if (m_bForceDrawRequest || (m_bDraw != m_bDrawRequest)) {
				m_bForceDrawRequest = false;
				SetVisible(m_bDraw = m_bDrawRequest);
			}
		}
		m_bDrawRequest = false;
		if (m_enableInput) {
			switch (pushState) {
			case PUSH_STATE_BEGIN:
				foreach (MenuParts parts in m_buttonList) {
					// The first button in m_buttonList order that the ray hits takes the press.
					if (parts.m_isHit(ref ray)) {
						// The mask depends on whether the part is an external toggle; the sound
						// plays only if m_gamepad shares a bit with that mask.
						int soundMask = parts.m_externalToggle ? 2560 : 2064;
						
						m_pushing = parts;
						m_pushing.SetPush(m_bHit = true);
						if ((parts.m_gamepad & soundMask) != 0) {
							// ここでサウンド
							Sound.PlaySE(300);
						}
						break;
					}
				}
				break;
			case PUSH_STATE_PRESS:
				if (m_pushing != null) {
					// Dragging off the button un-pushes it and dragging back pushes it again;
					// m_bHit keeps the last result.
					m_pushing.SetPush(m_bHit = m_pushing.m_isHit(ref ray));
				}
				break;
			case PUSH_STATE_FINISH:
				if (m_pushing != null) {
					m_pushing.SetPush(false);
					// A release counts only if the pointer is still on the button; external-toggle
					// parts OR their bits into TouchPad.m_externalToggle instead of sending.
					if (m_bHit) {
						if (m_pushing.m_externalToggle) {
							TouchPad.m_externalToggle |= m_pushing.m_gamepad;
						} else {
							Send(new short[] {OUC_Input, m_pushing.m_buttonId, m_pushing.m_gamepad});
						}
						m_bHit = false;
					}
					m_pushing = null;
				}
				break;
			}
			// ESCトグル
			if (TouchPad.m_bToggleESC) {
				// ESC fires the first enabled button whose m_gamepad is PAD_B or 1024, then clears
				// the flag; if no such button is enabled, the flag stays set.
				foreach (MenuParts parts in m_buttonList) {
					if ((parts.m_gamepad == PAD_B) || (parts.m_gamepad == 1024)) {
						if (parts.m_button.m_bEnable) {
							if (parts.m_externalToggle) {
								TouchPad.m_externalToggle |= 1024;
							} else {
								Send(new short[] { OUC_Input, parts.m_buttonId, parts.m_gamepad});
							}
							TouchPad.m_bToggleESC = false;
							break;
						}
					}
				}
			}
			m_enableInput = false;
		}
	}
}
