using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using LanviRo.Publishing.Plugins.Properties;
using Ninject.Core;
using Solbenex.Components.Common;
using LanviRo.Tests;
using Xunit;

namespace LanviRo.Publishing.Plugins.Tests
{
    public class PublisherTests
    {
        [Fact]
        public async Task SignsInThenUploadsToTheSettingsAddressAndSkipsOtherMediaTypes()
        {
            string root = "http://127.0.0.1:" + WebServer.FreePort() + "/";
            Settings.Default.YouTubeSignInUri = root + "signin";
            Settings.Default.YouTubeUploadUri = root + "upload";

            string file = Path.GetTempFileName();
            File.WriteAllText(file, "video bytes");
            using (HttpListener listener = new HttpListener())
            using (StandardKernel kernel = PublishingPluginManagerTests.CreateKernel())
            {
                listener.Prefixes.Add(root);
                listener.Start();
                string authorization = null, upload = null;
                Task server = Task.Run(() =>
                {
                    for (int i = 0; i < 2; i++)
                    {
                        HttpListenerContext context = listener.GetContext();
                        using (StreamReader reader = new StreamReader(context.Request.InputStream))
                        {
                            string body = reader.ReadToEnd();
                            if (context.Request.Url.AbsolutePath == "/upload")
                            {
                                authorization = context.Request.Headers["Authorization"];
                                upload = body;
                            }
                        }
                        byte[] reply = Encoding.UTF8.GetBytes("token-1");
                        context.Response.OutputStream.Write(reply, 0, reply.Length);
                        context.Response.Close();
                    }
                });

                IPublishingPluginManager manager = kernel.Get<IPublishingPluginManager>();
                IAuthenticator authenticator = manager.GetAuthentication(PublishType.YouTube);
                authenticator.AuthenticateWithUsernamePassword("user", "secret");
                Assert.False(authenticator.AuthenticatedRequired());

                IPublisher publisher = manager.GetPublisher(PublishType.YouTube);
                List<PublishingItemStatus> statuses = new List<PublishingItemStatus>();
                PublishingStatus? end = null;
                publisher.ItemStatus += (s, e) => statuses.Add(e.Status);
                publisher.Status += (s, e) => end = e.Status;
                MetadataValuesMap values = new MetadataValuesMap { { 1, "My clip" } };
                publisher.Publish(authenticator, new Collection<PublishableMedia>
                {
                    new PublishableMedia(MediaType.Image, file, values, "picture"),
                    new PublishableMedia(MediaType.Video, file, values, "video")
                });

                Assert.Same(server, await Task.WhenAny(server, Task.Delay(10000)));
                Assert.Equal(new[] { PublishingItemStatus.Skipped, PublishingItemStatus.Reading, PublishingItemStatus.Uploading, PublishingItemStatus.Completed }, statuses.ToArray());
                Assert.Equal(PublishingStatus.Completed, end);
                Assert.Equal("token-1", authorization);
                Assert.Contains("name=\"Title\"\r\n\r\nMy clip", upload);
                Assert.Contains("video bytes", upload);
            }
            File.Delete(file);
        }
    }
}
