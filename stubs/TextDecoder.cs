// Stand-in for the decoder of the program's hidden strings: it decodes nothing and hands back the text it is given.
namespace MySQLSync_Agent
{
	internal static class TextDecoder
	{
		public static string DecodeText(string text, int key)
		{
			return text;
		}
	}
}
