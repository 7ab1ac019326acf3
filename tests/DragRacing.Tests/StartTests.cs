/*
 * Runs Program.Main over a scripted console after Game.Start has made the data directory, then
 * checks the printed screen: the first scene, its panels and labels, one error line per rejected
 * command, the total line count, and exit code 0.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

public class StartTests {
	[Fact]
	public void StartOpensTheGarageAndTakesTypedLines() {
		Game.Start();
		var output = new StringWriter();
		TextWriter console = Console.Out;
		Console.SetOut(output);
		Console.SetIn(new StringReader("GoTuningMenu\nGoNowhere\nSetPrize x\npress Q\nquit\nGoBack\n"));
		try {
			Assert.Equal(0, Program.Main(new[] { "--data", Application.persistentDataPath }));
		} finally {
			// Restored in finally, so a failing call does not leave console output redirected for
			// later tests.
			Console.SetOut(console);
		}
		string[] screen = output.ToString().Split('\n');
		Assert.Equal("scene loaded: menu", screen[0]);
		Assert.StartsWith("[menu] panels: MainMenu", screen[1]);
		Assert.Equal("  Bank=0$ CarPower=150 HP", screen[2]);
		Assert.Equal("[menu] panels: TuningMenu", screen[3]);
		Assert.Equal("error: no button GoNowhere in menu", screen[5]);
		Assert.Equal("error: bad argument 'x' for SetPrize", screen[8]);
		Assert.Equal("error: bad argument 'Q' for press", screen[11]);
		Assert.Equal(17, screen.Length);
	}
}
