/*
 * Tests list sorting through ThumbnailViewerColumns, article-aware ordering by
 * MediaStringComparer, and how FilterBuilder merges extension groups into one file dialog filter
 * string. The first test needs real wave files from TestFiles and a form that is shown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using LanviRo.Model.Interfaces;
using Solbenex.Repository;
using Xunit;

namespace LanviRo.Desktop.Controls.Tests
{
    public class MediaListTests
    {
        [Fact]
        public void MediaListShowsLibraryItemsAndSortsThemByTheChosenColumn()
        {
            using (var files = new TestFiles())
            using (var form = new Form())
            {
                var list = new MediaListView { Dock = DockStyle.Fill };
                form.Controls.Add(list);
                form.Show();
                var columns = new ThumbnailViewerColumns(list);
                // Two of all the available columns are chosen. That is why each item later has
                // exactly two sub-items (Name and Size).
                columns.SetColumnLayout(new List<ColumnInfo> { new ColumnInfo(ColumnId.Name), new ColumnInfo(ColumnId.Size) }, ColumnId.AllColumns);

                // The items are added out of order, so the ascending check proves the sort
                // actually moved them. Each file is half a second of audio.
                foreach (string name in new[] { "Cello.wav", "Alto.wav", "Banjo.wav" })
                    list.Items.Add(columns.CreateMediaListViewItem(new FileMedia(files.Wave(name, 0.5))));

                columns.SetSorting(ColumnId.Name, true);
                Assert.Equal(new[] { "Alto.wav", "Banjo.wav", "Cello.wav" }, list.Items.Cast<MediaListViewItem>().Select(item => item.Text));
                Assert.Equal(2, list.Items[0].SubItems.Count);

                // Sorting the same column again with false reverses the order, and GetSorting must
                // then report that column and direction.
                columns.SetSorting(ColumnId.Name, false);
                Assert.Equal("Cello.wav", list.Items[0].Text);
                ColumnId sortColumn;
                bool ascending;
                columns.GetSorting(out sortColumn, out ascending);
                Assert.Equal(ColumnId.Name, sortColumn);
                Assert.False(ascending);
            }
        }

        [Fact]
        public void ComparerOrdersByArtistIgnoringTheLeadingArticle()
        {
            // "The Beatles" sorts as "Beatles", between "a-ha" and "Coldplay". For "a-ha" to come
            // first, the comparison cannot be a case-sensitive ordinal one, where 'a' sorts after
            // 'B' and 'C'.
            Assert.Equal(new[] { "The Beatles", "Coldplay", "a-ha" }.OrderBy(s => s, new MediaStringComparer()),
                new[] { "a-ha", "The Beatles", "Coldplay" });
        }

        [Fact]
        public void FilterBuilderMergesGroupsOfOneKindIntoOneFileDialogFilter()
        {
            var music = Guid.NewGuid();
            var builder = new FilterBuilder();
            builder.Add(new FilterBuilder.Info(music, "Music", new[] { "a.mp3", "b.wma" }));
            builder.Add(new[] { new FilterBuilder.Info(Guid.NewGuid(), "Pictures", ".jpg"), new FilterBuilder.Info(music, "Audio", new[] { "c.MP3", "d.ogg" }) });

            // Both groups with the music GUID merge under the first name added, "Music".
            // Extensions are taken from the file names and lower-cased, and "c.MP3" is dropped as
            // a repeat of mp3. Groups and extensions keep the order in which they first appear,
            // and "*.jpg" comes from the bare ".jpg".
            Assert.Equal("Music files (*.mp3,*.wma,*.ogg)|*.mp3;*.wma;*.ogg|Pictures files (*.jpg)|*.jpg", builder.MakeFilter());
        }
    }
}
