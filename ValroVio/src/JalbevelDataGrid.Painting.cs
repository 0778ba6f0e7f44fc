/*
 * Lays out and paints a numeric grid control made of several sub-panels: a controls strip, an
 * optional 3D chart, column and row titles, a corner header, column and row header strips, and a
 * scrollable cell area. SetPanelLocationAndSize works out every panel's size from cellSize, rows,
 * columns and the title fonts, and stacks the panels from the top down. Each sub-panel has its own
 * paint handler. The header strips shift their drawing by gridPanel's AutoScrollPosition so they
 * stay lined up with the cells, and gridPanel_Scroll repaints them whenever the grid scrolls.
 * Painting also records each cell's MouseHitArea, which PaintEditingCell reads to place the edit
 * box. A timer toggles cursorVisible so the edit cursor blinks.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Timers;
using System.Windows.Forms;
using System.Drawing.Text;
using System.Resources;
using System.Drawing.Printing;
using Microsoft.Win32;

namespace ValroVio
{
    public partial class JalbevelDataGrid
    {

        /// <summary>
        /// Recomputes every sub-panel's position and size. From the top down come the controls
        /// strip, the chart (only if visible), the column title, and the column header row. Below
        /// them, from left to right, sit the row title, the row header and the scrolling cell area.
        /// A visible chart is refreshed first. gridPanel gets whatever client space is left,
        /// trimmed so a scrollbar does not leave a gap.
        /// </summary>
        private void SetPanelLocationAndSize()
        {

            // The chart's reset and bounding-box buttons only work while the chart is shown.
            buttonResetChart3d.Enabled = chart3dVisible;
            buttonBoundingBoxChart3d.Enabled = chart3dVisible;
            if (chart3dVisible)
            {
                UpdateChart3d();
            }

            ////////////////////////////////////////
            //Panel Size Calcs

            int panelChart3dHeight;
            int panelChart3dWidth;

            // The chart takes 35 percent of the client height, truncated, and is twice as wide as
            // it is tall. For example, a client height of 610 gives a chart 213 high and 426 wide.
            panelChart3dHeight = (int)(ClientRectangle.Height * 0.35f);
            panelChart3dWidth = (int)(panelChart3dHeight * 2.0f);
            chart3d.Size = new Size(panelChart3dWidth, panelChart3dHeight);

            // Called before the measurements below, which read cellSize and the title fonts.
            CalcFontSize();

            Size panelGridColumnHeaderSize = cellSize;
            // The column strip spans every column plus one pixel. A rectangle outline drawn with a
            // cell's width covers one pixel more, so the last column's right border needs that
            // pixel. For example, 10 columns of 60 give 601.
            Size panelGridColumnSize = new Size(cellSize.Width * columns + 1, cellSize.Height);
            // The row header is one cell wide and as tall as all the rows together.
            Size panelGridRowHeaderSize = new Size(cellSize.Width, cellSize.Height * rows);
            // The cell area is as wide as the column strip and as tall as the row header, so it
            // holds every cell unscrolled.
            Size panelGridRowSize = new Size(panelGridColumnSize.Width, panelGridRowHeaderSize.Height);
            // The column title is measured for height only. It then gets the full cell-area width
            // plus 4 pixels of vertical padding.
            Size panelGridColumnTitleSize = CalculateStringSize(columnHeaderTitle, columnTitleFont);
            panelGridColumnTitleSize.Width = panelGridColumnSize.Width;
            panelGridColumnTitleSize.Height += 4;
            // The row title is drawn vertically. Its measured text height therefore becomes the
            // panel width, plus 6 pixels, and its height spans all the rows.
            Size panelGridRowTitleSize = CalculateStringSize(rowHeaderTitle, rowTitleFont);
            panelGridRowTitleSize.Width = panelGridRowTitleSize.Height + 6;
            panelGridRowTitleSize.Height = panelGridRowHeaderSize.Height;
            // The controls strip spans the row title, the row header and the cells, and is
            // CELL_WIDTH tall.
            Size panelControlsSize = new Size(panelGridColumnSize.Width + panelGridRowHeaderSize.Width + panelGridRowTitleSize.Width, CELL_WIDTH);

            // The vertical scroll range covers the full cell height. One small step moves one cell
            // and one large step moves four. For example, with 20-pixel cells that is 20 and 80.
            gridPanel.VerticalScroll.Minimum = 0;
            gridPanel.VerticalScroll.Maximum = panelGridRowSize.Height;
            gridPanel.VerticalScroll.SmallChange = cellSize.Height;
            gridPanel.VerticalScroll.LargeChange = gridPanel.VerticalScroll.SmallChange * 4;

            // The horizontal range mirrors the vertical one, using cell width instead of cell
            // height.
            gridPanel.HorizontalScroll.Minimum = 0;
            gridPanel.HorizontalScroll.Maximum = panelGridRowSize.Width;
            gridPanel.HorizontalScroll.SmallChange = cellSize.Width;
            gridPanel.HorizontalScroll.LargeChange = gridPanel.HorizontalScroll.SmallChange * 4;

            // The controls strip sits in the top-left corner. Every Y below is offset by its
            // height and by the chart height.
            panelControls.Location = new Point(0, 0);
            panelControls.Size = panelControlsSize;

            // The chart height stays 0 when the chart is hidden, so the panels below move up into
            // its space.
            int chart3dHeight = 0;
            if (chart3dVisible)
            {
                chart3d.Location = new Point(0, panelControlsSize.Height);
                chart3dHeight = chart3d.Height;
            }

            // The column title starts to the right of the row title and the corner header, lining
            // it up with the first cell column.
            panelGridColumnTitle.Location = new Point(panelGridRowTitleSize.Width + panelGridColumnHeaderSize.Width, chart3dHeight + panelControlsSize.Height);
            // The title is clipped to the client width, so its centred text centres within the
            // part that can actually be seen.
            if (panelGridColumnTitle.Location.X + panelGridColumnTitleSize.Width > ClientRectangle.Width)
            {
                panelGridColumnTitleSize.Width = ClientRectangle.Width - panelGridColumnTitle.Location.X;
            }
            panelGridColumnTitle.Size = panelGridColumnTitleSize;

            // The row title starts below the column title and the column header row, level with
            // the first cell row.
            panelGridRowTitle.Location = new System.Drawing.Point(0, chart3dHeight + panelControlsSize.Height + panelGridColumnTitleSize.Height + panelGridColumnHeaderSize.Height);

            // Same clipping as the column title, applied vertically against the client height.
            if (panelGridRowTitle.Location.Y + panelGridRowTitleSize.Height > ClientRectangle.Height)
            {
                panelGridRowTitleSize.Height = ClientRectangle.Height - panelGridRowTitle.Location.Y;
            }
            panelGridRowTitle.Size = panelGridRowTitleSize;

            // panelExtraSpace fills the top-left block, as wide as the row title plus the corner
            // header and as tall as the column title plus the header row. panelGridHeader is also
            // positioned inside this block.
            panelExtraSpace.Location = new Point(0, chart3dHeight + panelControlsSize.Height);
            panelExtraSpace.Size = new Size(panelGridRowTitleSize.Width + panelGridColumnHeaderSize.Width, panelGridColumnTitleSize.Height + panelGridColumnHeaderSize.Height);

            // The corner header sits directly above the row header and to the left of the column
            // header row.
            panelGridHeader.Location = new Point(panelGridRowTitleSize.Width, chart3dHeight + panelControlsSize.Height + panelGridColumnTitleSize.Height);
            panelGridHeader.Size = panelGridColumnHeaderSize;

            panelGridColumnHeader.Location = new Point(panelGridRowTitleSize.Width + panelGridColumnHeaderSize.Width, chart3dHeight + panelControlsSize.Height + panelGridColumnTitleSize.Height);
            panelGridColumnHeader.Size = panelGridColumnSize;

            panelGridRowHeader.Location = new Point(panelGridRowTitleSize.Width, chart3dHeight + panelControlsSize.Height + panelGridColumnTitleSize.Height + panelGridColumnHeaderSize.Height);
            panelGridRowHeader.Size = panelGridRowHeaderSize;

            // The cell area starts where the row header's right edge meets the column header's
            // bottom edge. panelGridCells gets the full content size, and gridPanel's own size is
            // chosen below.
            Point locationGridPanel = new Point(panelGridRowTitleSize.Width + panelGridRowHeaderSize.Width, chart3dHeight + panelControlsSize.Height + panelGridColumnTitleSize.Height + panelGridColumnHeaderSize.Height);
            gridPanel.Location = locationGridPanel;
            panelGridCells.Size = panelGridRowSize;

            /////////////////////////////
            //Determine if either scrollbar would be visible

            int totalWidth = locationGridPanel.X + panelGridRowSize.Width;
            // These totals mark where the content would end on the form if nothing scrolled.
            int totalHeight = locationGridPanel.Y + panelGridRowSize.Height;

            int horizontalScrollBarHeight = SystemInformation.HorizontalScrollBarHeight;
            int verticalSCrollBarWidth = SystemInformation.VerticalScrollBarWidth;

            // By default gridPanel fills the rest of the client area to the right of and below its
            // location.
            Size gridPanelSize = new Size(this.ClientRectangle.Width - locationGridPanel.X, this.ClientRectangle.Height - locationGridPanel.Y);
            // When the content is too wide, a horizontal scrollbar appears. If the content plus
            // that bar still fits vertically, the panel is cut to content height plus bar height,
            // for example 200 + 17 = 217, so no empty band shows below the last row.
            if (totalWidth > this.ClientRectangle.Width)
            {
                if ((totalHeight + horizontalScrollBarHeight) <= this.ClientRectangle.Height)
                {
                    gridPanelSize.Height = panelGridRowSize.Height + horizontalScrollBarHeight;
                }
            }

            // Same rule for height: when rows overflow but the content plus a vertical bar fits
            // horizontally, the panel width becomes content width plus bar width.
            if (totalHeight > this.ClientRectangle.Height)
            {
                if ((totalWidth + verticalSCrollBarWidth) <= this.ClientRectangle.Width)
                {
                    gridPanelSize.Width = panelGridRowSize.Width + verticalSCrollBarWidth;
                }
            }
            gridPanel.Size = gridPanelSize;

        }
        /// <summary>
        /// The header strips paint with an offset taken from gridPanel's AutoScrollPosition. The
        /// strip for the scrolled axis must therefore repaint on every scroll, or its labels would
        /// stay where they were.
        /// </summary>
        private void gridPanel_Scroll(object sender, ScrollEventArgs e)
        {
            if (e.ScrollOrientation == ScrollOrientation.HorizontalScroll)
            {
                panelGridColumnHeader.Invalidate();
            }
            if (e.ScrollOrientation == ScrollOrientation.VerticalScroll)
            {
                panelGridRowHeader.Invalidate();

            }
        }

        /// <summary>
        /// Plain system-colour background for the controls strip.
        /// </summary>
        private void panelControls_GridSubPanelOnPaint(object o, PaintEventArgs e)
        {
            using (SolidBrush backBrush = new SolidBrush(SystemColors.Control))
            {
                e.Graphics.FillRectangle(backBrush, panelControls.ClientRectangle);
            }
        }

        /// <summary>
        /// Plain system-colour background for the unused top-left block.
        /// </summary>
        private void panelExtraSpace_GridSubPanelOnPaint(object sender, PaintEventArgs e)
        {
            using (SolidBrush backBrush = new SolidBrush(SystemColors.Control))
            {
                e.Graphics.FillRectangle(backBrush, panelExtraSpace.ClientRectangle);
            }
        }
        /// <summary>
        /// Draws every cell, column by column and top to bottom, in panelGridCells coordinates. It
        /// records each cell's hit area and applies any pending colour-scale limits. The whole body
        /// is inside a catch-all, so any exception simply ends that paint with whatever was drawn
        /// so far.
        /// </summary>
        private void panelGridCells_GridSubPanelOnPaint(object sender, PaintEventArgs e)
        {
            try
            {
                // This brush is replaced for each colour-scaled cell and disposed after the loop.
                SolidBrush whiteBrush = new SolidBrush(Color.White);
                e.Graphics.Clear(SystemColors.Control);

                using (SolidBrush cellBackBrush = new SolidBrush(cellBackcolor))
                {
                    e.Graphics.FillRectangle(cellBackBrush, panelGridCells.ClientRectangle);
                }

                using (Pen cellBorderPen = new Pen(cellBordercolor))
                {
                    using (SolidBrush cellForeBrush = new SolidBrush(cellBackcolor))
                    {
                        using (SolidBrush cellTextBrush = new SolidBrush(cellTextcolor))
                        {
                            using (SolidBrush cellSelectedForeBrush = new SolidBrush(cellSelectedTextcolor))
                            {
                                using (SolidBrush cellSelectedBackBrush = new SolidBrush(cellSelectedBackcolor))
                                {
                                    using (SolidBrush cellMouseOverBackBrush = new SolidBrush(cellMouseOverBackcolor))
                                    {

                                        // The border rectangle is one pixel shorter than the hit
                                        // area, so each cell's bottom edge stays inside its own
                                        // row. It keeps the full width, so each right edge lands
                                        // on the next cell's left edge.
                                        Rectangle cellBounds = new Rectangle(0, 0, cellSize.Width, cellSize.Height - 1);
                                        Rectangle cellHitArea = new Rectangle(0, 0, cellSize.Width, cellSize.Height);

                                        StringFormat stringFormatCell = new StringFormat();
                                        stringFormatCell.LineAlignment = StringAlignment.Center;
                                        stringFormatCell.Alignment = StringAlignment.Center;

                                        NumericCell numericCell;
                                        // The outer loop runs over columns and the inner loop over
                                        // rows. The rectangles move down each column and then
                                        // reset to the top of the next one.
                                        for (int col = 0; col < columns; col++)
                                        {
                                            for (int row = 0; row < rows; row++)
                                            {
                                                numericCell = null;
                                                // A column missing from gridColumns, or a row
                                                // missing within a column, leaves numericCell null,
                                                // and that slot is drawn as an empty placeholder
                                                // instead of being indexed.
                                                if (gridColumns.Count >= col + 1)
                                                {
                                                    NumericCellColumn gridColumn = gridColumns[col];
                                                    if (gridColumn.NumericCellList.Count >= row + 1)
                                                    {
                                                        numericCell = gridColumn.NumericCellList[row];
                                                    }
                                                }

                                                if (numericCell != null)
                                                {

                                                    // The rectangle is stored in panel coordinates so
                                                    // later code, including PaintEditingCell, can find
                                                    // where this cell was drawn.
                                                    numericCell.MouseHitArea = cellHitArea;
                                                    // New grid limits become each cell's colour
                                                    // scale while their flags are set.
                                                    if (setNewCellMinimumValue) numericCell.ScaledMinimum = cellMinimumValue;
                                                    if (setNewCellMaximumValue) numericCell.ScaledMaximum = cellMaximumValue;
                                                    string cellValueString;
                                                    // Precedence is editing first, then unselected
                                                    // normal drawing, then the selected look.
                                                    if (numericCell.Editing)
                                                    {
                                                        PaintEditingCell(e, numericCell, cellFont);
                                                    }
                                                    else
                                                    if (!numericCell.Selected)
                                                    {

                                                        if (scaledBackColor)
                                                        {
                                                            // ScaledMaximum is passed in the parameter named
                                                            // min, so the factor is 0 at ScaledMaximum and 1 at
                                                            // ScaledMinimum. For example, with a scale of 10 to
                                                            // 20, a value of 12 gives (12 - 20) / (10 - 20) =
                                                            // 0.8.
                                                            double colorFactor = GetColorFactor(numericCell.CellValue, numericCell.ScaledMaximum, numericCell.ScaledMinimum);
                                                            Color cellFinalColor = GetInterpolatedColor(colorFactor);
                                                            // The previous brush is disposed before a new one is
                                                            // made in this cell's interpolated colour.
                                                            whiteBrush.Dispose();
                                                            whiteBrush = new SolidBrush(cellFinalColor);
                                                            e.Graphics.FillRectangle(whiteBrush, cellHitArea);
                                                        }
                                                        else
                                                        {
                                                            e.Graphics.FillRectangle(cellForeBrush, cellHitArea);
                                                        }

                                                        // The mouse-over fill is drawn on top of the base
                                                        // fill. The base shows through only if the
                                                        // mouse-over colour has transparency.
                                                        if (numericCell.MouseOver)
                                                        {
                                                            e.Graphics.FillRectangle(cellMouseOverBackBrush, cellHitArea);
                                                        }

                                                        // stringCellFormat is the numeric format string
                                                        // passed to decimal.ToString for every cell value.
                                                        cellValueString = numericCell.CellValue.ToString(this.stringCellFormat);
                                                        e.Graphics.DrawString(cellValueString, cellFont, cellTextBrush, cellHitArea, stringFormatCell);

                                                    }
                                                    else
                                                    {
                                                        e.Graphics.FillRectangle(cellSelectedBackBrush, cellHitArea);
                                                        cellValueString = numericCell.CellValue.ToString(this.stringCellFormat);
                                                        e.Graphics.DrawString(cellValueString, cellFont, cellSelectedForeBrush, cellHitArea, stringFormatCell);

                                                    }
                                                }
                                                else
                                                {
                                                    // Placeholder text for a slot with no backing cell.
                                                    // It still gets a border below.
                                                    string textEmpty = "Empty";
                                                    e.Graphics.DrawString(textEmpty, cellFont, cellTextBrush, cellHitArea, stringFormatCell);
                                                }

                                                // Rounded draws a border with radius 4 and Rectangle
                                                // draws a plain outline. Any other style draws no
                                                // border.
                                                if (cellBorderStyle == CellBorderStyle.Rounded)
                                                {
                                                    DrawRoundedRectangle(e.Graphics, cellBorderPen, cellBounds, 4);
                                                }
                                                else
                                                if (cellBorderStyle == CellBorderStyle.Rectangle)
                                                {
                                                    e.Graphics.DrawRectangle(cellBorderPen, cellBounds);
                                                }

                                                cellBounds.Y += cellSize.Height;
                                                cellHitArea.Y += cellSize.Height;
                                            }
                                            // After the last row, both rectangles return to the
                                            // top and step one column to the right.
                                            cellBounds.Y = 0;
                                            cellHitArea.Y = 0;

                                            cellBounds.X += cellSize.Width;
                                            cellHitArea.X += cellSize.Width;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                // When cellCheckMinMax is set, the new-limit flags clear after one full pass, so
                // the new limits reach every painted cell once. Without it, the limits are written
                // again on every paint.
                if (cellCheckMinMax && setNewCellMinimumValue)
                {
                    setNewCellMinimumValue = false;
                }
                if (cellCheckMinMax && setNewCellMaximumValue)
                {
                    setNewCellMaximumValue = false;
                }
                whiteBrush.Dispose();
            }
            catch
            {

            }
        }
        /// <summary>
        /// Draws the column header row in content coordinates that follow the horizontal scroll.
        /// Precedence is editing, then selected, then sort error, then normal. When the vertical
        /// scrollbar shows, drawing is clipped so it ends level with that bar. For example, a
        /// control 800 wide, a header at x 90 and a 17-pixel bar leave 693 pixels.
        /// </summary>
        private void panelGridColumnHeader_GridSubPanelOnPaint(object sender, PaintEventArgs e)
        {
            e.Graphics.Clear(SystemColors.Control);
            if (gridPanel.VerticalScroll.Visible)
            {
                Rectangle rectClipGridColumnHeader = new Rectangle(0, 0, this.Width, panelGridColumnHeader.Height);
                rectClipGridColumnHeader.Width = rectClipGridColumnHeader.Width - panelGridColumnHeader.Location.X;
                rectClipGridColumnHeader.Width -= SystemInformation.VerticalScrollBarWidth;
                e.Graphics.SetClip(rectClipGridColumnHeader);
            }
            using (SolidBrush backBrush = new SolidBrush(columnHeaderBackcolor))
            {
                e.Graphics.FillRectangle(backBrush, panelGridColumnHeader.ClientRectangle);
            }

            // AutoScrollPosition.X is zero or negative, so scrolling the cells 120 pixels right
            // shifts the header cells 120 pixels left to stay aligned.
            e.Graphics.TranslateTransform(gridPanel.AutoScrollPosition.X, 0);
            using (Pen cellBorderPen = new Pen(columnHeaderBordercolor))
            {

                // Despite its name, this brush is the normal text colour for header values.
                using (SolidBrush cellBackBrush = new SolidBrush(columnCellTextcolor))
                {
                    using (SolidBrush cellSelectedForeBrush = new SolidBrush(columnHeaderSelectedTextcolor))
                    {
                        using (SolidBrush cellSelectedBackBrush = new SolidBrush(columnHeaderSelectedBackcolor))
                        {
                            using (SolidBrush cellErrorForeBrush = new SolidBrush(columnHeaderErrorTextcolor))
                            {
                                using (SolidBrush cellErrorBackBrush = new SolidBrush(columnHeaderErrorBackcolor))
                                {
                                    using (SolidBrush cellMouseOverBackBrush = new SolidBrush(columnHeaderCellMouseOverBackcolor))
                                    {

                                        Rectangle cellBounds = new Rectangle(0, 0, cellSize.Width, cellSize.Height - 1);
                                        Rectangle cellHitArea = new Rectangle(0, 0, cellSize.Width, cellSize.Height);

                                        StringFormat stringFormatCell = new StringFormat();
                                        stringFormatCell.LineAlignment = StringAlignment.Center;
                                        stringFormatCell.Alignment = StringAlignment.Center;

                                        // Header columns are numbered from 1. If the list is
                                        // shorter than col, ColumnAddInternal(col) is called
                                        // before the cell at col - 1 is read.
                                        for (int col = 1; col <= columns; col++)
                                        {
                                            if (col > columnHeaderCells.Count)
                                            {
                                                ColumnAddInternal(col);
                                            }
                                            NumericCell numericCell = columnHeaderCells[col - 1];
                                            // This runs once per header cell inside the loop,
                                            // before that cell's CellSortError is read further
                                            // down.
                                            if (columnHeaderCheckAscending)
                                            {
                                                CheckColumnHeaderData();
                                            }
                                            string cellValueString;
                                            if (numericCell.Editing)
                                            {
                                                PaintEditingCell(e, numericCell, cellFont);
                                            }
                                            else
                                            if (numericCell.Selected)
                                            {
                                                e.Graphics.FillRectangle(cellSelectedBackBrush, cellHitArea);
                                                cellValueString = numericCell.CellValue.ToString(stringColumnHeaderCellFormat);
                                                e.Graphics.DrawString(cellValueString, columnHeaderFont, cellSelectedForeBrush, cellHitArea, stringFormatCell);

                                            }
                                            else
                                            if (numericCell.CellSortError && columnHeaderCheckAscending)
                                            {
                                                e.Graphics.FillRectangle(cellErrorBackBrush, cellHitArea);
                                                cellValueString = numericCell.CellValue.ToString(stringColumnHeaderCellFormat);
                                                e.Graphics.DrawString(cellValueString, columnHeaderFont, cellErrorForeBrush, cellHitArea, stringFormatCell);

                                            }
                                            else
                                            {
                                                if (numericCell.MouseOver)
                                                {
                                                    e.Graphics.FillRectangle(cellMouseOverBackBrush, cellHitArea);
                                                }

                                                cellValueString = numericCell.CellValue.ToString(stringColumnHeaderCellFormat);
                                                e.Graphics.DrawString(cellValueString, columnHeaderFont, cellBackBrush, cellHitArea, stringFormatCell);
                                            }

                                            if (columnHeaderBorderStyle == CellBorderStyle.Rounded)
                                            {
                                                DrawRoundedRectangle(e.Graphics, cellBorderPen, cellBounds, 4);
                                            }
                                            else
                                            if (columnHeaderBorderStyle == CellBorderStyle.Rectangle)
                                            {
                                                e.Graphics.DrawRectangle(cellBorderPen, cellBounds);
                                            }

                                            // The hit area is assigned after drawing and is in the
                                            // strip's unscrolled content coordinates. An editing
                                            // header cell is therefore drawn at the rectangle
                                            // stored by the previous paint.
                                            numericCell.MouseHitArea = cellHitArea;

                                            cellBounds.X += cellSize.Width;
                                            cellHitArea.X += cellSize.Width;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The column title text is centred in the whole panel, which may have been clipped to the
        /// client width.
        /// </summary>
        private void panelGridColumnTitle_GridSubPanelOnPaint(object sender, PaintEventArgs e)
        {
            using (SolidBrush backBrush = new SolidBrush(SystemColors.Control))
            {
                e.Graphics.FillRectangle(backBrush, panelGridColumnTitle.ClientRectangle);
            }
            StringFormat stringFormatCell = new StringFormat();
            stringFormatCell.LineAlignment = StringAlignment.Center;
            stringFormatCell.Alignment = StringAlignment.Center;
            e.Graphics.DrawString(columnHeaderTitle, columnTitleFont, Brushes.Black, panelGridColumnTitle.ClientRectangle, stringFormatCell);
        }

        /// <summary>
        /// Paints the corner header. It draws the base fill, adds the mouse-over fill when
        /// gridHeaderMouseOver is set, then the border and the header text. Finally it recomputes
        /// the resize hot zones.
        /// </summary>
        private void panelGridHeader_GridSubPanelOnPaint(object sender, PaintEventArgs e)
        {
            using (SolidBrush backBrush = new SolidBrush(headerBackcolor))
            {
                using (SolidBrush backMouseOverBrush = new SolidBrush(headerCellMouseOverBackcolor))
                {
                    e.Graphics.FillRectangle(backBrush, panelGridHeader.ClientRectangle);
                    if (gridHeaderMouseOver)
                    {
                        e.Graphics.FillRectangle(backMouseOverBrush, panelGridHeader.ClientRectangle);
                    }
                }
            }

            using (Pen cellBorderPen = new Pen(headerBordercolor))
            {
                // The outline is one pixel narrower and shorter because a drawn outline covers one
                // extra pixel. Without this, the right and bottom edges would fall outside the
                // panel.
                Rectangle rectNewHeaderArea = panelGridHeader.ClientRectangle;
                rectNewHeaderArea.Width -= 1;
                rectNewHeaderArea.Height -= 1;

                if (headerBorderStyle == CellBorderStyle.Rounded)
                {
                    DrawRoundedRectangle(e.Graphics, cellBorderPen, rectNewHeaderArea, 4);
                }
                else
                if (headerBorderStyle == CellBorderStyle.Rectangle)
                {
                    e.Graphics.DrawRectangle(cellBorderPen, rectNewHeaderArea);
                }
            }

            using (SolidBrush cellTextBrush = new SolidBrush(headerTextcolor))
            {
                StringFormat stringFormatCell = new StringFormat();
                stringFormatCell.LineAlignment = StringAlignment.Center;
                stringFormatCell.Alignment = StringAlignment.Center;

                // The header text is centred and drawn by DrawStringShrink2Fit within the whole
                // panel.
                DrawStringShrink2Fit(e.Graphics, headerText, headerFont, cellTextBrush, panelGridHeader.ClientRectangle, stringFormatCell);
            }

            // The hot zones are rebuilt on every paint. One is an 8-pixel strip along the right
            // edge. The other is an 8-pixel strip along the bottom that stops 8 pixels short of
            // the right, so the corner belongs to the column zone. For example, a 60 by 20 header
            // gives x 52 to 60 for the right strip and y 12 to 20, 52 wide, for the bottom strip.
            rectColumnResize = new Rectangle(panelGridHeader.Width - 8, 0, 8, panelGridHeader.Height);
            rectRowResize = new Rectangle(0, panelGridHeader.Height - 8, panelGridHeader.Width - 8, 8);
        }
        /// <summary>
        /// Mirrors the column header for rows, following the vertical scroll. When the horizontal
        /// scrollbar shows, drawing is clipped to the control height minus the strip's Y and the
        /// bar height.
        /// </summary>
        private void panelGridRowHeader_GridSubPanelOnPaint(object sender, PaintEventArgs e)
        {
            e.Graphics.Clear(SystemColors.Control);
            if (gridPanel.HorizontalScroll.Visible)
            {
                Rectangle rectClipGridRowHeader = new Rectangle(0, 0, panelGridRowHeader.Width, this.Height);
                rectClipGridRowHeader.Height = rectClipGridRowHeader.Height - panelGridRowHeader.Location.Y;
                rectClipGridRowHeader.Height -= SystemInformation.HorizontalScrollBarHeight;
                e.Graphics.SetClip(rectClipGridRowHeader);
            }
            using (SolidBrush backBrush = new SolidBrush(rowHeaderBackcolor))
            {
                e.Graphics.FillRectangle(backBrush, panelGridRowHeader.ClientRectangle);
            }
            // A negative AutoScrollPosition.Y moves the row labels up as the cells scroll down.
            e.Graphics.TranslateTransform(0, gridPanel.AutoScrollPosition.Y);
            using (Pen cellBorderPen = new Pen(rowHeaderBordercolor))
            {
                using (SolidBrush cellTextBrush = new SolidBrush(rowHeaderTextcolor))
                {
                    using (SolidBrush cellSelectedForeBrush = new SolidBrush(rowHeaderSelectedTextcolor))
                    {
                        using (SolidBrush cellSelectedBackBrush = new SolidBrush(rowHeaderSelectedBackcolor))
                        {
                            using (SolidBrush cellErrorForeBrush = new SolidBrush(rowHeaderErrorTextcolor))
                            {
                                using (SolidBrush cellErrorBackBrush = new SolidBrush(rowHeaderErrorBackcolor))
                                {
                                    using (SolidBrush cellMouseOverBackBrush = new SolidBrush(rowHeaderCellMouseOverBackcolor))
                                    {
                                        // The width is also reduced by one because the strip is
                                        // exactly one cell wide. A full-width outline would put
                                        // its right edge one pixel outside the strip.
                                        Rectangle cellBounds = new Rectangle(0, 0, cellSize.Width - 1, cellSize.Height - 1);
                                        Rectangle cellHitArea = new Rectangle(0, 0, cellSize.Width, cellSize.Height);
                                        StringFormat stringFormatCell = new StringFormat();
                                        stringFormatCell.LineAlignment = StringAlignment.Center;
                                        stringFormatCell.Alignment = StringAlignment.Center;
                                        // Row numbering and the lazy RowAddInternal call follow
                                        // the same pattern as the column header loop.
                                        for (int row = 1; row <= rows; row++)
                                        {
                                            if (row > rowHeaderCells.Count)
                                            {
                                                RowAddInternal(row);
                                            }
                                            NumericCell numericCell = rowHeaderCells[row - 1];
                                            if (rowHeaderCheckAscending)
                                            {
                                                CheckRowHeaderData();
                                            }
                                            string cellValueString;
                                            if (numericCell.Editing)
                                            {
                                                PaintEditingCell(e, numericCell, cellFont);
                                            }
                                            else
                                            if (numericCell.Selected)
                                            {
                                                e.Graphics.FillRectangle(cellSelectedBackBrush, cellHitArea);
                                                cellValueString = numericCell.CellValue.ToString(stringRowHeaderCellFormat);
                                                e.Graphics.DrawString(cellValueString, rowHeaderFont, cellSelectedForeBrush, cellHitArea, stringFormatCell);

                                            }
                                            else
                                            if (numericCell.CellSortError && rowHeaderCheckAscending)
                                            {
                                                e.Graphics.FillRectangle(cellErrorBackBrush, cellHitArea);
                                                cellValueString = numericCell.CellValue.ToString(stringRowHeaderCellFormat);
                                                e.Graphics.DrawString(cellValueString, rowHeaderFont, cellErrorForeBrush, cellHitArea, stringFormatCell);

                                            }
                                            else
                                            {
                                                if (numericCell.MouseOver)
                                                {
                                                    e.Graphics.FillRectangle(cellMouseOverBackBrush, cellHitArea);
                                                }

                                                cellValueString = numericCell.CellValue.ToString(stringRowHeaderCellFormat);
                                                e.Graphics.DrawString(cellValueString, rowHeaderFont, cellTextBrush, cellHitArea, stringFormatCell);
                                            }

                                            if (rowHeaderBorderStyle == CellBorderStyle.Rounded)
                                            {
                                                DrawRoundedRectangle(e.Graphics, cellBorderPen, cellBounds, 4);
                                            }
                                            else
                                                if (rowHeaderBorderStyle == CellBorderStyle.Rectangle)
                                                {
                                                    e.Graphics.DrawRectangle(cellBorderPen, cellBounds);
                                                }

                                            // As with column headers, the stored rectangle is in
                                            // unscrolled strip coordinates and takes effect from
                                            // the next paint.
                                            numericCell.MouseHitArea = cellHitArea;

                                            cellBounds.Y += cellSize.Height;
                                            cellHitArea.Y += cellSize.Height;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// DirectionVertical turns the row title sideways. This matches SetPanelLocationAndSize,
        /// which sized the panel's width from the text height.
        /// </summary>
        private void panelGridRowTitle_GridSubPanelOnPaint(object sender, PaintEventArgs e)
        {
            using (SolidBrush backBrush = new SolidBrush(SystemColors.Control))
            {
                e.Graphics.FillRectangle(backBrush, panelGridRowTitle.ClientRectangle);
            }
            StringFormat stringFormatCell = new StringFormat();
            stringFormatCell.LineAlignment = StringAlignment.Center;
            stringFormatCell.Alignment = StringAlignment.Center;
            stringFormatCell.FormatFlags = StringFormatFlags.DirectionVertical;
            e.Graphics.DrawString(rowHeaderTitle, rowTitleFont, Brushes.Black, panelGridRowTitle.ClientRectangle, stringFormatCell);
        }

        /// <summary>
        /// Draws a cell being edited inside its stored MouseHitArea. It fills the background,
        /// measures where each character of StringEditing falls, draws the cursor and then the
        /// text. Characters are stored in reverse order, so CharPtr 0 refers to the last character.
        /// A CharPtr of -1 puts a bar after the last character.
        /// </summary>
        private void PaintEditingCell(PaintEventArgs e, NumericCell editingCell, System.Drawing.Font cellFont)
        {
            using (Brush backBrush = new SolidBrush(cellEditingBackcolor))
            {
                using (Brush foreBrush = new SolidBrush(cellEditingForecolor))
                {
                    using (Brush cursorBrush = new SolidBrush(cellEditingCursorColor))
                    {
                        Rectangle cellBounds = new Rectangle(editingCell.MouseHitArea.Location, editingCell.MouseHitArea.Size);
                        e.Graphics.FillRectangle(backBrush, cellBounds);
                        // An empty edit string skips all measuring and uses the centred bar
                        // further down.
                        if (editingCell.StringEditing.Length > 0)
                        {
                            // One measurable range is created per character. GDI+ can measure at
                            // most 32 ranges in one call, which caps how long the measured string
                            // can be.
                            System.Collections.Generic.List<System.Drawing.CharacterRange> cr = new System.Collections.Generic.List<System.Drawing.CharacterRange>();
                            for (int i = 0; i < editingCell.StringEditing.Length; i++)
                            {
                                cr.Add(new System.Drawing.CharacterRange(i, 1));
                            }
                            stringFormatCell.SetMeasurableCharacterRanges(cr.ToArray());
                            System.Drawing.Region[] rs = e.Graphics.MeasureCharacterRanges(editingCell.StringEditing, cellFont, cellBounds, stringFormatCell);
                            System.Drawing.Rectangle[] charaterBoundsArray = new Rectangle[rs.Length];
                            int arrayIndex = 0;
                            // The array is filled from the last character back. For example, with
                            // "12.5", entry 0 is "5" and entry 3 is "1". Each box is rounded and
                            // grown by one pixel on every side.
                            for (int i = rs.Length - 1; i >= 0; i--)
                            {
                                charaterBoundsArray[arrayIndex] = Rectangle.Round(rs[i].GetBounds(e.Graphics));
                                charaterBoundsArray[arrayIndex++].Inflate(1, 1);
                            }
                            // CharPtrMax is the highest valid CharPtr, one less than the character
                            // count.
                            editingCell.CharPtrMax = rs.Length - 1;
                            if (cursorVisible)
                            {
                                // A non-negative CharPtr fills that character's box as a block
                                // cursor.
                                if (editingCell.CharPtr >= 0)
                                {
                                    e.Graphics.FillRectangle(cursorBrush, charaterBoundsArray[editingCell.CharPtr]);
                                }
                                else
                                {
                                    // This 4-pixel bar starts at the right edge of entry 0, the
                                    // last character, which places the cursor after the text.
                                    Rectangle cursorRect = new Rectangle(charaterBoundsArray[0].X + charaterBoundsArray[0].Width, charaterBoundsArray[0].Y, 4, charaterBoundsArray[0].Height);
                                    e.Graphics.FillRectangle(cursorBrush, cursorRect);
                                }
                            }

                            // The text is drawn after the cursor so the characters stay readable
                            // on top of it.
                            e.Graphics.DrawString(editingCell.StringEditing, cellFont, foreBrush, cellBounds, stringFormatCell);
                        }
                        else
                        {
                            if (cursorVisible)
                            {
                                // A 4-pixel bar near the centre, inset 2 pixels top and bottom.
                                // For example, a 60 by 20 cell at the origin gives x 29, y 2 and
                                // height 16.
                                Rectangle cursorRect = new Rectangle((cellBounds.X + cellBounds.Width / 2) - 1, cellBounds.Y + 2, 4, cellBounds.Height - 4);
                                e.Graphics.FillRectangle(cursorBrush, cursorRect);
                            }
                            // With nothing typed, CharPtr is reset to the after-the-text position.
                            editingCell.CharPtr = -1;
                        }
                    }
                }
            }

        }
        /// <summary>
        /// Outlines the rounded path built by RoundedRect and disposes the path afterwards. A null
        /// Graphics or Pen throws before any path is made.
        /// </summary>
        private void DrawRoundedRectangle(Graphics graphics, Pen pen, Rectangle bounds, int cornerRadius)
        {
            if (graphics == null)
                throw new ArgumentNullException("graphics");
            if (pen == null)
                throw new ArgumentNullException("pen");

            using (GraphicsPath path = RoundedRect(bounds, cornerRadius))
            {
                graphics.DrawPath(pen, path);
            }
        }

        /// <summary>
        /// Fill counterpart of DrawRoundedRectangle, with the same null checks and path disposal.
        /// </summary>
        private void FillRoundedRectangle(Graphics graphics, Brush brush, Rectangle bounds, int cornerRadius)
        {
            if (graphics == null)
                throw new ArgumentNullException("graphics");
            if (brush == null)
                throw new ArgumentNullException("brush");

            using (GraphicsPath path = RoundedRect(bounds, cornerRadius))
            {
                graphics.FillPath(brush, path);
            }
        }
        /// <summary>
        /// Builds a closed path from four quarter arcs, going clockwise from the top-left corner.
        /// GraphicsPath joins each arc to the previous one with a straight side. A radius of 0
        /// returns a plain rectangle. The caller owns the returned path. For example, bounds of 60
        /// by 19 at the origin with radius 4 put 8 by 8 arcs at (0,0), (52,0), (52,11) and (0,11).
        /// </summary>
        private GraphicsPath RoundedRect(Rectangle bounds, int radius)
        {
            int diameter = radius * 2;
            Size size = new Size(diameter, diameter);
            Rectangle arc = new Rectangle(bounds.Location, size);
            GraphicsPath path = new GraphicsPath();

            if (radius == 0)
            {
                path.AddRectangle(bounds);
                return path;
            }

            // Starting at 180 degrees and sweeping 90 traces the top-left corner from its left
            // side up to its top.
            path.AddArc(arc, 180, 90);

            arc.X = bounds.Right - diameter;
            path.AddArc(arc, 270, 90);

            arc.Y = bounds.Bottom - diameter;
            path.AddArc(arc, 0, 90);

            arc.X = bounds.Left;
            path.AddArc(arc, 90, 90);

            path.CloseFigure();
            return path;
        }

        /// <summary>
        /// Equal bounds return 0 because decimal division by zero would throw. The result is not
        /// clamped, so values outside the bounds give factors below 0 or above 1.
        /// </summary>
        private double GetColorFactor(decimal currentValue, decimal min, decimal Max)
        {
            if (min == Max)
            {
                return 0;
            }
            // The value is placed linearly between the bounds, e.g. 15 between 10 and 20 gives
            // 0.5.
            decimal colorFactor = (currentValue - min) / (Max - min);
            return (double)colorFactor;
        }

        /// <summary>
        /// Blends three colours by weights that always sum to 0.5 and are then doubled. Weight 3
        /// falls from 0.5 to 0 over the lower half of the factor, weight 2 is a tent peaking at
        /// 0.5, and weight 1 rises over the upper half. So 0 gives mColor3, 0.5 gives mColor2 and 1
        /// gives mColor1. For example, 0.25 gives an even mix of mColor3 and mColor2. Alpha is
        /// fixed at 50. Outside 0 to 1, one weight becomes negative.
        /// </summary>
        private Color GetInterpolatedColor(double interpolationFactor)
        {
            double otherFactor1 = Math.Max(interpolationFactor - 0.5, 0);
            double otherFactor2 = 0.5 - Math.Abs(0.5 - interpolationFactor);
            double otherFactor3 = Math.Max(0.5 - interpolationFactor, 0);
            return Color.FromArgb(50, (byte)((mColor1.R * otherFactor1 + mColor2.R * otherFactor2 + mColor3.R * otherFactor3) * 2.0), (byte)((mColor1.G * otherFactor1 + mColor2.G * otherFactor2 + mColor3.G * otherFactor3) * 2.0), (byte)((mColor1.B * otherFactor1 + mColor2.B * otherFactor2 + mColor3.B * otherFactor3) * 2.0));
        }

        /// <summary>
        /// Each tick toggles cursor visibility so the edit cursor blinks. Panels are repainted only
        /// while a cell is being edited.
        /// </summary>
        private void cursorTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            cursorVisible = !cursorVisible;
            if (editingCell != null)
            {
                InvalidateAllPanels();
            }
        }

        /// <summary>
        /// Sets the chart's starting state: hidden, colour bar on, no border or bounding box, and a
        /// view rotated -37.5 degrees around Z and 30 degrees around X. The 100 by 100 size is
        /// replaced whenever SetPanelLocationAndSize runs.
        /// </summary>
        private void InitializeChart3d()
        {
            this.chart3d.Visible = false;
            this.chart3d.C3ChartStyle.IsColorBar = true;
            this.chart3d.BackColor = this.BackColor;
            this.chart3d.ShowBorder = false;
            this.chart3d.ShowBoundingBox = false;
            this.chart3d.Size = new System.Drawing.Size(100, 100);
            this.chart3d.C3ViewAngle.RotateZ = -37.5F;
            this.chart3d.C3ViewAngle.RotateX = 30F;

            UpdateChart3d();
        }
    }
}
