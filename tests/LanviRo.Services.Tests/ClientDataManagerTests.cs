using System;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using LanviRo.Services.ClientData;
using LanviRo.Tests;
using Xunit;

namespace LanviRo.Services.Tests
{
	public class ClientDataManagerTests
	{
		/// <summary>
		/// The desktop's check-for-updates job test covers an answered check; this covers the branch it
		/// doesn't: a server error gives no update data.
		/// </summary>
		[Fact]
		public void UpdateCheckGivesNullOnServerError()
		{
			string prefix = "http://127.0.0.1:" + WebServer.FreePort() + "/v1/";
			using (HttpListener listener = new HttpListener())
			{
				listener.Prefixes.Add(prefix);
				listener.Start();
				Task server = Task.Run(() =>
				{
					HttpListenerContext context = listener.GetContext();
					byte[] bytes = Encoding.UTF8.GetBytes("<update><update_version>9</update_version></update>");
					context.Response.StatusCode = 500;
					context.Response.OutputStream.Write(bytes, 0, bytes.Length);
					context.Response.Close();
				});

				LanviRoClient.EndPoint = prefix;
				Assert.Null(ClientDataManager.UpdateCheck("en-US", "2.0.1"));
				server.Wait();
			}
		}
	}
}
