/*
 * Sends HTTP requests through one shared HttpClient. Each request carries the Vault token read
 * from the shared configuration.
 */
using Microsoft.Extensions.Configuration;
using System;
using System.Net.Http;
using CertDaemon.Model;
namespace CertDaemon
{
	class RestUtil
	{
		static HttpClient _httpClient = new HttpClient();
		public static HttpResponse Get(String url)
		{
			return GetResponse(HttpMethod.Get, url, null);
		}

		public static HttpResponse Post(String url)
		{
			return GetResponse(HttpMethod.Post, url, null);
		}

		private static HttpResponse GetResponse(HttpMethod method, String url, HttpContent content = null)
		{
			try
			{
				// Headers are cleared and set again on every call, so a changed vaulttoken value
				// takes effect without a restart.
				_httpClient.DefaultRequestHeaders.Clear();
				_httpClient.DefaultRequestHeaders.Add("X-Vault-Token",LogUtil.configuration.GetValue<string>("vaulttoken"));
				var request = new HttpRequestMessage(method, url) { Content = content };
				var response = _httpClient.SendAsync(request).Result;
				// The body is returned for any status code, so callers must check StatusCode.
				return new HttpResponse(response.Content.ReadAsStringAsync().Result, response.StatusCode);
			}
			catch (Exception e)
			{
				LogUtil.WriteToFile(DateTime.Now.ToString() + ":" + e.Message);
				// Callers receive null rather than an exception whenever sending or reading fails.
				return null;
			}
		}
	}
}
