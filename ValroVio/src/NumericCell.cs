/*
 * Holds the state of one numeric grid cell: its decimal value, grid row and column, mouse hit
 * rectangle, flags for hover, selection, editing and read-only, and a text buffer with a hidden
 * insertion pointer used while editing. The CharPtr and CharPtrMax setters keep the pointer
 * between -1 and the maximum, so raising CharPtrMax before moving CharPtr stops the pointer being
 * clamped too early. Clone copies every field, CloneUndo clears only selection and editing, and
 * the copy constructor resets all interaction and edit state.
 */
using System;
using System.Xml.Serialization;
using System.Drawing;

namespace ValroVio
{
    /// <summary>
    /// Marked serializable so whole cells, edit buffer and pointer included, can be persisted or
    /// copied by a serializer along with the grid that owns them.
    /// </summary>
    [Serializable]
    public class NumericCell
    {
        NumericCellType cellType;
        bool mouseOver;
        bool selected;
        bool editing;
        bool readOnly;
        decimal cellValue;
        int cellRow;
        int cellColumn;
        Rectangle rectMouseHitArea;
        int charPtr = -1;       //char pointer to position in cell string where insertion hidden cursor is located
        int charPtrMax = 8;
        string stringEditing = "";
        bool cellSortError;
        decimal scaledMinimum;
        /// <summary>
        /// Cells built without an explicit scaled range, including those from the copy constructor,
        /// keep the range 0 to 10 given by these initializers.
        /// </summary>
        decimal scaledMaximum = 10;

        public NumericCell()
        {
            
            cellType = NumericCellType.GridCell;
            mouseOver = false;
            selected = false;
            editing = false;
            readOnly = false;
            cellValue = 0;
            cellRow = 0;
            cellColumn = 0;
            rectMouseHitArea = new Rectangle();        
            charPtr = -1;
            // With a maximum of 0 the pointer can only be -1 or 0 until CharPtrMax is raised for
            // the text being edited.
            charPtrMax = 0;
            cellSortError = false;
        }

        public NumericCell(NumericCellType ct, bool ro, decimal cv, int cr, int cc)
        {
            cellType = ct;
            mouseOver = false;
            selected = false;
            editing = false;
            readOnly = ro;
            cellValue = cv;
            cellRow = cr;
            cellColumn = cc;
            rectMouseHitArea = new Rectangle();    
            charPtr = -1;
            charPtrMax = 0;
            cellSortError = false;
        }


        /// <summary>
        /// Same as the shorter constructor but also sets the scaled range; nothing here checks that
        /// sMin is below sMax.
        /// </summary>
        public NumericCell(NumericCellType ct, bool ro, decimal cv, int cr, int cc, decimal sMin, decimal sMax)
        {
            cellType = ct;
            mouseOver = false;
            selected = false;
            editing = false;
            readOnly = ro;
            cellValue = cv;
            cellRow = cr;
            cellColumn = cc;
            rectMouseHitArea = new Rectangle();    
            charPtr = -1;
            charPtrMax = 0;
            cellSortError = false;
            scaledMinimum = sMin;
            scaledMaximum = sMax;
        }

        public NumericCell(NumericCell cell)
        {
            cellType = cell.cellType;
            // The copy starts with hover, selection and editing off and the pointer reset, while
            // the scaled range and edit text are not taken from the source.
            mouseOver = false;
            selected = false;
            editing = false;
            readOnly = cell.ReadOnly;
            cellValue = cell.cellValue;
            cellRow = cell.Row;
            cellColumn = cell.Column;
            rectMouseHitArea = new Rectangle(cell.MouseHitArea.X, cell.MouseHitArea.Y,
                cell.MouseHitArea.Width, cell.MouseHitArea.Height);
            charPtr = -1;
            charPtrMax = 0;
            cellSortError = false;
        }

        public NumericCellType CellType
        {
            get { return cellType; }
            set 
            {
                cellType = value;
            }
        }

        public bool MouseOver
        {
            get { return mouseOver; }
            set
            {
                mouseOver = value;
            }
        }

        public bool Selected
        {
            get { return selected; }
            set
            {
                selected = value;
            }
        }

        public bool Editing
        {
            get { return editing; }
            set
            {
                editing = value;
            }
        }

        public bool ReadOnly
        {
            get { return readOnly; }
            set
            {
                readOnly = value;
            }
        }

        public decimal CellValue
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
            set
            {
                cellRow = value;
            }
        }

        public int Column
        {
            get { return cellColumn; }
            set
            {
                cellColumn = value;
            }
        }

        public Rectangle MouseHitArea
        {
            get { return rectMouseHitArea; }
            set
            {
                rectMouseHitArea = value;
            }
        }

        public int CharPtr
        {
            get { return charPtr; }
            set
            {
                charPtr = value;
                // Clamps into the range -1 to charPtrMax; with a maximum of 5, setting 9 stores 5
                // and setting -3 stores -1.
                if (charPtr < -1) charPtr = -1;
                else if (charPtr > charPtrMax) charPtr = charPtrMax;
            }
        }

        public int CharPtrMax
        {
            get { return charPtrMax; }
            set
            {
                charPtrMax = value;
                // Lowering the maximum drags the pointer back with it, so a pointer at 6 becomes 4
                // when the maximum is set to 4; raising it leaves the pointer where it is.
                if (charPtrMax < charPtr) charPtr = charPtrMax;
            }
        }

        public string StringEditing
        {
            get { return stringEditing; }
            set
            {
                stringEditing = value;
            }
        }

        public bool CellSortError
        {
            get { return cellSortError; }
            set
            {
                cellSortError = value;
            }
        }

        public decimal ScaledMinimum
        {
            get { return scaledMinimum; }
            set
            {
                scaledMinimum = value;
            }
        }

        public decimal ScaledMaximum
        {
            get { return scaledMaximum; }
            set
            {
                scaledMaximum = value;
            }
        }

        public NumericCell Clone()
        {
            // The object initializer writes the fields directly, bypassing the CharPtr and
            // CharPtrMax setters, so the pointer is copied exactly even if it lies outside the new
            // range. Rectangle is a struct, so the copy has its own hit area.
            return new NumericCell
            {
                cellType = this.cellType,
                mouseOver = this.mouseOver,
                selected = this.selected,
                editing = this.editing,
                readOnly = this.readOnly,
                cellValue = this.cellValue,
                cellRow = this.cellRow,
                cellColumn = this.cellColumn,
                rectMouseHitArea = this.rectMouseHitArea,
                charPtr = this.charPtr,
                charPtrMax = this.charPtrMax,
                stringEditing = this.stringEditing,
                cellSortError = this.cellSortError,
                scaledMinimum = this.scaledMinimum,
                scaledMaximum = this.scaledMaximum
            };
        }

        public NumericCell CloneUndo()
        {
            // Builds an undo snapshot that keeps value, position, hover, edit buffer and scaled
            // range, but forces selection and editing off so that restoring it does not bring back
            // an active selection or edit.
            return new NumericCell
            {
                cellType = this.cellType,
                mouseOver = this.mouseOver,
                selected = false,
                editing = false,
                readOnly = this.readOnly,
                cellValue = this.cellValue,
                cellRow = this.cellRow,
                cellColumn = this.cellColumn,
                rectMouseHitArea = this.rectMouseHitArea,
                charPtr = this.charPtr,
                charPtrMax = this.charPtrMax,
                stringEditing = this.stringEditing,
                cellSortError = this.cellSortError,
                scaledMinimum = this.scaledMinimum,
                scaledMaximum = this.scaledMaximum
            };
        }
    }  //end NumericCell class
}       //end namespace ValroVio
