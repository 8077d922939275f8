using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using LanviRo.Services.ClientData;
using Xunit;

namespace LanviRo.Services.Tests
{
	public class ClientDataManagerTests
	{
		/// <summary>
		/// Points the web service address at a listener on 127.0.0.1 that answers one request with
		/// the given status and body, runs the update check, and hands back the request's path and
		/// form body.
		/// </summary>
		private static UpdateData CheckAgainstServer(int status, string body, out string path, out string form)
		{
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();

			string prefix = "http://127.0.0.1:" + port + "/v1/";
			using (HttpListener listener = new HttpListener())
			{
				listener.Prefixes.Add(prefix);
				listener.Start();
				Task<Tuple<string, string>> server = Task.Run(() =>
				{
					HttpListenerContext context = listener.GetContext();
					string requestBody = new StreamReader(context.Request.InputStream).ReadToEnd();
					byte[] bytes = Encoding.UTF8.GetBytes(body);
					context.Response.StatusCode = status;
					context.Response.ContentType = "text/xml";
					context.Response.OutputStream.Write(bytes, 0, bytes.Length);
					context.Response.Close();
					return Tuple.Create(context.Request.Url.AbsolutePath, requestBody);
				});

				LanviRoClient.EndPoint = prefix;
				UpdateData data = ClientDataManager.UpdateCheck("en-US", "2.0.1");
				path = server.Result.Item1;
				form = server.Result.Item2;
				return data;
			}
		}

		[Fact]
		public void UpdateCheckReadsUpdateDataFromTheServer()
		{
			string path, form;
			UpdateData data = CheckAgainstServer(200,
				"<?xml version=\"1.0\"?><update><upgrade_available>true</upgrade_available><upgrade_required>false</upgrade_required>" +
				"<update_notes_url>http://127.0.0.1/notes</update_notes_url><updater_url>http://127.0.0.1/setup.exe</updater_url>" +
				"<update_version>2.1.0</update_version></update>",
				out path, out form);

			Assert.Equal("/v1/client/update_check.xml", path);
			Assert.EndsWith("&language=en-US&version=2.0.1", form);
			Assert.True(data.UpdateAvailable);
			Assert.False(data.UpdateRequired);
			Assert.Equal("http://127.0.0.1/notes", data.ReleaseNotesURL);
			Assert.Equal("http://127.0.0.1/setup.exe", data.UpgraderURL);
			Assert.Equal("2.1.0", data.Version);
		}

		[Fact]
		public void UpdateCheckGivesNullOnServerError()
		{
			string path, form;
			Assert.Null(CheckAgainstServer(500, "<update><update_version>9</update_version></update>", out path, out form));
		}
	}
}
