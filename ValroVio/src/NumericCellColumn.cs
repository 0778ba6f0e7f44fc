/*
 * Holds the NumericCell items of one column in order; the list starts empty and can be replaced
 * wholesale.
 */
using System.Collections.Generic;

namespace ValroVio
{
  public class NumericCellColumn
  {
    List<NumericCell> numericCellList = new List<NumericCell>();

    public NumericCellColumn()
    {
    }

    public List<NumericCell> NumericCellList
    {
      get { return numericCellList; }
      set { numericCellList = value; }
    }
  }
}
