/*
 * Pairs one column with its pixel width, serializable so a column layout can be persisted, and
 * supplies the default width per column when none is given.
 */
using System;

namespace LanviRo.Model.Interfaces
{
    [Serializable]
    public class ColumnInfo
    {
        public const int DateWidth = 110;
        public const int RatingWidth = 84;
        public const int DurationWidth = 60;
        public const int UserOrderingWidth = 20;

        public ColumnId ColumnId
        {
            get;
            set;
        }

        public int Width
        {
            get;
            set;
        }

        /// <summary>
        /// The parameterless form leaves Width at 0 rather than the 250 that GetDefaultWidth gives
        /// Name.
        /// </summary>
        public ColumnInfo()
        {
            this.ColumnId = ColumnId.Name;
            this.Width = 0;
        }

        public ColumnInfo(ColumnId columnId, int width)
        {
            this.ColumnId = columnId;
            this.Width = width;
        }

        public ColumnInfo(ColumnId columnId)
        {
            this.ColumnId = columnId;
            this.Width = GetDefaultWidth(columnId);
        }

        /// <summary>
        /// Only single named columns match a case; any combined flag value, such as Name | Artist,
        /// falls to the default of 100, as do unlisted columns like Size.
        /// </summary>
        public static int GetDefaultWidth(ColumnId columnId)
        {
            switch (columnId)
            {
                case (ColumnId.Name)  : return 250;
                case (ColumnId.UserOrdering) : return UserOrderingWidth;
                case (ColumnId.Rating) : return RatingWidth;
                case (ColumnId.CreationDate) :
                case (ColumnId.LastPlayedDate):
                case (ColumnId.DateAdded): return DateWidth;
                case (ColumnId.Duration): return DurationWidth;
                default: return 100;
            }
        }
    }
}
