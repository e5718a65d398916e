// A plain stand-in for the Unity engine (not the engine itself): immediate-mode GUI. A left press
// goes to the first button drawn that frame that holds it; every control is recorded in the
// frame's draw list with its rect and text, and GUILayout only stacks its controls.
using System.Collections.Generic;

namespace UnityEngine
{
	public class DrawItem
	{
		public string kind, text;
		public Rect rect;
		public override string ToString() { return kind + " [" + rect + "] " + text; }
	}

	public class GUIStyleState
	{
		public Texture2D background;
	}

	public class GUIStyle
	{
		public string name = string.Empty;
		public TextAnchor alignment;
		public int fontSize;
		public bool wordWrap;
		public float fixedWidth;
		public RectOffset padding = new RectOffset(), margin = new RectOffset(), border = new RectOffset();
		public GUIStyleState normal = new GUIStyleState(), focused = new GUIStyleState(), active = new GUIStyleState(), hover = new GUIStyleState();
	}

	public class GUISkin : Object
	{
		public GUIStyle label = new GUIStyle(), button = new GUIStyle(), box = new GUIStyle(), verticalScrollbar = new GUIStyle();
		public GUIStyle[] customStyles = new GUIStyle[0];
		public GUIStyle GetStyle(string styleName)
		{
			foreach (var s in customStyles) if (s.name == styleName) return s;
			return null;
		}
	}

	public class GUILayoutOption
	{
		internal bool width;
		internal float value;
	}

	public static class GUIUtility
	{
		public static int hotControl;
		/// <summary>
		/// Does nothing in this stub, so rotated GUI is recorded unrotated; Unity rotates the GUI
		/// matrix around the pivot.
		/// </summary>
		public static void RotateAroundPivot(float angle, Vector2 pivot) { }
	}

	public static class GUI
	{
		public static GUISkin skin = new GUISkin();
		public static Color color = Color.white, backgroundColor = Color.white;
		public static int depth;
		// The draw list of the frame being drawn, then of the last frame.
		public static List<DrawItem> drawn = new List<DrawItem>();
		static List<Rect> buttons = new List<Rect>(), lastbuttons = new List<Rect>();
		static readonly Stack<Vector2> groups = new Stack<Vector2>();
		static Vector2 offset;
		static bool press;

		static Vector2 Point { get { return new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y); } }

		internal static void BeginFrame()
		{
			drawn = new List<DrawItem>();
			lastbuttons = buttons;
			buttons = new List<Rect>();
			press = Input.GetMouseButtonDown(0);
			// The press lies on a control drawn the frame before.
			if (press) foreach (var r in lastbuttons) if (r.Contains(Point)) GUIUtility.hotControl = 1;
			if (!Input.GetMouseButton(0)) GUIUtility.hotControl = 0;
		}

		internal static void BeginCall()
		{
			color = Color.white; backgroundColor = Color.white;
			groups.Clear(); offset = Vector2.zero;
			GUILayout.Reset();
		}

		internal static Rect Record(string kind, Rect r, string text)
		{
			r.x += offset.x; r.y += offset.y;
			drawn.Add(new DrawItem { kind = kind, rect = r, text = text });
			return r;
		}

		public static bool Button(Rect position, string text) { return Button(position, text, skin.button); }
		public static bool Button(Rect position, string text, GUIStyle style)
		{
			Rect r = Record("Button", position, text);
			buttons.Add(r);
			// True on the frame of the press in this stub; Unity's GUI.Button returns true when
			// the mouse is released over the button.
			if (press && r.Contains(Point)) { press = false; return true; }
			return false;
		}
		public static void Label(Rect position, string text) { Record("Label", position, text); }
		public static void Box(Rect position, string text) { Record("Box", position, text); }
		public static void DrawTexture(Rect position, Texture image) { Record("DrawTexture", position, image == null ? null : image.name); }
		public static void BeginGroup(Rect position) { groups.Push(offset); offset += new Vector2(position.x, position.y); }
		public static void EndGroup() { offset = groups.Pop(); }
	}

	public static class GUILayout
	{
		class Group { public float x, y, w, cx, cy, ew, eh; public bool horizontal; }
		static readonly Stack<Group> stack = new Stack<Group>();
		static Group top;

		internal static void Reset() { stack.Clear(); top = new Group { w = Screen.width }; }

		public static GUILayoutOption Width(float w) { return new GUILayoutOption { width = true, value = w }; }
		public static GUILayoutOption Height(float h) { return new GUILayoutOption { value = h }; }

		/// <summary>
		/// Each control gets a default height of 20 and the rest of the row's width unless an
		/// option sets them; Unity measures the content and style.
		/// </summary>
		static Rect Next(GUILayoutOption[] options, float defaultheight)
		{
			float w = top.w - top.cx, h = defaultheight;
			foreach (var o in options) if (o.width) w = o.value; else h = o.value;
			Rect r = new Rect(top.x + top.cx, top.y + top.cy, w, h);
			Advance(top, w, h);
			return r;
		}

		static void Advance(Group g, float w, float h)
		{
			if (g.horizontal) { g.cx += w; g.ew = g.cx; g.eh = Mathf.Max(g.eh, h); }
			else { g.cy += h; g.eh = g.cy; g.ew = Mathf.Max(g.ew, w); }
		}

		static void Begin(bool horizontal, float x, float y, float w)
		{
			stack.Push(top);
			top = new Group { x = x, y = y, w = w, horizontal = horizontal };
		}
		static void Begin(bool horizontal) { Begin(horizontal, top.x + top.cx, top.y + top.cy, top.w - top.cx); }

		static void End()
		{
			Group g = top;
			top = stack.Pop();
			Advance(top, g.ew, g.eh);
		}

		public static void Label(string text, params GUILayoutOption[] options) { GUI.Record("Label", Next(options, 20), text); }
		public static void Label(Texture image, params GUILayoutOption[] options) { GUI.Record("Label", Next(options, 20), image == null ? null : image.name); }
		public static void Box(string text, params GUILayoutOption[] options) { GUI.Record("Box", Next(options, 20), text); }
		/// <summary>
		/// Returns the text unchanged in this stub, so it can never be edited; Unity's TextArea
		/// returns the edited text.
		/// </summary>
		public static string TextArea(string text, params GUILayoutOption[] options) { GUI.Record("TextArea", Next(options, 20), text); return text; }
		public static void Space(float pixels) { Advance(top, top.horizontal ? pixels : 0, top.horizontal ? 0 : pixels); }
		/// <summary>
		/// Layout options are ignored here.
		/// </summary>
		public static void BeginHorizontal(params GUILayoutOption[] options) { Begin(true); }
		public static void EndHorizontal() { End(); }
		public static void BeginVertical(params GUILayoutOption[] options) { Begin(false); }
		public static void EndVertical() { End(); }
		public static void BeginArea(Rect screenRect) { Begin(false, screenRect.x, screenRect.y, screenRect.width); }
		public static void EndArea() { top = stack.Pop(); }

		public static Vector2 BeginScrollView(Vector2 scrollPosition, bool alwaysShowHorizontal, bool alwaysShowVertical, params GUILayoutOption[] options)
		{
			Begin(false, top.x + top.cx - scrollPosition.x, top.y + top.cy - scrollPosition.y, top.w - top.cx);
			// Returns the position it was given in this stub; Unity changes it by scrollbar and
			// mouse wheel input.
			return scrollPosition;
		}
		public static void EndScrollView() { End(); }
	}
}
