// Stand-in for java.util.ArrayList: a list whose size() and get(int) the game calls through the Java bridge.
using System.Collections.Generic;

namespace java.util
{
	public class ArrayList : List<object>
	{
		public int size() { return Count; }
		public object get(int index) { return this[index]; }
	}
}
