/*
 * Holds the state of one numeric grid cell: its decimal value, its row and column position, a
 * read-only flag, flags for hover, selection and editing, the rectangle used for mouse hit
 * testing, and an edit string with a character position. The character position is kept between -1
 * and CharPtrMax by both property setters, so callers should raise CharPtrMax before moving
 * CharPtr forward. If CharPtr is set first, it is clamped to the old, smaller maximum. Clone
 * copies every field. CloneUndo copies the same fields but clears selection and editing. The copy
 * constructor keeps only the value, position, read-only flag and hit area.
 */
using System;
using System.Drawing;

namespace CalleLin
{
    /// <summary>
    /// Marked [Serializable] for .NET serialization; GridCellColumn.Clone copies lists of these
    /// cells through DeepCopy.
    /// </summary>
    [Serializable()]
    public class GridCell
    {
        #region Member Variables

        private bool mouseOver;
        private bool selected;
        private bool editing;
        private bool readOnly;
        private decimal cellValue;
        private int cellRow;
        private int cellColumn;
        private Rectangle rectMouseHitArea;
        /// <summary>
        /// Lowest position the CharPtr setter allows is -1, and every constructor starts the cell
        /// there.
        /// </summary>
        private int charPtr = -1;
        /// <summary>
        /// Upper bound for charPtr; every constructor sets it to 0, so a new cell's pointer range
        /// is -1 to 0 until CharPtrMax is raised.
        /// </summary>
        private int charPtrMax = 8;
        /// <summary>
        /// No constructor assigns this, so each new instance, including one built by the copy
        /// constructor, starts with the initializer's string.
        /// </summary>
        private string stringEditing = "";
        private bool cellSortError;

        #endregion

        #region Constructor

        public GridCell()
        {
            this.mouseOver = false;
            this.selected = false;
            this.editing = false;
            this.readOnly = false;
            this.cellValue = 0;
            this.cellRow = 0;
            this.cellColumn = 0;
            this.rectMouseHitArea = new Rectangle();
            this.charPtr = -1;
            this.charPtrMax = 0;
            this.cellSortError = false;
        }

        public GridCell(bool ro, decimal cv, int cr, int cc)
        {
            this.mouseOver = false;
            this.selected = false;
            this.editing = false;
            this.readOnly = ro;
            this.cellValue = cv;
            this.cellRow = cr;
            this.cellColumn = cc;
            this.rectMouseHitArea = new Rectangle();
            this.charPtr = -1;
            this.charPtrMax = 0;
            this.cellSortError = false;
        }

        public GridCell(bool ro, decimal cv, int cr, int cc, decimal sMin, decimal sMax)
        {
            this.mouseOver = false;
            this.selected = false;
            this.editing = false;
            this.readOnly = ro;
            this.cellValue = cv;
            this.cellRow = cr;
            this.cellColumn = cc;
            this.rectMouseHitArea = new Rectangle();
            this.charPtr = -1;
            this.charPtrMax = 0;
            this.cellSortError = false;
        }

        /// <summary>
        /// Carries over only the value, position, read-only flag and hit area; hover, selection,
        /// editing, sort error and the edit pointer all start fresh, unlike Clone.
        /// </summary>
        public GridCell(GridCell cell)
        {
            this.mouseOver = false;
            this.selected = false;
            this.editing = false;
            this.readOnly = cell.ReadOnly;
            this.cellValue = cell.Value;
            this.cellRow = cell.Row;
            this.cellColumn = cell.Column;
            this.rectMouseHitArea = new Rectangle(cell.MouseHitArea.X, cell.MouseHitArea.Y, cell.MouseHitArea.Width, cell.MouseHitArea.Height);
            this.charPtr = -1;
            this.charPtrMax = 0;
            this.cellSortError = false;
        }

        #endregion

        #region Properties

        public bool MouseOver
        {
            get { return mouseOver; }
            set { mouseOver = value; }
        }

        public bool Selected
        {
            get { return selected; }
            set { selected = value; }
        }

        public bool Editing
        {
            get { return editing; }
            set { editing = value; }
        }

        public bool ReadOnly
        {
            get { return readOnly; }
            set { readOnly = value; }
        }

        public decimal Value
        {
            get { return cellValue; }
            set
            {
                cellValue = value;
            }
        }

        public int Row
        {
            get { return cellRow; }
            set { cellRow = value; }
        }

        public int Column
        {
            get { return cellColumn; }
            set { cellColumn = value; }
        }

        public Rectangle MouseHitArea
        {
            get { return rectMouseHitArea; }
            set { rectMouseHitArea = value; }
        }

        public int CharPtr
        {
            get { return charPtr; }
            set 
            {
                charPtr = value;

                // Clamps to the range -1..charPtrMax; for example with charPtrMax 3, setting 5
                // stores 3 and setting -4 stores -1.
                if (charPtr < -1) charPtr = -1;
                else if (charPtr > (charPtrMax)) charPtr = charPtrMax;
            }
        }

        public int CharPtrMax
        {
            get { return charPtrMax; }
            set 
            {
                charPtrMax = value;

                // Shrinking the maximum below the current pointer pulls the pointer down with it,
                // e.g. charPtr 5 with the maximum set to 2 leaves charPtr at 2.
                if (charPtrMax < charPtr) charPtr = charPtrMax;
            }
        }

        public string StringEditing
        {
            get { return stringEditing; }
            set { stringEditing = value; }
        }

        public bool CellSortError
        {
            get { return cellSortError; }
            set { cellSortError = value; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Field-for-field copy that bypasses the clamping setters; Rectangle is a struct so the
        /// hit area is copied by value, and the string is shared as an immutable reference.
        /// </summary>
        public GridCell Clone()
        {
            GridCell tempCell = new GridCell();
            tempCell.mouseOver = mouseOver;
            tempCell.selected = selected;
            tempCell.editing = editing;
            tempCell.readOnly = readOnly;
            tempCell.cellValue = cellValue;
            tempCell.cellRow = cellRow;
            tempCell.cellColumn = cellColumn;
            tempCell.rectMouseHitArea = rectMouseHitArea;
            tempCell.charPtr = charPtr;
            tempCell.charPtrMax = charPtrMax;
            tempCell.stringEditing = stringEditing;
            tempCell.cellSortError = cellSortError;

            return tempCell;
        }

        /// <summary>
        /// Same copy as Clone, except the copy is never selected or in edit mode.
        /// </summary>
        public GridCell CloneUndo()
        {
            GridCell tempCell = new GridCell();
            tempCell.mouseOver = mouseOver;
            tempCell.selected = false;
            tempCell.editing = false;
            tempCell.readOnly = readOnly;
            tempCell.cellValue = cellValue;
            tempCell.cellRow = cellRow;
            tempCell.cellColumn = cellColumn;
            tempCell.rectMouseHitArea = rectMouseHitArea;
            tempCell.charPtr = charPtr;
            tempCell.charPtrMax = charPtrMax;
            tempCell.stringEditing = stringEditing;
            tempCell.cellSortError = cellSortError;

            return tempCell;
        }

        #endregion
    }
}
