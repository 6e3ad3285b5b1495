/*
 * Tests for the five scripts that build a fresh scene through Host.Build with the parts wheel,
 * frame and seat, then call Player.Frame directly instead of going through standard input. Each
 * test sends messages to control or to a trigger object, then checks printed lines, which
 * Renderers are enabled and GUI.drawn. Scene, input and drawings live in static fields, so each
 * test starts from Scene, which clears them. Screenshot tests start a real local server, or point
 * at NoServer, and run frames until the page call shows up.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// One class: the tests run one at a time, each on a scene of its own.
public class Jobs
{
	/// <summary>
	/// Used where the upload should fail: FailedUploadTellsThePageError expects the post to this
	/// address to come back as an error.
	/// </summary>
	const string NoServer = "http://127.0.0.1:1/";

	static void Scene(string appPath = NoServer) => Host.Build(appPath, "wheel", "frame", "seat");

	static void Frames(int n)
	{
		for (var i = 0; i < n; i++)
			Player.Frame();
	}

	static void Send(string method, object value = null) => GameObject.Find("control").SendMessage(method, value);

	static string PartsOn => string.Join(" ", new[] { "wheel", "frame", "seat" }.Where(p => GameObject.Find(p).GetComponent<Renderer>().enabled));

	/// <summary>
	/// Swaps Console.Out for a StringWriter and restores it in finally, so a throwing action leaves
	/// output uncaptured afterwards; System.Console is spelled out because this method's name hides
	/// it.
	/// </summary>
	static string Console(Action act)
	{
		var was = System.Console.Out;
		var output = new StringWriter();
		System.Console.SetOut(output);
		try { act(); } finally { System.Console.SetOut(was); }
		return output.ToString();
	}

	/// <summary>
	/// Lines are trimmed before comparing, so indented drawing lines and \r line ends still match.
	/// </summary>
	static int Count(string text, string line) => text.Split('\n').Count(l => l.Trim() == line);

	static string EnterTwice(string trigger) => Console(() => { GameObject.Find(trigger).SendMessage("OnTriggerEnter"); GameObject.Find(trigger).SendMessage("OnTriggerEnter"); });

	/// <summary>
	/// Single throws unless exactly one drawing has a background, so every use also checks that
	/// there is just one box.
	/// </summary>
	static GUI.Drawing Box => GUI.drawn.Single(d => d.background != null);

	/// <summary>
	/// Null when no button with that text was drawn in the last OnGUI pass.
	/// </summary>
	static GUI.Drawing Button(string text) => GUI.drawn.SingleOrDefault(d => d.kind == "button" && d.text == text);

	[Fact]
	public void CoinTurns50DegreesASecondAboutZ()
	{
		Scene();
		Frames(60);
		// 60 frames at a deltaTime of 1/60 make one second, so 50 degrees is expected, to two
		// decimal places.
		Assert.Equal(50, GameObject.Find("coin").transform.eulerAngles.z, 2);
	}

	[Fact]
	public void SoundTriggerPlaysOnEveryEntry()
	{
		Scene();
		var output = EnterTwice("speaker");
		Assert.Equal(2, Count(output, "speaker: sound Trigger"));
	}

	[Fact]
	public void CellDoorOpensOnTheFirstEntryOnly()
	{
		Scene();
		var output = EnterTwice("celldoor");
		Assert.Equal(1, Count(output, "celldoor: animation dooropenandclose"));
		Assert.Equal(1, Count(output, "celldoor: sound Celldooropensound"));
	}

	[Fact]
	public void GateSoundsOnTheFirstEntryOnly()
	{
		Scene();
		var output = EnterTwice("gate");
		Assert.Equal(1, Count(output, "gate: sound Celldooropensound"));
	}

	[Fact]
	public void ViewerStartsOnSlot0AndGreetsThePage()
	{
		Scene();
		// Hidden before the first frame, yet showAllParts afterwards must still turn all three on.
		Send("hideAllParts");
		var output = Console(() => Frames(1));
		Assert.Equal(1, Count(output, "helloUnity(1)"));
		Assert.Equal(new Vector3(0, 0.18f, 0), GameObject.Find("cameraTarget").transform.position);
		Send("showAllParts");
		Assert.Equal("wheel frame seat", PartsOn);
	}

	[Fact]
	public void PageAndKeysShowAndHideParts()
	{
		Scene();
		Frames(1);
		Send("hidePartByName", "wheel");
		Assert.Equal("frame seat", PartsOn);
		Send("showPartByName", "wheel");
		Send("hideAllParts");
		Assert.Equal("", PartsOn);
		Send("showAllParts");
		Assert.Equal("wheel frame seat", PartsOn);
		Input.keys.Add("w");
		Frames(1);
		Assert.Equal("", PartsOn);
		Input.keys.Add("s");
		Frames(1);
		Assert.Equal("wheel frame seat", PartsOn);
		// Player.Call catches the script's exception and prints it, so this is checked in the
		// output and is not thrown.
		Assert.Contains("NullReferenceException", Console(() => Send("hidePartByName", "nope")));
	}

	[Fact]
	public void CombosAreHiddenAndShownAgain()
	{
		Scene();
		Frames(1);
		// The double 3.0 and the int 3 are expected to name the same combo, so hideLastCombo hides
		// both wheel and seat.
		Send("newComboId", 3.0);
		Send("showPartByName", "wheel");
		Send("newComboId", 3);
		Send("showPartByName", "seat");
		Send("hideLastCombo");
		Assert.Equal("frame", PartsOn);
		Send("showLastCombo");
		Assert.Equal("wheel frame seat", PartsOn);
		Send("newComboId", 4);
		Send("showPartByName", "seat");
		Send("hideLastCombo");
		Assert.Equal("wheel frame", PartsOn);
	}

	[Fact]
	public void OrderListAndShowModeButton()
	{
		Scene();
		Frames(1);
		Send("addPartToOrderListByName", "wheel");
		Send("addPartToOrderListByName", "wheel");
		Send("removePartFromOrderListByName", "wheel");
		Send("addPartToOrderListByName", "seat");
		Send("addPartToOrderListByName", "frame");
		Send("removePartFromOrderListByName", "frame");
		Assert.Equal("seat", PartsOn);
		Assert.NotNull(Button("Hide explanation order"));
		// The click counts for one frame only; the second frame draws the button with its new
		// label.
		Input.pointer = new Vector2(20, 430);
		Input.clicked = true;
		Frames(2);
		Assert.Equal("", PartsOn);
		Assert.NotNull(Button("Show explanation order"));
		Send("cleanUnityOrderList");
		Send("renderNextStep", 1);
		Assert.Equal("", PartsOn);
	}

	[Fact]
	public void DescriptionBoxShowsGrowsFlashesAndScrolls()
	{
		Scene();
		Assert.DoesNotContain("Exception", Console(() => Frames(1)));
		Send("setOptionDescText", "hello");
		Frames(60);
		Assert.Contains(GUI.drawn, d => d.kind == "label" && d.text == "hello");
		Send("setOptionDescText", string.Concat(Enumerable.Repeat("a long text ", 200)));
		Frames(2);
		// The scroll content of 512 is 32 lines of 16 pixels by GUIStyle.CalcHeight.
		Assert.Equal(80, Box.rect.height);
		Assert.Contains(GUI.drawn, d => d.kind == "scroll view" && d.text == "content height 512");
		Input.pointer = new Vector2(100, 20);
		Frames(2);
		Assert.Equal((350f, "box2"), (Box.rect.height, Box.background.name));
		// x 700 lies beyond the 600-pixel screen, so the pointer leaves the box.
		Input.pointer = new Vector2(700, 20);
		Frames(2);
		Assert.Equal((80f, "box1"), (Box.rect.height, Box.background.name));
		Send("startFlashBox");
		Frames(15);
		Assert.True(Box.alpha < 0.6);
		Frames(50);
		Assert.Equal(1, Box.alpha);
		Send("addPartToOrderListByName", "seat");
		Send("hideAllParts");
		Send("setOptionDescColor", -1);
		Frames(1);
		Assert.Equal("button (10, 420, 115, 20) \"Take ScreenShot\"", string.Join("; ", GUI.drawn));
		Assert.Equal("seat", PartsOn);
	}

	[Fact]
	public void ScreenshotIsUploadedAndThePageTold()
	{
		var folder = Directory.CreateTempSubdirectory().FullName;
		Scene(WWWScreenShot.Start(folder));
		Frames(1);
		Input.keys.Add("x");
		// The file name is the text between the first two quotes of the page call; the file must
		// start with the PNG signature that EncodeToPNG writes.
		var name = Answer().Split('"')[1];
		Assert.Equal(new byte[] { 137, 80, 78, 71 }, File.ReadAllBytes(Path.Combine(folder, name + ".png")).Take(4));
		Assert.NotNull(Button("Take ScreenShot"));
	}

	[Fact]
	public void FailedUploadTellsThePageError()
	{
		Scene();
		Frames(1);
		Input.keys.Add("x");
		Assert.Equal("newScreenShot(\"error\")", Answer());
		Assert.NotNull(Button("Take ScreenShot"));
	}

	// Frames until the page hears newScreenShot, and one more to draw the button again.
	static string Answer()
	{
		// The post finishes on a background task, so this runs up to 1000 frames with 5 ms sleeps
		// between them before giving up.
		var output = "";
		for (var i = 0; i < 1000 && !output.Contains("newScreenShot"); i++)
		{
			output += Console(() => Frames(1));
			System.Threading.Thread.Sleep(5);
		}
		Frames(1);
		return output.Trim();
	}
}
