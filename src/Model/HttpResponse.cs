/*
 * Pairs a response body string with its HTTP status code.
 */
using System.Net;

namespace CertDaemon.Model
{
	public class HttpResponse
	{
		public string Value;

		public HttpStatusCode StatusCode;

		public HttpResponse(string value, HttpStatusCode statusCode)
		{
			Value = value;
			StatusCode = statusCode;
		}
	}
}
