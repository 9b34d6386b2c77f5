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
		points.AddComponent<TCB>();

		Host.Frame();
		Assert.True(Vector3.Distance(tracer.transform.position, corners[0]) < 0.5f);
		Host.Frames(59);
		Assert.True(Vector3.Distance(tracer.transform.position, corners[1]) < 0.1f, tracer.transform.position.ToString());
		Host.Frames(60);
		Assert.True(Vector3.Distance(tracer.transform.position, corners[2]) < 0.1f, tracer.transform.position.ToString());
		Play.NoExceptions();
	}
}
