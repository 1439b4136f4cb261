// Stand-in for the iOS host API (CoreGraphics): only the members that src/ calls, so the library runs off the device.
using System;
using System.Drawing;
using nfloat = System.Runtime.InteropServices.NFloat;

namespace CoreGraphics
{
    /// <summary>A point in the drawing plane.</summary>
    public struct CGPoint : IEquatable<CGPoint>
    {
        public static readonly CGPoint Empty;

        public nfloat X;
        public nfloat Y;

        public CGPoint(nfloat x, nfloat y)
        {
            X = x;
            Y = y;
        }

        public CGPoint(double x, double y)
        {
            X = (nfloat)x;
            Y = (nfloat)y;
        }

        public CGPoint(float x, float y)
        {
            X = x;
            Y = y;
        }

        public bool IsEmpty
        {
            get { return X == 0 && Y == 0; }
        }

        public static bool operator ==(CGPoint l, CGPoint r)
        {
            return l.X == r.X && l.Y == r.Y;
        }

        public static bool operator !=(CGPoint l, CGPoint r)
        {
            return !(l == r);
        }

        public static implicit operator CGPoint(PointF point)
        {
            return new CGPoint(point.X, point.Y);
        }

        public static explicit operator PointF(CGPoint point)
        {
            return new PointF((float)point.X, (float)point.Y);
        }

        public bool Equals(CGPoint other)
        {
            return this == other;
        }

        public override bool Equals(object obj)
        {
            return obj is CGPoint p && this == p;
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(X, Y);
        }

        public override string ToString()
        {
            return "{X=" + X + ", Y=" + Y + "}";
        }
    }

    /// <summary>A width and a height.</summary>
    public struct CGSize : IEquatable<CGSize>
    {
        public static readonly CGSize Empty;

        public nfloat Width;
        public nfloat Height;

        public CGSize(nfloat width, nfloat height)
        {
            Width = width;
            Height = height;
        }

        public CGSize(double width, double height)
        {
            Width = (nfloat)width;
            Height = (nfloat)height;
        }

        public CGSize(float width, float height)
        {
            Width = width;
            Height = height;
        }

        public bool IsEmpty
        {
            get { return Width == 0 && Height == 0; }
        }

        public static bool operator ==(CGSize l, CGSize r)
        {
            return l.Width == r.Width && l.Height == r.Height;
        }

        public static bool operator !=(CGSize l, CGSize r)
        {
            return !(l == r);
        }

        public static implicit operator CGSize(SizeF size)
        {
            return new CGSize(size.Width, size.Height);
        }

        public static explicit operator SizeF(CGSize size)
        {
            return new SizeF((float)size.Width, (float)size.Height);
        }

        public bool Equals(CGSize other)
        {
            return this == other;
        }

        public override bool Equals(object obj)
        {
            return obj is CGSize s && this == s;
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(Width, Height);
        }

        public override string ToString()
        {
            return "{Width=" + Width + ", Height=" + Height + "}";
        }
    }

    /// <summary>An axis-aligned rectangle (origin at top-left, y grows downwards as in UIKit).</summary>
    public struct CGRect : IEquatable<CGRect>
    {
        public static readonly CGRect Empty;

        private nfloat x;
        private nfloat y;
        private nfloat width;
        private nfloat height;

        public CGRect(nfloat x, nfloat y, nfloat width, nfloat height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }

        public CGRect(double x, double y, double width, double height)
            : this((nfloat)x, (nfloat)y, (nfloat)width, (nfloat)height)
        {
        }

        public CGRect(float x, float y, float width, float height)
            : this((nfloat)x, (nfloat)y, (nfloat)width, (nfloat)height)
        {
        }

        public CGRect(CGPoint location, CGSize size)
            : this(location.X, location.Y, size.Width, size.Height)
        {
        }

        public nfloat X
        {
            get { return x; }
            set { x = value; }
        }

        public nfloat Y
        {
            get { return y; }
            set { y = value; }
        }

        public nfloat Width
        {
            get { return width; }
            set { width = value; }
        }

        public nfloat Height
        {
            get { return height; }
            set { height = value; }
        }

        public CGPoint Location
        {
            get { return new CGPoint(x, y); }
            set { x = value.X; y = value.Y; }
        }

        public CGSize Size
        {
            get { return new CGSize(width, height); }
            set { width = value.Width; height = value.Height; }
        }

        public nfloat Left
        {
            get { return x; }
        }

        public nfloat Top
        {
            get { return y; }
        }

        public nfloat Right
        {
            get { return x + width; }
        }

        public nfloat Bottom
        {
            get { return y + height; }
        }

        /// <summary>True when the rectangle has no area.</summary>
        public bool IsEmpty
        {
            get { return width <= 0 || height <= 0; }
        }

        public nfloat GetMinX()
        {
            return width < 0 ? x + width : x;
        }

        public nfloat GetMidX()
        {
            return x + width / 2;
        }

        public nfloat GetMaxX()
        {
            return width < 0 ? x : x + width;
        }

        public nfloat GetMinY()
        {
            return height < 0 ? y + height : y;
        }

        public nfloat GetMidY()
        {
            return y + height / 2;
        }

        public nfloat GetMaxY()
        {
            return height < 0 ? y : y + height;
        }

        public bool Contains(CGPoint point)
        {
            return point.X >= GetMinX() && point.X < GetMaxX() && point.Y >= GetMinY() && point.Y < GetMaxY();
        }

        public bool Contains(nfloat x, nfloat y)
        {
            return Contains(new CGPoint(x, y));
        }

        public bool Contains(CGRect rect)
        {
            return rect.GetMinX() >= GetMinX() && rect.GetMaxX() <= GetMaxX() && rect.GetMinY() >= GetMinY() && rect.GetMaxY() <= GetMaxY();
        }

        public bool IntersectsWith(CGRect rect)
        {
            return rect.GetMinX() < GetMaxX() && GetMinX() < rect.GetMaxX() && rect.GetMinY() < GetMaxY() && GetMinY() < rect.GetMaxY();
        }

        /// <summary>The common part of two rectangles, or Empty when they do not meet.</summary>
        public static CGRect Intersect(CGRect a, CGRect b)
        {
            nfloat left = nfloat.Max(a.GetMinX(), b.GetMinX());
            nfloat top = nfloat.Max(a.GetMinY(), b.GetMinY());
            nfloat right = nfloat.Min(a.GetMaxX(), b.GetMaxX());
            nfloat bottom = nfloat.Min(a.GetMaxY(), b.GetMaxY());
            if (right < left || bottom < top)
            {
                return Empty;
            }
            return new CGRect(left, top, right - left, bottom - top);
        }

        /// <summary>The smallest rectangle holding both.</summary>
        public static CGRect Union(CGRect a, CGRect b)
        {
            nfloat left = nfloat.Min(a.GetMinX(), b.GetMinX());
            nfloat top = nfloat.Min(a.GetMinY(), b.GetMinY());
            nfloat right = nfloat.Max(a.GetMaxX(), b.GetMaxX());
            nfloat bottom = nfloat.Max(a.GetMaxY(), b.GetMaxY());
            return new CGRect(left, top, right - left, bottom - top);
        }

        public CGRect Union(CGRect rect)
        {
            return Union(this, rect);
        }

        public void Offset(nfloat dx, nfloat dy)
        {
            x += dx;
            y += dy;
        }

        public static bool operator ==(CGRect l, CGRect r)
        {
            return l.x == r.x && l.y == r.y && l.width == r.width && l.height == r.height;
        }

        public static bool operator !=(CGRect l, CGRect r)
        {
            return !(l == r);
        }

        public static implicit operator CGRect(RectangleF rect)
        {
            return new CGRect(rect.X, rect.Y, rect.Width, rect.Height);
        }

        public static implicit operator CGRect(Rectangle rect)
        {
            return new CGRect(rect.X, rect.Y, rect.Width, rect.Height);
        }

        public static explicit operator Rectangle(CGRect rect)
        {
            return new Rectangle((int)rect.X, (int)rect.Y, (int)rect.Width, (int)rect.Height);
        }

        public static explicit operator RectangleF(CGRect rect)
        {
            return new RectangleF((float)rect.x, (float)rect.y, (float)rect.width, (float)rect.height);
        }

        public bool Equals(CGRect other)
        {
            return this == other;
        }

        public override bool Equals(object obj)
        {
            return obj is CGRect r && this == r;
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(x, y, width, height);
        }

        public override string ToString()
        {
            return "{X=" + x + ", Y=" + y + ", Width=" + width + ", Height=" + height + "}";
        }
    }
}
