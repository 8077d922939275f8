/*
 * Exercises the playback layer against silent wave files. PlayerUtil chooses and builds a player
 * for a media item, and the tests check play, pause, seek and end of media on a player hosted in a
 * VideoPane. They also run MFPlayer's dispose path the way a finalizer runs it, click the song
 * list's preview cell and check the volume mapping for DirectShow. Tests that wait on playback
 * pump the form's message loop through TestFiles.PumpUntil with a time limit, and they fail when
 * the condition is not met in time.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Xml.XPath;
using LanviRo.Infrastructure.Themes;
using LanviRo.Model.Interfaces;
using Solbenex.Repository;
using Xunit;

namespace LanviRo.Desktop.Controls.Tests
{
    public class PlayerTests
    {
        [Fact]
        public void AudioPlayerPlaysPausesSeeksAndReportsPosition()
        {
            using (var files = new TestFiles())
            using (var form = new Form())
            {
                var pane = new VideoPane { Dock = DockStyle.Fill };
                form.Controls.Add(pane);
                form.Show();
                IMedia song = new FileMedia(files.Wave("song.wav", 3.0));

                // A 3-second wave file is expected to get a DShowPlayer that can seek and that
                // reports its length to two decimal places.
                IDTMediaPlayer player = PlayerUtil.CreateMediaPlayer(song, 0, pane);
                Assert.IsType<DShowPlayer>(player);
                Assert.Equal(3.0, player.Duration, 2);
                Assert.True(player.CanSeek());

                // The handler keeps the latest reported time. The wait pumps messages for up to 3
                // s until at least 0.3 s of playback has been reported.
                double reported = 0;
                player.MediaTimeChanged += (sender, e) => reported = e.Time;
                player.Play();
                Assert.Equal(PlayState.Playing, player.PlayState);
                Assert.True(TestFiles.PumpUntil(() => reported >= 0.3, 3000));

                player.Pause();
                Assert.Equal(PlayState.Paused, player.PlayState);
                // The pause is checked by pumping 400 ms more and expecting the same time to one
                // decimal place.
                double pausedAt = player.Time;
                TestFiles.PumpUntil(() => false, 400);
                Assert.Equal(pausedAt, player.Time, 1);

                // No pumping follows the seek, so both the position and a MediaTimeChanged report
                // of 2.5 are expected as soon as Seek returns.
                player.Seek(2.5);
                Assert.Equal(2.5, player.Time, 2);
                Assert.Equal(2.5, reported, 2);
            }
        }

        [Fact]
        public void PlayerReachesTheEndOfTheMedia()
        {
            using (var files = new TestFiles())
            using (var form = new Form())
            {
                var pane = new VideoPane { Dock = DockStyle.Fill };
                form.Controls.Add(pane);
                form.Show();
                // A 0.4 s file should raise EndOfPresentation well within the 3 s wait and leave
                // the player Stopped.
                IDTMediaPlayer player = PlayerUtil.CreateMediaPlayer(new FileMedia(files.Wave("short.wav", 0.4)), 0, pane);
                bool ended = false;
                player.EndOfPresentation += (sender, e) => ended = true;
                player.Play();

                Assert.True(TestFiles.PumpUntil(() => ended, 3000));
                Assert.Equal(PlayState.Stopped, player.PlayState);
            }
        }

        [Fact]
        public void PlayingMFPlayerWhoseWindowIsGoneIsFinalizedWithoutAnException()
        {
            using (var files = new TestFiles())
            {
                // The form is kept out of a using block because it is disposed by hand once
                // playback has ticked. That destroys the pane's window while the player is still
                // playing.
                var form = new Form();
                var pane = new VideoPane { Dock = DockStyle.Fill };
                form.Controls.Add(pane);
                form.Show();
                var player = new MFPlayer(new Uri(files.Wave("song.wav", 3.0)), 0, pane);
                bool ticked = false;
                player.MediaTimeChanged += (sender, e) => ticked = true;
                player.Play();
                Assert.True(TestFiles.PumpUntil(() => ticked, 3000));
                form.Dispose();

                // The finalizer runs Dispose(false) on its own thread, after the window is gone.
                Exception thrown = null;
                var finalizer = new Thread(() =>
                {
                    try
                    {
                        // Dispose(bool) is not public, so it is reached by reflection. An
                        // exception thrown inside it arrives wrapped in TargetInvocationException
                        // and is unwrapped so that the assertion shows it.
                        typeof(MFPlayer).GetMethod("Dispose", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(player, new object[] { false });
                    }
                    catch (TargetInvocationException ex)
                    {
                        thrown = ex.InnerException;
                    }
                });
                finalizer.Start();
                finalizer.Join();
                Assert.Null(thrown);
            }
        }

        [Fact]
        public void MissingFileCannotBePlayed()
        {
            using (var form = new Form())
            {
                var pane = new VideoPane();
                form.Controls.Add(pane);
                // A fresh Guid under the temp folder names a file that does not exist. Any
                // exception type from CreateMediaPlayer passes.
                IMedia missing = new FileMedia(System.IO.Path.Combine(System.IO.Path.GetTempPath(), Guid.NewGuid() + ".mp3"));

                Assert.ThrowsAny<Exception>(() => PlayerUtil.CreateMediaPlayer(missing, 10, pane));
            }
        }

        [Fact]
        public void ClickOnThePreviewOfThePlayingSongAsksToStopIt()
        {
            using (var form = new Form())
            {
                var songs = new SongListControl();
                form.Controls.Add(songs);
                form.Show();
                // One track, built from a minimal track element, is shown so that row 0 has a
                // preview cell.
                var nav = new XPathDocument(new StringReader("<track><title>Song</title></track>")).CreateNavigator().SelectSingleNode("track");
                songs.ShowSearchResults(new List<ThemeManager.Track> { new ThemeManager.Track(nav, 0) }, 0);
                var requests = new List<bool>();
                songs.PreviewTrack += (sender, e) => requests.Add(e.Playback);
                // OnCellClick is protected on DataGridView, so it is invoked by reflection to
                // stand in for a click on the preview cell of row 0.
                MethodInfo click = typeof(DataGridView).GetMethod("OnCellClick", BindingFlags.Instance | BindingFlags.NonPublic);
                var previewCell = new DataGridViewCellEventArgs(songs.dataGridView.Columns[SongListControl.PreviewColumn].Index, 0);

                // The first click, with nothing playing, should ask to play (true). Once the list
                // is told its song is Playing, the same click should ask to stop (false).
                click.Invoke(songs.dataGridView, new object[] { previewCell });
                songs.SetPlaybackStatus(StreamingPlaybackStatus.Playing);
                click.Invoke(songs.dataGridView, new object[] { previewCell });

                Assert.Equal(new[] { true, false }, requests);
            }
        }

        [Fact]
        public void VolumeIsMappedToDecibelsOfDirectShow()
        {
            // Expected values: a level below the range gives -10000, the full level 100 gives 0
            // and the half level 50 gives -603.
            Assert.Equal(-10000, PlayerUtil.LinearZero100ToDShow(-5));
            Assert.Equal(0, PlayerUtil.LinearZero100ToDShow(100));
            Assert.Equal(-603, PlayerUtil.LinearZero100ToDShow(50));
        }
    }
}
