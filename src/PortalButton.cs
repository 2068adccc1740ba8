/// <summary>
/// Menu item of the portal site button (menu type 74, built by MenuPortItemTable.Make_PortalButton).
/// s_em_count is the number of these items open: it rises when MenuPortSystem opens one and falls
/// when it closes one, and port-0 command 6 opens the portal site only while it is 0.
/// </summary>
public class PortalButton : MenuPortItem
{
	public static int s_em_count = 0;

	public PortalButton(short port, short type) : base(port, type)
	{
		++s_em_count;
	}

	public override void Close()
	{
		--s_em_count;
		base.Close();
	}
}
