/*
 * Links a menu port to one of two input behaviours chosen by type: 0 streams touch positions every
 * frame, and 1 turns world positions received through NoticeReceive into screen coordinates. Both
 * behaviours report through port.Send in a 256-unit-wide space sized from SceneCamera's
 * orthographic camera. Close destroys the behaviour's GameObject.
 */
using UnityEngine;

using TSlimeCurlingBehaviour = SlimeCurling__Behaviour;
public class SlimeCurlingPort : MenuPort
{
	public int port;
	public int type;
	private TSlimeCurlingBehaviour behaviour;

	public SlimeCurlingPort (short port, int type) : base (port)
	{
		this.port = port;
		this.type = type;

		// A type other than 0 or 1 leaves behaviour unset.
		switch (this.type)
		{
		case 0:
			{
				this.behaviour = SlimeCurling__TouchPanel.Create(this);
				break;
			}
		case 1:
			{
				this.behaviour = SlimeCurling__ConvertPosition.Create(this);
				break;
			}
		}
	}

	public override void NoticeReceive(Param prm)
	{
		this.behaviour.NoticeReceive(prm);
	}

	public override void Close()
	{
		GameObject.DestroyImmediate(this.behaviour.gameObject);
	}
} 

public class SlimeCurling__Behaviour : MonoBehaviour
{
	public int X { get; protected set; }
	public int Y { get; protected set; }

	protected float LCD_WIDTH = 0;
	protected float LCD_HEIGHT = 0;
	protected SlimeCurlingPort port;

	protected static SlimeCurling__Behaviour Create__internal<Type>(SlimeCurlingPort curling) where Type : SlimeCurling__Behaviour
	{
		Type behaviour = new GameObject().AddComponent<Type>();
		behaviour.port = curling;

		return behaviour;
	}

	public virtual void Awake ()
	{
		LCD_WIDTH = 256;
		// Height follows the orthographic camera's aspect, so SceneCamera.SystemInit must already
		// have run; for example, aspect 4/3 gives 192.
		LCD_HEIGHT = LCD_WIDTH / SceneCamera.s_DSSAOrthoCamera.aspect;
	}
	public virtual void NoticeReceive (MenuPort.Param prm) {}
}

class SlimeCurling__TouchPanel : SlimeCurling__Behaviour
{
	public static SlimeCurling__Behaviour Create (SlimeCurlingPort curling)
	{
		return SlimeCurling__Behaviour.Create__internal<SlimeCurling__TouchPanel>(curling);
	}

	private void Update ()
	{
		bool bTouch = false;
		Vector3 touch = Vector3.zero;
		// While paused, nothing is sent that frame.
		if ((Global.Flag & Global.FLAG_PAUSE) != 0) return;

		// With no touch, touch stays at the origin and the send carries flag 0.
		if (bTouch = (Input.touchCount != 0))
		{
			touch.x = Input.touches[0].position.x;
			touch.y = Input.touches[0].position.y;
		}

		touch = SceneCamera.s_DSSAOrthoCamera.ScreenToViewportPoint(touch);

		this.X = (int) (touch.x * LCD_WIDTH);
		// Y is measured from the viewport's middle and grows downward; with LCD_HEIGHT 192,
		// viewport y 0.25 gives Y 48.
		this.Y = (int) ((0.5f - touch.y) * LCD_HEIGHT);

		this.port.Send(new short[] {
			(short) X,
			(short) Y,
			(short) (bTouch ? 1 : 0)
		});
	}

	public override void NoticeReceive(MenuPort.Param prm)
	{
		// A zero first parameter deactivates the object, which stops Update and thus the stream;
		// any other value reactivates it.
		this.gameObject.SetActive(!(prm [0] == 0));
	}
}

class SlimeCurling__ConvertPosition : SlimeCurling__Behaviour
{
	/// <summary>
	/// Static, so it holds the last sent position for all instances.
	/// </summary>
	private static Vector3 xyz = Vector3.zero;

	public static SlimeCurling__Behaviour Create (SlimeCurlingPort curling)
	{
		return SlimeCurling__Behaviour.Create__internal<SlimeCurling__ConvertPosition>(curling);
	}

	public override void NoticeReceive (MenuPort.Param prm)
	{
		Vector3 position = Vector3.zero;
		position.Set(prm.GetFloat(0), prm.GetFloat(1), prm.GetFloat(2));

		position = MainLoop.m_camera.WorldToViewportPoint(position);

		position.Set(position.x * LCD_WIDTH, (0.5f - position.y) * LCD_HEIGHT, 0);

		// Sends only when the converted position differs from the last one sent.
		if (position != xyz)
		{
			xyz = position;
			this.port.Send(new short[] { (short) xyz.x, (short) xyz.y });
		}
	}

	public void Awake ()
	{
		base.Awake();
		// Starts inactive; the port calls NoticeReceive directly, so conversions still run.
		this.gameObject.SetActive(false);
	}
}
