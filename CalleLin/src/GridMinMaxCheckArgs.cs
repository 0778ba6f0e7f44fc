/*
 * Event data pairing a grid cell with its column-header and row-header values.
 */
using System;

namespace CalleLin
{
    public class GridMinMaxCheckArgs : EventArgs
    {
        public decimal ColumnHeaderCellValue { get; set; }

        public decimal RowHeaderValue { get; set; }

        public GridCell DataCell { get; set; }

    }
}
