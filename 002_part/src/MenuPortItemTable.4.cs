using UnityEngine;

public partial class MenuPortItemTable
{
	public delegate MenuPortItem Make_FUNC(short port, short type);

	public class NAME_BUTTON_PARAM {
		public int		m_num;
		public int		m_y;
		public int		m_dy;

		//--------------------------------------------------------------------
		public NAME_BUTTON_PARAM(int num, int y, int dy) {
			m_num	= num;
			m_y		= y;
			m_dy	= dy;
		}
	}
}
