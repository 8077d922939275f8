/*
 * Checks the library list control and the helpers around it. A MediaListView filled through
 * ThumbnailViewerColumns must show one cell per chosen column and reorder when the sort column or
 * direction changes. MediaComparer and MediaStringComparer must order media and artist names, and
 * FilterBuilder must turn groups of extensions into a file dialog filter. The list test runs on a
 * shown form with silent wave files from TestFiles; the other tests use plain objects.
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
                // Two columns are laid out, so each item carries its text plus one sub-item, which
                // is why two sub-items are expected below.
                columns.SetColumnLayout(new List<ColumnInfo> { new ColumnInfo(ColumnId.Name), new ColumnInfo(ColumnId.Size) }, ColumnId.AllColumns);

                foreach (string name in new[] { "Cello.wav", "Alto.wav", "Banjo.wav" })
                    list.Items.Add(columns.CreateMediaListViewItem(new FileMedia(files.Wave(name, 0.5))));

                // The items were added as Cello, Alto, Banjo, so only the sort can put them in
                // A-B-C order. Sorting again descending puts Cello first, and GetSorting must
                // report the column and direction last chosen.
                columns.SetSorting(ColumnId.Name, true);
                Assert.Equal(new[] { "Alto.wav", "Banjo.wav", "Cello.wav" }, list.Items.Cast<MediaListViewItem>().Select(item => item.Text));
                Assert.Equal(2, list.Items[0].SubItems.Count);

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
        public void DateColumnsSortByTheirOwnDates()
        {
            IMedia createdFirst = new DatedMedia("createdFirst", new DateTime(2001, 1, 1), new DateTime(2003, 1, 1));
            IMedia addedFirst = new DatedMedia("addedFirst", new DateTime(2002, 1, 1), new DateTime(2002, 6, 1));
            var media = new List<IMedia> { createdFirst, addedFirst };

            // By DateAdded, addedFirst (June 2002) comes before createdFirst (January 2003). By
            // CreationDate the order flips, 2001 before 2002, so each column has to read its own
            // date.
            media.Sort(new MediaComparer(ColumnId.DateAdded, true, ColumnId.Name));
            Assert.Same(addedFirst, media[0]);

            media.Sort(new MediaComparer(ColumnId.CreationDate, true, ColumnId.Name));
            Assert.Same(createdFirst, media[0]);
        }

        [Fact]
        public void ComparerOrdersByArtistIgnoringTheLeadingArticle()
        {
            // The expected order treats "The Beatles" as "Beatles": a-ha, then Beatles, then
            // Coldplay.
            Assert.Equal(new[] { "The Beatles", "Coldplay", "a-ha" }.OrderBy(s => s, new MediaStringComparer()),
                new[] { "a-ha", "The Beatles", "Coldplay" });
        }

        [Fact]
        public void FilterBuilderMergesGroupsOfOneKindIntoOneFileDialogFilter()
        {
            var music = Guid.NewGuid();
            var builder = new FilterBuilder();
            builder.Add(new FilterBuilder.Info(music, "Music", new[] { "a.mp3", "b.wma" }));
            // "Music" and "Audio" share one Guid, so the expected filter merges them under the
            // first name. It keeps the extensions in first-seen order and drops c.MP3 as a
            // case-insensitive repeat of *.mp3. "Pictures" follows with its single extension.
            builder.Add(new[] { new FilterBuilder.Info(Guid.NewGuid(), "Pictures", ".jpg"), new FilterBuilder.Info(music, "Audio", new[] { "c.MP3", "d.ogg" }) });

            Assert.Equal("Music files (*.mp3,*.wma,*.ogg)|*.mp3;*.wma;*.ogg|Pictures files (*.jpg)|*.jpg", builder.MakeFilter());
        }

        /// <summary>
        /// A FileMedia with fixed creation and added dates, so the comparer test can set both dates
        /// without any real file.
        /// </summary>
        private sealed class DatedMedia : FileMedia
        {
            private readonly DateTime created;
            private readonly DateTime added;

            public DatedMedia(string path, DateTime created, DateTime added) : base(path)
            {
                this.created = created;
                this.added = added;
            }

            public override DateTime CreationDate
            {
                get { return created; }
            }

            public override DateTime AddedDate
            {
                get { return added; }
            }
        }
    }
}
