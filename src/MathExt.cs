using UnityEngine;

/// <summary>
/// Geometry helpers working in the xy plane unless noted.
/// </summary>
public static class MathExt
{
	public static Vector3 CubicInterpolate(Vector3 v0, Vector3 v1, Vector3 v2, Vector3 v3, float t)
	{
		// Catmull-Rom spline between v1 and v2: t = 0 gives v1, t = 1 gives v2; v0 and v3 shape
		// the tangents.
		return v1 + 0.5f * t * (v2 - v0 + t * (2.0f * v0 - 5.0f * v1 + 4 * v2 - v3 + t * (3.0f * (v1 - v2) + v3 - v0)));
	}
	
	public static Vector2 Line2LineIntersect(Vector2 s1,Vector2 e1,Vector2 s2,Vector2 e2)
	{
		float m1 = (e1.y - s1.y) / (e1.x - s1.x); // slope of line1 
		float m2 = (e2.y - s2.y) / (e2.x - s2.x); // slope of line2 
		
		if (m1 == m2) { // same slope lines parallel
			return new Vector2(float.NaN, float.NaN);
		}
		
		float yint1 = s1.y - m1 * s1.x; // Y intercept of line1
		float yint2 = s2.y - m2 * s2.x; // Y intercept of line 2 
		Vector2 returnPt = new Vector2();
		// Intersection of the two infinite lines; the checks below keep it only if it falls within
		// the x range of both segments.
		returnPt.x = (yint2 - yint1) / (m1 - m2); // solve for x coordinate 
		
		if (s1.x > e1.x) {
			if (returnPt.x < e1.x || returnPt.x > s1.x) {
				// NaN in both components means the segments do not meet.
				return new Vector2(float.NaN, float.NaN);
			}
		}
		else {
			// min on left
			if (returnPt.x < s1.x || returnPt.x > e1.x) {
				return new Vector2(float.NaN, float.NaN);
			}
		}
		
		if (s2.x > e2.x) {
			
			if (returnPt.x < e2.x || returnPt.x > s2.x) {
				return new Vector2(float.NaN, float.NaN);
			}
		}
		else {
			if (returnPt.x < s2.x || returnPt.x > e2.x) {
				return new Vector2(float.NaN, float.NaN);
			}
		}
		
		returnPt.y = m1 * returnPt.x + yint1; // Solve for y coordinate 
		return returnPt;
	}
	
	public static bool Line2CircleIntersect(Vector2 p1, Vector2 p2, Vector2 circle, float radius)
	{
		// A vertical line is nudged one unit in x to avoid division by zero in the slope.
		if (p1.x == p2.x) {
			p2.x++;
		}
		
		float m = (p2.y - p1.y) / (p2.x - p1.x);
		float n = p1.y - m * p1.x;
		
		// Substituting y = mx + n into the circle gives aa·x² + bb·x + cc = 0; a negative
		// discriminant means no contact.
		float a = n - circle.y;
		float aa = m * m + 1;
		float bb = 2 * (m * a - circle.x);
		float cc = a * a - radius * radius + (circle.x * circle.x);
		
		if ((bb * bb - (4 * aa * cc)) < 0) {
			return false;
		}
		
		float max;
		float min;
		
		if (p1.x > p2.x) {
			max = p1.x;
			min = p2.x;
		}
		else {
			max = p2.x;
			min = p1.x;
		}
		
		float x1 = (-bb + Mathf.Sqrt(bb * bb - 4 * aa * cc)) / (2 * aa);
		float x2 = (-bb - Mathf.Sqrt(bb * bb - 4 * aa * cc)) / (2 * aa);
		// Only roots strictly between the segment's x endpoints count.
		if (x1 > min && x1 < max) {
			return true;
		}
		
		if (x2 > min && x2 < max) {
			return true;
		}
		
		return false;
	}
	
	public static float WrapPI(float angle)
	{
		// Brings the angle into [-π, π]; the loops run about |angle| / 2π times.
		while (angle > Mathf.PI) {
			angle -= (Mathf.PI * 2);
		}
		
		while (angle < -Mathf.PI) {
			angle += (Mathf.PI * 2);
		}
		
		return angle;
	}

	public static float Wrap180(float angle)
	{
		// Brings the angle into [-180, 180]; 370 becomes 10, -190 becomes 170.
		while (angle > 180) {
			angle -= 360;	
		}
		
		while (angle < -180) {
			angle += 360;	
		}
		
		return angle;
	}
	
	/// <summary>
	/// Signs the specified p1, p2, and p3.
	/// </summary>
	/// <param name="p1">P1.</param>
	/// <param name="p2">P2.</param>
	/// <param name="p3">P3.</param>
	public static float Sign (Vector3 p1, Vector3 p2, Vector3 p3)
	{
		// Twice the signed area of the triangle in the xy plane; z is ignored and the sign gives
		// the winding.
		return (p1.x - p3.x) * (p2.y - p3.y) - (p2.x - p3.x) * (p1.y - p3.y);
	}
	
	/// <summary>
	/// Determines whether this instance is point inside triangle the specified pt, v1, v2, and v3.
	/// </summary>
	/// <returns><c>true</c> if this instance is point inside triangle the specified pt, v1, v2, and v3; otherwise, <c>false</c>.</returns>
	/// <param name="pt">Point.</param>
	/// <param name="v1">V1.</param>
	/// <param name="v2">V2.</param>
	/// <param name="v3">V3.</param>
	public static bool IsPointInsideTriangle(Vector3 pt, Vector3 v1, Vector3 v2, Vector3 v3)
	{
		bool b1, b2, b3;
		b1 = Sign(pt, v1, v2) < 0;
		b2 = Sign(pt, v2, v3) < 0;
		b3 = Sign(pt, v3, v1) < 0;
		// Inside when all three signs agree, whichever the triangle's winding.
		return ((b1 == b2) && (b2 == b3));
	}
}
