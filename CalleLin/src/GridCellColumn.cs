/*
 * Groups one grid column: its list of cells and the format that describes how the column is shown.
 * Clone builds a separate column by cloning the format field by field and copying the cell list
 * through the DeepCopy extension.
 */
using System;
using System.Collections.Generic;
using BinarySerializationDeepCopy;

namespace CalleLin
{
    [Serializable()]
    public class GridCellColumn
    {
        #region Member Variables

        /// <summary>
        /// Starts empty; the setter stores the given list reference itself rather than a copy.
        /// </summary>
        private List<GridCell> numericCellList = new List<GridCell>();
        private GridColumnFormat columnFormat = new GridColumnFormat();

        #endregion

        #region Constructor/Destructor

        public GridCellColumn()
        {
 
        }

        #endregion

        #region Properties

        public List<GridCell> NumericCellList
        {
            get { return numericCellList; }
            set { numericCellList = value; }
        }

        public GridColumnFormat ColumnFormat
        {
            get { return columnFormat; }
            set { columnFormat = value; }
        }

        #endregion

        #region Methods

        public GridCellColumn Clone()
        {
            GridCellColumn tempCell = new GridCellColumn();
            tempCell.ColumnFormat = columnFormat.Clone();
            // The cell list goes through DeepCopy instead of per-cell Clone calls.
            tempCell.NumericCellList = (numericCellList).DeepCopy<List<GridCell>>();

            return tempCell;
        }

        #endregion

    }
}
