using System;
using System.IO;
using System.Text;
using Xunit;

// The network port (menu category 4 on port 1): campaigns and present codes from the campaign
// service's data file, cloud save on the drive folder, and the store and campaign links. Its status
// packet is "0 <bits>": 1 busy, 2 online, 4 cloud signed in, 8 campaigns read, 16 no cloud save,
// 32 the cloud save is newer. Core frame N comes at player frame N + 308, or N + 324 in the
// fixed-update mode: the input events below fit either.
public class NetworkTests
{
	const string Keys = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ";
	const string Campaigns = "campaign|AB12|Spring gift|6|1|Enter it|in the shop|before May\n"
		+ "dist|AB12|D001|1|AB12CD34EF56GH78\n"
		+ "campaign|XY90|Code entry|6|0|||\n"
		+ "verify|XY9000001111ZZZZ|1|0|3,101_1,202_5||\n"
		+ "verify|XY9000002222ZZZZ|4|0|||\n";

	// A run with the network port open on port 1 and the code entry menu on port 2.
	static Game Net(string core, string data = Campaigns)
	{
		Game g = new Game(700) { Core = "frame 1\nport 0 1 1 4 0\nport 0 2 1 1 78\n" + core };
		g.Settings["CAMPAIGN_DATA"] = Path.Combine(g.Dir, "camp.txt");
		File.WriteAllText(g.Settings["CAMPAIGN_DATA"], data);
		File.WriteAllText(Path.Combine(g.Dir, "maint.txt"), "maintenance|Back at 15:00\n");
		return g;
	}

	// The core's answers to the code menu's keys: sixteen deletes, then the letters of code.
	static string Enter(int frame, string code)
	{
		StringBuilder sb = new StringBuilder("frame " + frame + "\n");
		for (int i = 0; i < 16; i++)
			sb.Append("port 2 12 0 -1\n");
		foreach (char c in code)
			sb.Append("port 2 12 0 " + Keys.IndexOf(c) + "\n");
		return sb.Append("frame " + (frame + 1) + "\nport 1 2\n").ToString();
	}

	[Fact]
	public void CampaignsGiveTheirPresentCodes()
	{
		Game g = Net("frame 3\nport 1 1\nport 1 0\nframe 60\nport 1 1\nport 0 3 1 1 77\nport 1 80\n").Run();
		Assert.True(g.Count(@"^core: menu \d+ port 1 1 801$") == 1, g.Output);
		Assert.True(g.Has(@"^core: menu \d+ port 1 0 11$"), g.Output);
		Assert.True(g.Has(@"text=""<color=cyan>Spring gift</color>"""), g.Output);
		Assert.True(g.Has(@"text=""<color=yellow>AB12-CD34-EF56-GH78</color>"""), g.Output);
		Assert.True(g.Has(@"^log: Application\.OpenURL http://campaign-portal\.example/"), g.Output);

		// A code handed out once is kept in data7.dat and not asked for again.
		Game again = Net("frame 3\nport 1 0\nframe 60\nport 0 3 1 1 77\n", Campaigns.Replace("dist|", "x|"));
		File.Copy(Path.Combine(g.Dir, "save", "data7.dat"), Path.Combine(again.Dir, "save", "data7.dat"));
		Assert.True(again.Run().Has(@"text=""<color=yellow>AB12-CD34-EF56-GH78</color>"""), again.Output);
	}

	[Fact]
	public void AnEnteredCodeGivesItsItems()
	{
		Game g = Net("frame 3\nport 1 0\n" + Enter(60, "XY9000001111ZZZZ")).Run();
		Assert.True(g.Has(@"^core: menu \d+ port 1 2 3 101 1 202 5$"), g.Output);
	}

	[Fact]
	public void RefusedCodesAndMaintenance()
	{
		Game g = Net("frame 3\nport 1 0\nframe 140\nport 1 0\n" + Enter(180, "XY9000003333ZZZZ")
			+ Enter(220, "XY9000002222ZZZZ") + "frame 300\nport 1 2\n");
		g.Settings["CAMPAIGN_DATA"] = Path.Combine(g.Dir, "maint.txt");
		g.Input = "410 set DIALOG_ANSWER 1\n410 set CAMPAIGN_DATA " + Path.Combine(g.Dir, "camp.txt")
			+ "\n590 set CAMPAIGN_DATA " + Path.Combine(g.Dir, "maint.txt") + "\n";
		g.Run();
		Assert.True(g.Count(@"^log: dialog: \S+ / Back at 15:00 ") == 2, g.Output);
		// The port stays busy until the dialog is answered (core frame 86 or later).
		Assert.True(g.Count(@"^core: menu [1-7]?\d port 1 0 2$") == 1, g.Output);
		Assert.True(g.Has(@"^core: menu \d+ port 1 1 802$"), g.Output);
		Assert.True(g.Has(@"^core: menu \d+ port 1 1 803$"), g.Output);
		Assert.True(g.Count(@"^core: menu \d+ port 1 3$") == 1, g.Output);
	}

	static readonly byte[] FirstData = { 0, 0, 0, 0, 0, 0, 0, 0, 0x55, 0x34, 0xB3, 0xE6 };

	// A cloud run: sign in, ask whether the cloud save is newer, then sync.
	static Game Cloud(string drive)
	{
		Game g = new Game(700) { Core = "frame 1\nport 0 1 1 4 1\nframe 3\nport 1 10\nframe 40\nport 1 11\nframe 80\nport 1 13\nframe 130\nport 1 12\n" };
		if (drive != null)
			g.Settings["GOOGLE_DRIVE_PATH"] = drive;
		return g;
	}

	[Fact]
	public void CloudSaveUploadsDownloadsAndRefusesABrokenOne()
	{
		string drive = Directory.CreateTempSubdirectory("drive").FullName;

		// No data9.dat: a first save, and the drive holds none yet, so it is uploaded.
		Game up = Cloud(drive);
		File.WriteAllText(Path.Combine(up.Dir, "save", "data1.dat"), "slot one");
		up.Run();
		Assert.True(up.Has(@"^core: menu \d+ port 1 0 7$"), up.Output);
		Assert.True(up.Has(@"^core: menu \d+ port 1 0 23$"), up.Output);
		string cloud = Directory.GetFiles(drive, "*", SearchOption.AllDirectories)[0];
		Assert.Equal(16 + 7 * 4 + 8, new FileInfo(cloud).Length);

		// An older local save gets the cloud's back.
		Game down = Cloud(drive);
		string slot = Path.Combine(down.Dir, "save", "data1.dat"), sys = Path.Combine(down.Dir, "save", "data9.dat");
		File.WriteAllText(slot, "changed");
		File.WriteAllBytes(sys, new byte[12]);
		File.SetLastWriteTime(slot, DateTime.Now.AddDays(-1));
		File.SetLastWriteTime(sys, DateTime.Now.AddDays(-1));
		down.Run();
		Assert.True(down.Has(@"^core: menu \d+ port 1 0 39$"), down.Output);
		Assert.Equal("slot one", File.ReadAllText(slot));

		// A broken cloud save is refused and the local files stay.
		File.WriteAllText(cloud, "not a save at all");
		Game bad = Cloud(drive);
		File.WriteAllBytes(Path.Combine(bad.Dir, "save", "data9.dat"), FirstData);
		bad.Run();
		Assert.True(bad.Has(@"^core: menu \d+ port 1 1 -2$"), bad.Output);
		Assert.Equal(FirstData, File.ReadAllBytes(Path.Combine(bad.Dir, "save", "data9.dat")));
	}

	// Without a drive sign-in fails, and the core offers the Play services page.
	[Fact]
	public void CloudSignInFailsWithoutADrive()
	{
		Game g = Cloud(null).Run();
		Assert.True(g.Has(@"^core: menu \d+ port 1 1 401$"), g.Output);
		Assert.True(g.Has(@"^log: Application\.OpenURL market://details\?id=com\.google\.android\.gms$"), g.Output);
	}
}
