using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

internal sealed class BezierPath
{
    // Control points of the spline
    private readonly List<Point> controlPoints;

    // Number of spline segments
    private int segmentCount;

    public BezierPath()
    {
        controlPoints = new List<Point>();
    }

    /// <summary>Sets the given control points directly.</summary>
    public void SetControlPoints(List<Point> points)
    {
        controlPoints.Clear();
        controlPoints.AddRange(points);
        segmentCount = (controlPoints.Count - 1) / 3;
    }

    /// <summary>Returns the control points of the spline.</summary>
    /// <returns>list of point the knots</returns>
    public List<Point> GetControlPoints()
    {
        return controlPoints;
    }

    /// <summary>Converts a poly line consting of 'points' to a list of splines knots.</summary>
    /// <param name="points">knots of poly line</param>
    /// <param name="extend">percentage to extend each line</param>
    public void BuildOffsetPoints(List<Point> points, double extend)
    {
        controlPoints.Clear();
        if (points.Count < 2)
        {
            return;
        }

        // calculate the control handle positions for the internal points
        for (var i = 0; i < points.Count; i++)
        {
            Point v1, v2, v3;
            Vector avgV;

            if (i == 0)
            {
                // for the first point we only have one neighbour
                v2 = points[i];
                var offsetV = points[i + 1] - v2;
                var right = v2 + (offsetV * extend);

                // we need to add the knots twice form an endpoint
                controlPoints.Add(v2);
                controlPoints.Add(right);
            }
            else if (i == points.Count - 1)
            {
                // for the last point we only have one neighbour
                v2 = points[i - 1];
                v3 = points[i];
                var offsetV = v3 - v2;
                Point left = v3 - (offsetV * extend);

                // we need to add the knots twice form an endpoint
                controlPoints.Add(left);
                controlPoints.Add(v3);
            }
            else
            {
                // in between we have two neighbours

                // get the neigbourpoints and the position to comupte
                v1 = points[i - 1];
                v2 = points[i];
                v3 = points[i + 1];

                // this gives us the average tangent of the splines directions
                avgV = v3 - v1;
                avgV.Normalize();

                // we set the left and right handles in a distance proportional to the distance to the neigbours
                Point left = v2 - (avgV * extend) * (v2 - v1).Length;
                Point right = v2 + (avgV * extend) * (v3 - v2).Length;

                // we need to add the knots 3 times for a regular point
                controlPoints.Add(left);
                controlPoints.Add(v2);
                controlPoints.Add(right);
            }
        }

        // calculate segment count
        segmentCount = (controlPoints.Count - 1) / 3;
    }

    /// <summary>Converts a poly line consting of 'points' to a list of splines knots.</summary>
    /// <param name="points">knots of poly line</param>
    /// <param name="extend">percentage to extend each line</param>
    /// <param name="outright">spline right knots for given polyline</param>
    /// <param name="outleft">spline left knots for given polyline</param>
    public void SplitOffsetCurves(List<Point> points, double extend, out List<Point> outright, out List<Point> outleft)
    {
        outright = new List<Point>();
        outleft = new List<Point>();
        if (points.Count < 2)
        {
            return;
        }

        // calculate the control handle positions for the internal points
        for (var i = 0; i < points.Count; i++)
        {
            Point v1, v2, v3;
            Vector avgV;

            if (i == 0)
            {
                // for the first point we only have one neighbour
                v2 = points[i];
                var offsetV = points[i + 1] - v2;
                var right = v2 + (offsetV * extend);

                outright.Add(right);
            }
            else if (i == points.Count - 1)
            {
                // for the last point we only have one neighbour
                v2 = points[i - 1];
                v3 = points[i];
                var offsetV = v3 - v2;
                Point left = v3 - (offsetV * extend);

                outleft.Add(left);
            }
            else
            {
                // in between we have two neighbours

                // get the neigbourpoints and the position to comupte
                v1 = points[i - 1];
                v2 = points[i];
                v3 = points[i + 1];

                // this gives us the average tangent of the splines directions
                avgV = v3 - v1;
                avgV.Normalize();

                // we set the left and right handles in a distance proportional to the distance to the neigbours
                Point left = v2 - (avgV * extend) * (v2 - v1).Length;
                Point right = v2 + (avgV * extend) * (v3 - v2).Length;

                outleft.Add(left);
                outright.Add(right);
            }
        }
    }

    /// <summary>Converts a poly line consting of 'points' to a list of splines knots.</summary>
    /// <param name="points">knots of poly line</param>
    /// <param name="closefactor">distance factor for knots that are considerd to be close</param>
    /// <param name="keptclosefactor">Factor at which points are considered to be too close together</param>
    /// <param name="extend">percentage to extend each line</param>
    public void SimplifyPath(List<Point> points, double closefactor, double keptclosefactor, double extend)
    {
        if (points.Count < 2)
        {
            return;
        }

        var buffer = new Stack<Point>();

        double dist, distprev;

        buffer.Push(points[0]);
        var currentp = points[1];

        // filter points that are too close
        // reduces the number of control handles that need to be placed
        // we always keep the last coordinate
        for (var i = 2; i < points.Count; i++)
        {
            // we search for control handles that are too close
            if ((currentp - points[i]).LengthSquared > closefactor)
            {
                 // we cut off all points that are too close to the previous closest one
                if ((buffer.Peek() - points[i]).LengthSquared > keptclosefactor)
                {
                    // add only the closest point and move on
                    buffer.Push(currentp);
                }
            }

            // proceed
            currentp = points[i];
        }

        // adjust the point before the end, when one was kept after the first
        if (buffer.Count > 1)
        {
            var lastpoint = buffer.Pop();
            Point prev = buffer.Peek();
            var tang = prev - currentp;
            tang.Normalize();

            var v = currentp - lastpoint;
            dist = v.Length;
            distprev = (lastpoint - prev).Length;
            lastpoint += tang * ((distprev - dist) / 2);
            buffer.Push(lastpoint);
        }
        buffer.Push(currentp);

        // the stack lists its points last first
        BuildOffsetPoints(new List<Point>(buffer.Reverse()), extend);
    }

    /// <summary>Calculates a position on the spline at 't'</summary>
    /// <param name="knot">Which part of the spline to evaluate</param>
    /// <param name="t">Parameter in the range [0..1]</param>
    /// <returns></returns>
    public Point GetPointOnSegment(int knot, double t)
    {
        var knotIndex = knot * 3;

        var cp0 = controlPoints[knotIndex + 0];
        var cp1 = controlPoints[knotIndex + 1];
        var cp2 = controlPoints[knotIndex + 2];
        var cp3 = controlPoints[knotIndex + 3];

        return EvaluateBezier(t, cp0, cp1, cp2, cp3);
    }

    /// <summary>Generates a list of points on the spline of these spline defined by 'segments'</summary>
    /// <remarks>One segment is a curce given by 4 points, so the extra points are not wasted</remarks>
    /// <returns>list of points</returns>
    public List<Point> SampleCurve()
    {
        var p = new List<Point>();
        for (var segment = 0; segment < segmentCount; segment++)
        {
            if (segment == 0)
            {
                p.Add(this.GetPointOnSegment(segment, 0.0));
            }

            for (var step = 1; step <= 10; step++)
            {
                var t = step / 10.0;
                p.Add(this.GetPointOnSegment(segment, t));
            }
        }

        return p;
    }

    /// <summary>Generates a list of points on a number of spline given by the knot vector.</summary>
    /// <returns>list of points</returns>
    public List<Point> SampleControlPoints()
    {
        // generate poly lines
        var p = new List<Point>();
        for (var i = 0; i < controlPoints.Count - 3; i += 3)
        {
            var cp0 = controlPoints[i];
            var cp1 = controlPoints[i + 1];
            var cp2 = controlPoints[i + 2];
            var cp3 = controlPoints[i + 3];

            if (i == 0)
            {
                p.Add(EvaluateBezier(0.0, cp0, cp1, cp2, cp3));
            }

            for (int step = 1; step <= 10; step++)
            {
                var t = step / 10.0;
                p.Add(EvaluateBezier(t, cp0, cp1, cp2, cp3));
            }
        }

        return p;
    }

    /// <summary>Creates an adaptive polyline for the spline</summary>
    public List<Point> GetPolyline()
    {
        var p = new List<Point>();

        // create polyline for each segment
        for (var segment = 0; segment < segmentCount; segment++)
        {
            var polyline = this.GetSegmentPolyline(segment);
            if (segment != 0)
            {
                polyline.RemoveAt(0); // first equals last (clean)
            }

            p.AddRange(polyline);
        }
     
        return p;
    }
    /// <summary>
    /// This method computes adaptive polyline for 'ith' segment of the spline
    /// </summary>
    private List<Point> GetSegmentPolyline(int i)
    {
        var polyline = new List<Point>();

        var start = this.GetPointOnSegment(i, 0.0);
        var end = this.GetPointOnSegment(i, 1.0);
        polyline.Add(start);
        polyline.Add(end);

        // generate interpolated points
        Subdivide(i, 0.0, 1.0, polyline, 1);

        return polyline;
    }

    private int Subdivide(int i, double tStart, double tEnd, List<Point> polyline, int insertposition)
    {
        // compute to the middle and recourse
        Point A = this.GetPointOnSegment(i, tStart);
        Point B = this.GetPointOnSegment(i, tEnd);
        if ((A - B).LengthSquared < 0.01f)
        {
            return 0;
        }

        var middle = (tStart + tEnd) / 2.0;
        var M = this.GetPointOnSegment(i, middle);

        var vectMA = A - M;
        vectMA.Normalize();

        var vectBM = B - M;
        vectBM.Normalize();

        // if segment is flexed add middle
        var dotProduct = Vector.Multiply(vectMA, vectBM);
        if (dotProduct > -0.99f || Math.Abs(middle - 0.5) < 0.0001f)
        {
            var addcount = 0;

            // recourse left half
            addcount += Subdivide(i, tStart, middle, polyline, insertposition);
            polyline.Insert(insertposition + addcount, M);
            addcount++; 

            // recourse right half
            addcount += Subdivide(i, middle, tEnd, polyline, insertposition + addcount);

            return addcount;
        }

        return 0;
    }

    /// <summary>Converts 4 points to the format used by the parametic function.</summary>
    /// <param name="A">start control point</param>
    /// <param name="B">first contol (A is responsible)</param>
    /// <param name="C">second control point (D is responsible)</param>
    /// <param name="D">end control point</param>
    /// <returns></returns>
    public static Vector[] GetCubicCoefficients(Point A, Point B, Point C, Point D)
    {
        var result = new Vector[4];
        result[0] = new Vector(D.X - 3.0 * C.X + 3.0 * B.X - A.X, D.Y - 3.0 * C.Y + 3.0 * B.Y - A.Y);
        result[1] = new Vector(3.0 * C.X - 6.0 * B.X + 3.0 * A.X, 3.0 * C.Y - 6.0 * B.Y + 3.0 * A.Y);
        result[2] = new Vector(3.0 * B.X - 3.0 * A.X, 3.0 * B.Y - 3.0 * A.Y);
        result[3] = new Vector(A.X, A.Y);
        return result;
    }

    /// <summary>Evaluates a spline segment defined by 'A .. D' at the value 't'</summary>
    /// <param name="t">value between 0 and 1</param>
    /// <param name="A">start control point</param>
    /// <param name="B">first contol (A is responsible)</param>
    /// <param name="C">second control point (D is responsible)</param>
    /// <param name="D">end control point</param>
    /// <returns></returns>
    public static Point EvaluateBezier(double t, Point A, Point B, Point C, Point D)
    {
        var v = GetCubicCoefficients(A, B, C, D);
        return EvaluateCoefficients(t, v);

    }
    /// <summary>Evaluates a spline segment at the value 't'</summary>
    /// <param name="t">value between 0 and 1</param>
    /// <param name="v">converted points (Compute with GetCubicCoefficients(a, b, c, d))</param>
    public static Point EvaluateCoefficients(double t, Vector[] v)
    {
        var t2 = t * t;
        var t3 = t2 * t;

        var x = v[0].X * t3 + v[1].X * t2 + v[2].X * t + v[3].X;
        var y = v[0].Y * t3 + v[1].Y * t2 + v[2].Y * t + v[3].Y;
        return new Point(x, y);
    }

    /// <summary>Computes the derivative of a spline segment at the value 't'</summary>
    /// <param name="t">value between 0 and 1</param>
    /// <param name="A">start control point</param>
    /// <param name="B">first contol (A is responsible)</param>
    /// <param name="C">second control point (D is responsible)</param>
    /// <param name="D">end control point</param>
    /// <returns></returns>
    public static Vector GetBezierTangent(double t, Point A, Point B, Point C, Point D)
    {
        var v = GetCubicCoefficients(A, B, C, D);
        return EvaluateTangentCoefficients(t, v);
    }

    /// <summary>Computes the derivative of a spline segment at the value 't'</summary>
    /// <param name="t">value between 0 and 1</param>
    /// <param name="v">converted points (Compute with GetCubicCoefficients(a, b, c, d))</param>
    public static Vector EvaluateTangentCoefficients(double t, Vector[] v)
    {
        var t2 = t * t;

        var x = (3.0 * v[0].X * t2) + (2.0 * v[1].X * t) + v[2].X;
        var y = (3.0 * v[0].Y * t2) + (2.0 * v[1].Y * t) + v[2].Y;
        return new Vector(x, y);
    }
}
