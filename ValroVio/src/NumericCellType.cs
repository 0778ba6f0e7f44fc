/*
 * Tells column-header cells, row-header cells and ordinary body cells apart.
 */
using System.Windows.Forms;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.Drawing.Design;

namespace ValroVio
{
  public enum NumericCellType
  {    
    ColumnHeaderCell,
    RowHeaderCell,
    GridCell
  }
}
