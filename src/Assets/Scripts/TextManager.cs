/*
 * Builds on-screen text out of one child object per character, places those glyphs in rows, and
 * runs a queue of speaker subtitles. GetWord makes a word object with a Boundary and lays it out
 * with no width limit, so only '|' and '\n' start new rows. Wrapper lays the word out again within
 * a width. Both go through Layout, which reads each glyph's index and character back from its
 * name. DisplaySubtitle queues subtitles and they show one at a time: ShowNextSubtitle builds a
 * speaker word and a line word under one scaled parent, UpdateGuiPos places it with the GUI
 * camera, and Update moves on after ReadyForSkip.
 */
using UnityEngine;
using System.Collections.Generic;

// Writes texts as words: one child glyph per character, laid out in rows.
// A child is named "<index in the text>_<character>", so its name ends with its character
// and Wrapper can re-flow the characters between the rows ('|' or '\n' break a row).
public class TextManager : MonoBehaviour
{
	public enum TextSkin
	{
		F_Normal = 0,
		F_White,
		F_Blue,
		F_Yellow,
		F_Large,
		F_HandMade,
	}

	public enum Align
	{
		ACenter = 0,
		ALeft,
		ARight,
	}

	public enum Character
	{
		C_DialogWoodySpaceCalling = 0,
		C_DialogWoodySpaceProblem,
		C_DialogHamSpace,
		C_DialogBuzzToTheStars,
		C_DialogJessieHelpMe,
		C_DialogWoodyHurry,
		C_DialogHam,
		C_DialogBuzzWeGotProblem,
		C_DialogWoodyOhMyGod,
		C_DialogAliens,
		C_DialogRex,
		C_DialogBuzzGoAwayIWillDoIt,
		C_DialogJessieGoodWeed,
		C_DialogWoodyRexgar,
		C_DialogJessieGlasses,
	}

	private struct Subtitle
	{
		public Character m_Character;
		public StringConst.STR_KEY m_Text;

		public Subtitle(Character character, StringConst.STR_KEY text)
		{
			m_Character = character;
			m_Text = text;
		}
	}

	// Per skin (TextSkin order): glyph material and glyph size in world units at scale 1 (advance = height)
	private static readonly string[] SKIN_MATERIALS = { "gui_alphabet", "gui_alphabetWhite", "gui_alphabetBlue", "gui_alphabetYellow", "gui_alphabetAlphaBig", "gui_alphabetHandMade" };
	/// <summary>
	/// Indexed by (int)TextSkin, so this array and SKIN_MATERIALS must keep the enum's order and
	/// length.
	/// </summary>
	private static readonly float[] SKIN_SIZES = { 0.1f, 0.1f, 0.1f, 0.1f, 0.2f, 0.1f };
	private const string MATERIALS_PATH = "Prefabs/Game_Logic/Materials/";

	private const string SPEAKER_PREFIX = "C_Dialog";
	private const float SUBTITLE_SCALE = 3.5f;

	// Singleton
	private static TextManager m_Singleton = null;
	private static GameObject m_GameObject = null;

	private Material[] m_Materials = null;
	private List<Subtitle> m_Subtitles = new List<Subtitle>();
	private GameObject m_Subtitle = null;
	/// <summary>
	/// Set by ReadyForSkip and cleared by every ShowNextSubtitle, so each ReadyForSkip call
	/// advances at most one subtitle.
	/// </summary>
	private bool m_ReadyForSkip = false;

	public static TextManager GetInstance()
	{
		if (m_Singleton == null)
		{
			m_GameObject = new GameObject("#TextManager");
			m_Singleton = m_GameObject.AddComponent<TextManager>();
		}

		return m_Singleton;
	}

	/// <summary>
	/// Loads the materials only on the first call; GetWord calls it too, so explicit calls are
	/// optional.
	/// </summary>
	public void Init()
	{
		if (m_Materials != null)
		{
			return;
		}

		m_Materials = new Material[SKIN_MATERIALS.Length];
		for (int i = 0; i < SKIN_MATERIALS.Length; i++)
		{
			m_Materials[i] = Resources.Load(MATERIALS_PATH + SKIN_MATERIALS[i], typeof(Material)) as Material;
		}
	}

	public GameObject GetWord(string text, TextSkin skin, Align align = Align.ACenter, Material material = null, float scale = 1f)
	{
		Init();

		if (text == null)
		{
			text = string.Empty;
		}
		if (material == null)
		{
			material = m_Materials[(int)skin];
		}
		// For example, F_Large at scale 2 gives glyphs 0.4 units wide and high.
		float l_Size = SKIN_SIZES[(int)skin] * scale;

		GameObject l_Word = new GameObject(text);
		l_Word.layer = LayerMask.NameToLayer("GUI");

		for (int i = 0; i < text.Length; i++)
		{
			char l_Char = text[i];
			// A break gets no glyph, but its index is still used up, so Layout sees the gap in
			// glyph indices as a row break.
			if (l_Char == '|' || l_Char == '\n')
			{
				continue;
			}

			GameObject l_Glyph = new GameObject(i + "_" + l_Char);
			l_Glyph.layer = l_Word.layer;
			l_Glyph.AddComponent<MeshRenderer>();
			l_Glyph.renderer.material = material;
			// Spaces get a glyph and a column but are not drawn.
			l_Glyph.renderer.enabled = (l_Char != ' ');
			l_Glyph.transform.parent = l_Word.transform;
			l_Glyph.transform.localScale = new Vector3(l_Size, l_Size, 1f);
		}

		l_Word.AddComponent<Boundary>();
		// float.MaxValue makes the column limit huge, so only explicit breaks start rows here.
		Layout(l_Word, align, float.MaxValue, 1f);

		return l_Word;
	}

	public GameObject GetNumber(int value, TextSkin skin, int digits = 5)
	{
		// Zero-padded, e.g. 42 with 5 digits gives "00042" and -42 gives "-00042".
		return GetWord(value.ToString("D" + digits), skin, Align.ACenter);
	}

	// Re-flows the word into rows no wider than maxWidth (world units, at the word's current scale),
	// breaking between words; rows are lineSpacing glyph heights apart.
	public void Wrapper(GameObject word, float maxWidth, Align align, float lineSpacing)
	{
		Layout(word, align, maxWidth, lineSpacing);
	}

	private void Layout(GameObject word, Align align, float maxWidth, float lineSpacing)
	{
		Transform l_Word = word.transform;
		int l_Count = l_Word.childCount;

		int[] l_Index = new int[l_Count];
		char[] l_Chars = new char[l_Count];
		for (int i = 0; i < l_Count; i++)
		{
			string l_Name = l_Word.GetChild(i).name;
			l_Chars[i] = l_Name[l_Name.Length - 1];
			// The character is always one char after the '_', so for "12_a" the index is "12"; a
			// '_' character such as "3__" still parses.
			l_Index[i] = int.Parse(l_Name.Substring(0, l_Name.Length - 2));
		}

		// Every glyph is assumed to share the first glyph's scale; an empty word leaves everything
		// at 0.
		float l_Advance = (l_Count > 0) ? l_Word.GetChild(0).localScale.x : 0f;
		float l_Height = (l_Count > 0) ? l_Word.GetChild(0).localScale.y : 0f;
		float l_Pitch = l_Height * lineSpacing;

		float l_Scale = l_Advance;
		// The world width of one glyph: glyph scale times the x scale of the word and all its
		// parents. For example, 0.1 under a subtitle of scale 3.5 gives 0.35.
		for (Transform t = l_Word; t != null; t = t.parent)
		{
			l_Scale *= System.Math.Abs(t.localScale.x);
		}
		// The 0.001 absorbs float rounding when a width is an exact multiple of a glyph. A zero
		// scale disables wrapping.
		float l_MaxChars = (l_Scale > 0f) ? maxWidth / l_Scale + 0.001f : float.MaxValue;

		// Rows and columns; a row's length ends at its last non-space character
		int[] l_Rows = new int[l_Count];
		int[] l_Cols = new int[l_Count];
		List<int> l_RowLength = new List<int>();
		int l_Row = 0;
		int l_Col = 0;
		for (int i = 0; i < l_Count; i++)
		{
			// A gap in indices counts the skipped breaks. In "AB|CD" the indices are 0,1,3,4, so
			// at C the gap is 3-2=1 row. "||" gives 2, leaving an empty row. Leading breaks also
			// push rows down; trailing ones are lost.
			int l_Breaks = l_Index[i] - ((i == 0) ? 0 : l_Index[i - 1] + 1);
			if (l_Breaks > 0)
			{
				l_Row += l_Breaks;
				l_Col = 0;
			}
			else if (l_Col > 0 && l_Chars[i] != ' ' && l_Chars[i - 1] == ' ')
			{
				// At the first letter after a space, scan to the word's end: a space or a break.
				int l_End = i + 1;
				while (l_End < l_Count && l_Chars[l_End] != ' ' && l_Index[l_End] == l_Index[l_End - 1] + 1)
				{
					l_End++;
				}
				// Wrap when the word would overrun. With a limit of 10, column 8 and a 4-letter
				// word, 8+4=12 > 10, so it moves down. A word longer than a row is never split.
				if (l_Col + l_End - i > l_MaxChars)
				{
					l_Row++;
					l_Col = 0;
				}
			}

			// Pads skipped rows with length 0 so every row index has an entry.
			while (l_RowLength.Count <= l_Row)
			{
				l_RowLength.Add(0);
			}
			l_Rows[i] = l_Row;
			l_Cols[i] = l_Col;
			l_Col++;
			if (l_Chars[i] != ' ')
			{
				// Updated only at non-space glyphs, so trailing spaces left before a wrap don't
				// widen the row.
				l_RowLength[l_Row] = l_Col;
			}
		}

		// Strict > keeps the first of equally long rows.
		int l_Longest = 0;
		for (int r = 1; r < l_RowLength.Count; r++)
		{
			if (l_RowLength[r] > l_RowLength[l_Longest])
			{
				l_Longest = r;
			}
		}

		for (int i = 0; i < l_Count; i++)
		{
			// Rows are aligned by their own length, in the word's local units. Centred, a 4-glyph
			// row with advance 0.1 starts at -0.2, and its first glyph sits at -0.15.
			float l_RowWidth = l_RowLength[l_Rows[i]] * l_Advance;
			float l_Start = 0f;
			if (align == Align.ACenter)
			{
				l_Start = -l_RowWidth * 0.5f;
			}
			else if (align == Align.ARight)
			{
				l_Start = -l_RowWidth;
			}
			l_Word.GetChild(i).localPosition = new Vector3(l_Start + (l_Cols[i] + 0.5f) * l_Advance, -l_Rows[i] * l_Pitch, 0f);
		}

		int l_RowCount = l_RowLength.Count;
		int l_LongestChars = (l_RowCount > 0) ? l_RowLength[l_Longest] : 0;
		Boundary l_Boundary = word.GetComponent<Boundary>();
		// Two rows with glyph height 0.1 and spacing 1.2 give a height of 0.12+0.1=0.22. An empty
		// word gets zero size.
		l_Boundary.Set(l_LongestChars * l_Advance, (l_RowCount > 0) ? (l_RowCount - 1) * l_Pitch + l_Height : 0f, 0f);
		l_Boundary.setTextData(l_RowCount, l_Longest, l_LongestChars);
	}

	// Subtitles: queued, shown one at a time on the GUI camera with their speaker
	public void DisplaySubtitle(Character character, StringConst.STR_KEY text)
	{
		m_Subtitles.Add(new Subtitle(character, text));

		if (m_Subtitle == null)
		{
			// Shows at once only when nothing is on screen; otherwise the subtitle waits for
			// skips.
			ShowNextSubtitle();
		}
	}

	public bool IsThereSubtitle()
	{
		return m_Subtitle != null || m_Subtitles.Count > 0;
	}

	public void ReadyForSkip()
	{
		m_ReadyForSkip = true;
	}

	void Update()
	{
		if (m_Subtitle != null && m_ReadyForSkip)
		{
			ShowNextSubtitle();
		}
	}

	private void ShowNextSubtitle()
	{
		if (m_Subtitle != null)
		{
			Destroy(m_Subtitle);
			m_Subtitle = null;
		}
		m_ReadyForSkip = false;

		// With an empty queue nothing stays on screen, so IsThereSubtitle turns false.
		if (m_Subtitles.Count == 0)
		{
			return;
		}

		Subtitle l_Next = m_Subtitles[0];
		m_Subtitles.RemoveAt(0);

		// Speaker: first name in the character id, e.g. C_DialogWoodyHurry -> WOODY
		string l_Speaker = l_Next.m_Character.ToString().Substring(SPEAKER_PREFIX.Length);
		int l_End = 1;
		while (l_End < l_Speaker.Length && !char.IsUpper(l_Speaker[l_End]))
		{
			l_End++;
		}

		m_Subtitle = new GameObject("#Subtitle");
		m_Subtitle.layer = LayerMask.NameToLayer("GUI");
		m_Subtitle.transform.parent = transform;

		GameObject l_Name = GetWord(l_Speaker.Substring(0, l_End).ToUpper(), TextSkin.F_Yellow, Align.ALeft);
		l_Name.name = "speaker";
		l_Name.transform.parent = m_Subtitle.transform;
		l_Name.transform.localPosition = Vector3.zero;

		GameObject l_Line = GetWord(TextsFile.GetText(l_Next.m_Text), TextSkin.F_White, Align.ALeft);
		l_Line.name = "text";
		l_Line.transform.parent = m_Subtitle.transform;
		// Set before the parent is scaled, so the offset grows with it, to 0.525 at scale 3.5.
		l_Line.transform.localPosition = Vector3.down * 0.15f;

		m_Subtitle.transform.localScale = Vector3.one * SUBTITLE_SCALE;

		UpdateGuiPos();
	}

	// Keeps the shown subtitle at the bottom of the GUI camera's view, within 80% of the screen width
	public void UpdateGuiPos()
	{
		if (m_Subtitle == null)
		{
			return;
		}

		Camera l_Cam = InfoManager.GetInstance().GetOrthoCam();
		// Without the camera the subtitle keeps its place and is not re-wrapped.
		if (l_Cam == null)
		{
			return;
		}

		float l_Width = InfoManager.GetInstance().GetScreenWidth();
		float l_Height = InfoManager.GetInstance().GetScreenHeight();
		// Both points are a quarter up the screen at depth 1. On 960x640 they are screen x 96 and
		// 864 at y 160.
		Vector3 l_Left = l_Cam.ScreenToWorldPoint(new Vector3(l_Width * 0.1f, l_Height * 0.25f, 1f));
		Vector3 l_Right = l_Cam.ScreenToWorldPoint(new Vector3(l_Width * 0.9f, l_Height * 0.25f, 1f));

		m_Subtitle.transform.position = l_Left;
		// The width is in world units and Layout divides it by the glyph's world width, scale 3.5
		// included, so the text wraps at whole characters. Each call lays the text out again.
		Wrapper(m_Subtitle.transform.Find("text").gameObject, l_Right.x - l_Left.x, Align.ALeft, 1.2f);
	}
}
