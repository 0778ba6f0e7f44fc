using System.Windows.Forms;

namespace JalbevelSurfaceChartControl
{
    /// <summary>
    /// A point of the surface; W is the homogeneous coordinate.
    /// </summary>
    public class Point3
    {
        public float X, Y, Z, W;

        public Point3(float x, float y, float z, float w)
        {
            X = x;
            Y = y;
            Z = z;
            W = w;
        }
    }

    /// <summary>
    /// A group of the chart's settings; a change repaints the chart that owns it.
    /// </summary>
    public abstract class C3Part
    {
        internal Control Owner;

        protected void Set<T>(ref T field, T value)
        {
            field = value;
            if (Owner != null) Owner.Invalidate();
        }
    }

    public class C3ChartStyle : C3Part
    {
        private bool isColorBar;
        /// <summary>Colours the surface by height from ZMin to ZMax.</summary>
        public bool IsColorBar { get { return isColorBar; } set { Set(ref isColorBar, value); } }
    }

    public class C3ViewAngle : C3Part
    {
        private float rotateX, rotateY, rotateZ;
        /// <summary>Elevation in degrees: how far the view looks down on the surface.</summary>
        public float RotateX { get { return rotateX; } set { Set(ref rotateX, value); } }
        /// <summary>Roll of the picture in degrees.</summary>
        public float RotateY { get { return rotateY; } set { Set(ref rotateY, value); } }
        /// <summary>Azimuth in degrees: turns the surface about its vertical axis.</summary>
        public float RotateZ { get { return rotateZ; } set { Set(ref rotateZ, value); } }
    }

    public class C3Axes : C3Part
    {
        private float xMin, xMax = 10, yMin, yMax = 10, zMin, zMax = 10;
        public float XMin { get { return xMin; } set { Set(ref xMin, value); } }
        public float XMax { get { return xMax; } set { Set(ref xMax, value); } }
        public float YMin { get { return yMin; } set { Set(ref yMin, value); } }
        public float YMax { get { return yMax; } set { Set(ref yMax, value); } }
        public float ZMin { get { return zMin; } set { Set(ref zMin, value); } }
        public float ZMax { get { return zMax; } set { Set(ref zMax, value); } }
    }

    public class C3DataSeries : C3Part
    {
        private float xDataMin, yDataMin, xSpacing = 1, ySpacing = 1;
        private int xNumber, yNumber;
        private Point3[,] pointArray = new Point3[0, 0];
        public float XDataMin { get { return xDataMin; } set { Set(ref xDataMin, value); } }
        public float YDataMin { get { return yDataMin; } set { Set(ref yDataMin, value); } }
        public float XSpacing { get { return xSpacing; } set { Set(ref xSpacing, value); } }
        public float YSpacing { get { return ySpacing; } set { Set(ref ySpacing, value); } }
        public int XNumber { get { return xNumber; } set { Set(ref xNumber, value); } }
        public int YNumber { get { return yNumber; } set { Set(ref yNumber, value); } }
        /// <summary>The surface's vertices, [x index, y index].</summary>
        public Point3[,] PointArray { get { return pointArray; } set { Set(ref pointArray, value); } }
    }
}
