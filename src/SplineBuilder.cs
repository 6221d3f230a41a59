using UnityEngine;
 
public class SplineBuilder{
	public Vector3[] pts;
	
	 /// <summary>
	 /// Copies the points so later changes to the caller's array do not move the curve. Needs at
	 /// least four points.
	 /// </summary>
	 public SplineBuilder(params Vector3[] pts){
			this.pts = new Vector3[pts.Length];
			System.Array.Copy(pts, this.pts, pts.Length);
	 }
	 
	 //This returns a point on the spline
	 //Interpolate goes from 0 (going to reach the first node pretty much instantly) to 1 (reach the end of the spline)
	    public Vector3 Interp( float t ){
        int  NoSeg      = this.pts.Length - 3;
        // Clamping keeps t = 1 in the last segment. For example, six points give three segments,
        // and t = 0.5 gives segment 1 with u = 0.5.
        int  currSeg    = Mathf.Min(Mathf.FloorToInt(t * NoSeg), NoSeg - 1);
        float u         = t * NoSeg - currSeg;
        Vector3 a       = this.pts[currSeg];
        Vector3 b       = this.pts[currSeg + 1];
        Vector3 c       = this.pts[currSeg + 2];
        Vector3 d       = this.pts[currSeg + 3];
 
        // Returns b at u = 0 and c at u = 1, so the first and last points only shape the curve.
        return .5f * (     (-a + 3f * b - 3f * c + d) * (u * u * u)
                            + (2f *  a - 5f * b + 4f * c - d) * (u * u)
                            + (-a + c) * u
                            + 2f * b
                            );
    }
}
