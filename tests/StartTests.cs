using System.IO;
using Xunit;

public class StartTests
{
	[Fact]
	public void BootsToTheMainLoop()
	{
		Game g = new Game(420);
		File.WriteAllText(Path.Combine(g.Dir, "obb", "old.obb"), "left by an earlier version");
		g.Run();
		Assert.True(g.Has("^log: LoadLevel boot$"), g.Output);
		Assert.True(g.Has("^core: update 1 "), g.Output);
		Assert.False(File.Exists(Path.Combine(g.Dir, "obb", "old.obb")));
		Assert.True(File.Exists(Path.Combine(g.Dir, "obb", "main.1.obb")));
	}
}
