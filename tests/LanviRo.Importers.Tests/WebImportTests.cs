/*
 * Checks the web video importer and media downloads against a local WebServer. VideoPage builds a
 * watch page whose format map and escaped address map the importer reads, and YouTubeImporter
 * picks a format from them. MediaDownload.Execute then fetches that address into the Videos folder
 * that ModelFixture sets as the video library source, and adds the file to the model's library.
 * All tests share one ModelFixture through the "Model" collection and run one at a time.
 */
using System;
using System.IO;
using Solbenex.Components.Common;
using Solbenex.PersistentMediaLibrary;
using Solbenex.Repository;
using LanviRo.Tests;
using Xunit;

namespace LanviRo.Importers.Tests
{
    [Collection("Model")]
    public class WebImportTests
    {
        private readonly ModelFixture fixture;

        public WebImportTests(ModelFixture fixture)
        {
            this.fixture = fixture;
        }

        /// <summary>
        /// A video page as the importer reads it: a title, the format map and, per format, the
        /// address of the video with slashes and ampersands escaped as the page script writes them.
        /// </summary>
        private static string VideoPage(string root, params string[] formats)
        {
            string[] map = new string[formats.Length];
            string[] urls = new string[formats.Length];
            for (int i = 0; i < formats.Length; i++)
            {
                map[i] = formats[i] + "\\/512000\\/9\\/0\\/115";
                urls[i] = formats[i] + "|" + (root + "video/" + formats[i] + "?x=1&y=2").Replace("/", "\\/").Replace("&", "\\u0026");
            }
            return "<html><head><meta name=\"title\" content=\"Tom &amp; Jerry/Part 1\"></head><body><script>var swfArgs = {"
                + "\"fmt_map\": \"" + string.Join(",", map) + "\", \"fmt_url_map\": \"" + string.Join(",", urls) + "\"};</script></body></html>";
        }

        [Fact]
        public void AWebLinkIsDownloadedIntoTheLibrary()
        {
            // A fixed seed gives the same bytes on every run, so the saved file can be compared
            // byte for byte.
            byte[] video = new byte[200000];
            new Random(1).NextBytes(video);
            using (WebServer server = new WebServer())
            {
                // Only format 18's address is served, so the download succeeds only if 18 is
                // chosen over 5.
                server.Add("watch", "text/html; charset=utf-8", VideoPage(server.BaseUri, "5", "18"));
                server.Add("video/18", "video/mp4", video);

                IDownloadItem item = new YouTubeImporter().CreateDownloadItem(new Uri(server.BaseUri + "watch"));
                MediaDownload download = new MediaDownload(item, new PLImportInfo { ImportKind = ImportKind.GenericImport });

                Assert.Equal(new Uri(server.BaseUri + "video/18?x=1&y=2"), item.SourceUri);
                // The title's "&amp;" is decoded and its "/" becomes "_", and format 18 gives the
                // .mp4 extension.
                Assert.Equal("Tom & Jerry_Part 1.mp4", item.Filename);
                Assert.Equal(MediaDownloadResult.Succeeded, download.Execute());
                string file = Path.Combine(item.Foldername, item.Filename);
                Assert.StartsWith(Path.Combine(fixture.Root, "Videos"), file);
                Assert.Equal(video, File.ReadAllBytes(file));
                // After a successful download, the temporary file is gone and only the library
                // file remains.
                Assert.False(File.Exists(item.TempFilename));
                Assert.Equal(file, item.Media.Location.LocalPath);
                Assert.NotNull(fixture.Model.MediaLibrary.GetMediaById(item.Media.Id));
            }
        }

        [Fact]
        public void APageWithoutAKnownVideoFormatGivesNoDownload()
        {
            using (WebServer server = new WebServer())
            {
                // Neither 43 nor 45 is a format the importer picks, so it returns no item.
                server.Add("watch", "text/html", VideoPage(server.BaseUri, "43", "45"));

                Assert.Null(new YouTubeImporter().CreateDownloadItem(new Uri(server.BaseUri + "watch")));
            }
        }

        [Fact]
        public void AFlashVideoFormatIsSavedAsFlv()
        {
            using (WebServer server = new WebServer())
            {
                // Format 34 is chosen over 5 and named with .flv.
                server.Add("watch", "text/html", VideoPage(server.BaseUri, "5", "34"));

                IDownloadItem item = new YouTubeImporter().CreateDownloadItem(new Uri(server.BaseUri + "watch"));

                Assert.Equal(new Uri(server.BaseUri + "video/34?x=1&y=2"), item.SourceUri);
                Assert.Equal("Tom & Jerry_Part 1.flv", item.Filename);
            }
        }

        [Fact]
        public void The720pFormatIsTakenOverFlashVideo()
        {
            using (WebServer server = new WebServer())
            {
                // Format 22 wins even though 34 is listed first and 18 is also offered.
                server.Add("watch", "text/html", VideoPage(server.BaseUri, "34", "22", "18"));

                IDownloadItem item = new YouTubeImporter().CreateDownloadItem(new Uri(server.BaseUri + "watch"));

                Assert.Equal(new Uri(server.BaseUri + "video/22?x=1&y=2"), item.SourceUri);
            }
        }

        [Fact]
        public void AFailedDownloadLeavesNoPartialFile()
        {
            using (WebServer server = new WebServer())
            {
                // Nothing is added at this path, so the request fails.
                HttpMediaItem item = new HttpMediaItem(new Uri(server.BaseUri + "missing.mp3"), "missing.mp3", MediaType.Audio);
                MediaDownload download = new MediaDownload(item, new PLImportInfo { ImportKind = ImportKind.GenericImport });

                // A failed download removes its temporary file and creates no library media.
                Assert.Equal(MediaDownloadResult.Failed, download.Execute());
                Assert.False(File.Exists(item.TempFilename));
                Assert.Null(item.Media);
            }
        }
    }
}
