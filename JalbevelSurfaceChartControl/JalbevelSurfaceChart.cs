/*
 * Renders a grid of Point3 vertices as a shaded 3D surface. Setting changes repaint through the
 * Owner each C3Part gets in the constructor. OnPaint projects each mesh cell with Project, which
 * normalizes coordinates to the axes through Scale and rotates them by the view angles. It then
 * paints the cells from far to near, so nearer ones cover them. Mouse drags change the azimuth and
 * elevation, which repaints through the same path.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace JalbevelSurfaceChartControl
{
    /// <summary>
    /// Draws a data series as a 3D surface: a mesh of the points projected from the view angles,
    /// scaled to the axes and coloured by height. Dragging with the mouse turns the view.
    /// </summary>
    public class JalbevelSurfaceChart : Control
    {
        private const float StartRotateX = 30F, StartRotateY = 0F, StartRotateZ = -37.5F;

        private readonly C3ChartStyle chartStyle = new C3ChartStyle();
        private readonly C3ViewAngle viewAngle = new C3ViewAngle();
        private readonly C3Axes axes = new C3Axes();
        private readonly C3DataSeries dataSeries = new C3DataSeries();
        private bool showBoundingBox, showBorder = true;
        private Point dragFrom;

        public JalbevelSurfaceChart()
        {
            // Double buffering and painting only in WM_PAINT keep the redraws during drags from
            // flickering; ResizeRedraw repaints on resize because the projection scales with the
            // client size.
            SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint | ControlStyles.ResizeRedraw, true);
            // Without Owner, C3Part.Set would only store values, and the chart would not repaint
            // when a setting changes.
            chartStyle.Owner = viewAngle.Owner = axes.Owner = dataSeries.Owner = this;
            ResetOrientation();
        }

        public C3ChartStyle C3ChartStyle { get { return chartStyle; } }
        public C3ViewAngle C3ViewAngle { get { return viewAngle; } }
        public C3Axes C3Axes { get { return axes; } }
        public C3DataSeries C3DataSeries { get { return dataSeries; } }

        public bool ShowBoundingBox
        {
            get { return showBoundingBox; }
            set { showBoundingBox = value; Invalidate(); }
        }

        public bool ShowBorder
        {
            set { showBorder = value; Invalidate(); }
        }

        /// <summary>Puts the view angles back to those the chart starts with.</summary>
        public void ResetOrientation()
        {
            viewAngle.RotateX = StartRotateX;
            viewAngle.RotateY = StartRotateY;
            viewAngle.RotateZ = StartRotateZ;
        }

        private static float Scale(float value, float min, float max)
        {
            // Maps min..max onto -0.5..0.5 so each axis spans one unit around the centre: with min
            // 0 and max 10, value 5 gives 0 and 10 gives 0.5. Equal limits give 0 instead of
            // dividing by zero.
            return max == min ? 0 : (value - min) / (max - min) - 0.5f;
        }

        /// <summary>Projects a point: X and Y are the screen position, Z the depth (larger is nearer).</summary>
        private PointF Project(float x, float y, float z, out float depth)
        {
            double azimuth = viewAngle.RotateZ * Math.PI / 180, elevation = viewAngle.RotateX * Math.PI / 180;
            double roll = viewAngle.RotateY * Math.PI / 180;
            double nx = Scale(x, axes.XMin, axes.XMax), ny = Scale(y, axes.YMin, axes.YMax), nz = Scale(z, axes.ZMin, axes.ZMax);
            double x1 = nx * Math.Cos(azimuth) - ny * Math.Sin(azimuth);
            double y1 = nx * Math.Sin(azimuth) + ny * Math.Cos(azimuth);
            // Tilts by the elevation: up becomes the screen height, and depth is the distance
            // along the line of view.
            double up = nz * Math.Cos(elevation) + y1 * Math.Sin(elevation);
            depth = (float)(nz * Math.Sin(elevation) - y1 * Math.Cos(elevation));
            double sx = x1 * Math.Cos(roll) - up * Math.Sin(roll), sy = x1 * Math.Sin(roll) + up * Math.Cos(roll);
            // The normalized cube is scaled by 60% of the smaller client side around the centre;
            // screen Y is subtracted because it grows downward.
            float size = Math.Min(ClientSize.Width, ClientSize.Height) * 0.6f;
            return new PointF(ClientSize.Width / 2f + (float)sx * size, ClientSize.Height / 2f - (float)sy * size);
        }

        /// <summary>Blue at ZMin through green to red at ZMax.</summary>
        private Color HeightColor(float z)
        {
            if (!chartStyle.IsColorBar) return Color.LightSteelBlue;
            // t runs from 0 at ZMin to 1 at ZMax and is clamped for heights outside the axis.
            // Traced: t 0 gives (0,0,255) blue, t 0.5 gives (127,255,127), and t 1 gives (255,0,0)
            // red.
            float t = Math.Max(0, Math.Min(1, Scale(z, axes.ZMin, axes.ZMax) + 0.5f));
            return Color.FromArgb((int)(255 * Math.Min(1, Math.Max(0, 2 * t - 0.5))),
                (int)(255 * (1 - Math.Abs(2 * t - 1))), (int)(255 * Math.Min(1, Math.Max(0, 1.5 - 2 * t))));
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Graphics g = e.Graphics;
            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
            Point3[,] points = dataSeries.PointArray;
            float depth;
            if (showBoundingBox)
            {
                float[] xs = { axes.XMin, axes.XMax }, ys = { axes.YMin, axes.YMax }, zs = { axes.ZMin, axes.ZMax };
                // Corner bits 0, 1 and 2 pick the maximum of X, Y and Z. Each edge joins a corner
                // to the one with one more bit set and is drawn only from the corner lacking that
                // bit, so each of the 12 edges is drawn once.
                for (int corner = 0; corner < 8; corner++)
                    for (int axis = 1; axis < 8; axis <<= 1)
                        if ((corner & axis) == 0)
                        {
                            int other = corner | axis;
                            g.DrawLine(Pens.Gray, Project(xs[corner & 1], ys[(corner >> 1) & 1], zs[corner >> 2], out depth),
                                Project(xs[other & 1], ys[(other >> 1) & 1], zs[other >> 2], out depth));
                        }
            }
            // Each cell of the mesh is a quadrilateral, projected once: its depth (the sum of its
            // corners'), its mean height and its corners on screen. The farthest are drawn first.
            List<Tuple<float, float, PointF[]>> quads = new List<Tuple<float, float, PointF[]>>();
            // An empty or one-wide point array yields no cells, so only the box and the border are
            // drawn.
            for (int i = 0; i + 1 < points.GetLength(0); i++)
                for (int j = 0; j + 1 < points.GetLength(1); j++)
                {
                    Point3[] quad = { points[i, j], points[i + 1, j], points[i + 1, j + 1], points[i, j + 1] };
                    // A cell with any null vertex is left out rather than drawn.
                    if (Array.IndexOf(quad, null) >= 0) continue;
                    float sum = 0, height = 0;
                    PointF[] corners = new PointF[4];
                    for (int k = 0; k < 4; k++)
                    {
                        corners[k] = Project(quad[k].X, quad[k].Y, quad[k].Z, out depth);
                        sum += depth;
                        height += quad[k].Z / 4;
                    }
                    quads.Add(Tuple.Create(sum, height, corners));
                }
            // Sorting by ascending depth sum puts the farthest cells first, so the nearer fills
            // that follow paint over them.
            quads.Sort((a, b) => a.Item1.CompareTo(b.Item1));
            foreach (Tuple<float, float, PointF[]> quad in quads)
            {
                using (SolidBrush fill = new SolidBrush(HeightColor(quad.Item2)))
                {
                    g.FillPolygon(fill, quad.Item3);
                }
                g.DrawPolygon(Pens.Black, quad.Item3);
            }
            if (showBorder)
            {
                g.DrawRectangle(SystemPens.ControlDark, 0, 0, ClientSize.Width - 1, ClientSize.Height - 1);
            }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            // Recorded for any button, so the first move of a left drag measures from the press
            // point.
            dragFrom = e.Location;
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (e.Button != MouseButtons.Left) return;
            // Half a degree per pixel: a 40-pixel drag to the right turns the azimuth by 20. Each
            // setter repaints through Set, and dragFrom moves on, so the next move counts only its
            // own distance.
            viewAngle.RotateZ += (e.X - dragFrom.X) * 0.5f;
            viewAngle.RotateX += (e.Y - dragFrom.Y) * 0.5f;
            dragFrom = e.Location;
        }
    }
}
