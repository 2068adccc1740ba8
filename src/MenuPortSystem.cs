/*
 * Exchanges short-word packet queues between Unity and a native library through two shared arrays,
 * and dispatches them to menu port objects. Send appends a packet to the Unity-side array. Receive
 * pops packets that the native side has queued in its own array. Each port keeps a singly linked
 * list of [length, data..., next] records. Once per LateUpdate, or per FixedUpdate in the
 * subclass, internalUpdate does three things: it drains port 0 as system commands that open, close
 * and configure ports; it advances a press state machine from the touch ray; then it drains each
 * other port into its MenuPort and updates it.
 */
using UnityEngine;

public class MenuPort {
    public MenuPort(short port) {
        m_port = port;
    }
    /// <summary>
    /// Reset to 0 by SystemInit.
    /// </summary>
    static public int s_frameCounter { get; internal set; }
    /// <summary>
    /// Maps a category code to a port subclass and passes type to those that take it. An unknown
    /// category logs and returns null, so an open command for it leaves the port slot empty.
    /// </summary>
    internal static MenuPort CreateMenuPort(short port, short catego, short type) {
        MenuPort menuPort = null;
        switch (catego) {
        case 0x01:
            menuPort = MenuPortItemTable.CreateMenuPortItem(port, type);
            break;
        case 0x02:
            menuPort = new MenuMessage(port);
            break;
        case 0x03:
            menuPort = new EndrollPort(port, type);
            break;
        case 0x04:
            menuPort = new NetConnection(port);
            break;
        case 0x05:
            menuPort = new SlimeCurlingPort(port, type);
            break;
        default:
            Debug.LogError("Error. Not Find Unity method. catego:" + catego);
            break;
        }
        return menuPort;
    }

    /// <summary>
    /// Read-only view of one packet in s_nativeBuffer starting at m_offset. The indexer reads the
    /// shared array on each access, so the values follow whatever that region holds at the time.
    /// </summary>
    public class Param {
        // short Length   : Param length
        // short[] Params : Param data(Length * 2 Bytes)

        short m_offset;

        public Param(short offset) {
            m_offset = offset;
        }

        public short this[int index] { get { return MenuPortSystem.s_nativeBuffer[m_offset + 1 + index]; } }
        public short Length { get { return MenuPortSystem.s_nativeBuffer[m_offset]; } }
        /// <summary>
        /// Index of the next packet for the same port, stored right after the data; 0 ends the
        /// list. For Length 2 at offset 100, the data is at 101 and 102, and Next is read from 103.
        /// </summary>
        public short Next { get { return MenuPortSystem.s_nativeBuffer[m_offset + 1 + Length]; } }

        /// <summary>
        /// index counts 32-bit values, so it is doubled to a short index. The low word is cast to
        /// ushort so its sign does not spread into the high half: shorts 0xFFFF and 0x0001 give
        /// 0x1FFFF rather than -1.
        /// </summary>
        public int GetInt(int index) {
            index <<= 1;
            return (ushort)this[index + 0] | (this[index + 1] << 16);
        }

        /// <summary>
        /// Rebuilds the four bytes low word first, low byte first. BitConverter reads them in the
        /// machine's byte order, so this matches GetInt's layout on little-endian hardware.
        /// </summary>
        public float GetFloat(int index) {
            ushort val;
            byte[] conv = new byte[4];
            index <<= 1;

            val = (ushort)this[index + 0];
            conv[0] = (byte)(val & 0xff);
            conv[1] = (byte)(val >> 8);
            val = (ushort)this[index + 1];
            conv[2] = (byte)(val & 0xff);
            conv[3] = (byte)(val >> 8);
            return System.BitConverter.ToSingle(conv, 0);
        }

        /// <summary>
        /// Treats each data short as one UTF-16 code unit.
        /// </summary>
        public string ConvertString() {
            string str = string.Empty;
            for (int i = 0; i < Length; i++) {
                str += System.Convert.ToChar((ushort)this[i]);
            }

            return str;
        }

        public string Dump() {
            string str = "Offset[" + m_offset + "] Next[" + Next + "] Len[" + Length + "] ";
            for (int i = 0; i < Length; i++) {
                str = str + this[i].ToString("X4") + " ";
            }

            return str;
        }
    }

    /// <summary>
    /// Press phases passed to Update. BEGIN and FINISH each last one update, PRESS lasts while the
    /// press is held, and UN_PRESS_WAIT lasts until a press held during a pause is released.
    /// </summary>
    public const int PUSH_STATE_NONE = 0;
    public const int PUSH_STATE_BEGIN = 1;
    public const int PUSH_STATE_PRESS = 2;
    public const int PUSH_STATE_FINISH = 3;
    public const int PUSH_STATE_UN_PRESS_WAIT = 4;
    /// <summary>
    /// These hooks do nothing here; subclasses override the ones they need.
    /// </summary>
    public virtual void NoticeReceive(Param prm) { }
    public virtual void Close() { }
    public virtual void SetVisible(bool bShow) { }
    public virtual void Update(int pushState, ref Ray ray) { }
    public virtual void OnGUI() { }
    public Param Receive() {
        return MenuPortSystem.Receive(m_port);
    }
    public void Send(params short[] prms) {
        MenuPortSystem.Send(m_port, prms);
    }
    public void SendInts(params int[] prms) {
        MenuPortSystem.Send(m_port, prms);
    }
    public void SendBytes(params byte[] prms) {
        MenuPortSystem.Send(m_port, prms);
    }
    public short m_port { get; private set; }
}

//----------------------------------------------------------------------------

public class MenuPortSystem : MonoBehaviour {
    /// <summary>
    /// Unity-to-native array. Slots 0 to 31 hold each port's first-packet index, slots 32 to 63
    /// hold the index of each port's last Next slot, and slot 64 holds the fill point where the
    /// next packet is written.
    /// </summary>
    internal static short[] s_unityBuffer = new short[c_unityTotalSize];
    /// <summary>
    /// Native-to-Unity array. The slot for each port holds the index of that port's first unread
    /// packet, or 0 when the queue is empty; Receive advances it.
    /// </summary>
    internal static short[] s_nativeBuffer = new short[c_nativeTotalSize];
    const short c_portNum = 32; // ポート数

    const short c_nativeSize = 1983; // DLLが渡すバッファサイズ -1
    const short c_unitySize = 63;     // Unityが渡すバッファサイズ -1
    const short c_nativeTotalSize = 2048; // DLLが渡す全バッファサイズ
    const short c_unityTotalSize = 128;   // Unityが渡す全バッファサイズ
    const short c_paramTailOffset = c_portNum * 2;

    static MenuPort[] s_ports = new MenuPort[c_portNum];
    static int s_pushState = 0;
    static Ray s_ray = new Ray(Vector3.zero, Vector3.up);
    /// <summary>
    /// Registers both arrays and the port count with the native side, so it must run before any
    /// Send or Receive. It then creates the object whose update drives the system, picking the
    /// fixed-step variant when Boot.s_useFixedUpdate is set.
    /// </summary>
    public static void SystemInit() {
        // ポートシステム初期化
        NativeCall.MenuPortInit(c_portNum, s_unityBuffer, c_unityTotalSize, s_nativeBuffer, c_nativeTotalSize);

        GameObject gameObject = new GameObject();
        if (Boot.s_useFixedUpdate) {
            gameObject.AddComponent<MenuPortSystemEx>();
        } else {
            gameObject.AddComponent<MenuPortSystem>();
        }
        MenuPort.s_frameCounter = 0;
    }

    public static void ResetNativePacket() {
        NativeCall.MenuPortResetNativePacket(s_unityBuffer, s_nativeBuffer);
    }

    /// <summary>
    /// Links the new packet as the port's head when the port has no head or no tail recorded;
    /// otherwise it links it into the previous packet's Next slot. Example with fill point F and
    /// two params: the link gets F, F holds 2, F+1 and F+2 hold the params, the tail slot records
    /// F+3, F+3 gets 0, and the fill point becomes F+4.
    /// </summary>
    public static void Send(short port, short[] prms) {
        short fillPoint = s_unityBuffer[c_paramTailOffset];

        short ofs = s_unityBuffer[c_portNum + port];
        s_unityBuffer[(s_unityBuffer[port] == 0 || ofs == 0) ? port : ofs] = fillPoint;
        s_unityBuffer[fillPoint++] = (short)prms.Length;
        for (int i = 0; i < prms.Length; i++) {
            s_unityBuffer[fillPoint++] = prms[i];
        }
        s_unityBuffer[c_portNum + port] = fillPoint;
        s_unityBuffer[fillPoint++] = 0; // Next
        s_unityBuffer[c_paramTailOffset] = fillPoint;
    }

    /// <summary>
    /// Splits each int into its low short then its high short, the order GetInt reads them back.
    /// </summary>
    public static void Send(short port, int[] prms) {
        short[] conv = new short[prms.Length << 1];
        for (int i = 0; i < prms.Length; i++) {
            int ofs = i << 1;
            int val = prms[i];
            conv[ofs + 0] = (short)(val & 0xffff);
            conv[ofs + 1] = (short)(val >> 16);
        }
        Send(port, conv);
    }

    /// <summary>
    /// Packs byte pairs little-endian into shorts; an odd count adds a last short whose high byte
    /// is 0. For example, bytes 0x12, 0x34, 0x56 become 0x3412 and 0x0056.
    /// </summary>
    public static void Send(short port, byte[] prms) {
        int msgLen = (prms.Length >> 1) + (prms.Length & 1);
        short[] param = new short[msgLen];
        int index = 0;
        int pmOffset = 0;
        for (; index < prms.Length; index++) {
            if ((index & 1) == 0) {
                param[pmOffset] = prms[index];
            } else {
                param[pmOffset] |= (short)(prms[index] << 8);
                pmOffset++;
            }
        }
        Send(port, param);
    }

    /// <summary>
    /// Pops the port's head packet by moving the head to that packet's Next, and returns null when
    /// the queue is empty.
    /// </summary>
    public static MenuPort.Param Receive(short port) {
        MenuPort.Param prm = null;
        if (s_nativeBuffer[port] != 0) {
            short offset = s_nativeBuffer[port];
            prm = new MenuPort.Param(offset);
            s_nativeBuffer[port] = prm.Next;
        }
        return prm;
    }
    private void LateUpdate() {
        internalUpdate();
    }
    protected void internalUpdate() {
        bool bRayPress = TouchPad.GetPressRay(ref s_ray);
        NativeCall.UnityRenderEvent(1);
        // While FLAG_PAUSE or FLAG_CLEANER is set, no messages are handled and no port is updated;
        // a press held then must be released before it counts.
        if ((Global.Flag & (Global.FLAG_PAUSE | Global.FLAG_CLEANER)) != 0) {
            s_pushState = bRayPress ? MenuPort.PUSH_STATE_UN_PRESS_WAIT : MenuPort.PUSH_STATE_NONE;
            return;
        }
        // On port 0, prm[0] names the target port and prm[1] the command, with arguments starting
        // at prm[2].
        for (MenuPort.Param prm = Receive(0); prm != null; prm = Receive(0)) {
            short port;
            MenuPort menuPort = s_ports[port = prm[0]];
            switch (prm[1] /* menu_cmd */) {
            default:
                Debug.LogError("Port" + port + " Unknown CMD:" + prm[1]);
                break;
            case 0x0001:
                if (menuPort != null) {
                    Debug.LogError("Port" + port + " is allready Opened.");
                }
                // Reopening an open port replaces the old object after the log, without calling
                // its Close.
                s_ports[port] = MenuPort.CreateMenuPort(port, prm[2], prm[3]);
                break;
            case 0x0002:
                if (menuPort != null) {
                    menuPort.Close();
                    s_ports[port] = null;
                }
                break;
            case 0x0003:
                menuPort.SetVisible(prm[2] != 0);
                break;
            case 0x0004:
                // Integer division maps 0 to 100 onto -1 to 3; for example, 50 gives 1.
                Sound.SetVolumeSE(prm[2] / 25 - 1);
                break;
            case 0x0005:
                Sound.SetVolumeBGM(prm[2] / 25 - 1);
                break;
            case 0x0006:
                if (GetLangages.m_langagesNumber == 0 && PortalButton.s_em_count == 0) {
                    GetLangages.OpenPortalSite();
                }
                break;
            case 0x0008:
                TouchPad.SetPosPadSize(prm[2], prm[3]);
                break;
            case 0x0009:
                TouchPad.SetInputMode(prm[2]);
                break;
            case 0x03E7:
                ApplicationQuit.Create();
                break;
            }
        }

        // Advances once per call from this call's press reading. A one-update tap therefore yields
        // BEGIN and then FINISH, and ports see each of those two states for exactly one update.
        switch (s_pushState) {
        case MenuPort.PUSH_STATE_NONE:
            if (bRayPress) {
                s_pushState = MenuPort.PUSH_STATE_BEGIN;
            }
            break;
        case MenuPort.PUSH_STATE_BEGIN:
            s_pushState = bRayPress ? MenuPort.PUSH_STATE_PRESS : MenuPort.PUSH_STATE_FINISH;
            break;
        case MenuPort.PUSH_STATE_PRESS:
            if (!bRayPress) {
                s_pushState = MenuPort.PUSH_STATE_FINISH;
            }
            break;
        case MenuPort.PUSH_STATE_FINISH:
            s_pushState = MenuPort.PUSH_STATE_NONE;
            break;
        case MenuPort.PUSH_STATE_UN_PRESS_WAIT:
            if (!bRayPress) {
                s_pushState = MenuPort.PUSH_STATE_NONE;
            }
            break;
        }
        // Port 0 is skipped because it is the system channel. Packets for a port with no object
        // are still popped, which discards them.
        for (short port = 1; port < s_ports.Length; port++) {
            MenuPort menuPort = s_ports[port];
            for (MenuPort.Param prm = Receive(port); prm != null; prm = Receive(port)) {
                if (menuPort != null) {
                    menuPort.NoticeReceive(prm);
                }
            }
            if (menuPort != null) {
                menuPort.Update(s_pushState, ref s_ray);
            }
        }
        if (TouchPad.m_bToggleESC) {
            ApplicationQuit.Create();
            TouchPad.m_bToggleESC = false;
        }
    }
}

/// <summary>
/// Runs the same update from FixedUpdate. The empty LateUpdate hides the base one so the update
/// does not also run every frame.
/// </summary>
public class MenuPortSystemEx : MenuPortSystem {
    private new void LateUpdate() {
    }

    private void FixedUpdate() {
        internalUpdate();
    }

}
