// Stand-in for Unity's UnityEngine, a host these machines lack: only the members the five scripts call, a
// scene of the GameObjects made, and a small frame loop (Player.Frame) that the host drives. There is no
// renderer: what the last OnGUI pass drew is kept in GUI.drawn, and sounds, animations and calls to the
// page are printed as they play.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Threading.Tasks;

namespace UnityEngine
{
	public struct Vector2
	{
		public float x, y;
		public static Vector2 zero;
		public Vector2(float x, float y) { this.x = x; this.y = y; }
	}

	public struct Vector3
	{
		public float x, y, z;
		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public override string ToString() => FormattableString.Invariant($"({x}, {y}, {z})");
	}

	public struct Color
	{
		public float r, g, b, a;
		public Color(float r, float g, float b, float a = 1) { this.r = r; this.g = g; this.b = b; this.a = a; }
	}

	public struct Rect
	{
		public float x, y, width, height;
		public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
		public bool Contains(Vector2 p) => p.x >= x && p.x < x + width && p.y >= y && p.y < y + height;
		public override string ToString() => FormattableString.Invariant($"({x}, {y}, {width}, {height})");
	}

	public class Object
	{
		public virtual string name { get; set; }

		// An array of that very element type, as Unity returns it.
		public static Object[] FindObjectsOfType(Type type)
		{
			var found = Player.objects.SelectMany(g => g.components).Where(type.IsInstanceOfType).ToArray();
			var result = Array.CreateInstance(type, found.Length);
			Array.Copy(found, result, found.Length);
			return (Object[])result;
		}

		public static void Destroy(Object o)
		{
			if (o is GameObject g)
				Player.objects.Remove(g);
			else if (o is Component c)
				c.gameObject.components.Remove(c);
		}
	}

	public class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		public Transform transform;

		public GameObject(string name)
		{
			this.name = name;
			Player.objects.Add(this);
			transform = AddComponent<Transform>();
		}

		public T AddComponent<T>() where T : Component, new()
		{
			var c = new T { gameObject = this };
			components.Add(c);
			return c;
		}

		public T GetComponent<T>() where T : Component => components.OfType<T>().FirstOrDefault();

		public static GameObject Find(string name) => Player.objects.Find(g => g.name == name);

		// Calls the method on each MonoBehaviour of the object, with the value where it takes one.
		public void SendMessage(string method, object value = null)
		{
			var received = false;
			foreach (var b in components.OfType<MonoBehaviour>().ToList())
				received |= Player.Call(b, method, value);
			if (!received)
				Console.WriteLine($"SendMessage {method} has no receiver!");
		}
	}

	public class Component : Object
	{
		public GameObject gameObject;
		public override string name { get => gameObject.name; set => gameObject.name = value; }
		public Transform transform => gameObject.transform;
		public Renderer renderer => gameObject.GetComponent<Renderer>();
		public AudioSource audio => gameObject.GetComponent<AudioSource>();
		public Animation animation => gameObject.GetComponent<Animation>();
	}

	public class Transform : Component
	{
		public Vector3 position, eulerAngles;

		public void Rotate(float x, float y, float z)
		{
			eulerAngles = new Vector3(Turn(eulerAngles.x, x), Turn(eulerAngles.y, y), Turn(eulerAngles.z, z));
		}

		static float Turn(float angle, float by) => ((angle + by) % 360 + 360) % 360;
	}

	public class MeshFilter : Component { }

	public class Renderer : Component
	{
		public bool enabled = true;
	}

	public class AudioClip : Object { }

	public class AnimationClip : Object { }

	public class AudioSource : Component
	{
		public AudioClip clip;
		public void Play() => PlayOneShot(clip);
		public void PlayOneShot(AudioClip clip) => Console.WriteLine($"{name}: sound {clip?.name}");
	}

	public class Animation : Component
	{
		public AnimationClip clip;
		public void Play() => Console.WriteLine($"{name}: animation {clip?.name}");
	}

	public class MonoBehaviour : Component
	{
		internal bool started;

		// Runs the coroutine to its first yield at once; the frame loop resumes it.
		public void StartCoroutine(IEnumerator routine) => Player.Resume(this, routine);
	}

	public class WaitForEndOfFrame { }

	// The host's handle: the scene and the frame loop.
	public static class Player
	{
		internal static List<GameObject> objects = new List<GameObject>();
		static readonly List<(MonoBehaviour b, IEnumerator routine)> waiting = new List<(MonoBehaviour, IEnumerator)>();

		// An empty scene, input and GUI.
		public static void Clear()
		{
			objects = new List<GameObject>();
			waiting.Clear();
			Input.pointer = Vector2.zero;
			Input.button = false;
			GUI.color = GUI.contentColor = new Color(1, 1, 1);
		}

		// Start once for each new MonoBehaviour, then Update and OnGUI; coroutines that yielded a WWW
		// resume in the first frame after it is done, those that yielded WaitForEndOfFrame at its end.
		public static void Frame()
		{
			foreach (var c in Take(r => !(r is WaitForEndOfFrame) && !(r is WWW w && !w.isDone)))
				Resume(c.b, c.routine);
			var behaviours = objects.SelectMany(g => g.components).OfType<MonoBehaviour>().ToList();
			foreach (var b in behaviours.Where(b => !b.started))
			{
				b.started = true;
				Call(b, "Start");
			}
			behaviours.ForEach(b => Call(b, "Update"));
			GUI.drawn = new List<GUI.Drawing>();
			behaviours.ForEach(b => Call(b, "OnGUI"));
			foreach (var c in Take(r => r is WaitForEndOfFrame))
				Resume(c.b, c.routine);
			Input.keys.Clear();
			Input.clicked = false;
		}

		static List<(MonoBehaviour b, IEnumerator routine)> Take(Func<object, bool> ready)
		{
			var taken = waiting.FindAll(c => ready(c.routine.Current));
			waiting.RemoveAll(taken.Contains);
			return taken;
		}

		internal static void Resume(MonoBehaviour b, IEnumerator routine)
		{
			try
			{
				if (routine.MoveNext())
					waiting.Add((b, routine));
			}
			catch (Exception e)
			{
				Report(e, b);
			}
		}

		// An exception from a script is printed, as Unity's console does, and the player goes on.
		internal static bool Call(MonoBehaviour b, string method, object value = null)
		{
			var m = b.GetType().GetMethod(method);
			if (m == null)
				return false;
			try
			{
				m.Invoke(b, m.GetParameters().Length == 0 ? null : new[] { value });
			}
			catch (TargetInvocationException e)
			{
				Report(e.InnerException, b);
			}
			return true;
		}

		static void Report(Exception e, MonoBehaviour b) => Console.WriteLine($"{e.GetType().Name}: {e.Message} ({b.GetType().Name} on {b.name})");
	}

	public static class Time
	{
		public static float deltaTime = 1f / 60;
	}

	public static class Screen
	{
		public static int width => 600;
		public static int height => 450;
	}

	// Input state that the host sets: the pointer in GUI coordinates (y down), the left button held, keys
	// down and a click for the next frame.
	public static class Input
	{
		public static Vector2 pointer;
		public static bool button, clicked;
		public static readonly HashSet<string> keys = new HashSet<string>();
		public static Vector3 mousePosition => new Vector3(pointer.x, Screen.height - pointer.y, 0);
		public static bool GetKey(string key) => keys.Contains(key);
		public static bool GetKeyDown(string key) => keys.Contains(key);
		public static bool GetMouseButton(int b) => b == 0 && (button || clicked);
	}

	public class Event
	{
		public Vector2 mousePosition;
		public static Event current => new Event { mousePosition = Input.pointer };
	}

	public class GUIContent
	{
		public string text;
		public GUIContent(string text) { this.text = text; }
	}

	public class GUIStyleState
	{
		public Texture2D background;
	}

	public class GUIStyle
	{
		public GUIStyleState normal = new GUIStyleState();

		// Wraps the text at the width, 7 pixels a character and 16 a line.
		public float CalcHeight(GUIContent content, float width)
		{
			var perLine = Math.Max(1, (int)(width / 7));
			return 16 * content.text.Split('\n').Sum(l => Math.Max(1, (l.Length + perLine - 1) / perLine));
		}
	}

	public class GUISkin
	{
		public GUIStyle box = new GUIStyle(), label = new GUIStyle(), scrollView = new GUIStyle();
	}

	public static class GUI
	{
		public record Drawing(string kind, Rect rect, string text, Texture2D background, float alpha)
		{
			public override string ToString() => $"{kind} {rect} \"{text}\"" + (background == null ? "" : " on " + background.name) + (alpha < 1 ? FormattableString.Invariant($" alpha {alpha:0.##}") : "");
		}

		public static Color color = new Color(1, 1, 1), contentColor = color;
		// What the last OnGUI pass drew.
		public static List<Drawing> drawn = new List<Drawing>();

		static void Draw(string kind, Rect rect, string text, GUIStyle style = null) => drawn.Add(new Drawing(kind, rect, text, style?.normal.background, color.a));

		// True when the host clicked inside the rect in this frame.
		public static bool Button(Rect rect, string text)
		{
			Draw("button", rect, text);
			return Input.clicked && rect.Contains(Input.pointer);
		}

		public static void Label(Rect rect, string text) => Draw("label", rect, text);

		public static void Label(Rect rect, string text, GUIStyle style) => Draw("label", rect, text, style);

		public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect)
		{
			Draw("scroll view", position, $"content height {viewRect.height}");
			return scrollPosition;
		}

		public static void EndScrollView() { }
	}

	public static class Application
	{
		// Prints the call as the page gets it, e.g. helloUnity(1).
		public static void ExternalCall(string name, params object[] args)
		{
			Console.WriteLine($"{name}({string.Join(", ", args.Select(a => a is string s ? $"\"{s}\"" : Convert.ToString(a, CultureInfo.InvariantCulture)))})");
		}
	}

	public enum TextureFormat { RGB24 }

	public class Texture2D : Object
	{
		public int width, height;
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) { this.width = width; this.height = height; }

		// There is no renderer, so the frame read is blank.
		public void ReadPixels(Rect source, int destX, int destY) { }

		public void Apply() { }

		// An 8-bit RGB PNG of the texture's size.
		public byte[] EncodeToPNG()
		{
			var rows = new MemoryStream();
			using (var z = new ZLibStream(rows, CompressionLevel.Optimal))
				z.Write(new byte[(1 + 3 * width) * height]);
			var png = new MemoryStream();
			png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
			var header = new byte[13];
			BigEndian(header, 0, (uint)width);
			BigEndian(header, 4, (uint)height);
			header[8] = 8;
			header[9] = 2;
			Chunk(png, "IHDR", header);
			Chunk(png, "IDAT", rows.ToArray());
			Chunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		static void Chunk(Stream png, string type, byte[] data)
		{
			var chunk = new byte[data.Length + 12];
			BigEndian(chunk, 0, (uint)data.Length);
			for (var i = 0; i < 4; i++)
				chunk[4 + i] = (byte)type[i];
			data.CopyTo(chunk, 8);
			var crc = ~0u;
			for (var i = 4; i < chunk.Length - 4; i++)
			{
				crc ^= chunk[i];
				for (var k = 0; k < 8; k++)
					crc = (crc >> 1) ^ (0xEDB88320u & (0u - (crc & 1)));
			}
			BigEndian(chunk, chunk.Length - 4, ~crc);
			png.Write(chunk);
		}

		static void BigEndian(byte[] to, int at, uint value)
		{
			for (var i = 0; i < 4; i++)
				to[at + i] = (byte)(value >> (24 - 8 * i));
		}
	}

	public class WWWForm
	{
		internal readonly MultipartFormDataContent content = new MultipartFormDataContent();
		public void AddField(string field, string value) => content.Add(new StringContent(value), field);
		public void AddBinaryData(string field, byte[] data) => content.Add(new ByteArrayContent(data), field, field + ".dat");
	}

	// Posts the form as multipart/form-data; error is null on success, else the failure's text.
	public class WWW
	{
		static readonly HttpClient http = new HttpClient();
		readonly Task<HttpResponseMessage> post;

		public WWW(string url, WWWForm form)
		{
			post = Task.Run(() => http.PostAsync(url, form.content));
		}

		public bool isDone => post.IsCompleted;

		public string error => !isDone ? null
			: post.IsFaulted ? post.Exception.GetBaseException().Message
			: post.Result.IsSuccessStatusCode ? null
			: $"{(int)post.Result.StatusCode} {post.Result.ReasonPhrase}";
	}
}
