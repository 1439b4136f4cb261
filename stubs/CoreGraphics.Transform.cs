// Stand-in for the iOS host API (CoreGraphics): only the members that src/ calls, so the library runs off the device.
using System;
using nfloat = System.Runtime.InteropServices.NFloat;

namespace CoreGraphics
{
    /// <summary>
    /// A 2D affine transform in the row-vector form of CoreGraphics:
    /// x' = A*x + C*y + Tx, y' = B*x + D*y + Ty.
    /// </summary>
    public struct CGAffineTransform
    {
        public nfloat A;
        public nfloat B;
        public nfloat C;
        public nfloat D;
        public nfloat Tx;
        public nfloat Ty;

        public CGAffineTransform(nfloat a, nfloat b, nfloat c, nfloat d, nfloat tx, nfloat ty)
        {
            A = a;
            B = b;
            C = c;
            D = d;
            Tx = tx;
            Ty = ty;
        }

        public static CGAffineTransform MakeIdentity()
        {
            return new CGAffineTransform(1, 0, 0, 1, 0, 0);
        }

        public static CGAffineTransform MakeTranslation(nfloat tx, nfloat ty)
        {
            return new CGAffineTransform(1, 0, 0, 1, tx, ty);
        }

        public static CGAffineTransform MakeScale(nfloat sx, nfloat sy)
        {
            return new CGAffineTransform(sx, 0, 0, sy, 0, 0);
        }

        public static CGAffineTransform MakeRotation(nfloat angle)
        {
            nfloat cos = (nfloat)Math.Cos((double)angle);
            nfloat sin = (nfloat)Math.Sin((double)angle);
            return new CGAffineTransform(cos, sin, -sin, cos, 0, 0);
        }

        /// <summary>The transform that applies <paramref name="first"/> and then <paramref name="second"/>.</summary>
        public static CGAffineTransform Multiply(CGAffineTransform first, CGAffineTransform second)
        {
            return new CGAffineTransform(
                first.A * second.A + first.B * second.C,
                first.A * second.B + first.B * second.D,
                first.C * second.A + first.D * second.C,
                first.C * second.B + first.D * second.D,
                first.Tx * second.A + first.Ty * second.C + second.Tx,
                first.Tx * second.B + first.Ty * second.D + second.Ty);
        }

        public CGPoint TransformPoint(CGPoint point)
        {
            return new CGPoint(A * point.X + C * point.Y + Tx, B * point.X + D * point.Y + Ty);
        }

        public override string ToString()
        {
            return "[" + A + ", " + B + ", " + C + ", " + D + ", " + Tx + ", " + Ty + "]";
        }
    }
}
