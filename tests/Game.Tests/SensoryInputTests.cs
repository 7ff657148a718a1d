/*
 * Checks SensoryInput.findRouteToPoint in the Paddock scene, using a horse on a bare GameObject
 * and a cube placed as an obstacle between it and the target.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class SensoryInputTests
{
	[Fact]
	public void RouteToPointGoesAroundAWallInTheWay()
	{
		Engine.StartScene("Paddock");
		Horse horse = new Horse();
		horse.gameObject = new GameObject("Star");
		GameObject wall = GameObject.CreatePrimitive(PrimitiveType.Cube);
		wall.transform.position = new Vector3(0, 1, 5);
		wall.transform.localScale = new Vector3(4, 2, 1);
		Vector3 target = new Vector3(0, 0, 9);

		// The unit cube scaled to 4 by 1 and centred at x 0, z 5 covers x from -2 to 2 and z from
		// 4.5 to 5.5. A route around it must pass some point with |x| over 2 and none inside that
		// band.
		List<Vector3> route = new SensoryInput(horse).findRouteToPoint(target);

		Assert.NotEmpty(route);
		Assert.True(Vector3.Distance(route[route.Count - 1], target) < 1f);
		Assert.Contains(route, p => Mathf.Abs(p.x) > 2f);
		Assert.DoesNotContain(route, p => Mathf.Abs(p.x) < 2f && Mathf.Abs(p.z - 5f) < 0.5f);
	}

	[Fact]
	public void RouteToPointIsEmptyWhenTheTargetIsWalledIn()
	{
		Engine.StartScene("Paddock");
		Horse horse = new Horse();
		horse.gameObject = new GameObject("Star");
		GameObject box = GameObject.CreatePrimitive(PrimitiveType.Cube);
		box.transform.position = new Vector3(0, 1, 8);
		box.transform.localScale = new Vector3(3, 2, 3);

		// The box covers x from -1.5 to 1.5 and z from 6.5 to 9.5, so the target at z 8 lies
		// inside it and no route may be found.
		Assert.Empty(new SensoryInput(horse).findRouteToPoint(new Vector3(0, 0, 8)));
	}
}
