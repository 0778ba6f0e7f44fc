/*
 * Describes how one grid column is presented and checked: its title, width, scaled-background
 * flag, minimum and maximum values, an ascending-check flag and the number of decimal places.
 * Setting DecimalPlaces clamps it to 0..6 and rebuilds the numeric format pattern exposed by
 * StringCellFormat, so the two always change together. A format built by the full constructor is
 * enabled, while the parameterless one leaves EnableColumnFormat false with default values.
 */
using System;

namespace CalleLin
{
    [Serializable()]
    public class GridColumnFormat
    {
        #region Member Variables

        bool enableColumnFormat = false;
        string title = "Column";
        int width = 120;
        bool scaledBackground = false;
        decimal minimumValue = -10000;
        decimal maximumValue = 10000;
        bool checkAscending = true;
        int decimalPlaces = 0;
        string stringCellFormat = "0";

        #endregion

        #region Constructors/Destructor

        public GridColumnFormat()
        {
        }

        /// <summary>
        /// Assigns DecimalPlaces through the property rather than the field so the format pattern
        /// is rebuilt, and marks the format enabled.
        /// </summary>
        public GridColumnFormat(string colTitle, int colWidth, bool colScaledBackground, decimal colMin, decimal colMax, bool checkAscend, int decPlaces)
        {
            title = colTitle;
            width = colWidth;
            scaledBackground = colScaledBackground;
            minimumValue = colMin;
            maximumValue = colMax;
            checkAscending = checkAscend;
            DecimalPlaces = decPlaces;
            enableColumnFormat = true;
        }

        #endregion

        #region Properties

        /// <summary>
        /// System.ComponentModel attributes that place this property under "Format", with this
        /// description, in a property grid.
        /// </summary>
        [System.ComponentModel.Category("Format")]
        [System.ComponentModel.Description("Enable Column Format")]
        public bool EnableColumnFormat
        {
            get { return enableColumnFormat; }
            set { enableColumnFormat = value; }
        }

        public string Title
        {
            get { return title; }
            set { title = value; }
        }

        public int Width
        {
            get { return width; }
            set { width = value; }
        }

        public bool ScaledBackground
        {
            get { return scaledBackground; }
            set { scaledBackground = value; }
        }

        public decimal MinimumValue
        {
            get { return minimumValue; }
            set { minimumValue = value; }
        }

        public decimal MaximumValue
        {
            get { return maximumValue; }
            set { maximumValue = value; }
        }

        public bool CheckAscending
        {
            get { return checkAscending; }
            set { checkAscending = value; }
        }

        public int DecimalPlaces
        {
            get { return decimalPlaces; }
            set
            {
                decimalPlaces = value;

                if (decimalPlaces < 0) decimalPlaces = 0;
                if (decimalPlaces > 6) decimalPlaces = 6;

                // Builds a custom numeric pattern with one zero per decimal place; for example 3
                // pads "0." to length 5, giving "0.000", while 0 gives "0".
                if (decimalPlaces > 0)
                {
                    stringCellFormat = "0.";
                    stringCellFormat = stringCellFormat.PadRight(decimalPlaces + 2, '0');
                }
                else
                {
                    stringCellFormat = "0";
                }
            }
        }

        /// <summary>
        /// Read-only; it only changes through the DecimalPlaces setter.
        /// </summary>
        public string StringCellFormat
        {
            get { return stringCellFormat; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Copies fields directly, including the already-built pattern, so the setter's clamping
        /// and rebuild are not repeated.
        /// </summary>
        public GridColumnFormat Clone()
        {
            GridColumnFormat tempCell = new GridColumnFormat();
            tempCell.title = title;
            tempCell.width = width;
            tempCell.scaledBackground = scaledBackground;
            tempCell.minimumValue = minimumValue;
            tempCell.maximumValue = maximumValue;
            tempCell.checkAscending = checkAscending;
            tempCell.decimalPlaces = decimalPlaces;
            tempCell.stringCellFormat = stringCellFormat;
            tempCell.enableColumnFormat = enableColumnFormat;

            return tempCell;
        }

        #endregion
    }
}
