/*
 * Holds a list view's persisted sort column, sort direction and column layout; the parameterless
 * state has no layout, so IsVald rejects it until ColumnLayout is set.
 */
using System;
using System.Collections.Generic;

namespace LanviRo.Model.Interfaces
{
    [Serializable]
    public class ColumnStateModel
    {
        public ColumnStateModel()
        {
            this.SortColumn = ColumnId.Name;
            this.ColumnLayout = null;
            this.SortDescending = false;
        }

        public ColumnStateModel(ColumnId sortColumn, List<ColumnInfo> columnLayout, bool sortDescending)
        {
            SortColumn = sortColumn;
            ColumnLayout = columnLayout;
            SortDescending = sortDescending;
        }

        /// <summary>
        /// Enum.IsDefined accepts only named values, so a sort column stored as a combination like
        /// Name | Size (33) fails, while composites such as AllColumns pass; an empty layout fails
        /// too.
        /// </summary>
        public static bool IsVald(ColumnStateModel columnStateModel)
        {
            return (columnStateModel != null &&
                    Enum.IsDefined(typeof(ColumnId), columnStateModel.SortColumn) &&
                    columnStateModel.ColumnLayout != null &&
                    columnStateModel.ColumnLayout.Count > 0);
        }

        public ColumnId SortColumn
        {
            get;
            set;
        }

        public List<ColumnInfo> ColumnLayout
        {
            get;
            set;
        }

        public bool SortDescending
        {
            get;
            set;
        }
    }
}
