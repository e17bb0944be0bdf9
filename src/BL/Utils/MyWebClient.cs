/*
 * Makes WebClient requests wait up to 30,000,000 ms (about 8.3 hours) before timing out.
 */
using System;
using System.Net;

namespace DordaVo.BL.Utils
{
	public class MyWebClient : WebClient
	{
		protected override WebRequest GetWebRequest (Uri uri)
		{
			WebRequest w = base.GetWebRequest (uri);
			w.Timeout = 30000000;
			return w;
		}
	}
}
