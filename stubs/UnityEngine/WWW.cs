// Stand-in for Unity 3's WWW: only its URL escaping helpers; nothing is downloaded.
namespace UnityEngine
{
	public class WWW
	{
		// Unity's form: '+' for a space, %xx (lower-case hex, UTF-8) for the rest.
		public static string EscapeURL(string s)
		{
			return System.Web.HttpUtility.UrlEncode(s);
		}

		public static string UnEscapeURL(string s)
		{
			return System.Web.HttpUtility.UrlDecode(s);
		}
	}
}
