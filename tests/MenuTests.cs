using System.Text;
using System.Text.RegularExpressions;
using Xunit;

// Menu screens (category 1), the message window (2), the ending credits (3), slime curling (5) and
// the hopping damage numbers. The runs tap both logos away and take the fixed-update mode, so the
// core's first update comes at player frame 144 (Main). Touches: screen x 0..480 is world x
// -225..225 and screen y 0..854 world z -400.3..400.3 under the menu camera.
public class MenuTests
{
	const int Main = 144;

	static Game Run(int frames, string core, string input = "", string lang = "en_US.UTF-8", string cpu = "noneon")
	{
		return new Game(frames) { Core = core, Input = Game.SkipLogos + input, Lang = lang, Cpu = cpu }.Run();
	}

	// The n-th object dump of a run.
	static string Dump(Game g, int n)
	{
		return Regex.Split(g.Output, "^dump: ", RegexOptions.Multiline)[n + 1];
	}

	[Fact]
	public void MenusTakeParamsAndCodesAndAnswerTouches()
	{
		// Yes/no on the message window (port 2), the scope's back button (3), a slime race bet (4), a
		// chapter title (5), town 1's map (6), the code entry's title (7) and the world map with the
		// first patch's flags (8). Ports 2 and 3 take draw and input requests up to update 50.
		StringBuilder core = new StringBuilder("frame 1\nport 0 1 1 2 0\nport 0 1 3 1\n");
		core.Append("port 0 2 1 1 1\nport 2 11 0 0 0\nport 2 \"Yes\"\nport 2 11 1 0 0\nport 2 \"No\"\n");
		core.Append("port 0 3 1 1 87\nport 3 11 0 0 0\nport 3 \"Back\"\n");
		core.Append("port 0 4 1 1 90\nport 4 10 27 1 i:40000\n");
		core.Append("port 0 5 1 1 12\nport 5 11 0 0 0\nport 5 \"Chapter 1\"\nport 5 12 0 0\n");
		core.Append("port 0 6 1 1 25\nport 6 12 0 1\nport 0 7 1 1 78\nport 7 11 64 0 0\nport 7 \"Enter the code\"\n");
		core.Append("port 0 8 1 1 26\nport 8 10 0 1 i:3145728\n");
		for (int f = 1; f <= 50; f++)
			core.Append("frame " + f + "\nport 2 5\nport 2 6\nport 3 5\nport 3 6\n");
		Game g = Run(Main + 70, core.ToString(), (Main + 30) + " dump\n" + Game.Tap(Main + 35, 408, 494) + Game.Tap(Main + 40, 403, 80) + Game.Tap(Main + 60, 408, 494));
		// Parts show only while draw requests come.
		Assert.Matches(@"/Text on .* drawn .* text=""Yes""", Dump(g, 0));
		Assert.Matches(@"/Text on .* hidden .* text=""Yes""", Dump(g, 1));
		// The button answers only the touch made while it had input requests.
		Assert.True(g.Count(@"^core: menu \d+ port 2 1 0 16$") == 1, g.Output);
		Assert.True(g.Has(@"^sound: CreateSound \d+ 300 "), g.Output);
		// The back button of the scope sets its pad bit instead of answering.
		Assert.True(g.Has(@"^core: update \d+ flag 0 pad 0 512 in$"), g.Output);
		Assert.False(g.Has(@"^core: menu \d+ port 3 "), g.Output);
		// An int param keeps a low half of 0x8000 and above as it is.
		Assert.True(g.Has(@"text=""40000""$"), g.Output);
		// Code 0 of the chapter title hides its picture.
		Assert.True(g.Has(@"^obj /New Game Object off .* tex=hyodai1\["), g.Output);
		Assert.True(g.Has(@"text=""Chapter 1""$"), g.Output);
		Assert.True(g.Has(@"^obj /New Game Object/New Game Object on pos=\(-225,2,117\.69\) .* tex=city01\["), g.Output);
		// The entry title sits on the frame; key G keeps its letter.
		Assert.True(g.Has(@"^obj /New Game Object/Text on pos=\(-213\.5,4,71\.19\) .* text=""Enter the code""$"), g.Output);
		Assert.True(g.Has(@"^obj /New Game Object/New Game Object/Text on pos=\(63,8,-58\.81\) .* text=""G""$"), g.Output);
		// Those flags show the first patch of the world map alone.
		Assert.Matches(@"/New Game Object on pos=\(-98\.44,2\.5,61\.44\) .* color=\(1,1,1,1\) tex=world_diff\[", Dump(g, 0));
		Assert.True(Regex.Matches(Dump(g, 0), @"color=\(1,1,1,1\) tex=world_diff\[").Count == 1, g.Output);
	}

	[Fact]
	public void EveryMenuTypeOpensShowsAndCloses()
	{
		// The message window comes first (yes/no and the message status sit on it), and the present
		// code list from the network port (its list menu shows the codes read).
		StringBuilder core = new StringBuilder("frame 1\nport 0 1 1 2 0\nport 0 3 1 4 0\nport 3 0\n");
		for (int t = 0; t < 114; t++)
			core.Append("frame " + (2 + t * 2) + "\nport 0 2 1 1 " + t + "\nport 2 5\nframe " + (3 + t * 2) + "\nport 2 5\nport 0 2 2\n");
		Game g = new Game(Main + 240) { Core = core.ToString(), Input = Game.SkipLogos, Cpu = "noneon" };
		g.Settings["CAMPAIGN_DATA"] = System.IO.Path.Combine(g.Dir, "camp.txt");
		System.IO.File.WriteAllText(g.Settings["CAMPAIGN_DATA"], "campaign|C1|Spring|6|1|a|b|c\ndist|C1|D1|1|ABCDEFGH\n");
		g.Run();
		Assert.True(g.Has("^core: update 230 "), g.Output);
		Assert.False(g.Has("^error:|No Menu Type"), g.Output);
		// Closed menus leave only the message window behind.
		Assert.False(g.Has(@"^obj /New Game Object/"), g.Output);
	}

	[Fact]
	public void MessageWindowTakesTypesNamesShakeAndCursor()
	{
		string core = "frame 1\nport 0 1 1 2 0\nport 0 1 3 1\nframe 3\nport 1 4 1\nport 1 \"Hero\"\n"
			+ "frame 5\nflag 0x40\nport 1 2 2\nport 1 3 768\n"
			+ "frame 30\nport 1 0 2\nport 1 4 1\nport 1 \"Nobody\"\nframe 31\nport 1 1 1\n";
		Game g = Run(Main + 41, core, (Main + 10) + " dump\n");
		// The canvas texture goes to the core: its id, Alpha8, 512 x 512, a portrait screen.
		Assert.True(g.Has(@"^core: menu \d+ port 1 \d+ 0 1 0 512 0 512 0 0 0$"), g.Output);
		string first = Dump(g, 0), last = Dump(g, 1);
		Assert.Matches(@"obj /MessageWindow on pos=\(0,10,86\) drawn", first);
		Assert.Matches(@"obj /MessageWindow/New Game Object on .* text=""Hero""", first);
		Assert.Matches(@"obj /MessageWindow/MessageCursor on .* hidden", first);
		// Two shakes of eight steps; the GUI lock bit is cleared when they end.
		Assert.True(g.Count(@"^core: update \d+ flag 0x40 ") == 15, g.Output);
		// Type 2 sits lower at the left and shows no name; the cursor blinks from its first frame.
		Assert.Matches(@"obj /MessageWindow on pos=\(-225,10,-295\.69\) drawn", last);
		Assert.Matches(@"obj /MessageWindow/New Game Object on .* text=""""", last);
		Assert.Matches(@"obj /MessageWindow/MessageCursor on .* drawn", last);
	}

	[Theory]
	[InlineData("ja_JP.UTF-8", "neon", 42, "ja")]
	[InlineData("en_US.UTF-8", "noneon", 106, "en")]
	public void EndingCreditsScrollEachPageAndReportItsEnd(string lang, string cpu, int lastGap, string prefix)
	{
		// Pages 1 to 5, one every 40 updates; each scrolls its height less two screens, the last 198
		// less, plus the height of the English second sheet.
		StringBuilder core = new StringBuilder();
		for (int i = 0; i < 5; i++)
			core.Append("frame " + (1 + i * 40) + "\n" + (i > 0 ? "port 0 2 2\n" : "") + "port 0 2 1 3 " + i + "\nport 2 0\n");
		Game g = Run(Main + 300, core.ToString(), "", lang, cpu);
		MatchCollection ends = Regex.Matches(g.Output, @"^core: menu (\d+) port 2 1$", RegexOptions.Multiline);
		Assert.True(ends.Count == 5, g.Output);
		int[] gaps = { 40, 40, 40, lastGap };
		for (int i = 0; i < 4; i++)
			Assert.True(int.Parse(ends[i + 1].Groups[1].Value) - int.Parse(ends[i].Groups[1].Value) == gaps[i], g.Output);
		// The last page stops where it reported its end.
		Assert.Matches(@"obj /New Game Object on pos=\(0,[\d.]+,0\) drawn .* tex=Retro6_endroll_" + prefix + @"_05\[", Dump(g, 0));
	}

	[Fact]
	public void SlimeCurlingStreamsTouchesAndConvertsPositions()
	{
		// Port 3 streams the touch in 256-wide screen units, y down from the middle; port 4 turns world
		// positions into them, sending each new one once.
		string core = "frame 1\nport 0 3 1 5 0\nport 0 4 1 5 1\nframe 2\nport 4 f:0 f:0 f:0\n"
			+ "frame 3\nport 4 f:0 f:0 f:0\nport 4 f:1 f:0 f:0\nframe 30\nport 3 0\n";
		Game g = Run(Main + 40, core, (Main + 16) + " down 120 640\n" + (Main + 18) + " move 240 427\n" + (Main + 19) + " up\n");
		Assert.True(g.Has(@"^core: menu \d+ port 3 0 227 0$"), g.Output);
		Assert.True(g.Has(@"^core: menu \d+ port 3 64 -113 1$"), g.Output);
		Assert.True(g.Has(@"^core: menu \d+ port 3 128 0 1$"), g.Output);
		Assert.False(g.Has(@"^core: menu (3[2-9]|4\d) port 3 "), g.Output);
		// The camera's target is the middle of the screen.
		Assert.True(g.Has(@"^core: menu \d+ port 4 128 0$"), g.Output);
		Assert.True(g.Count(@"^core: menu \d+ port 4 ") == 2, g.Output);
	}

	[Fact]
	public void HoppingNumbersShowWhereTheBattleMenuPutsThemAndGo()
	{
		// Two numbers at the camera's target, the middle of the screen.
		string core = "frame 1\nport 0 5 1 1 43\nport 5 12 0 2\nport 5 f:0 f:0 f:0 i:305 f:0 f:0 f:0 i:12345\n";
		Game g = Run(Main + 40, core, (Main + 6) + " dump\n");
		Assert.True(g.Count(@"^obj /New Game Object on pos=\(0,8,0\) drawn .* tex=MenuTexture\[") == 2, g.Output);
		Assert.False(g.Has("^dump: frame " + (Main + 40) + @"[\s\S]*pos=\(0,8,0\)"), g.Output);
	}
}
