using System;
using System.Linq;

namespace BriteZo.iOS
{
    /// <summary>
    /// A range of doubles from Start to End. The empty range holds NaN at both ends; adding two ranges gives
    /// the range that spans both, and an empty range adds nothing.
    /// </summary>
    public struct DoubleRange
    {
        public DoubleRange(double start, double end)
        {
            if (!double.IsNaN(start) && !double.IsNaN(end) && start > end)
            {
                Start = end;
                End = start;
            }
            else
            {
                Start = start;
                End = end;
            }
        }

        public static DoubleRange Empty => new DoubleRange(double.NaN, double.NaN);

        public double Start { get; }

        public double End { get; }

        public double Delta => End - Start;

        public double Median => (Start + End) / 2;

        public bool IsEmpty => double.IsNaN(Start) && double.IsNaN(End);

        public bool Inside(double value)
        {
            return value >= Start && value <= End;
        }

        /// <summary>
        /// The range from the smallest to the largest of the values, NaNs left out.
        /// </summary>
        public static DoubleRange Union(params double[] values)
        {
            var numbers = values.Where(value => !double.IsNaN(value)).ToArray();
            return numbers.Length == 0 ? Empty : new DoubleRange(numbers.Min(), numbers.Max());
        }

        public static DoubleRange operator +(DoubleRange left, DoubleRange right)
        {
            if (left.IsEmpty)
            {
                return right;
            }

            if (right.IsEmpty)
            {
                return left;
            }

            return new DoubleRange(Math.Min(left.Start, right.Start), Math.Max(left.End, right.End));
        }

        public static bool operator ==(DoubleRange left, DoubleRange right)
        {
            return left.Equals(right);
        }

        public static bool operator !=(DoubleRange left, DoubleRange right)
        {
            return !left.Equals(right);
        }

        public override bool Equals(object obj)
        {
            return obj is DoubleRange other && Start.Equals(other.Start) && End.Equals(other.End);
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(Start, End);
        }

        public override string ToString()
        {
            return Start + " - " + End;
        }
    }
}
