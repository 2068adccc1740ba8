/*
 * Screen fades drawn by two full-screen quads attached to the touch-pad camera; entry 0 uses the
 * front shader and entry 1 the back shader. The static Set functions send a fade command to
 * whichever plane SetLayer last chose. Each frame, Update steps both planes' alpha toward their
 * targets. While either plane has frames left, the global Fade flag is set, and IsEnd reports when
 * both are done. SystemInit must create the controller before the static functions are used,
 * because the planes are built in Awake.
 */
using UnityEngine;

public class Fade : MonoBehaviour {
	/// <summary>
	/// Used as an index into l_fade, so only 0 and 1 are valid.
	/// </summary>
	private static int l_targetLayer = 0;
	internal static FadePlane[] l_fade = new FadePlane[2];
	internal static Shader[] l_shader = new Shader[2];

	public const int IN = 0x4;
	public const int OUT = 0x8;

	public const int bgLayerNo = 0;
	public const int frontLayerNo = 8;

	public class FadePlane {
		public GameObject m_obj;
		public  float m_endAlpha;
		public float m_addAlpha;
		public  int m_count;
		public  Color m_color;
		
		/// <summary>
		/// The plane sits 20 units in front of the camera and starts inactive; DontDestroyOnLoad
		/// keeps it across scene loads.
		/// </summary>
		public  FadePlane( Transform camera, int shaderNo, Vector3[]  vtx, int[]  indic, Color color){
			m_obj = new GameObject();
			m_obj.transform.parent = camera;
			m_obj.transform.localPosition = Vector3.forward*20f;
			m_obj.layer = CONST.LAYER_MENU;
			Mesh msh = m_obj.AddComponent<MeshFilter>().mesh;
			msh.vertices = vtx;
			msh.triangles = indic;
			 Material m = new Material( l_shader[shaderNo] );
			m_obj.AddComponent<MeshRenderer>().material =  m;
			m.color =m_color = color;
			 Object.DontDestroyOnLoad( m_obj );
			m_obj.active = false;
		}

		public void SetPriority(int shaderNo){
			m_obj.renderer.material.shader = l_shader[shaderNo];
		}
		
		/// <summary>
		/// Keeps the global Fade flag in step with both planes, clearing it only when neither has
		/// frames left.
		/// </summary>
		void CheckFade(){
			if( (Fade.l_fade[0]).m_count <= 0 && (Fade.l_fade[1]).m_count <= 0 )
				Global.Flag &= ~(int)Global.Event.Fade;
			else
				Global.Flag   |= (int)Global.Event.Fade;
		}
		
		public  void Command(int cmd, int frame){
			Command(cmd, frame, m_obj.renderer.material.color);
		}
		
		/// <summary>
		/// With frame &gt; 0, the fade starts from the material's current alpha and steps evenly;
		/// fading in from alpha 1 over 30 frames adds -1/30 per frame. With frame &lt;= 0, the
		/// final alpha is applied at once, and an IN command deactivates the plane.
		/// </summary>
		public  void Command(int cmd, int frame, Color color){
			m_color = color;
			if(frame > 0 ){
				 float alpha = m_obj.renderer.material.color.a;
				m_color.a = alpha;
				if((cmd & IN) != 0){
					 m_endAlpha = 0.0f;
					 m_addAlpha = -alpha/frame;
				}else{
					 m_endAlpha = 1.0f;
					 m_addAlpha = (1-alpha)/frame;
				}
				m_count= frame;
				m_obj.active = true;
			}else {
				if((cmd & IN) != 0){
					m_color.a = 0.0f;
					m_obj.active = false;
				}else{
					m_color.a = 1.0f;
					m_obj.active = true;
				}
				m_count= 0;
				m_obj.renderer.material.color = m_color;
			}
			
			CheckFade();
		}
		
		public  void Update(){
			// The global FadeStop flag freezes the step without losing the remaining count.
			if(m_count > 0 && (Global.Flag & (int)Global.Event.FadeStop)==0 ){
				m_count--;
				if(m_count>0){
					m_color.a += m_addAlpha;
				}else{
					// The last step snaps to the target alpha so accumulated float error cannot
					// leave it short; a plane that has fully faded in is switched off.
					m_color.a = m_endAlpha;
					if(m_endAlpha <= 0.0f)
						m_obj.active = false;
					CheckFade();
				}
				m_obj.renderer.material.color = m_color;	
			}
		}
	};
	
	public static void SystemInit(){
		if(Boot.s_useFixedUpdate){
			new GameObject().AddComponent<FadeEx>().name = "FadeCTRL";
		} else {
			new GameObject().AddComponent<Fade>().name = "FadeCTRL";
		}
	}

	public static void SetLayer(int layer){
		l_targetLayer = layer;
	}
	
	public static void SetFadeOutColor  (int frame,Color color){ l_fade[l_targetLayer].Command(OUT,frame,color); }
	public static void SetFadeOutBlack(int frame){l_fade[l_targetLayer].Command(OUT,frame,Color.black);}
	public static void SetFadeOutWhite(int frame){l_fade[l_targetLayer].Command(OUT,frame, Color.white);}
	
	public static void SetFadeInBlack (int frame){l_fade[l_targetLayer].Command(IN,frame,Color.black);}
	public static void SetFadeInWhite (int frame){l_fade[l_targetLayer].Command(IN,frame,Color.white);}
	public static void SetFadeIn      (int frame){          l_fade[l_targetLayer].Command(IN,frame);   }

	public static bool IsEnd(){
		return (l_fade[0]).m_count <= 0 && !((l_fade[1]).m_count >0);
	}
	
	public static void  SetFadePriority(int layer, int priority ){
		l_fade[layer].SetPriority(priority);
	}
	
	void Awake(){
		
		 // Quad corners span -1 to 1 in the plane's local space.
		 Vector3[] vertices = { new Vector3(-1f,-1f, 0f),
			new Vector3(1f, -1f, 0f),
			new Vector3(1f, 1f, 0f),
			new Vector3(-1f,1f, 0f)
		};
		
		int[]  triangles = {
			0, 2, 1,
			2, 0, 3
		};


		l_shader[0] = Shader.Find("Custom/FrontFade");
		l_shader[1] = Shader.Find("Custom/BackFade");
		
		(l_fade[0] = new FadePlane( TouchPad.m_camera.transform, 0, vertices, triangles, Color.black)).m_obj.name = "FadeForMenu";
		(l_fade[1] = new FadePlane( TouchPad.m_camera.transform, 1, vertices, triangles, Color.clear)).m_obj.name = "FadeForBG";
	}
	
	void Update(){
		l_fade[0].Update();
		l_fade[1].Update();
	}
	
};
