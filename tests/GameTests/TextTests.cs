using UnityEngine;
using Xunit;

public class TextTests
{
	[Fact]
	public void WordFromTextKeyWrapsIntoWidthAndSubtitlesEmptyAfterSkips()
	{
		Play.Reset();
		Host.LoadScene("LevelSelection");
		Host.Frame();
		string text = TextsFile.GetText(StringConst.STR_KEY.HINT_RANDOM_1);
		Assert.Contains(" ", text);

		GameObject word = TextManager.GetInstance().GetWord(text, TextManager.TextSkin.F_Normal, TextManager.Align.ALeft);
		Assert.Equal(text.Length, word.transform.childCount);
		for (int i = 0; i < text.Length; i++) Assert.EndsWith(text[i].ToString(), word.transform.GetChild(i).name);
		Boundary boundary = word.GetComponent<Boundary>();
		Assert.Equal(1, boundary.GetTextData().m_Rows);
		float oneRow = boundary.extents.x;

		TextManager.GetInstance().Wrapper(word, oneRow / 2f, TextManager.Align.ALeft, 1f);
		Assert.True(boundary.GetTextData().m_Rows >= 2);
		Assert.True(boundary.extents.x < oneRow);
		foreach (Transform glyph in word.transform) if (!glyph.name.EndsWith(" ")) Assert.InRange(glyph.localPosition.x, 0f, boundary.extents.x);

		TextManager.GetInstance().DisplaySubtitle(TextManager.Character.C_DialogWoodySpaceCalling, StringConst.STR_KEY.EP1_DIALOG1_W_STAR_COMMAND);
		TextManager.GetInstance().DisplaySubtitle(TextManager.Character.C_DialogHamSpace, StringConst.STR_KEY.EP1_DIALOG3_H_IM_SENDING);
		Host.Frame();
		TextManager.GetInstance().ReadyForSkip();
		Host.Frame();
		Assert.True(TextManager.GetInstance().IsThereSubtitle());
		TextManager.GetInstance().ReadyForSkip();
		Host.Frame();
		Assert.False(TextManager.GetInstance().IsThereSubtitle());
		Play.NoExceptions();
	}
}
