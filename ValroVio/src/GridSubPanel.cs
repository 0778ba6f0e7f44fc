/*
 * Serves as a self-painted child surface that does no drawing or input handling of its own. Its
 * paint, mouse and focus notifications are re-raised as GridSubPanel* events, so the owner renders
 * and reacts through subscribers. Coordinate helpers shift points and rectangles by the panel's
 * Left/Top, converting between the parent's client space and the panel's own space. A mouse press
 * first moves focus to the optional JalbevelDataGrid, then notifies subscribers.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;

namespace ValroVio
{
  [ToolboxItem(false)]
  public class GridSubPanel : Control
  {
    /// <summary>
    /// Optional; when null, a mouse press moves focus nowhere.
    /// </summary>
    private JalbevelDataGrid dg;

    public GridSubPanel(JalbevelDataGrid dGrid = null)
    {            
      // Opaque skips background erasing, so paint subscribers must cover the whole area; double
      // buffering plus painting only in WM_PAINT avoids flicker.
      SetStyle(ControlStyles.UserPaint, true);
      SetStyle(ControlStyles.AllPaintingInWmPaint, true);
      SetStyle(ControlStyles.DoubleBuffer, true);
      SetStyle(ControlStyles.Opaque, true);

      dg = dGrid;
    }

    /// <summary>
    /// Subtracts the panel's offset within its parent, e.g. Left=30, Top=20 maps (50,40) to
    /// (20,20); PointPanelToGrid adds the offset back.
    /// </summary>
    public Point PointGridToPanel(Point p_GridPoint)
    {
      return new Point(p_GridPoint.X - this.Left, p_GridPoint.Y - this.Top);
    }
    public Point PointPanelToGrid(Point p_PanelPoint)
    {
      return new Point(p_PanelPoint.X+this.Left, p_PanelPoint.Y+this.Top);
    }
    public Rectangle RectanglePanelToGrid(Rectangle p_PanelRectangle)
    {
      // Only the location is shifted; the size stays the same in both directions.
      return new Rectangle(PointPanelToGrid(p_PanelRectangle.Location), p_PanelRectangle.Size);
    }
    public Rectangle RectangleGridToPanel(Rectangle p_GridRectangle)
    {
      return new Rectangle(PointGridToPanel(p_GridRectangle.Location), p_GridRectangle.Size);
    }
    
    public override ContextMenu ContextMenu
    {
      get
      {
        return base.ContextMenu;
      }
      set
      {
        base.ContextMenu = value;
      }
    }
    
    protected override void OnPaint(PaintEventArgs e)
    {
      base.OnPaint(e);
      // Raised after the base paint, so subscribers draw over anything the base did.
      OnGridSubPanelPaint(e);      
    }
    public event EventHandler<PaintEventArgs> GridSubPanelOnPaint;
    protected virtual void OnGridSubPanelPaint(PaintEventArgs e)
    {
      if (GridSubPanelOnPaint != null)
      {
        GridSubPanelOnPaint(this, e);
      }
    }
    
    public event EventHandler<MouseEventArgs> GridSubPanelOnMouseDown;
    protected override void OnMouseDown(MouseEventArgs e)
    {
      base.OnMouseDown(e);

      if (dg != null)
      {
        // Focus moves to the grid before subscribers run, so keyboard input reaches the grid
        // rather than this panel.
        dg.Focus();
      }

      if (GridSubPanelOnMouseDown != null)
      {
        GridSubPanelOnMouseDown(this, e);
      }
    }
    public event EventHandler<MouseEventArgs> GridSubPanelOnMouseUp;
    protected override void OnMouseUp(MouseEventArgs e)
    {
      base.OnMouseUp(e);
      if (GridSubPanelOnMouseUp != null)
      {
        GridSubPanelOnMouseUp(this, e);
      }
    }
    public event EventHandler<MouseEventArgs> GridSubPanelOnMouseMove;
    protected override void OnMouseMove(MouseEventArgs e)
    {
      base.OnMouseMove(e);
      
      if (GridSubPanelOnMouseMove != null)
      {
        GridSubPanelOnMouseMove(this, e);
      }
    }
    public event EventHandler<MouseEventArgs> GridSubPanelOnMouseDoubleClick;
    protected override void OnMouseDoubleClick(MouseEventArgs e)
    {
      base.OnMouseDoubleClick(e);
      if (GridSubPanelOnMouseDoubleClick != null)
      {
        GridSubPanelOnMouseDoubleClick(this, e);
      }
    }
    public event EventHandler<EventArgs> GridSubPanelOnMouseEnter;
    protected override void OnMouseEnter(EventArgs e)
    {
      base.OnMouseEnter(e);
      if (GridSubPanelOnMouseEnter != null)
      {
        GridSubPanelOnMouseEnter(this, e);
      }
    }
    public event EventHandler<EventArgs> GridSubPanelOnMouseLeave;
    protected override void OnMouseLeave(EventArgs e)
    {
      base.OnMouseLeave(e);
      if (GridSubPanelOnMouseLeave != null)
      {
        GridSubPanelOnMouseLeave(this, e);
      }
    }
    public event EventHandler<MouseEventArgs> GridSubPanelOnMouseWheel;
    /// <summary>
    /// Unlike the other overrides, the base handler is not called, so only subscribers see wheel
    /// events.
    /// </summary>
    protected override void OnMouseWheel(MouseEventArgs e)
    {
      if (GridSubPanelOnMouseWheel != null)
      {
        GridSubPanelOnMouseWheel(this, e);
      }
    }
    public event EventHandler<EventArgs> GridSubPanelOnGotFocus;
    protected override void OnGotFocus(EventArgs e)
    {
      base.OnGotFocus(e);
      if (GridSubPanelOnGotFocus != null)
      {
        GridSubPanelOnGotFocus(this, e);
      }
    }
  }
}
