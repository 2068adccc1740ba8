using System.IO;
using Xunit;

// The start, the main loop and its bridge to the core, the camera, sound, the touch pad, menu ports
// and the quit dialog. The main scene's first GameUpdate comes after the two logos (player frame 309,
// or 325 where the fixed-update mode waits its half second).
public class StartTests
{
	const string Pad = "frame 1\nflag 8\n";

	[Fact]
	public void BootsThroughTheLogosToTheMainLoopInEitherMode()
	{
		Game neon = new Game(360) { Cpu = "neon", Lang = "ja_JP.UTF-8", Input = "30 dump\n" };
		File.WriteAllText(Path.Combine(neon.Dir, "obb", "old.obb"), "left by an earlier version");
		neon.Run();
		Game plain = new Game(360) { Cpu = "noneon" }.Run();
		Assert.True(neon.Has(@"^obj /Boot Camera/Quad on .* tex=logo0\["), neon.Output);
		Assert.True(neon.Has(@"^core: DevInit \S+StreamingAssets \S+/save/ 0$"), neon.Output);
		Assert.True(neon.Has("^log: activity: loadFilelistFromAssets$"), neon.Output);
		Assert.False(neon.Has(@"dump: frame 360[\s\S]*obj /Boot Camera"), neon.Output);
		Assert.False(File.Exists(Path.Combine(neon.Dir, "obb", "old.obb")));
		Assert.True(File.Exists(Path.Combine(neon.Dir, "obb", "main.1.obb")));
		// Without NEON the core's update waits half a second in FixedUpdate.
		Assert.False(plain.Has("loadFilelistFromAssets"), plain.Output);
		Assert.True(plain.Has("^core: update 1 "), plain.Output);
		Assert.True(neon.Count("^core: update ") > plain.Count("^core: update ") + 10, neon.Output + plain.Output);
	}

	[Fact]
	public void CameraCommandsMoveTheCameraAndReportItBack()
	{
		Game g = new Game(360) { Core = "frame 2\ncmd 12 130 ; 0.5\ncmd 11 5 ; 1.5 2.0 -3.0 10.0 20.0 0.0\n" }.Run();
		Assert.True(g.Has(@"^obj /Main Camera on pos=\(1\.5,2,-3\)"), g.Output);
		// Position crosses as 12-bit fixed point with z negated.
		Assert.True(g.Has(@"^core: update 3 .* in 0 6144 8192 12288$"), g.Output);
		// A second battle field keeps the battle camera's band, whose aspect moves the map down
		// when its slot position is fixed.
		Game b = new Game(360) { Core = "str 0 \"fld01\"\nframe 2\ncmd 0 0x100\nframe 3\ncmd 0 0x100\nframe 4\ncmd 8 4\n" }.Run();
		Assert.True(b.Has(@"^obj /New Game Object/m000\(Clone\)\(Clone\) on pos=\(0,-7\.95,0\)"), b.Output);
	}

	[Fact]
	public void PlaysAndStopsSoundAndSetsVolumes()
	{
		Game g = new Game(360) { Core = "frame 2\ncmd 37 1\ncmd 39 5\nport 0 0 4 100\nport 0 0 5 0\nframe 3\ncmd 38 1\ncmd 39 16384\n" };
		g.Run();
		Assert.True(g.Has(@"^sound: CreateSound 1 1 -> 1$"), g.Output);
		Assert.True(g.Has(@"^sound: CreateSound 2 5 -> 2$"), g.Output);
		// 100 is the loudest SE step, 0 the softest BGM step.
		Assert.True(g.Has(@"^sound: SetVolume 1 0\.8\d* 0$"), g.Output);
		Assert.True(g.Has(@"^sound: SetVolume 2 0 0$"), g.Output);
		Assert.True(g.Has(@"^sound: Stop 1 0$"), g.Output);
		Assert.True(g.Has(@"^sound: Stop 2 0$"), g.Output);
	}

	[Fact]
	public void ResumeAndCleaningHandTheBuffersOverAgain()
	{
		// Loading a world map starts the cleaner, which holds the core while it collects.
		Game g = new Game(400) { Core = "frame 2\ncmd 29 0\nframe 3\nport 0 4 1 1 72\nport 4 12 0 0\n", Input = "380 pause\n381 resume\n" }.Run();
		Assert.True(g.Has("^sound: Suspend") && g.Has("^sound: Resume"), g.Output);
		Assert.True(g.Count("^core: ResetNativePacket$") == 2 && g.Count("^core: MenuPortResetNativePacket") == 2
			&& g.Count("^core: ParticleSystemResetNativePacket$") == 2, g.Output);
		Assert.True(g.Has("^core: ResetNativePacket\n[\\s\\S]*^core: update 3 "), g.Output);
		Assert.True(g.Has("^core: menu \\d+ port 4 2 0 0$"), g.Output);
	}

	[Fact]
	public void TouchPadButtonsReachTheCore()
	{
		// The command button sits at the pad's right, 278 above the bottom edge.
		Game g = new Game(370) { Core = Pad, Input = Game.Tap(360, 433, 297) }.Run();
		Assert.True(g.Has(@"^core: update \d+ flag 0x8 pad 2048 2048 in$"), g.Output);
		Assert.True(g.Has(@"^sound: CreateSound \d+ 300 "), g.Output);
	}

	[Fact]
	public void PadPositionAndSizeFollowPortZero()
	{
		// A touch 91 left of the pad's centre (screen 342, 179) is inside its ring, which stays round.
		Game g = new Game(360) { Core = Pad + "frame 2\nport 0 0 8 2 0\nport 0 0 9 2\n", Input = "340 down 251 179\n350 up\n" }.Run();
		// Right-hand pad at the largest size: its move ring sits 120 - 18 right of centre.
		Assert.True(g.Has(@"^obj /TouchPad Camera/ColMove on pos=\(102,0,"), g.Output);
		Assert.True(g.Has(@"^core: update \d+ flag 0x8 pad 4 4 in$"), g.Output);
		// Input mode 2 leaves only the pad position button, which moves to the left.
		Assert.True(g.Count("^obj /TouchPad Camera/New Game Object on ") == 1 && g.Has(@"Object on pos=\(-190,"), g.Output);
	}

	[Fact]
	public void MenuPortsOpenShowExchangeAndClose()
	{
		Game g = new Game(380) { Input = "340 dump\n" };
		g.Core = "frame 2\nport 0 3 1 1 2\nport 0 4 1 1 72\nport 0 5 1 9 0\n"
			+ "frame 3\nport 0 3 3 1\nport 3 11 0 0 0\nport 3 \"G 120\"\nport 3 5\nport 4 12 0 1\nport 4 f:0 f:0 f:-10\n"
			+ "frame 4\nport 3 8 1\nframe 40\nport 0 3 2\n";
		g.Run();
		Assert.True(g.Has("^obj /New Game Object/Text on .* drawn .*text=\"G 120\"$"), g.Output);
		Assert.False(g.Has("dump: frame 380[\\s\\S]*G 120"), g.Output);
		// The view check answers with one bit per position in view.
		Assert.True(g.Has("^core: menu \\d+ port 4 2 1 0$"), g.Output);
		Assert.True(g.Has("^error: Error. Not Find Unity method. catego:9$"), g.Output);
	}

	// The back key during the logos (Boot's guard) and the core's command 999 answered no, then the back
	// key in the main scene answered yes.
	[Fact]
	public void QuitDialogGoesOnAtNoAndQuitsAtYes()
	{
		Game g = new Game(420) { Core = "frame 2\nport 0 0 999\n", Input = "30 key Escape\n370 set DIALOG_ANSWER 1\n371 key Escape\n" };
		g.Settings["DIALOG_ANSWER"] = "2";
		g.Run();
		Assert.True(g.Count("^log: dialog: Quit / Quit the game\\? \\[Yes\\] \\[No\\]$") == 3, g.Output);
		Assert.True(g.Has("^core: update 40 "), g.Output);
		Assert.True(g.Has("^log: Application.Quit$"), g.Output);
		Assert.False(g.Has("dump: frame 420"), g.Output);
	}

	[Fact]
	public void YesDuringTheLogosQuits()
	{
		Game g = new Game(100) { Input = "30 key Escape\n" };
		g.Settings["DIALOG_ANSWER"] = "1";
		Assert.True(g.Run().Has("^log: Application.Quit$"), g.Output);
	}
}
