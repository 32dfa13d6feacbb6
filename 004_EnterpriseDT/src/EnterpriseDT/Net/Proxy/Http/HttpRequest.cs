/*
 * Builds an HTTP request header for a proxy, setting its opening text and the Basic proxy
 * credentials field.
 */
using System.Runtime.CompilerServices;
namespace EnterpriseDT.Net.Proxy.Http
{
	public class HttpRequest : HttpHeader
	{
		[MethodImpl(MethodImplOptions.NoInlining)] public void SetHeaderBegin(string begin)
		{
			this.begin = begin;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
        public void SetBasicAuthentication(string username, string password)
		{
			// Basic credentials join name and password with a colon, so "bob" and "pw" become
			// "bob:pw" before encoding.
			string text = username + ":" + password;
			SetHeaderField("Proxy-Authorization", "Basic " + Base64Encode(text));
		}
	}
}
