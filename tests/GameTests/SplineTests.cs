/*
 * Builds a spline by hand, a parent with a Tracer child and a TCB child whose Point children sit
 * on a 10-unit square, then steps the host's frames and checks where the tracer is.
 */
using UnityEngine;
using Xunit;

public class SplineTests
{
	[Fact]
	public void TcbMovesItsTracerAlongTheSplineThroughItsChildren()
	{
		Play.Reset();
		GameObject spline = new GameObject("Spline");
		GameObject tracer = new GameObject("Tracer");
		tracer.transform.parent = spline.transform;
		GameObject points = new GameObject("TCB");
		points.transform.parent = spline.transform;
		Vector3[] corners = { new Vector3(0, 0, 0), new Vector3(10, 0, 0), new Vector3(10, 10, 0), new Vector3(0, 10, 0) };
		foreach (Vector3 corner in corners)
		{
			GameObject point = new GameObject("Point");
			point.transform.parent = points.transform;
			point.transform.position = corner;
		}
		points.AddComponent<TCB>().m_Bias = 0.5f;

		Host.Frame();
		Assert.True(Vector3.Distance(tracer.transform.position, corners[0]) < 0.5f);
		// Frames so far are 1 + 57, so the next 2 bring the count to 60 at the second point; each
		// side of the square takes 60 frames.
		Host.Frames(57);
		Vector3 before = tracer.transform.position;
		Host.Frames(2);
		Assert.True(Vector3.Distance(tracer.transform.position, corners[1]) < 0.1f, tracer.transform.position.ToString());
		Vector3 at = tracer.transform.position;
		Host.Frames(2);
		// biased, but without continuity: the way in and the way out meet at the corner without a kink
		Assert.True(Vector3.Dot((at - before).normalized, (tracer.transform.position - at).normalized) > 0.96f);
		// 2 + 58 more frames make 120, which should land on the third point.
		Host.Frames(58);
		Assert.True(Vector3.Distance(tracer.transform.position, corners[2]) < 0.1f, tracer.transform.position.ToString());
		Play.NoExceptions();
	}
}
