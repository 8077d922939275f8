/*
 * Drives the YouTube publishing path end to end against a local web server that answers every
 * request with the text token-1. The manager comes from the kernel that
 * PublishingPluginManagerTests builds. The sign-in and upload settings are aimed at the server
 * before any plugin call. The authenticator that signed in is then passed to Publish. The test
 * reads the recorded requests, the per-item status events and the final status to check three
 * things: only the video went up, it carried the token, and it carried the title.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text;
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
        public void SignsInThenUploadsToTheSettingsAddressAndSkipsOtherMediaTypes()
        {
            string file = Path.GetTempFileName();
            File.WriteAllText(file, "video bytes");
            // Every request gets the same body, so the sign-in reply token-1 is also what the
            // upload request is expected to carry.
            using (WebServer server = new WebServer(request => Encoding.UTF8.GetBytes("token-1")))
            using (StandardKernel kernel = PublishingPluginManagerTests.CreateKernel())
            {
                Settings.Default.YouTubeSignInUri = server.BaseUri + "signin";
                Settings.Default.YouTubeUploadUri = server.BaseUri + "upload";

                IPublishingPluginManager manager = kernel.Get<IPublishingPluginManager>();
                IAuthenticator authenticator = manager.GetAuthentication(PublishType.YouTube);
                authenticator.AuthenticateWithUsernamePassword("user", "secret");
                // AuthenticatedRequired returning false is how the test knows the username and
                // password sign-in took effect.
                Assert.False(authenticator.AuthenticatedRequired());

                IPublisher publisher = manager.GetPublisher(PublishType.YouTube);
                List<PublishingItemStatus> statuses = new List<PublishingItemStatus>();
                PublishingStatus? end = null;
                // The handlers are attached before Publish, and the assertions follow it directly,
                // so Publish must have raised all its events by the time it returns.
                publisher.ItemStatus += (s, e) => statuses.Add(e.Status);
                publisher.Status += (s, e) => end = e.Status;
                // The single value My clip is expected back as the Title form field in the upload
                // body.
                MetadataValuesMap values = new MetadataValuesMap { { 1, "My clip" } };
                publisher.Publish(authenticator, new Collection<PublishableMedia>
                {
                    new PublishableMedia(MediaType.Image, file, values, "picture"),
                    new PublishableMedia(MediaType.Video, file, values, "video")
                });

                // The server keeps each request as its path, Authorization header, a line break and its body.
                Assert.Equal(2, server.Requests.Count);
                // The split is at the first line break only: part 0 holds the path and token, and
                // part 1 holds the whole multipart body, which has line breaks of its own.
                string[] upload = server.Requests.Single(r => r.StartsWith("/upload ")).Split(new[] { '\n' }, 2);
                // The image comes first and is only Skipped. The video then passes Reading,
                // Uploading and Completed, so there are four events in all.
                Assert.Equal(new[] { PublishingItemStatus.Skipped, PublishingItemStatus.Reading, PublishingItemStatus.Uploading, PublishingItemStatus.Completed }, statuses.ToArray());
                Assert.Equal(PublishingStatus.Completed, end);
                Assert.Equal("/upload token-1", upload[0]);
                Assert.Contains("name=\"Title\"\r\n\r\nMy clip", upload[1]);
                Assert.Contains("video bytes", upload[1]);
            }
            File.Delete(file);
        }
    }
}
