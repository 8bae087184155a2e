using System.Text;

public class TextUtils
{
	/// <summary>
	/// Breaks each line at spaces so no line is longer than maxChars; a longer word gets a line of
	/// its own. Existing line breaks are kept.
	/// </summary>
	public static string WordWrap(string text, int maxChars)
	{
		if(text == null)
			return null;
		
		StringBuilder result = new StringBuilder();
		string[] lines = text.Split('\n');
		for(int i = 0; i < lines.Length; i++)
		{
			if(i > 0)
				result.Append('\n');
			
			int lineLength = 0;
			foreach(string word in lines[i].Split(' '))
			{
				if(lineLength == 0)
				{
					result.Append(word);
					lineLength = word.Length;
				}
				else if(lineLength + 1 + word.Length <= maxChars)
				{
					result.Append(' ').Append(word);
					lineLength += 1 + word.Length;
				}
				else
				{
					result.Append('\n').Append(word);
					lineLength = word.Length;
				}
			}
		}
		return result.ToString();
	}
}
