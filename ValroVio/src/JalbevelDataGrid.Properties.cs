/*
 * Holds the designer-visible properties of a grid control and the code that reads, writes, adds
 * and removes grid cells, and copies the grid into a 3D surface chart. Almost every property
 * setter stores its backing field and then calls InvalidateAllPanels, so any change repaints the
 * control. Data cells are stored per column in gridColumns, each column holding a NumericCellList
 * indexed by row, while rowHeaderCells and columnHeaderCells hold the axis values. When rows are
 * removed, the header list and every column list must shrink together. The rows and columns
 * counters are adjusted alongside these lists. UpdateChart3d turns the column header values into
 * X, the row header values into Y and the cell values into Z.
 */
using System;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;
using System.Diagnostics.Eventing.Reader;
using System.ComponentModel;
using System.Timers;
using JalbevelSurfaceChartControl;
#pragma warning disable 1591
namespace ValroVio
{
    public partial class JalbevelDataGrid : System.Windows.Forms.Control
    {
        /// <summary>
        /// Rebuilds the chart's axes and its whole point array from the current grid, one vertex
        /// per data cell. The X and Y ranges come from the first and last header cells, so each
        /// axis runs in header order rather than spanning the smallest and largest header values.
        /// The Z range is derived from the cell limits, not from the stored data. Call it after the
        /// grid contents or the limits change, because the chart keeps whatever array was last
        /// assigned.
        /// </summary>
        private void UpdateChart3d()
        {
            // With no header cells, the axis falls back to a 0 to 10 range, so the chart still
            // gets a usable extent.
            float xMin = 0;
            float xMax = 10;
            if (columnHeaderCells.Count > 0)
            {
                // The header CellValue is converted to float because the chart axes take float
                // values.
                xMin = (float)columnHeaderCells[0].CellValue;
                xMax = (float)columnHeaderCells[columnHeaderCells.Count - 1].CellValue;
            }
            float yMin = 0;
            float yMax = 10;
            if (rowHeaderCells.Count > 0)
            {
                yMin = (float)rowHeaderCells[0].CellValue;
                yMax = (float)rowHeaderCells[rowHeaderCells.Count - 1].CellValue;
            }
            chart3d.C3Axes.XMin = xMin;
            chart3d.C3Axes.XMax = xMax;
            chart3d.C3Axes.YMin = yMin;
            chart3d.C3Axes.YMax = yMax;
            // diff is the width of the allowed cell range. It is used to extend the Z axis below
            // the minimum by half of that width.
            decimal diff = cellMaximumValue - cellMinimumValue;
            // With limits 0 to 100, diff is 100, so ZMin is -50 and ZMax is 0 + 100 = 100. The top
            // of the axis therefore always equals the cell maximum, and extra space is added only
            // below it.
            chart3d.C3Axes.ZMin = (float)(cellMinimumValue - diff / 2);
            chart3d.C3Axes.ZMax = (float)(cellMinimumValue + diff);
            chart3d.C3DataSeries.XDataMin = xMin;
            chart3d.C3DataSeries.YDataMin = yMin;
            // The span is divided by the gaps between the cells. With headers 0 to 90 over 10
            // columns, XSpacing is 10.
            chart3d.C3DataSeries.XSpacing = (xMax - xMin) / (columns - 1);
            // Same rule for rows: the Y span is divided by the number of gaps between rows.
            chart3d.C3DataSeries.YSpacing = (yMax - yMin) / (rows - 1);
            // One vertex per cell, at its column and row header values.
            chart3d.C3DataSeries.XNumber = columns;
            chart3d.C3DataSeries.YNumber = rows;
            // The array is indexed [column, row], which matches the order of XNumber and YNumber
            // above.
            Point3[,] points = new Point3[chart3d.C3DataSeries.XNumber, chart3d.C3DataSeries.YNumber];
            for (int i = 0; i < chart3d.C3DataSeries.XNumber; i++)
            {
                for (int j = 0; j < chart3d.C3DataSeries.YNumber; j++)
                {
                    // Each vertex takes its X and Y from the header values rather than from the
                    // even spacing computed above. Uneven headers therefore give an uneven mesh.
                    float x = (float)GetColumnHeaderCellValue(i);
                    float y = (float)GetRowHeaderCellValue(j);
                    // i is the column and j the row.
                    float z = (float)GetCellValue(new System.Drawing.Point(i, j));
                    points[i, j] = new Point3(x, y, z, 1.0f);
                }
            }
            // Assigning a new array replaces every point the chart held before.
            chart3d.C3DataSeries.PointArray = points;
        }
        /// <summary>
        /// Counts the digits before the decimal point from the base-10 logarithm of the absolute
        /// value, so the sign is ignored. For 123.4, Log10 gives about 2.09, and Floor(3.09)
        /// returns 3. Zero is special-cased to 1 because Log10(0) is negative infinity. For values
        /// between 0.1 and 1 the result is 0, for example 0.5 gives Floor(0.699) = 0, and smaller
        /// values give negative counts.
        /// </summary>
        private int NumberOfDigits(decimal number)
        {
            double value = (double)number;
            return (int)(value == 0 ? 1 : Math.Floor(Math.Log10(Math.Abs(value)) + 1));
        }
        /// <summary>
        /// Rounds to a number of significant digits by scaling the value into the range 0.1 to 1,
        /// rounding there, and scaling back. For 1234.5 with 2 digits, Log10 is 3.09, so scale is
        /// 10^4 = 10000. Then 0.12345 rounds to 0.12, and multiplying by 10000 gives 1200. The work
        /// is done in double, so the result carries double precision rather than decimal precision.
        /// </summary>
        private decimal RoundToSignificantDigits(decimal decNumber, int digits)
        {
            // Zero must return early because Log10(0) is negative infinity, which would make the
            // scale meaningless.
            if (decNumber == 0)
            {
                return 0;
            }
            double value = (double)decNumber;
            double scale = Math.Pow(10, Math.Floor(Math.Log10(Math.Abs(value))) + 1);
            // Math.Round with only a digit count uses midpoint-to-even rounding. scale is reused
            // here to hold the result.
            scale *= Math.Round(value / scale, digits);
            return (decimal)scale;
        }
        [System.ComponentModel.Description("Determines if 3D chart is visible in control")]
        [System.ComponentModel.Category("Chart3D")]
        public bool Chart3dVisible
        {
            get
            {
                return chart3dVisible;
            }
            set
            {
                // The setting is also pushed to the chart control's Visible property, so showing
                // or hiding the chart happens immediately rather than only on the next repaint.
                chart3dVisible = value;
                chart3d.Visible = chart3dVisible;
                InvalidateAllPanels();
            }
        }
        [System.ComponentModel.Category("Grid Title")]
        [System.ComponentModel.Description("Grid title")]
        public string GridTitle
        {
            get
            {
                return gridTitle;
            }
            set
            {
                gridTitle = value;
                InvalidateAllPanels();
            }
        }
        #region CellProperties
        [System.ComponentModel.Category("Cell Options")]
        [System.ComponentModel.Description("Enable cell scaled backcolor")]
        public bool ScaledBackColor
        {
            get
            {
                return scaledBackColor;
            }
            set
            {
                scaledBackColor = value;
                InvalidateAllPanels();
            }
        }
        [System.ComponentModel.Category("Cell Options")]
        [System.ComponentModel.Description("Enable cell check min max value")]
        public bool CellCheckMinMax
        {
            get
            {
                return cellCheckMinMax;
            }
            set
            {
                cellCheckMinMax = value;
                InvalidateAllPanels();
            }
        }
        [System.ComponentModel.Category("Cell Options")]
        [System.ComponentModel.Description("Cell minimum value")]
        public decimal CellMinimumValue
        {
            get
            {
                return cellMinimumValue;
            }
            set
            {
                // Existing cells are not re-clamped here. The new limit applies in SetCellValue on
                // later writes, and in the Z range built by UpdateChart3d.
                cellMinimumValue = value;
                // Records that the minimum was explicitly assigned, alongside storing the value.
                setNewCellMinimumValue = true;
                InvalidateAllPanels();
            }
        }
        [System.ComponentModel.Category("Cell Options")]
        [System.ComponentModel.Description("Cell maximum value")]
        public decimal CellMaximumValue
        {
            get
            {
                return cellMaximumValue;
            }
            set
            {
                cellMaximumValue = value;
                // Only an exact zero is replaced, with 1. Negative values and values below the
                // current minimum are kept as given.
                if (cellMaximumValue == 0)
                {
                    cellMaximumValue = 1;
                }
                setNewCellMaximumValue = true;
                InvalidateAllPanels();
            }
        }
        [System.ComponentModel.Category("Cell Options")]
        [System.ComponentModel.Description("Cell value decimal places")]
        public int CellDecimalPlaces
        {
            get
            {
                return cellDecimalPlaces;
            }
            set
            {
                // The value is clamped to 0 through 6 before the format string is built, so for
                // example 9 becomes 6.
                cellDecimalPlaces = value;
                if (cellDecimalPlaces < 0)
                {
                    cellDecimalPlaces = 0;
                }
                else if (cellDecimalPlaces > 6)
                {
                    cellDecimalPlaces = 6;
                }
                if (cellDecimalPlaces > 0)
                {
                    // The format is "0." padded with zeros to two characters plus the number of
                    // places. For 3 places, the padded length is 5, giving "0.000". With 0 places
                    // the format is "0", so no decimal point is shown.
                    stringCellFormat = "0.";
                    stringCellFormat = stringCellFormat.PadRight(cellDecimalPlaces + 2, '0');
                }
                else
                {
                    stringCellFormat = "0";
                }
                // Stored cell values are not re-rounded here. SetCellValue rounds to the new
                // number of places only on later writes.
                InvalidateAllPanels();
            }
        }
        [System.ComponentModel.Description("Cell size")]
        [System.ComponentModel.Category("Cell Options")]
        public System.Drawing.Size CellSize
        {
            get
            {
                return cellSize;
            }
            set
            {
                // The size is stored as given. Range limits are applied only where CheckCellSize
                // is called.
                cellSize = value;
                InvalidateAllPanels();
            }
        }
        [System.ComponentModel.Description("Cell backcolor when editing")]
        [System.ComponentModel.Category("Cell Edit Options")]
        public System.Drawing.Color CellEditingBackcolor
        {
            get
            {
                return cellEditingBackcolor;
            }
            set
            {
                cellEditingBackcolor = value;
                InvalidateAllPanels();
            }
        }
        [System.ComponentModel.Category("Cell Edit Options")]
        [System.ComponentModel.Description("Cell forecolor(text) when editing")]
        public System.Drawing.Color CellEditingForecolor
        {
            get
            {
                return cellEditingForecolor;
            }
            set
            {
                cellEditingForecolor = value;
                InvalidateAllPanels();
            }
        }
        [System.ComponentModel.Category("Cell Edit Options")]
        [System.ComponentModel.Description("Cell cursor color when editing")]
        public System.Drawing.Color CellEditingCursorColor
        {
            get
            {
                return cellEditingCursorColor;
            }
            set
            {
                cellEditingCursorColor = value;
                InvalidateAllPanels();
            }
        }
        [System.ComponentModel.Category("Cell")]
        [System.ComponentModel.Description("Cell backcolor")]
        public System.Drawing.Color CellBackcolor
        {
            get
            {
                return cellBackcolor;
            }
            set
            {
                cellBackcolor = value;
                InvalidateAllPanels();
            }
        }
        [System.ComponentModel.Description("Cell border color")]
        [System.ComponentModel.Category("Cell")]
        public System.Drawing.Color CellBordercolor
        {
            get
            {
                return cellBordercolor;
            }
            set
            {
                cellBordercolor = value;
                InvalidateAllPanels();
            }
        }
        [System.ComponentModel.Category("Cell")]
        [System.ComponentModel.Description("Cell border style")]
        public CellBorderStyle CellBorderstyle
        {
            get
            {
                return cellBorderStyle;
            }
            set
            {
                cellBorderStyle = value;
                InvalidateAllPanels();
            }
        }
        [System.ComponentModel.Description("Cell text color")]
        [System.ComponentModel.Category("Cell")]
        public System.Drawing.Color CellTextcolor
        {
            get
            {
                return cellTextcolor;
            }
            set
            {
                cellTextcolor = value;
                InvalidateAllPanels();
            }
        }
        [System.ComponentModel.Description("Cell font")]
        [System.ComponentModel.Category("Cell")]
        public System.Drawing.Font CellFont
        {
            get
            {
                return cellFont;
            }
            set
            {
                cellFont = value;
                InvalidateAllPanels();
            }
        }
        [System.ComponentModel.Category("Cell")]
        [System.ComponentModel.Description("Cell selected backcolor")]
        public System.Drawing.Color CellSelectedBackcolor
        {
            get
            {
                return cellSelectedBackcolor;
            }
            set
            {
                cellSelectedBackcolor = value;
                InvalidateAllPanels();
            }
        }
        [System.ComponentModel.Description("Cell selected text color")]
        [System.ComponentModel.Category("Cell")]
        public System.Drawing.Color CellSelectedTextcolor
        {
            get
            {
                return cellSelectedTextcolor;
            }
            set
            {
                cellSelectedTextcolor = value;
                InvalidateAllPanels();
            }
        }
        [System.ComponentModel.Category("Cell")]
        [System.ComponentModel.Description("Mouse over back color")]
        public System.Drawing.Color CellMouseOverBackcolor
        {
            get
            {
                return cellMouseOverBackcolor;
            }
            set
            {
                // FromArgb(alpha, color) keeps the RGB of the incoming color but replaces its
                // alpha with the current opacity. For example, opaque red with an opacity of 80 is
                // stored as (80, 255, 0, 0), so the designer's alpha is always overridden.
                cellMouseOverBackcolor = Color.FromArgb(cellMouseOverOpacity, value);
                InvalidateAllPanels();
            }
        }
        [System.ComponentModel.Description("Mouse over opacity")]
        [System.ComponentModel.Category("Cell")]
        public byte CellMouseOverOpacity
        {
            get
            {
                return cellMouseOverOpacity;
            }
            set
            {
                // The opacity is stored first so that the color setter above, which reads this
                // field, stays consistent with it.
                cellMouseOverOpacity = value;
                // The color is split into A, R, G and B bytes, and only the alpha byte is swapped.
                // The hover color keeps its RGB and takes the new opacity straight away.
                byte[] numArray = new byte[4] { cellMouseOverBackcolor.A, cellMouseOverBackcolor.R, cellMouseOverBackcolor.G, cellMouseOverBackcolor.B };
                numArray[0] = cellMouseOverOpacity;
                cellMouseOverBackcolor = Color.FromArgb(numArray[0], numArray[1], numArray[2], numArray[3]);
                InvalidateAllPanels();
            }
        }
        #endregion
        #region GridHeaderProperties
        [System.ComponentModel.Description("Grid header backcolor")]
        [System.ComponentModel.Category("Grid Header")]
        public System.Drawing.Color HeaderBackcolor
        {
            get
            {
                return headerBackcolor;
            }
            set
            {
                headerBackcolor = value;
                InvalidateAllPanels();
            }
        }
        [System.ComponentModel.Description("Grid header border color")]
        [System.ComponentModel.Category("Grid Header")]
        public System.Drawing.Color HeaderBordercolor
        {
            get
            {
                return headerBordercolor;
            }
            set
            {
                headerBordercolor = value;
                InvalidateAllPanels();
            }
        }
        [System.ComponentModel.Category("Grid Header")]
        [System.ComponentModel.Description("Grid header border style")]
        public CellBorderStyle HeaderBorderstyle
        {
            get
            {
                return headerBorderStyle;
            }
            set
            {
                headerBorderStyle = value;
                InvalidateAllPanels();
            }
        }
        [System.ComponentModel.Category("Grid Header")]
        [System.ComponentModel.Description("Grid header text color")]
        public System.Drawing.Color HeaderTextcolor
        {
            get
            {
                return headerTextcolor;
            }
            set
            {
                headerTextcolor = value;
                InvalidateAllPanels();
            }
        }
        [System.ComponentModel.Description("Grid header font")]
        [System.ComponentModel.Category("Grid Header")]
        public System.Drawing.Font HeaderFont
        {
            get
            {
                return headerFont;
            }
            set
            {
                headerFont = value;
                InvalidateAllPanels();
            }
        }
        [System.ComponentModel.Category("Grid Header")]
        [System.ComponentModel.Description("Grid header text")]
        public string HeaderText
        {
            get
            {
                return headerText;
            }
            set
            {
                headerText = value;
                InvalidateAllPanels();
            }
        }
        [System.ComponentModel.Category("Grid Header")]
        [System.ComponentModel.Description("Mouse over back color")]
        public System.Drawing.Color HeaderCellMouseOverBackcolor
        {
            get
            {
                return headerCellMouseOverBackcolor;
            }
            set
            {
                // Same alpha rule as the cell hover color: the incoming alpha is replaced by
                // headerCellMouseOverOpacity.
                headerCellMouseOverBackcolor = Color.FromArgb(headerCellMouseOverOpacity, value);
                InvalidateAllPanels();
            }
        }
        [System.ComponentModel.Description("Mouse over opacity")]
        [System.ComponentModel.Category("Grid Header")]
        public byte HeaderCellMouseOverOpacity
        {
            get
            {
                return headerCellMouseOverOpacity;
            }
            set
            {
                // Stores the opacity, then rebuilds the header hover color with the new alpha and
                // its existing RGB.
                headerCellMouseOverOpacity = value;
                byte[] numArray = new byte[4] { headerCellMouseOverBackcolor.A, headerCellMouseOverBackcolor.R, headerCellMouseOverBackcolor.G, headerCellMouseOverBackcolor.B };
                numArray[0] = headerCellMouseOverOpacity;
                headerCellMouseOverBackcolor = Color.FromArgb(numArray[0], numArray[1], numArray[2], numArray[3]);
                InvalidateAllPanels();
            }
        }
        #endregion
        #region GridColumnProperties
        [System.ComponentModel.Description("Grid column header backcolor")]
        [System.ComponentModel.Category("Grid Column Header")]
        public System.Drawing.Color ColumnHeaderBackcolor
        {
            get
            {
                return columnHeaderBackcolor;
            }
            set
            {
                columnHeaderBackcolor = value;
                InvalidateAllPanels();
            }
        }
        [System.ComponentModel.Description("Grid column header border color")]
        [System.ComponentModel.Category("Grid Column Header")]
        public System.Drawing.Color ColumnHeaderBordercolor
        {
            get
            {
                return columnHeaderBordercolor;
            }
            set
            {
                columnHeaderBordercolor = value;
                InvalidateAllPanels();
            }
        }
        [System.ComponentModel.Description("Grid column header border style")]
        [System.ComponentModel.Category("Grid Column Header")]
        public CellBorderStyle ColumnHeaderBorderStyle
        {
            get
            {
                return columnHeaderBorderStyle;
            }
            set
            {
                columnHeaderBorderStyle = value;
                InvalidateAllPanels();
            }
        }
        [System.ComponentModel.Category("Grid Column Header")]
        [System.ComponentModel.Description("Grid column header text color")]
        public System.Drawing.Color ColumnCellTextcolor
        {
            get
            {
                return columnCellTextcolor;
            }
            set
            {
                columnCellTextcolor = value;
                InvalidateAllPanels();
            }
        }
        [System.ComponentModel.Category("Grid Column Header")]
        [System.ComponentModel.Description("Grid column header font")]
        public System.Drawing.Font ColumnHeaderFont
        {
            get
            {
                return columnHeaderFont;
            }
            set
            {
                columnHeaderFont = value;
                InvalidateAllPanels();
            }
        }
        [System.ComponentModel.Description("Grid column header selected backcolor")]
        [System.ComponentModel.Category("Grid Column Header")]
        public System.Drawing.Color ColumnHeaderSelectedBackcolor
        {
            get
            {
                return columnHeaderSelectedBackcolor;
            }
            set
            {
                columnHeaderSelectedBackcolor = value;
                InvalidateAllPanels();
            }
        }
        [System.ComponentModel.Description("Grid column header text color")]
        [System.ComponentModel.Category("Grid Column Header")]
        public System.Drawing.Color ColumnHeaderSelectedTextcolor
        {
            get
            {
                return columnHeaderSelectedTextcolor;
            }
            set
            {
                columnHeaderSelectedTextcolor = value;
                InvalidateAllPanels();
            }
        }
        [System.ComponentModel.Description("Grid column header cell decimal places")]
        [System.ComponentModel.Category("Grid Column Header")]
        public int ColumnHeaderDecimalPlaces
        {
            get
            {
                return columnHeaderDecimalPlaces;
            }
            set
            {
                // Clamped to 0 through 6, then turned into a fixed-point format string. For 1
                // place, "0." is padded to length 3, giving "0.0".
                columnHeaderDecimalPlaces = value;
                if (columnHeaderDecimalPlaces < 0)
                {
                    columnHeaderDecimalPlaces = 0;
                }
                else if (columnHeaderDecimalPlaces > 6)
                {
                    columnHeaderDecimalPlaces = 6;
                }
                if (columnHeaderDecimalPlaces > 0)
                {
                    stringColumnHeaderCellFormat = "0.";
                    stringColumnHeaderCellFormat = stringColumnHeaderCellFormat.PadRight(columnHeaderDecimalPlaces + 2, '0');
                }
                else
                {
                    stringColumnHeaderCellFormat = "0";
                }
                InvalidateAllPanels();
            }
        }
        [System.ComponentModel.Description("Enable column header cell check min max value")]
        [System.ComponentModel.Category("Grid Column Header")]
        public bool ColumnHeaderCheckMinMax
        {
            get
            {
                return columnHeaderCheckMinMax;
            }
            set
            {
                columnHeaderCheckMinMax = value;
                InvalidateAllPanels();
            }
        }
        [System.ComponentModel.Category("Grid Column Header")]
        [System.ComponentModel.Description("Grid column header min value")]
        public decimal ColumnHeaderMinimumValue
        {
            get
            {
                return columnHeaderMinimumValue;
            }
            set
            {
                // Unlike CellMaximumValue, these header limits have no zero guard and are not
                // checked against each other.
                columnHeaderMinimumValue = value;
                InvalidateAllPanels();
            }
        }
        [System.ComponentModel.Category("Grid Column Header")]
        [System.ComponentModel.Description("Grid column header max value")]
        public decimal ColumnHeaderMaximumValue
        {
            get
            {
                return columnHeaderMaximumValue;
            }
            set
            {
                columnHeaderMaximumValue = value;
                InvalidateAllPanels();
            }
        }
        [System.ComponentModel.Description("Enable column header cell check for ascending data")]
        [System.ComponentModel.Category("Grid Column Header")]
        public bool ColumnHeaderCheckAscending
        {
            get
            {
                return columnHeaderCheckAscending;
            }
            set
            {
                columnHeaderCheckAscending = value;
                InvalidateAllPanels();
            }
        }
        [System.ComponentModel.Description("Grid column header error backcolor")]
        [System.ComponentModel.Category("Grid Column Header")]
        public System.Drawing.Color ColumnHeaderErrorBackcolor
        {
            get
            {
                return columnHeaderErrorBackcolor;
            }
            set
            {
                columnHeaderErrorBackcolor = value;
                InvalidateAllPanels();
            }
        }
        [System.ComponentModel.Description("Grid column header error text color")]
        [System.ComponentModel.Category("Grid Column Header")]
        public System.Drawing.Color ColumnHeaderErrorTextcolor
        {
            get
            {
                return columnHeaderErrorTextcolor;
            }
            set
            {
                columnHeaderErrorTextcolor = value;
                InvalidateAllPanels();
            }
        }
        [System.ComponentModel.Category("Grid Column Header")]
        [System.ComponentModel.Description("Mouse over back color")]
        public System.Drawing.Color ColumnHeaderCellMouseOverBackcolor
        {
            get
            {
                return columnHeaderCellMouseOverBackcolor;
            }
            set
            {
                // The incoming alpha is replaced by the column header hover opacity, as with the
                // cell hover color.
                columnHeaderCellMouseOverBackcolor = Color.FromArgb(columnHeaderCellMouseOverOpacity, value);
                InvalidateAllPanels();
            }
        }
        [System.ComponentModel.Category("Grid Column Header")]
        [System.ComponentModel.Description("Mouse over opacity")]
        public byte ColumnHeaderCellMouseOverOpacity
        {
            get
            {
                return columnHeaderCellMouseOverOpacity;
            }
            set
            {
                // Keeps the column header hover color's RGB and swaps only its alpha for the new
                // opacity.
                columnHeaderCellMouseOverOpacity = value;
                byte[] numArray = new byte[4] { columnHeaderCellMouseOverBackcolor.A, columnHeaderCellMouseOverBackcolor.R, columnHeaderCellMouseOverBackcolor.G, columnHeaderCellMouseOverBackcolor.B };
                numArray[0] = columnHeaderCellMouseOverOpacity;
                columnHeaderCellMouseOverBackcolor = Color.FromArgb(numArray[0], numArray[1], numArray[2], numArray[3]);
                InvalidateAllPanels();
            }
        }
        #endregion
        #region GridRowProperties
        [System.ComponentModel.Description("Grid row header backcolor")]
        [System.ComponentModel.Category("Grid Row Header")]
        public System.Drawing.Color RowHeaderBackcolor
        {
            get
            {
                return rowHeaderBackcolor;
            }
            set
            {
                rowHeaderBackcolor = value;
                InvalidateAllPanels();
            }
        }
        [System.ComponentModel.Category("Grid Row Header")]
        [System.ComponentModel.Description("Grid row header border color")]
        public System.Drawing.Color RowHeaderBordercolor
        {
            get
            {
                return rowHeaderBordercolor;
            }
            set
            {
                rowHeaderBordercolor = value;
                InvalidateAllPanels();
            }
        }
        [System.ComponentModel.Description("Grid row header border style")]
        [System.ComponentModel.Category("Grid Row Header")]
        public CellBorderStyle RowHeaderBorderStyle
        {
            get
            {
                return rowHeaderBorderStyle;
            }
            set
            {
                rowHeaderBorderStyle = value;
                InvalidateAllPanels();
            }
        }
        [System.ComponentModel.Description("Grid row header text color")]
        [System.ComponentModel.Category("Grid Row Header")]
        public System.Drawing.Color RowHeaderTextcolor
        {
            get
            {
                return rowHeaderTextcolor;
            }
            set
            {
                rowHeaderTextcolor = value;
                InvalidateAllPanels();
            }
        }
        [System.ComponentModel.Description("Grid row header font")]
        [System.ComponentModel.Category("Grid Row Header")]
        public System.Drawing.Font RowHeaderFont
        {
            get
            {
                return rowHeaderFont;
            }
            set
            {
                rowHeaderFont = value;
                InvalidateAllPanels();
            }
        }
        [System.ComponentModel.Category("Grid Row Header")]
        [System.ComponentModel.Description("Grid row header selected backcolor")]
        public System.Drawing.Color RowHeaderSelectedBackcolor
        {
            get
            {
                return rowHeaderSelectedBackcolor;
            }
            set
            {
                rowHeaderSelectedBackcolor = value;
                InvalidateAllPanels();
            }
        }
        [System.ComponentModel.Category("Grid Row Header")]
        [System.ComponentModel.Description("Grid row header selected text color")]
        public System.Drawing.Color RowHeaderSelectedTextcolor
        {
            get
            {
                return rowHeaderSelectedTextcolor;
            }
            set
            {
                rowHeaderSelectedTextcolor = value;
                InvalidateAllPanels();
            }
        }
        [System.ComponentModel.Description("Grid row header cell decimal places")]
        [System.ComponentModel.Category("Grid Row Header")]
        public int RowHeaderDecimalPlaces
        {
            get
            {
                return rowHeaderDecimalPlaces;
            }
            set
            {
                // Clamped to 0 through 6. For example, 2 places yields the format "0.00" and 0
                // places yields "0".
                rowHeaderDecimalPlaces = value;
                if (rowHeaderDecimalPlaces < 0)
                {
                    rowHeaderDecimalPlaces = 0;
                }
                else if (rowHeaderDecimalPlaces > 6)
                {
                    rowHeaderDecimalPlaces = 6;
                }
                if (rowHeaderDecimalPlaces > 0)
                {
                    stringRowHeaderCellFormat = "0.";
                    stringRowHeaderCellFormat = stringRowHeaderCellFormat.PadRight(rowHeaderDecimalPlaces + 2, '0');
                }
                else
                {
                    stringRowHeaderCellFormat = "0";
                }
                InvalidateAllPanels();
            }
        }
        [System.ComponentModel.Category("Grid Row Header")]
        [System.ComponentModel.Description("Enable row header cell check min max value")]
        public bool RowHeaderCheckMinMax
        {
            get
            {
                return rowHeaderCheckMinMax;
            }
            set
            {
                rowHeaderCheckMinMax = value;
                InvalidateAllPanels();
            }
        }
        [System.ComponentModel.Description("Grid row header min value")]
        [System.ComponentModel.Category("Grid Row Header")]
        public decimal RowHeaderMinimumValue
        {
            get
            {
                return rowHeaderMinimumValue;
            }
            set
            {
                // Stored as given, with no ordering check against RowHeaderMaximumValue.
                rowHeaderMinimumValue = value;
                InvalidateAllPanels();
            }
        }
        [System.ComponentModel.Description("Grid row header max value")]
        [System.ComponentModel.Category("Grid Row Header")]
        public decimal RowHeaderMaximumValue
        {
            get
            {
                return rowHeaderMaximumValue;
            }
            set
            {
                rowHeaderMaximumValue = value;
                InvalidateAllPanels();
            }
        }
        [System.ComponentModel.Category("Grid Row Header")]
        [System.ComponentModel.Description("Enable row header cell check for ascending data")]
        public bool RowHeaderCheckAscending
        {
            get
            {
                return rowHeaderCheckAscending;
            }
            set
            {
                rowHeaderCheckAscending = value;
                InvalidateAllPanels();
            }
        }
        [System.ComponentModel.Description("Grid row header error backcolor")]
        [System.ComponentModel.Category("Grid Row Header")]
        public System.Drawing.Color RowHeaderErrorBackcolor
        {
            get
            {
                return rowHeaderErrorBackcolor;
            }
            set
            {
                rowHeaderErrorBackcolor = value;
                InvalidateAllPanels();
            }
        }
        [System.ComponentModel.Category("Grid Row Header")]
        [System.ComponentModel.Description("Grid row header error text color")]
        public System.Drawing.Color RowHeaderErrorTextcolor
        {
            get
            {
                return rowHeaderErrorTextcolor;
            }
            set
            {
                rowHeaderErrorTextcolor = value;
                InvalidateAllPanels();
            }
        }
        [System.ComponentModel.Category("Grid Row Header")]
        [System.ComponentModel.Description("Mouse over back color")]
        public System.Drawing.Color RowHeaderCellMouseOverBackcolor
        {
            get
            {
                return rowHeaderCellMouseOverBackcolor;
            }
            set
            {
                // The incoming alpha is replaced by the row header hover opacity, as with the cell
                // hover color.
                rowHeaderCellMouseOverBackcolor = Color.FromArgb(rowHeaderCellMouseOverOpacity, value);
                InvalidateAllPanels();
            }
        }
        [System.ComponentModel.Category("Grid Row Header")]
        [System.ComponentModel.Description("Mouse over opacity")]
        public byte RowHeaderCellMouseOverOpacity
        {
            get
            {
                return rowHeaderCellMouseOverOpacity;
            }
            set
            {
                // Keeps the row header hover color's RGB and swaps only its alpha for the new
                // opacity.
                rowHeaderCellMouseOverOpacity = value;
                byte[] numArray = new byte[4] { rowHeaderCellMouseOverBackcolor.A, rowHeaderCellMouseOverBackcolor.R, rowHeaderCellMouseOverBackcolor.G, rowHeaderCellMouseOverBackcolor.B };
                numArray[0] = rowHeaderCellMouseOverOpacity;
                rowHeaderCellMouseOverBackcolor = Color.FromArgb(numArray[0], numArray[1], numArray[2], numArray[3]);
                InvalidateAllPanels();
            }
        }
        #endregion
        /// <summary>
        /// Reads a data cell with X as the column and Y as the row. It returns 0 when the grid has
        /// no columns, the column is past the end, or the row is past that column's list. A missing
        /// cell and a stored zero therefore look the same to the caller.
        /// </summary>
        public decimal GetCellValue(System.Drawing.Point gridPoint)
        {
            if (gridColumns.Count == 0)
            {
                return 0;
            }
            if (gridPoint.X >= gridColumns.Count)
            {
                return 0;
            }
            // The row bound is taken from that column's own list length rather than from the rows
            // counter.
            if (gridPoint.Y < gridColumns[gridPoint.X].NumericCellList.Count)
            {
                return gridColumns[gridPoint.X].NumericCellList[gridPoint.Y].CellValue;
            }
            return 0;
        }
        /// <summary>
        /// Writes a data cell. The value is rounded to cellDecimalPlaces, optionally clamped to the
        /// cell limits, and stored. Change listeners are notified only if the value actually
        /// changed, and the panels are repainted on every accepted write. Out-of-range coordinates
        /// are checked against the columns and rows counters and are ignored silently.
        /// </summary>
        public void SetCellValue(System.Drawing.Point gridPoint, decimal val)
        {
            if (gridColumns.Count == 0)
            {
                return;
            }
            if (gridPoint.X >= columns)
            {
                return;
            }
            if (gridPoint.Y >= rows)
            {
                return;
            }
            // Rounding happens before clamping. With 1 place and limits 0 to 10, 10.04 becomes
            // 10.0 and is kept, while 10.06 becomes 10.1 and is then clamped to 10. A clamped
            // value takes the limit exactly, whatever its number of places.
            val = decimal.Round(val, cellDecimalPlaces);
            if (cellCheckMinMax)
            {
                if (val < cellMinimumValue)
                {
                    val = cellMinimumValue;
                }
                else if (val > cellMaximumValue)
                {
                    val = cellMaximumValue;
                }
            }
            // The old value is read before the write so the event can be skipped when the new
            // value is equal to it.
            decimal prevValue = gridColumns[gridPoint.X].NumericCellList[gridPoint.Y].CellValue;
            gridColumns[gridPoint.X].NumericCellList[gridPoint.Y].CellValue = val;
            // The event fires only when a handler is attached and the value changed. Writing the
            // same number again, or a number that rounds or clamps to the same value, raises
            // nothing.
            if ((OnGridCellSetValue != null) && (val != prevValue))
            {
                GridCellSetValueArgs args = new GridCellSetValueArgs();
                args.ColumnHeaderValue = GetColumnHeaderCellValue(gridPoint.X);
                args.RowHeaderValue = GetRowHeaderCellValue(gridPoint.Y);
                // The event receives the cell object itself, together with the column and row
                // header values of its position.
                args.DataCell = gridColumns[gridPoint.X].NumericCellList[gridPoint.Y];
                GridCellSetValue(args);
            }
            InvalidateAllPanels();
        }
        /// <summary>
        /// Clamps the stored cell size into the CELL_MIN and CELL_MAX bounds, treating height and
        /// width independently. It changes the members of the cellSize field directly. Size is a
        /// struct, so this works on the field but would not compile through the CellSize property,
        /// whose getter returns a copy.
        /// </summary>
        private void CheckCellSize()
        {
            if (cellSize.Height < CELL_MIN_HEIGHT)
            {
                cellSize.Height = CELL_MIN_HEIGHT;
            }
            else if (cellSize.Height > CELL_MAX_HEIGHT)
            {
                cellSize.Height = CELL_MAX_HEIGHT;
            }
            if (cellSize.Width < CELL_MIN_WIDTH)
            {
                cellSize.Width = CELL_MIN_WIDTH;
            }
            else
            {
                if (cellSize.Width > CELL_MAX_WIDTH)
                {
                    cellSize.Width = CELL_MAX_WIDTH;
                }
            }
        }
        #region GridRowHeaderCellProperties
        [System.ComponentModel.Description("Sets number of rows in grid, all grid data is cleared when changed")]
        [System.ComponentModel.Category("Rows")]
        public int Rows
        {
            get
            {
                return rows;
            }
            set
            {
                rows = value;
                // A zero or negative count is first raised to 1, and the result is then clamped to
                // the minimum and maximum row limits. The minimum is checked first.
                if (rows <= 0)
                {
                    rows = 1;
                }
                if (rows < minimumNumberOfRows)
                {
                    rows = minimumNumberOfRows;
                }
                else
                {
                    if (rows > maximumNumberOfRows)
                    {
                        rows = maximumNumberOfRows;
                    }
                }
                // The grid data is rebuilt on every assignment, even when the count has not
                // changed.
                InitializeGridData();
                InvalidateAllPanels();
            }
        }
        [System.ComponentModel.Description("Minimum number of rows in grid")]
        [System.ComponentModel.Category("Rows")]
        public int MinimumNumberOfRows
        {
            get
            {
                return minimumNumberOfRows;
            }
            set
            {
                minimumNumberOfRows = value;
                // Values of zero or below become 1. The grid is rebuilt only when the current row
                // count falls below the new minimum; otherwise nothing is repainted.
                if (minimumNumberOfRows <= 0)
                {
                    minimumNumberOfRows = 1;
                }
                // Writes the rows field directly rather than going through Rows, so the maximum
                // limit is not reapplied here.
                if (rows < minimumNumberOfRows)
                {
                    rows = minimumNumberOfRows;
                    InitializeGridData();
                    InvalidateAllPanels();
                }
            }
        }
        [System.ComponentModel.Description("Maximum number of rows in grid")]
        [System.ComponentModel.Category("Rows")]
        public int MaximumNumberOfRows
        {
            get
            {
                return maximumNumberOfRows;
            }
            set
            {
                maximumNumberOfRows = value;
                // Values of zero or below become 1. The grid is trimmed and rebuilt only when the
                // current row count exceeds the new maximum.
                if (maximumNumberOfRows <= 0)
                {
                    maximumNumberOfRows = 1;
                }
                if (rows > maximumNumberOfRows)
                {
                    rows = maximumNumberOfRows;
                    InitializeGridData();
                    InvalidateAllPanels();
                }
            }
        }
        [System.ComponentModel.Category("Rows")]
        [System.ComponentModel.Description("Grid row title")]
        public string RowHeaderTitle
        {
            get
            {
                return rowHeaderTitle;
            }
            set
            {
                rowHeaderTitle = value;
                InvalidateAllPanels();
            }
        }
        [System.ComponentModel.Description("Grid row title font")]
        [System.ComponentModel.Category("Rows")]
        public System.Drawing.Font RowTitleFont
        {
            get
            {
                return rowTitleFont;
            }
            set
            {
                rowTitleFont = value;
                InvalidateAllPanels();
            }
        }
        [System.ComponentModel.Description("Make grid row header cells read only")]
        [System.ComponentModel.Category("Rows")]
        public bool RowHeaderReadOnly
        {
            get
            {
                return rowHeaderReadOnly;
            }
            set
            {
                // The flag is copied onto every existing row header cell. RowAddInternal reads it
                // for header cells created later.
                rowHeaderReadOnly = value;
                foreach (NumericCell rowHeaderCell in rowHeaderCells)
                {
                    rowHeaderCell.ReadOnly = rowHeaderReadOnly;
                }
                InvalidateAllPanels();
            }
        }
        #endregion
        /// <summary>
        /// Appends one row at the end: a header cell holding val, plus one data cell per column
        /// header, each set to zero. Once the header list has reached maximumNumberOfRows, the call
        /// does nothing. The rows counter is not changed here.
        /// </summary>
        private void RowAddInternal(decimal val)
        {
            if (rowHeaderCells.Count >= maximumNumberOfRows)
            {
                return;
            }
            // The index of the new row is the header count before the append, so it is the last
            // index once the cell is added.
            int newRow = rowHeaderCells.Count;
            NumericCell newHeaderCell = new NumericCell(NumericCellType.RowHeaderCell, rowHeaderReadOnly, val, newRow, 0);
            rowHeaderCells.Add(newHeaderCell);
            // The value is passed through SetRowHeaderCellValue after being given to the
            // constructor, so the setter's own handling also applies to it.
            SetRowHeaderCellValue(newRow, val);
            // The column count is taken from columnHeaderCells, so gridColumns must have at least
            // that many entries.
            for (int iColumn = 0; iColumn < columnHeaderCells.Count; iColumn++)
            {
                NumericCell newValueCell = new NumericCell(NumericCellType.GridCell, false, 0, newRow, iColumn, cellMinimumValue, cellMaximumValue);
                gridColumns[iColumn].NumericCellList.Add(newValueCell);
                // SetCellValue checks the row index against the rows counter, which this method
                // leaves unchanged. The zero write therefore goes through only if rows already
                // covers newRow.
                SetCellValue(new Point(iColumn, newRow), 0);
            }
        }
        /// <summary>
        /// Removes up to numberToRemove consecutive rows starting at rowPosition. Each pass deletes
        /// at the same index, because the rows below shift up into it. Removal stops early at
        /// minimumNumberOfRows or when the position runs past the end. An invalid start or a
        /// non-positive count returns before anything changes.
        /// </summary>
        public void RowDelete(int rowPosition, int numberToRemove)
        {
            if (rowPosition < 0)
            {
                return;
            }
            if (rowPosition >= rowHeaderCells.Count)
            {
                return;
            }
            if (numberToRemove <= 0)
            {
                return;
            }
            // Called once, before the first removal, so what it records reflects the grid as it
            // was before the delete.
            SetUndoList();
            for (int iDelete = 0; iDelete < numberToRemove; iDelete++)
            {
                if (rowHeaderCells.Count <= minimumNumberOfRows)
                {
                    break;
                }
                // This bound can end the loop after deleting the last rows. With 10 rows, a
                // minimum of 1, position 8 and a count of 5, rows 8 and 9 are removed, then 8 is
                // no longer below the count of 8 and the loop stops.
                if (rowPosition >= rowHeaderCells.Count)
                {
                    break;
                }
                NumericCell cell = rowHeaderCells[rowPosition];
                rowHeaderCells.RemoveAt(rowPosition);
                // Every column list must lose the same row index as the header list, or data cells
                // would end up under the wrong row header.
                for (int iColumn = 0; iColumn < columnHeaderCells.Count; iColumn++)
                {
                    gridColumns[iColumn].NumericCellList.RemoveAt(rowPosition);
                }
                rows--;
                // Called after each removal, because the rows that shifted up now sit at new
                // indices.
                ResetRowCellPosition();
            }
            // The selection is cleared because selected positions may no longer exist or may now
            // point at different rows.
            DeselectEntireGrid();
            InvalidateAllPanels();
        }
    }
}
