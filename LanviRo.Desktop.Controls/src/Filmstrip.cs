/*
 * A list view of media that paints every item itself, with a background gradient and a thumbnail.
 * AddRange replaces all items, and the spacing between items is recomputed there and on resize so
 * the columns spread over the width. While painting, an item with no thumbnail asks its media for
 * one and is recorded in mediaWithThumbnail. A timer then frees all recorded thumbnails after five
 * quiet seconds, so they are requested again on the next paint. Left and right button presses only
 * reach the list view when they land on an item's thumbnail rectangle. Wheel, key, drag and
 * selection events are passed on through public events.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Security.Permissions;

using Solbenex.Components.Common;
using Solbenex.Repository;

namespace LanviRo.Desktop.Controls
{
    /// <summary>
    /// Mediaリストを表示するためのコントロール。
    /// </summary>
    public sealed class Filmstrip : ExtendedListView
    {
        #region Private
        //サムネイル破棄タイマーのインターバル
        private const int TimerInterval = 5000;
        //リストビューの幅
        private const int listViewScrollbarWidth = 30;
        //リストビューアイテム間の間隔 Width
        private const int listViewItemDefaultWidthSpacing = 25;
        //リストビューアイテム間の間隔 Height
        private const int listViewItemDefaultHeightSpacing = 25;
        //左ボタンクリック
        private const int WM_LBUTTONDOWN = 0x0201;
        //右ボタンクリック
        private const int WM_RBUTTONDOWN = 0x0204;
        //サムネイル破棄タイマー
        private Timer disposeTimer = null;
        #endregion

        /// <summary>
        /// サムネイル付きメディア
        /// </summary>
        private List<MediaListViewItem> mediaWithThumbnail = new List<MediaListViewItem>();
        /// <summary>
        /// サムネイル表示
        /// </summary>
        private ThumbnailRenderer mediaThumbnail = new MediaThumbnailRenderer();

        /// <summary>
        /// マウスホイールイベント
        /// </summary>
        public event EventHandler<MouseEventArgs> ListViewMouseWheel = (delegate { });
        /// <summary>
        /// 選択状態の変更、選択アイテムがなくなった時は発生しない
        /// </summary>
        public event EventHandler<ListViewItemSelectionChangedEventArgs> SelectedItemChanged = (delegate { });
        /// <summary>
        /// ショートカットキーイベント
        /// </summary>
        public event EventHandler<KeyEventArgs> FilmstripKeyDown = (delegate { });

        /// <summary>
        /// アイテムドラッグイベント
        /// </summary>
        public event ItemDragEventHandler ItemDragMedia = (delegate { });

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public Filmstrip()
        {
            mediaThumbnail.HideProgressIcon = true;

            // OwnerDraw makes the list view call OnDrawItem for each item, so all item painting
            // below goes through that override; double buffering cuts flicker from the repaints.
            DoubleBuffered = true;
            OwnerDraw = true;

            this.MouseWheel += new MouseEventHandler(MediaListView_MouseWheel);
            ShowItemToolTips = true;
            this.Resize += new EventHandler(MediaListView_Resize);
            // With single selection, SelectedItemChanged always carries the one selected item.
            MultiSelect = false;

            ItemSelectionChanged += new ListViewItemSelectionChangedEventHandler(OnFilmStrip_ItemSelectionChanged);

            this.KeyDown += new KeyEventHandler(FilmStrip_KeyDown);
            this.MouseMove += new MouseEventHandler(Filmstrip_MouseMove);
            this.ItemDrag += new ItemDragEventHandler(Filmstrip_ItemDrag);
        }

        #region イベント

        /// <summary>
        /// リストの件数
        /// </summary>
        public int ItemsCount
        {
            get
            {
                return Items.Count;
            }
        }

        /// <summary>
        /// GetMedia
        /// </summary>
        public IList<IMedia> Media
        {
            get
            {
                // A new list is built on each read in item order, so changes to the returned list
                // do not touch the control.
                IList<IMedia> outputList = new List<IMedia>();
                // The foreach casts every item to MediaListViewItem, so any other item type added
                // to Items would throw here.
                foreach (MediaListViewItem item in Items)
                {
                    outputList.Add(item.Media);
                }
                return outputList;
            }
        }

        /// <summary>
        /// ドラッグイベント
        /// </summary>
        private void Filmstrip_ItemDrag(object sender, ItemDragEventArgs e)
        {
            ItemDragMedia(sender, e);
        }

        private void FilmStrip_KeyDown(object sender, KeyEventArgs e)
        {
            FilmstripKeyDown(sender, e);
        }

        /// <summary>
        /// マウスイベント
        /// </summary>
        private void Filmstrip_MouseMove(object sender, MouseEventArgs e)
        {
            Point clientPoint = new Point(e.X, e.Y);
            MediaListViewItem item = (MediaListViewItem)GetItemAt(clientPoint.X, clientPoint.Y);

            // All four edges count as inside, so a point on the right or bottom edge gives a hand
            // cursor, unlike Rectangle.Contains; HandleButtonDown uses the same test so the cursor
            // matches where clicks are accepted.
            bool isActive = (item != null &&
                clientPoint.X >= item.ThumbnailRectangle.Left &&
                clientPoint.X <= item.ThumbnailRectangle.Right &&
                clientPoint.Y <= item.ThumbnailRectangle.Bottom &&
                clientPoint.Y >= item.ThumbnailRectangle.Top);
            this.Cursor = isActive ? Cursors.Hand : Cursors.Default;
        }

        /// <summary>
        /// メッセージ処理レイヤー
        /// </summary>
        [EnvironmentPermissionAttribute(
            SecurityAction.LinkDemand, Unrestricted = true)]
        protected override void WndProc(ref Message m)
        {
            // Only the two button-down messages are intercepted; every other message goes straight
            // to the base list view.
            switch (m.Msg)
            {
                case WM_LBUTTONDOWN:
                case WM_RBUTTONDOWN:
                    HandleButtonDown(ref m);
                    break;
                default:
                    base.WndProc(ref m);
                    break;
            }
        }

        /// <summary>
        /// Calculate Point from lParam.
        /// </summary>
        /// <param name="lParam">lParam Message</param>
        /// <returns>lParam Point</returns>
        private static Point PointFromLParam(IntPtr lParam)
        {
            // Mouse messages pack the client x in the low word of lParam and the y in the high
            // word.
            return new Point(CommonFunctions.LoWord((int)lParam), CommonFunctions.HiWord((int)lParam));
        }

        /// <summary>
        /// ボタンダウンイベント
        /// </summary>
        /// <param name="m">Message</param>
        private void HandleButtonDown(ref Message m)
        {
            Point clientPoint = PointFromLParam(m.LParam);
            MediaListViewItem item = (MediaListViewItem)GetItemAt(clientPoint.X, clientPoint.Y);
            if (item != null)
            {
                bool isActive = (clientPoint.X >= item.ThumbnailRectangle.Left &&
                    clientPoint.X <= item.ThumbnailRectangle.Right &&
                    clientPoint.Y <= item.ThumbnailRectangle.Bottom &&
                    clientPoint.Y >= item.ThumbnailRectangle.Top);
                // A press inside the thumbnail goes on to normal list view handling (selection,
                // drag start); a press elsewhere on the item is swallowed with a zero result, so
                // clicking a label or margin selects nothing.
                if (isActive)
                {
                    base.WndProc(ref m);
                }
                else
                {
                    m.Result = IntPtr.Zero;
                }
            }
            else
            {
                // With no item under the point the press gets default handling.
                base.WndProc(ref m);
            }
        }

        /// <summary>
        /// 選択状態の変更
        /// </summary>
        private void OnFilmStrip_ItemSelectionChanged(object sender, ListViewItemSelectionChangedEventArgs e)
        {
            // Deselection events are dropped, so subscribers never hear about the list having no
            // selection; the new item is scrolled into view first.
            if (e.IsSelected)
            {
                e.Item.EnsureVisible();
                SelectedItemChanged(sender, e);
            }
        }

        /// <summary>
        /// コントロールのリサイズ完了イベント
        /// </summary>
        private void MediaListView_Resize(object sender, EventArgs e)
        {
            // Without an image list there is no tile size to base the spacing on.
            if (LargeImageList == null)
            {
                return;
            }

            BeginUpdate();
            SetItemSpacing(LargeImageList.ImageSize);
            EndUpdate();
        }

        /// <summary>
        /// マウスホイールイベント
        /// </summary>
        private void MediaListView_MouseWheel(object sender, MouseEventArgs e)
        {
            ListViewMouseWheel(this, e);
        }

        /// <summary>
        /// サムネイルを後で破棄するためのタイマー開始
        /// </summary>
        private void StartDisposeTimer()
        {
            // The timer is created on first use; later calls stop and restart it, which resets the
            // 5000 ms countdown, so thumbnails are freed only five seconds after the last request.
            if (disposeTimer == null)
            {
                disposeTimer = new Timer();
                disposeTimer.Interval = TimerInterval;
                disposeTimer.Tick += new EventHandler(DisposeThumbnails);
            }
            else
            {
                disposeTimer.Stop();
            }
            disposeTimer.Start();
        }

        /// <summary>
        /// サムネイル破棄タイマーイベント
        /// </summary>
        private void DisposeThumbnails(object sender, EventArgs e)
        {
            // Stopping makes each countdown fire once; the next thumbnail request starts it again.
            disposeTimer.Stop();
            //Invokeが終了する前に他のUIスレッドに処理を渡さないようにしているためデットロックしない。
            DisposeThumbnails();
        }

        /// <summary>
        /// サムネイルを破棄する
        /// </summary>
        private void DisposeThumbnails()
        {
            // Dispose also calls this, so a call from another thread is queued onto the control's
            // thread instead of touching items directly.
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new MethodInvoker(DisposeThumbnails));
                return;
            }

            // Only items recorded while painting are visited; each freed thumbnail is set to null
            // so OnDrawItem loads it again the next time the item is painted.
            foreach (MediaListViewItem item in mediaWithThumbnail)
            {
                if (item.Thumbnail != null)
                {
                    item.Thumbnail.Dispose();
                    item.Thumbnail = null;
                }
            }
            mediaWithThumbnail.Clear();
        }

        /// <summary>
        /// Creates a new ListViewItem for a media.
        /// </summary>
        /// <param name="media">Medium</param>
        /// <returns>New <see cref="ListViewItem"/>.</returns>
        private static MediaListViewItem CreateMediaListViewItem(IMedia media)
        {
            // Name holds the media id, which the thumbnail callback uses with Items.IndexOfKey to
            // find the item again; every item gets image index 0, so the list view sizes its tiles
            // from LargeImageList while the real picture is painted in OnDrawItem.
            return new MediaListViewItem()
            {
                Media = media,
                ToolTipText = media.Title,
                Name = media.Id,
                ImageIndex = 0
            };
        }

        /// <summary>
        /// リストへ項目を追加する
        /// </summary>
        /// <param name="mediaList">追加するメディアのリスト</param>
        public void AddRange(IList<IMedia> mediaList)
        {
            // Old items are removed first, so a null list leaves the control empty.
            Items.Clear();

            //メディアのリストがnullならリストをクリアして終了
            if (mediaList == null)
            {
                return;
            }

            //アイテムを追加
            List<MediaListViewItem> items = new List<MediaListViewItem>();
            //件数取得
            int itemCount = Items.Count;
            // mediaListのエントリを(そのままアイテム数だけ)list-viewに追加する。
            for (int i = 0; i < mediaList.Count; ++i)
            {
                // Each media must be non-null, since its Title and Id are read.
                items.Add(CreateMediaListViewItem(mediaList[i]));
            }
            BeginUpdate();
            Items.AddRange(items.ToArray());

            //もしリストの中に1件もアイテムが無かったら
            if (itemCount == 0)
            {
                // Spacing is read from LargeImageList.ImageSize, so the image list must be set
                // before passing a non-null list.
                SetItemSpacing(LargeImageList.ImageSize);
            }

            EndUpdate();
            items.Clear();
        }

        /// <summary>
        /// リストの再描画
        /// </summary>
        protected override void OnDrawItem(DrawListViewItemEventArgs e)
        {
            // The base paint runs first, and the custom background and thumbnail are painted over
            // it.
            base.OnDrawItem(e);

            e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
            MediaListViewItem item = (MediaListViewItem)e.Item;

            //リストビューアイテムを回しながらサムネイルが指定してなかったらサムネイルを読み込む
            if (item.Thumbnail == null)
            {
                // The returned thumbnail is stored at once; the callback can later deliver another
                // one for the same media.
                item.Thumbnail = item.Media.GetThumbnail(new ThumbnailUpdated<IMedia>((thumbnail, media) =>
                {
                    // BeginInvoke queues the update on the control's thread, so the callback may
                    // be raised from any thread.
                    this.BeginInvoke(new MethodInvoker(() =>
                    {
                        // The item is looked up again by id because AddRange may have replaced the
                        // list; if the id is gone the update is skipped.
                        int index = Items.IndexOfKey(media.Id);
                        if (index >= 0)
                        {
                            MediaListViewItem viewItem = (MediaListViewItem)Items[index];
                            if (viewItem.Thumbnail != null)
                            {
                                // The earlier thumbnail is freed before it is replaced.
                                viewItem.Thumbnail.Dispose();
                            }
                            viewItem.Thumbnail = thumbnail;
                            // サムネイル描画
                            RedrawItems(index, index, true);
                        }
                    }));
                }));
                // Recording the item lets the timer free this thumbnail later.
                mediaWithThumbnail.Add(item);
                // サムネイル破棄タイマー開始
                StartDisposeTimer();
            }

            //リストビューアイテム領域調整
            Rectangle itemBounds = e.Bounds;
            //左に４ピクセル、上に２ピクセル移動
            itemBounds.Offset(-4, -2);
            // The offset and growth move the left and top edges out while the right and bottom
            // stay put: bounds (10,20,100,80) become (6,18,104,82).
            itemBounds.Width += 4;
            itemBounds.Height += 2;
            //最後のアイテムならリストビューのクライアント領域分の幅を足す
            if (e.ItemIndex == Items.Count - 1)
            {
                // On the last item the fill reaches past the client width, so the gradient covers
                // the empty strip to the right of the final tile.
                itemBounds.Width += ClientRectangle.Width + 2;
            }

            //白色をベースに背景にグラデーションを付ける 
            ColorBlend clrblend = new ColorBlend(4);
            // The five colours pair one to one with the five positions, replacing the blend's
            // initial size; they run from dark at the top to lighter at the bottom.
            clrblend.Colors = new Color[] { Color.FromArgb(0x29, 0x29, 0x29), Color.FromArgb(0x2c, 0x2c, 0x2c), Color.FromArgb(0x3c, 0x3c, 0x3c), Color.FromArgb(0x4c, 0x4c, 0x4c), Color.FromArgb(0x51, 0x51, 0x51) };
            clrblend.Positions = new float[] { 0f, 0.4f, 0.6f, 0.8f, 1f };

            // The two white colours are overridden by InterpolationColors; the 90 degree angle
            // runs the blend top to bottom across e.Bounds.
            LinearGradientBrush brush = new LinearGradientBrush(e.Bounds, Color.White, Color.White, 90f);
            using (brush)
            {
                brush.InterpolationColors = clrblend;
                e.Graphics.FillRectangle(brush, itemBounds);
            }

            // The thumbnail is painted last so it sits over the gradient, sized by TileSize.
            mediaThumbnail.Draw(e, null, TileSize, true);
        }

        /// <summary>
        /// スペーシングを設定する
        /// </summary>
        /// <param name="size">リストビューアイテムのサイズ</param>
        private void SetItemSpacing(Size size)
        {
            // Example: Width 800 and image width 100 give 770 / 125 = 6 columns and 20 px left
            // over; addWidth is 20 / 6 = 3, so 128 and the image height plus 25 are passed on.
            int count = (Width - listViewScrollbarWidth) / (size.Width + listViewItemDefaultWidthSpacing);
            int restWidth = Width - listViewScrollbarWidth - count * (size.Width + listViewItemDefaultWidthSpacing);

            // If not even one column fits, or the width divides evenly, the current spacing is
            // left as it is.
            if (count > 0 && restWidth > 0)
            {
                int addWidth =  restWidth / count;
                SafeNativeMethods.SetSpacing(size.Height + listViewItemDefaultHeightSpacing, size.Width + listViewItemDefaultWidthSpacing + addWidth, this.Handle);
            }
        }

        /// <summary>
        /// 破棄
        /// </summary>
        /// <param name="disposing">破棄中の場合true</param>
        protected override void Dispose(bool disposing)
        {
            // Stopping and unhooking the timer before the final DisposeThumbnails means no later
            // tick can run on a disposed control; this runs whether disposing is true or false.
            if (mediaThumbnail != null)
            {
                mediaThumbnail.Dispose();
                mediaThumbnail = null;
            }
            if (disposeTimer != null)
            {
                disposeTimer.Stop();
                disposeTimer.Tick -= DisposeThumbnails;
                disposeTimer.Dispose();
                disposeTimer = null;
            }
            DisposeThumbnails();
            base.Dispose(disposing);
        }
        #endregion 
    }
}
