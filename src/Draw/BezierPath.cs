using UnityEngine;
using System.Collections.Generic;

namespace Draw
{
  /// <summary>
  /// Builds a smoothed polyline one source point at a time. The last control point follows the
  /// newest source point until it is more than MIN_DISTANCE from the control point before it.
  /// </summary>
  public class BezierPath
  {
    System.Collections.Generic.List<UnityEngine.Vector3> controlPoints;
    System.Collections.Generic.List<UnityEngine.Vector3> interpolatedPoints;

    int lastCount;
    static float MIN_DISTANCE = 0.1f;

    public BezierPath()
    {
      this.controlPoints = new System.Collections.Generic.List<UnityEngine.Vector3>();
      this.interpolatedPoints = new System.Collections.Generic.List<UnityEngine.Vector3>();
      this.lastCount = 0;
    }

    public void Clear()
    {
      this.controlPoints.Clear();
      this.interpolatedPoints.Clear();
      this.lastCount = 0;
    }

    public System.Collections.Generic.List<UnityEngine.Vector3> GetInterpolatedPoints()
    {
      return this.interpolatedPoints;
    }

    public int GetNumberInterpolatedPoints()
    {
      return this.interpolatedPoints.Count;
    }

    public void SplineInterpolation(List<UnityEngine.Vector3> sourcePoints, bool forcePoint)
    {
      int count = sourcePoints.Count;
      if (count < 2)
      {
        return;
      }
      // Restarts the path. The first point is stored twice so the next call has three control
      // points and starts its curve at the first point.
      if (count == 2)
      {
        controlPoints.Clear();
        interpolatedPoints.Clear();
        controlPoints.Add(sourcePoints[0]);
        controlPoints.Add(sourcePoints[0]);
        controlPoints.Add(sourcePoints[1]);
        interpolatedPoints.Add(sourcePoints[0]);
        interpolatedPoints.Add(sourcePoints[1]);
        lastCount = 2;
        return;
      }

      int numberControlPoints = controlPoints.Count;
      bool done = false;

      controlPoints[numberControlPoints - 1] = sourcePoints[count - 1];

      // Compared squared to avoid a square root: 0.1 * 0.1 = 0.01.
      if ((UnityEngine.Vector3.SqrMagnitude(controlPoints[numberControlPoints - 2] - controlPoints[numberControlPoints - 1]) > (MIN_DISTANCE * MIN_DISTANCE)))
      {
        done = true;
      }
      // lastCount is how many points the previous call appended as provisional; they are removed
      // and recomputed here.
      if (lastCount > 0)
      {
        for (int i = lastCount; i > 0; i--)
        {
          this.interpolatedPoints.RemoveAt(this.interpolatedPoints.Count - 1);
        }

      }

      // Calculate points
      int last = this.controlPoints.Count - 1;
      UnityEngine.Vector3 P0 = this.controlPoints[last - 2];
      UnityEngine.Vector3 P1 = this.controlPoints[last - 1];
      UnityEngine.Vector3 P2 = this.controlPoints[last];
      // A quadratic Bézier from the midpoint of P0–P1 to the midpoint of P1–P2, with P1 as its
      // control point, so neighbouring segments meet at a shared midpoint.
      UnityEngine.Vector3 inter1 = (P1 + P0) * 0.5f;
      UnityEngine.Vector3 inter2 = 0.5f * (P2 + P1);
      bool blCut = false;
      UnityEngine.Vector2 V0 = new UnityEngine.Vector2(P1.x - P0.x, P1.y - P0.y);
      UnityEngine.Vector2 V1 = new UnityEngine.Vector2(P2.x - P1.x, P2.y - P1.y);
      V0.Normalize();
      V1.Normalize();
      float dot = UnityEngine.Mathf.Abs((V0.x * V1.x) + (V0.y * V1.y));
      // If |dot| > 0.8 the two directions are nearly parallel, so fewer samples are taken. n = 4
      // gives t = 0, 0.25, 0.5, 0.75 plus P2, which is 5 points; n = 8 gives 9.
      if (dot > 0.8f)
      {
        blCut = true;
      }
      int n = blCut ? 4 : 8;
      float to = 0;
      float step = 1.0f / n;

      for (int i = 0; i < n; ++i)
      {
        float to1 = 1.0f - to;
        UnityEngine.Vector3 P = (to1 * to1 * inter1) + (2.0f * to1 * to * P1) + (to * to * inter2);
        this.interpolatedPoints.Add(P);
        to += step;
      }

      this.interpolatedPoints.Add(P2);

      // Once the end has moved far enough, a new control point is added and only P2 stays
      // provisional. Otherwise the whole segment is redrawn on the next call.
      if (done)
      {
        this.controlPoints.Add(sourcePoints[count - 1]);
        lastCount = 1;
      }
      else
      {
        this.lastCount = n + 1;
      }
    }
  }
}
