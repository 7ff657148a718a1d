// Stand-in for Unity's WWW (engine not available here): a real HTTP request with System.Net.Http (GET, or POST
// when there is a body) or a file:// read, run on a background task; isDone turns true when it has finished.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
	public sealed class WWW : IDisposable
	{
		static readonly HttpClient s_Client = new HttpClient();

		readonly CancellationTokenSource m_Cancel = new CancellationTokenSource();
		byte[] m_Bytes = new byte[0];
		string m_Error;
		Dictionary<string, string> m_Headers = new Dictionary<string, string>();
		volatile bool m_Done;
		volatile float m_Progress;
		volatile float m_UploadProgress;
		volatile int m_Downloaded;

		public WWW(string url) : this(url, null, null)
		{
		}

		public WWW(string url, byte[] postData) : this(url, postData, null)
		{
		}

		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			Task.Run(() => Run(url, postData, headers));
		}

		public bool isDone { get { return m_Done; } }
		public float progress { get { return m_Done ? 1f : m_Progress; } }
		public float uploadProgress { get { return m_Done ? 1f : m_UploadProgress; } }
		public int bytesDownloaded { get { return m_Downloaded; } }
		public byte[] bytes { get { return m_Done ? m_Bytes : new byte[0]; } }
		public string text { get { return Encoding.UTF8.GetString(bytes); } }
		public string error { get { return m_Done ? m_Error : null; } }
		public Dictionary<string, string> responseHeaders { get { return m_Done ? m_Headers : new Dictionary<string, string>(); } }
		/// <summary>
		/// This stub stores the value but never reads it; in Unity it sets the priority of
		/// AssetBundle decompression.
		/// </summary>
		public ThreadPriority threadPriority { get; set; }

		public void Dispose()
		{
			m_Cancel.Cancel();
		}

		async Task Run(string url, byte[] postData, Dictionary<string, string> headers)
		{
			try
			{
				if (url.StartsWith("file:", StringComparison.OrdinalIgnoreCase))
				{
					m_Bytes = File.ReadAllBytes(new Uri(url).LocalPath);
					m_Downloaded = m_Bytes.Length;
					return;
				}
				var request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
				if (postData != null)
				{
					request.Content = new ByteArrayContent(postData);
					request.Content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
				}
				if (headers != null)
				{
					foreach (var header in headers)
					{
						if (!request.Headers.TryAddWithoutValidation(header.Key, header.Value) && request.Content != null)
						{
							request.Content.Headers.Remove(header.Key);
							request.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
						}
					}
				}
				using (var response = await s_Client.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, m_Cancel.Token))
				{
					m_UploadProgress = 1f;
					var found = new Dictionary<string, string>();
					found["STATUS"] = string.Format("HTTP/{0} {1} {2}", response.Version, (int)response.StatusCode, response.ReasonPhrase);
					foreach (var header in response.Headers)
					{
						found[header.Key.ToUpperInvariant()] = string.Join(", ", header.Value);
					}
					foreach (var header in response.Content.Headers)
					{
						found[header.Key.ToUpperInvariant()] = string.Join(", ", header.Value);
					}
					m_Headers = found;
					long? length = response.Content.Headers.ContentLength;
					var body = new MemoryStream();
					using (Stream stream = await response.Content.ReadAsStreamAsync(m_Cancel.Token))
					{
						var buffer = new byte[16384];
						int read;
						while ((read = await stream.ReadAsync(buffer, 0, buffer.Length, m_Cancel.Token)) > 0)
						{
							body.Write(buffer, 0, read);
							m_Downloaded = (int)body.Length;
							if (length > 0)
							{
								m_Progress = Math.Min(0.99f, (float)body.Length / length.Value);
							}
						}
					}
					m_Bytes = body.ToArray();
					if ((int)response.StatusCode >= 400)
					{
						m_Error = (int)response.StatusCode + " " + response.ReasonPhrase;
					}
				}
			}
			catch (Exception e)
			{
				m_Error = e is OperationCanceledException && m_Cancel.IsCancellationRequested ? "Request aborted" : e.Message;
			}
			finally
			{
				m_Done = true;
			}
		}
	}
}
