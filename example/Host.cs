// The start: plays Unity's and the web page's part for the five scripts. It builds the scene, answers
// helloUnity as the page does, then runs a frame after each line of standard input (grammar: README).
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;

public static class Host
{
	// The scene, with a MeshFilter and a Renderer for each part; the page's setAppPath goes to control
	// before the first frame.
	public static void Build(string appPath, params string[] parts)
	{
		// Clear first, because each GameObject constructor adds itself to Player.objects; a second
		// Build would otherwise let Find return the earlier scene's objects.
		Player.Clear();
		foreach (var part in parts)
		{
			var g = new GameObject(part);
			g.AddComponent<MeshFilter>();
			g.AddComponent<Renderer>();
		}
		var viewer = new GameObject("control");
		// Fields are filled before setAppPath and before the first Player.Frame, which is where
		// Start is first called.
		var c = viewer.AddComponent<control>();
		c.mySkin = new GUISkin();
		c.style = new GUIStyle();
		c.box1Texture = new Texture2D(1, 1, TextureFormat.RGB24, false) { name = "box1" };
		c.box2Texture = new Texture2D(1, 1, TextureFormat.RGB24, false) { name = "box2" };
		c.cameraTarget = new GameObject("cameraTarget").transform;
		new GameObject("coin").AddComponent<SELVOVAN_CoinSpin>();
		var speaker = new GameObject("speaker");
		// One clip serves as both SoundTrigger's Trigger and the AudioSource's clip, so playing
		// either prints speaker: sound Trigger.
		speaker.AddComponent<AudioSource>().clip = speaker.AddComponent<SoundTrigger>().Trigger = new AudioClip { name = "Trigger" };
		var celldoor = new GameObject("celldoor");
		var door = celldoor.AddComponent<TriggerAnimSound>();
		door.Celldooropensound = new AudioClip { name = "Celldooropensound" };
		celldoor.AddComponent<AudioSource>();
		celldoor.AddComponent<Animation>().clip = door.dooropenandclose = new AnimationClip { name = "dooropenandclose" };
		var gate = new GameObject("gate");
		gate.AddComponent<TriggerSound>().Celldooropensound = new AudioClip { name = "Celldooropensound" };
		gate.AddComponent<AudioSource>();
		viewer.SendMessage("setAppPath", appPath);
	}

	public static void Main(string[] parts)
	{
		// The server starts first, so its address, ending in a slash, becomes appPath.
		Build(WWWScreenShot.Start(Path.Combine(Directory.GetCurrentDirectory(), "screenshots")), parts);
		string line;
		while ((line = Console.ReadLine()) != null)
		{
			var w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
			if (w.Length == 0)
				continue;
			var frames = 1;
			if (w[0] == "key")
				Input.keys.Add(w[1]);
			else if (w[0] == "mouse" || w[0] == "click")
			{
				// Pointer is in GUI coordinates, y down; click 20 430 clicks for one frame, since
				// Player.Frame clears clicked.
				Input.pointer = new Vector2(Number(w[1]), Number(w[2]));
				Input.button = w.Length > 3 && w[3] == "down";
				Input.clicked = w[0] == "click";
			}
			else if (w[0] == "frames")
				frames = int.Parse(w[1]);
			else if (GameObject.Find(w[0]) is GameObject target)
			{
				// Value is the rest after object and method, spaces kept: newComboId 3 sends the
				// double 3, and two words send null.
				var value = line.Trim().Split(' ', 3).ElementAtOrDefault(2);
				target.SendMessage(w[1], double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out var n) ? n : value);
			}
			else
				Console.WriteLine($"no object {w[0]}");
			for (var i = 0; i < frames; i++)
			{
				Player.Frame();
				// 1000 / 60 is 16 ms, giving posts real time between frames.
				Thread.Sleep(1000 / 60);
			}
			// Reported after the frames: enabled parts, camera target, the coin's z angle, then
			// each drawing of the last OnGUI pass.
			Console.WriteLine("parts on: " + string.Join(" ", parts.Where(p => GameObject.Find(p).GetComponent<Renderer>().enabled)));
			Console.WriteLine($"camera target {GameObject.Find("cameraTarget").transform.position}, coin z {GameObject.Find("coin").transform.eulerAngles.z.ToString("0.##", CultureInfo.InvariantCulture)}");
			GUI.drawn.ForEach(d => Console.WriteLine("  " + d));
		}
	}

	static float Number(string s) => float.Parse(s, CultureInfo.InvariantCulture);
}
