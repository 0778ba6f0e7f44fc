using System;

namespace ValroVio
{
    /// <summary>
    /// Carries a column header's new value together with the column it heads, for handlers of
    /// OnGridColumnHeaderCellSetValue.
    /// </summary>
    public class GridColumnHeaderCellSetValueArgs : EventArgs
    {
        /// <summary>
        /// The value assigned to the column header
        /// </summary>
        public Decimal ColumnHeaderValue { get; set; }

        /// <summary>
        /// The corresponding column of the column header
        /// </summary>
        public NumericCellColumn DataColumn { get; set; }
    }

    /// <summary>
    /// Carries a row header's new value together with the cell of that row header.
    /// </summary>
    public class GridRowHeaderCellSetValueArgs : EventArgs
    {
        /// <summary>
        /// The value assigned to the row header
        /// </summary>
        public Decimal RowHeaderValue { get; set; }

        /// <summary>
        /// The corresponding cell of the row header
        /// </summary>
        public NumericCell DataCell { get; set; }
    }

    /// <summary>
    /// Holds both header values beside the cell, so a handler gets the cell's column and row
    /// positions with its value.
    /// </summary>
    public class GridCellSetValueArgs : EventArgs
    {
        /// <summary>
        /// The value assigned to the column header
        /// </summary>
        public Decimal ColumnHeaderValue { get; set; }

        /// <summary>
        /// The value assigned to the row header
        /// </summary>
        public Decimal RowHeaderValue { get; set; }

        /// <summary>
        /// The cell instance itself
        /// </summary>
        public NumericCell DataCell { get; set; }
    }
}
