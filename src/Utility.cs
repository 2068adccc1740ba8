/*
 * Collects shared helpers: generic clamping, angle conversion, random numbers and power-of-two
 * rounding, a coroutine stack stepped by hand, a list that destroys Unity objects as a batch, and
 * 3x3 anchor placement on a mesh or screen rectangle. It also holds a mesh record that loads from
 * a binary blob and copies into shared static buffers, and an intrusive doubly linked list.
 * MeshList.Load(byte[]) must run before BuildDynamicMesh, because it sizes the static buffers that
 * BuildDynamicMesh copies into.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Object = UnityEngine.Object;

public static class Utility
{
	static System.Random	rand = new System.Random();

	public static T Clamp<T>(this T val, T min, T max) where T : IComparable<T>
    {
    	// For example, 5.Clamp(0, 3) fails the min test, passes the max test and returns 3.
    	return (val.CompareTo(min) < 0) ? min : (val.CompareTo(max) > 0) ? max : val;
    }

	public static float Deg2Rad(float deg){
		return (float)(deg / 180.0f * Math.PI);
	}

	public static float Rad2Deg(float rad)
	{
		return (float)(rad * 180.0f / Math.PI);
	}
	
	public static int Rand(int a=0){
		// System.Random.Next(a) returns a value from 0 to a-1, and with the default a of 0 it
		// always returns 0.
		return rand.Next(a);
	}

	public static int adjust2pow(int t, int minBit)
	{
		// Doubles from 2^minBit until the value reaches t; for example, t=100 and minBit=4 gives
		// 16, 32, 64, 128, and returns 128, while t=16 returns 16 unchanged.
		minBit = 1 << minBit;
		while(t > minBit)
			minBit =minBit << 1;
		return minBit;
	}
}
//コルーチン進行用スタック
public class TaskStack
{
	/// <summary>
	/// The end of the list is the top of the stack, and Execute steps only that coroutine.
	/// </summary>
	List<IEnumerator> l_stack = new List<IEnumerator>();
//タスクの保存用のリストを作成
	List<IEnumerator[]> l_request = new List<IEnumerator[]>();
	
	public TaskStack()
	{
	}
	//コルーチンの初期化
	public void Init(IEnumerator firstTask)
	{
		// BlankTask sits at the bottom and never ends, so the stack is never empty once the first
		// task finishes; Init must run before Execute.
		l_stack.Add (BlankTask());
		l_stack.Add (firstTask);
	}
	//コルーチンの配列をリストに追加する予定だが、挿入が出来ないようなので保存して置く
	public void Push(params IEnumerator[] newTaskList)
	{
		// Reversing puts the first argument last, so it lands on top and runs first when Execute
		// appends the batch.
		Array.Reverse(newTaskList);
		l_request.Add (newTaskList);
	}
	//実行時に予定したように一番下からコルーチンの予定として入れる
	public void Execute()
	{
		// The top task is popped before it is stepped, so a finished task is simply not put back.
		IEnumerator task = l_stack[l_stack.Count-1];//リスト最後を取得

		l_stack.RemoveAt(l_stack.Count-1);//スタックから最後のコルーチンを削除
		
		if(task.MoveNext()){
			object action = task.Current; 
			
			// The running task goes back first, then queued pushes, then any IEnumerator it
			// yielded, so a yielded child runs next and the parent resumes only after the children
			// end.
			l_stack.Add(task);
			foreach(IEnumerator[] request in l_request)
				l_stack.AddRange(request);
			if(action != null && typeof(IEnumerator).IsAssignableFrom(action.GetType()))
				l_stack.Add(action as IEnumerator);
			
		}else{
			foreach(IEnumerator[] request in l_request)
				l_stack.AddRange(request);
		}
		l_request.Clear();
	}
	IEnumerator BlankTask()
	{
		while(true)
			yield return 0;
	}
}
//オブジェクトを一つに纏めて、一括で破壊出来るリスト
public class UnityOBJList : List<Object>
{
	public UnityOBJList(){
	}
	public void DontDestroyOnLoad(){
		foreach(Object o in this){
			// Marks each held object to survive scene loads, and has no effect on objects added
			// later.
			Object.DontDestroyOnLoad(o);
		}
	}
	public void Adds(params Object[] prm){
		AddRange(prm);
	}
	public void Destroy()
	{
		// Object.Destroy takes effect later in the frame, but the list is emptied now, so it stops
		// tracking the objects at once.
		foreach(Object o in this)
			Object.Destroy(o);
		Clear();
	}
}

//座標配置調整用

public static class eIndent
{
	/// <summary>
	/// The nine anchors form a 3x3 grid in row order, where the column sets x and the row sets z,
	/// with top being +z.
	/// </summary>
	public const int LeftTop = 0, CenterTop = 1, RightTop = 2;
	public const int LeftCenter = 3, Center = 4, RightCenter = 5;
	public const int LeftBottom = 6, CenterBottom = 7, RightBottom = 8;
	
	public const float SCREEN_HALF_WIDTH = 225f;
	public const float SCREEN_WIDTH = SCREEN_HALF_WIDTH * 2f;
	public static float SCREEN_HEIGHT;
	public static float SCREEN_HALF_HEIGHT = 0;
		
	//画面の高さを計算
	public static void Init()
	{
		// Half height is the fixed half width divided by the aspect; for 9:16 (0.5625) it is
		// 225/0.5625 = 400, so the height is 800. Until this runs, screen positions have no
		// vertical offset.
		SCREEN_HALF_HEIGHT = SCREEN_HALF_WIDTH * (1f / Camera.main.aspect);
		SCREEN_HEIGHT = SCREEN_HALF_HEIGHT * 2f;
	}
	//3D空間に配置されているオブジェクトに移動力を渡す
	public static Vector3 CalcLocalPosition(GameObject reference,int indent,float x=0,float y=0,float z=0)
	{	
		Vector3 private_position = Vector3.zero;
		
		if(reference != null){	
		//オブジェクトを取得してLocal空間の位置関係を設定する
		//引数xが手前左右、引数yが手前上下
			Bounds b = reference.GetComponent<MeshFilter>().mesh.bounds;
			Vector3 ext = b.extents;
			// Offsets are measured from the mesh bounds' extents and then shifted by its center,
			// and y is passed through untouched; an indent outside 0–8 leaves only the center.
			switch(indent ){
			case LeftTop:		private_position.Set(-ext.x+x,	y,	ext.z+z);	break;
			case CenterTop:		private_position.Set(0+x,		y,	ext.z+z);	break;
			case RightTop:		private_position.Set(ext.x+x,	y,	ext.z+z);	break;
			
			case LeftCenter: 	private_position.Set(-ext.x+x,	y,	0+z);	break;
			case Center:		private_position.Set(x,			y,	z);		break;
			case RightCenter:	private_position.Set(ext.x+x,	y,	0+z);	break;
			
			case LeftBottom:	private_position.Set(-ext.x+x,	y,	-ext.z+z);	break;
			case CenterBottom:	private_position.Set(0+x,		y,	-ext.z+z);	break;
			case RightBottom:	private_position.Set(ext.x+x,	y,	-ext.z+z);	break;
			}
			private_position += 	b.center;
	
			
		}else{
//3D空間に配置されていないオブジェクトを処理する
			private_position = CalcScreenPosition(indent,x,y,z);
		}
			return private_position;
		
	}
	//ワールド座標で取得する関数
	public static Vector3 CalcPosition(GameObject reference,int indent,float x=0,float y=0,float z=0)
	{
		return CalcLocalPosition(reference,indent,x,y,z) + reference.transform.position;
	}
	
	//画面を基準に座標を求める
	public static Vector3 CalcScreenPosition(int indent,float x=0,float y=0,float z=0)
	{		
		
		Vector3 private_position = Vector3.zero;
		
switch(indent ){
		case LeftTop:		private_position.Set(-SCREEN_HALF_WIDTH+x,	y,	SCREEN_HALF_HEIGHT+z);	break;
		case CenterTop:		private_position.Set(0+x,		y,	SCREEN_HALF_HEIGHT+z);	break;
		case RightTop:		private_position.Set(SCREEN_HALF_WIDTH+x,	y,	SCREEN_HALF_HEIGHT+z);	break;
		
		case LeftCenter: 	private_position.Set(-SCREEN_HALF_WIDTH+x,	y,	0+z);	break;
		case Center:		private_position.Set(x,			y,	z);		break;
		case RightCenter:	private_position.Set(SCREEN_HALF_WIDTH+x,	y,	0+z);	break;
		
		case LeftBottom:	private_position.Set(-SCREEN_HALF_WIDTH+x,	y,	-SCREEN_HALF_HEIGHT+z);	break;
		case CenterBottom:	private_position.Set(0+x,		y,	-SCREEN_HALF_HEIGHT+z);	break;
		case RightBottom:	private_position.Set(SCREEN_HALF_WIDTH+x,	y, -SCREEN_HALF_HEIGHT+z);	break;
		}
		return private_position;
	}
}
public class MeshList
{
	public Vector3[]	m_vtx;
	public Vector2[]	m_uv;
	public int[]		m_triangles;
	
	public void Build(GameObject o)
	{
		MeshFilter work = o.GetComponent<MeshFilter>();
		// Build returns the previous shared work mesh and keeps the filter's old mesh as the next
		// one.
		work.mesh = Build(work.mesh);
	}

	public static Mesh s_workMesh = new Mesh();
	public static Vector3[] s_vtx;
	public static Vector2[] s_uv;

	public static void SetDynamicMesh(Mesh target)
	{
		target.MarkDynamic();
		target.vertices = s_vtx;
		target.uv = s_uv;
	}

	public void BuildDynamicMesh(MeshFilter filter,MeshCollider collider)
	{
		Mesh work = filter.mesh;
		// The shared buffers may be longer than this mesh, so entries past its own vertex count
		// still hold data from earlier meshes; the triangles refer only to this mesh's vertices.
		m_vtx.CopyTo(s_vtx,0);
		m_uv.CopyTo(s_uv,0);
		// The collider is detached while the mesh changes and reattached afterwards, so it takes
		// up the updated geometry.
		collider.sharedMesh = null;
		work.vertices = s_vtx;
		work.uv = s_uv;
		work.triangles = m_triangles;
		work.Optimize();
		work.RecalculateBounds();
		collider.sharedMesh = work;
	}

	public void BuildDynamicMesh(MeshFilter filter)
	{
		Mesh work = filter.mesh;
		m_vtx.CopyTo(s_vtx,0);
		m_uv.CopyTo(s_uv,0);
		work.vertices = s_vtx;
		work.uv = s_uv;
		work.triangles = m_triangles;
		work.Optimize();
		work.RecalculateBounds();
	}

	public Mesh Build(Mesh m)
	{
		// Fills the static work mesh, returns it and stores the given mesh as the next work mesh,
		// so two calls alternate between two Mesh objects.
		Mesh work = s_workMesh;
		work.Clear();
		work.subMeshCount = 1;
			work.vertices=m_vtx;
			work.uv=m_uv;
			work.triangles=m_triangles;
		work.Optimize();
		work.RecalculateBounds();
		//WorkMeshはAddComponent<Meshfilter>で異常が発生するため、一次ローカルで対処

		s_workMesh = m;
		return work;
	}

	public void Save(System.IO.BinaryWriter bw)
	{
		// Layout: vertex count, triangle index count, then five floats per vertex (x, y, z, u, v),
		// then the triangle indices.
		bw.Write(m_vtx.Length);
		bw.Write(m_triangles.Length);
		for(int i=0,max=m_vtx.Length; i<max; ++i){
			bw.Write(m_vtx[i].x);
			bw.Write(m_vtx[i].y);
			bw.Write(m_vtx[i].z);
			bw.Write(m_uv[i].x);
			bw.Write(m_uv[i].y);
		}
		foreach(int f in m_triangles)
			bw.Write(f);
	}
	public void Load(System.IO.BinaryReader br,ref int vmax)
	{
		int vlen = br.ReadInt32();
		int tlen = br.ReadInt32();
		// vmax collects the largest vertex count across a batch so the caller can size the shared
		// buffers.
		if(vmax < vlen)
			vmax = vlen;
		
		m_vtx = new Vector3[vlen];
		m_uv = new Vector2[vlen];
		m_triangles = new int[tlen];
		
		for(int i=0; i<vlen; i++){
			m_vtx[i].x = br.ReadSingle();
			m_vtx[i].y = br.ReadSingle();
			m_vtx[i].z = br.ReadSingle();
			m_uv[i].x = br.ReadSingle();
			m_uv[i].y = br.ReadSingle();
		}
		for(int i=0; i<tlen; i++){
			m_triangles[i] = br.ReadInt32();
		}
	}
	public static MeshList[] Load(byte[] data)
	{
		System.IO.BinaryReader br = new System.IO.BinaryReader(new System.IO.MemoryStream(data));
		// The blob starts with a mesh count, followed by records in Save's layout.
		int mesh_num = br.ReadInt32();
		
		int vmax=0;
		MeshList[] ret = new MeshList[mesh_num];
		for(int i=0; i<mesh_num; i++){
			MeshList mesh = new MeshList();
			mesh.Load(br,ref vmax);
			ret[i] = mesh;
		}
		// Shared buffers grow to the largest mesh loaded so far, so meshes of earlier loads still fit.
		if(s_vtx == null || s_vtx.Length < vmax){
			s_vtx = new Vector3[vmax];
			s_uv = new Vector2[vmax];
		}
		br.Close();
		
		return ret;
	}
}
public class LinkList
{
	/// <summary>
	/// Two sentinel nodes bracket the list, so inserts and removals never test for null neighbours.
	/// </summary>
	public Node m_front=new Node(), m_tail=new Node();
	
	public class Node
	{
		public Node m_before, m_after;
		public Node(){}
		public void RemoveList()
		{
			// A null m_before marks a node not in any list, so removing it again is harmless.
			if(m_before != null){
				(m_before.m_after = m_after).m_before = m_before;
				m_before = null;
				m_after = null;
			}
		}
	}

	public LinkList()
	{
			(m_front.m_after = m_tail).m_before = m_front;
	}
	
	public Node GetTop()
	{
		// On an empty list this returns the tail sentinel, and GetTail returns the front sentinel.
		return m_front.m_after;
	}
	public Node GetTail()
	{
		return m_tail.m_before;
	}
	public void SetTop(Node node)
	{
		// Unlinking first lets a node move from anywhere, including another list, to the front.
		node.RemoveList();
		node.m_before = m_front;
		node.m_after = m_front.m_after;
		m_front.m_after.m_before = node;
		m_front.m_after = node;
	}
	public void SetTail(Node node)
	{
		node.RemoveList();
		node.m_before = m_tail.m_before;
		node.m_after = m_tail;
		m_tail.m_before.m_after = node;
		m_tail.m_before = node;
	}
}
