using System.IO;
using System.Text.RegularExpressions;
using Xunit;

// The expansion-file download screen (Boot without an .obb, ObbDownloadRes, ExpansionDownloader) and the
// portal site (port-0 command 6). The screen's switches: yes at pixel (160,395), no at (320,395); a tap
// elsewhere (240,100) goes on.
public class DownloadTests
{
	static Game Download(int frames)
	{
		Game g = new Game(frames);
		g.Settings["DATA_PATH"] = Path.Combine(g.Dir, "obb", "base.apk");
		g.Settings["SDCARD_PATH"] = g.Dir;
		return g;
	}
	static string Prefs(Game g)
	{
		string file = Path.Combine(g.Dir, "save", "playerprefs.txt");
		return File.Exists(file) ? File.ReadAllText(file) : string.Empty;
	}

	[Fact]
	public void DownloadIsRefusedAndTheGameRestartsToRetry()
	{
		Game g = Download(160);
		g.Input = "15 dump\n" + Game.Tap(20, 240, 100) + "40 dump\n" + Game.Tap(45, 160, 395) + "70 dump\n" + Game.Tap(80, 240, 100)
			+ "100 dump\n" + Game.Tap(105, 160, 395) + Game.Tap(125, 240, 100);
		g.Run();
		Assert.True(g.Has("text=\"The game needs additional data \\(about 210 MB\\).\""), g.Output);
		Assert.True(g.Has("^obj .* on .* text=\"Yes\"$"), g.Output);
		Assert.True(g.Has("text=\"Download it now\\?\""), g.Output);
		Assert.True(g.Has("text=\"The download failed.\""), g.Output);
		Assert.True(g.Has("text=\"Try again\\?\""), g.Output);
		Assert.True(g.Has("^log: activity: restartActivity$"), g.Output);
		Assert.False(g.Has("Application.Quit"), g.Output);
		Assert.Contains("Reboot\t1", Prefs(g));
	}

	// No to the first question, and a missing SD card, end the app before any download.
	[Fact]
	public void NoAndAMissingSDCardQuit()
	{
		Game no = Download(80);
		no.Input = Game.Tap(20, 240, 100) + Game.Tap(45, 320, 395);
		no.Run();
		Assert.True(no.Has("^log: Application.Quit$"), no.Output);
		Assert.False(no.Has("Downloading"), no.Output);

		Game card = Download(100);
		card.Settings["SDCARD_PATH"] = Path.Combine(card.Dir, "nocard");
		card.Input = Game.Tap(20, 240, 100) + Game.Tap(45, 160, 395) + "70 dump\n" + Game.Tap(80, 240, 100);
		card.Run();
		Assert.True(card.Has("text=\"The SD card cannot be used. The game will close.\""), card.Output);
		Assert.True(card.Has("^log: Application.Quit$"), card.Output);
		Assert.False(card.Has("Downloading"), card.Output);
	}

	// After the restart the first question is skipped once and the key is cleared.
	[Fact]
	public void RebootKeySkipsTheQuestionOnce()
	{
		Game g = Download(30);
		File.WriteAllText(Path.Combine(g.Dir, "save", "playerprefs.txt"), "Reboot\t1\n");
		g.Input = "25 dump\n";
		g.Run();
		Assert.True(g.Has("text=\"The download failed.\""), g.Output);
		Assert.False(g.Has("Download it now"), g.Output);
		Assert.DoesNotContain("Reboot", Prefs(g));
	}

	static Game Portal(string core, string apps)
	{
		Game g = new Game(160) { Lang = "ja_JP.UTF-8", Core = core, Input = Game.SkipLogos };
		g.Settings["INSTALLED_APPS"] = apps;
		return g.Run();
	}

	[Fact]
	public void PortCommand6OpensThePortalApp()
	{
		Game g = Portal("frame 3\nport 0 0 6\n", "com.example.mail, " + GetLangages.s_portalPackageName);
		Assert.True(g.Count("^log: Application.OpenURL " + Regex.Escape(GetLangages.s_portal) + "$") == 1, g.Output);
	}

	// Without the portal app the store page opens; while a portal button is open nothing opens.
	[Fact]
	public void PortalStorePageAndOpenButtonGuard()
	{
		Game g = Portal("frame 3\nport 0 3 1 1 74\nframe 4\nport 0 0 6\nframe 5\nport 0 3 2\nframe 6\nport 0 0 6\n", "com.example.mail");
		Assert.True(g.Count("^log: Application.OpenURL ") == 1, g.Output);
		Assert.True(g.Has("^log: Application.OpenURL " + Regex.Escape(GetLangages.s_storeURL) + "$"), g.Output);
	}
}
