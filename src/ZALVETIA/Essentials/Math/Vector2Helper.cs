/*
 * Vector2 and Vector2Int extensions for 2D geometry: rotation, angle conversion, projection, ray
 * and segment intersection, point-in-polygon tests, and the closest point on or distance to a
 * segment, plus per-component apply, clamp and snapping. Rotation and angle methods take and
 * return degrees. Snapping hands each component to the NumberHelper methods, and RotateAroundPivot
 * uses XY from Vector3Helper to drop the z of the rotated result.
 */
#region --- USING

using System;
using System.Collections.Generic;

using UnityEngine;

#endregion


namespace ZALVETIA.Essentials.Math
{
	public static class Vector2Helper
	{
		#region --- METHODS
		
		public static bool IsInsideAxisAlignedRectangle(this Vector2 v, Vector2 lowerLeft, Vector2 upperRight)
		{
			return v.x.IsInsideRange(lowerLeft.x, upperRight.x) && v.y.IsInsideRange(lowerLeft.y, upperRight.y);
		}
		
		
		public static Vector2 Rotate(this Vector2 v, float angleInDegrees)
		{
			const float DEG_TO_RAD = Mathf.Deg2Rad;
			
			float angleInRadians = angleInDegrees * DEG_TO_RAD;
			
			float cos = Mathf.Cos(angleInRadians);
			float sin = Mathf.Sin(angleInRadians);
			
			// This is the counter-clockwise rotation matrix: (1, 0) turned by 90 degrees gives
			// about (0, 1), with a small float error from cos 90.
			return new Vector2(cos * v.x - sin * v.y, sin * v.x + cos * v.y);
		}

		public static Vector2 RotateAroundPivot(this Vector2 v, Vector2 pivot, float angleInDegrees)
		{
			Vector2 distanceFromOriginal = v - pivot;
			// A rotation about z turns the xy plane; the Vector2 offset becomes a Vector3 with z 0
			// before the multiply.
			Quaternion rotation = Quaternion.Euler(new Vector3(0.0f, 0.0f, angleInDegrees));
			Vector3 rotatedPosition = rotation * distanceFromOriginal;
			return rotatedPosition.XY() + pivot;
		}
		
		public static float Angle(this Vector2 v)
		{
			const float RAD_TO_DEG = Mathf.Rad2Deg;
			
			// Atan2 gives -180..180 degrees, measured from +x toward +y; the zero vector gives 0.
			return Mathf.Atan2(v.y, v.x) * RAD_TO_DEG;
		}
		
		
		public static Vector2 FromAngle(float angleInDegrees)
		{
			const float DEG_TO_RAD = Mathf.Deg2Rad;
			
			float angleInRadians = angleInDegrees * DEG_TO_RAD;
			
			// The result is a unit vector; Angle maps it back into -180..180.
			return new Vector2(Mathf.Cos(angleInRadians), Mathf.Sin(angleInRadians));
		}

		public static Vector2 Project(this Vector2 v, Vector2 onNormal)
		{
			// onNormal need not be unit length, because the dot is divided by its squared length:
			// (3, 4) onto (2, 0) gives 6/4 * (2, 0) = (3, 0). A zero onNormal divides by zero.
			return onNormal * (Vector2.Dot(v, onNormal) / onNormal.sqrMagnitude);
		}


		public static bool Approximates(this Vector2 v, Vector2 other)
		{
			return Mathf.Approximately(v.x, other.x) && Mathf.Approximately(v.y, other.y);
		}
		
		
		public static bool IntersectRays(Ray2D ray1, Ray2D ray2, out Vector2 intersection)
		{
			// This is the 2D cross product of the directions; zero means the rays are parallel or
			// collinear, and no single point exists.
			float denominator = ray1.direction.x * ray2.direction.y - ray2.direction.x * ray1.direction.y;
			
			if(denominator == 0)
			{
				intersection = default(Vector2);
				
				return false;
			}
			
			Vector2 a = ray2.origin - ray1.origin;
			
			// t places the crossing on ray1's line. Its sign is not checked and ray2's parameter
			// is not computed, so the point can lie behind either origin. Example: origins (0, 0)
			// and (2, -1), directions (1, 0) and (0, 1): denominator 1, a = (2, -1), t = 2, point
			// (2, 0).
			float t = (ray2.direction.y * a.x - ray2.direction.x * a.y) / denominator;
			
			intersection = ray1.origin + t * ray1.direction;
			
			return true;
		}

		//Fast line segment intersection from http://www.dustloop.com/forums/archive/index.php/t-49145.html
		public static bool FasterLineSegmentIntersection(Vector2 a1, Vector2 a2, Vector2 b1, Vector2 b2)
		{
			// a runs along the first segment, b from b2 back to b1, and c from b1 to a1. The first
			// segment's parameter is alphaNumerator / commonDenominator, and the second's,
			// measured from b1, is betaNumerator / commonDenominator.
			Vector2 a = a2 - a1;
			Vector2 b = b1 - b2;
			Vector2 c = a1 - b1;


			float alphaNumerator = b.y * c.x - b.x * c.y;
			float commonDenominator = a.y * b.x - a.x * b.y;

			float betaNumerator = a.x * c.y - a.y * c.x;

			float doubleCheckCommonDenominator = a.y * b.x - a.x * b.y;

			bool doLinesIntersect = true;

			// A zero denominator means the segments are parallel or collinear, and they are
			// reported as not intersecting.
			if(commonDenominator == 0 || doubleCheckCommonDenominator == 0)
			{
				doLinesIntersect = false;
			}

			if(doLinesIntersect)
			{
				// The parameter must lie in 0..1. The sign of the denominator decides which way
				// the bounds on the numerator run, so no division is needed.
				if(commonDenominator > 0)
				{
					if(alphaNumerator < 0 || alphaNumerator > commonDenominator)
					{
						doLinesIntersect = false;
					}
				}
				else if(alphaNumerator > 0 || alphaNumerator < commonDenominator)
				{
					doLinesIntersect = false;
				}
			}

			if(doLinesIntersect && doubleCheckCommonDenominator > 0)
			{
				if(betaNumerator < 0 || betaNumerator > doubleCheckCommonDenominator)
				{
					doLinesIntersect = false;
				}
			}

			else if(betaNumerator > 0 || betaNumerator < doubleCheckCommonDenominator)
			{
				doLinesIntersect = false;
			}

			return doLinesIntersect; 
		}


		//See https://codereview.stackexchange.com/questions/97331/two-line-segments-intersection-algorithm-c
		public static bool LineSegmentsIntersection(Vector2 p1, Vector2 p2,
	                                            	Vector2 p3, Vector2 p4, out Vector2 intersection)
		{
			// This stays zero whenever false is returned.
			intersection = Vector2.zero;

			// Parallel and collinear segments, including overlapping ones, give 0 here and count
			// as no intersection.
			var denom = (p2.x - p1.x) * (p4.y - p3.y) - (p2.y - p1.y) * (p4.x - p3.x);
			if(denom == 0)
				return false;

			var u = ((p3.x - p1.x) * (p4.y - p3.y) - (p3.y - p1.y) * (p4.x - p3.x)) / denom;
			var v = ((p3.x - p1.x) * (p2.y - p1.y) - (p3.y - p1.y) * (p2.x - p1.x)) / denom;

			// u runs from p1 to p2 and v from p3 to p4; both must be within 0..1, endpoints
			// included. Example: (0,0)-(2,2) and (0,2)-(2,0) give denom -8, u = v = 0.5, and the
			// point (1, 1).
			if(u < 0 || u > 1 || v < 0 || v > 1)
				return false;

			intersection.x = p1.x + u * (p2.x - p1.x);
			intersection.y = p1.y + u * (p2.y - p1.y);
			return true;
		}

		/// <summary>
		/// Vector2.SignedAngle gives degrees in -180..180, so the edges sum to a full turn around an
		/// inside point and cancel to 0 for an outside one. An empty list sums to 0 and counts as
		/// outside.
		/// </summary>
		public static bool IsPointInPolygon(this List<Vector2> polygon, Vector2 point)
		{
			float angle = 0;
			int n = polygon.Count;
			for(int i=0; i<n; i++)
			{
				Vector2 v1 = polygon[i];
				// The modulo joins the last vertex back to the first, so the polygon is closed
				// without repeating a point.
				Vector2 v2 = polygon[(i + 1) % n];
				angle += Vector2.SignedAngle(v1 - point, v2 - point);
			}

			angle *= Mathf.Deg2Rad;

			// The point counts as inside when the summed angle exceeds half a turn.
			return Mathf.Abs(angle) > Mathf.PI;
		}


		public static float DistanceFromLineSegment(Vector2 startPoint, Vector2 endPoint, Vector2 position)
		{
			//see http://stackoverflow.com/questions/849211/shortest-distance-between-a-point-and-a-line-segment

			Vector2 segmentSubtract = endPoint - startPoint;
			float lengthSquared = segmentSubtract.sqrMagnitude;
			
			//point to startpoint
			Vector2 d = position - startPoint;
			
			// For a zero-length segment t is 0/0, which is NaN, and every comparison with NaN is
			// false, so the lengthSquared test below is what catches it. Example: segment
			// (0,0)-(4,0) and position (2,3) give t = 8/16 = 0.5 and distance 3.
			float t = Vector2.Dot(d, segmentSubtract) / lengthSquared;
			
			// A segment of zero length is its start point.
			if(t <= 0 || lengthSquared == 0)
			{
				//projection is outside the line and closer to startPoint
				return d.magnitude;
			}
			
			if(t >= 1)
			{
				//projection is outside the line and closer to endPoint
				return Vector2.Distance(position, endPoint);
			}
			
			return Vector2.Distance(position, startPoint + segmentSubtract * t);
		}
		
		
		public static Vector2 ClosestPointOnLineSegment(Vector2 startPoint, Vector2 endPoint, Vector2 position)
		{
			//see http://stackoverflow.com/questions/849211/shortest-distance-between-a-point-and-a-line-segment
			
			Vector2 segmentSubtract = endPoint - startPoint;
			float lengthSquared = segmentSubtract.sqrMagnitude;
			
			//point to startpoint
			Vector2 d = position - startPoint;
			
			// t is clamped as in DistanceFromLineSegment: below 0 it snaps to startPoint, and at 1
			// or more to endPoint.
			float t = Vector2.Dot(d, segmentSubtract) / lengthSquared;
			
			// A segment of zero length is its start point.
			if(t <= 0 || lengthSquared == 0)
			{
				//projection is outside the line and closer to startPoint
				return startPoint;
			}
			
			if(t >= 1)
			{
				//projection is outside the line and closer to endPoint
				return endPoint;
			}
			
			return startPoint + segmentSubtract * t;
		}


		public static (Vector2 closestPointOnLine, float distance) ClosestPointOnAndDistanceToLineSegment(
			Vector2 startPoint, Vector2 endPoint, Vector2 position)
		{
			//see http://stackoverflow.com/questions/849211/shortest-distance-between-a-point-and-a-line-segment

			Vector2 segmentSubtract = endPoint - startPoint;
			float lengthSquared = segmentSubtract.sqrMagnitude;

			//point to startpoint
			Vector2 d = position - startPoint;

			// This combines the two methods above with one computation of t, so the point and the
			// distance always agree.
			float t = Vector2.Dot(d, segmentSubtract) / lengthSquared;

			// A segment of zero length is its start point.
			if(t <= 0 || lengthSquared == 0)
			{
				//projection is outside the line and closer to startPoint
				return (startPoint, d.magnitude);
			}

			if(t >= 1)
			{
				//projection is outside the line and closer to endPoint
				return (endPoint, Vector2.Distance(position, endPoint));
			}

			Vector2 closestPointOnLine = startPoint + segmentSubtract * t;
			return (closestPointOnLine, Vector2.Distance(position, closestPointOnLine));
		}


		#endregion


		#region --- HELPER METHODS


		public static Vector2 Apply(this Vector2 v, Func<float, float> function)
		{
			float x = function(v.x);
			float y = function(v.y);
			// The values go through a Vector4 whose z and w are zero; the conversion to Vector2
			// keeps only x and y.
			return (Vector2)new Vector4(x, y);
		}
		
		
		public static Vector2 Clamp(this Vector2 v, Vector2 vMin, Vector2 vMax)
		{
			return new Vector2(Mathf.Clamp(v.x, vMin.x, vMax.x), Mathf.Clamp(v.y, vMin.y, vMax.y));
		}


		public static Vector2 Round(this Vector2 v, float interval)
		{
			return new Vector2(NumberHelper.Round(v.x, interval), NumberHelper.Round(v.y, interval));
		}

		public static Vector2 Floor(this Vector2 v, float interval)
		{
			// Each axis snaps separately: (1.3, -0.7) floored at 0.5 gives (1, -1).
			return new Vector2(NumberHelper.Floor(v.x, interval), NumberHelper.Floor(v.y, interval));
		}

		public static Vector2 Ceil(this Vector2 v, float interval)
		{
			return new Vector2(NumberHelper.Ceil(v.x, interval), NumberHelper.Ceil(v.y, interval));
		}


		public static Vector3 ToVector3(this Vector2 v, float z = 0)
		{
			return new Vector3(v.x, v.y, z);
		}


		public static Vector3 ToVector3(this Vector2Int v, float z = 0)
		{
			return new Vector3(v.x, v.y, z);
		}

		public static string ToStringG17(this Vector2 v)
		{
			return v.ToString("G17");
		}

		#endregion
	}
}
