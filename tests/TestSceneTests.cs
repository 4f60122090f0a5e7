/*
 * Drives two developer test scenes with scripted input through TestGame and checks the resulting
 * physics, blend shape weights and camera positions. Each test loads its scene, looks up the
 * objects it watches once, then alternates Run scripts with asserts on their state.
 */
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>The developer's test scenes, started with the host's --scene.</summary>
	public class TestSceneTests
	{
		[Fact]
		public void AutoRunSpeedsTheTestRunnerUpToTheLimitSliderTheCameraFollowsAndTheFaceSmiles()
		{
			using var game = new TestGame(scene: "TestRunner");
			var runner = GameObject.FindGameObjectWithTag("Player");
			var body = runner.GetComponent<Rigidbody>();
			game.Run("wait 2");
			// Before the toggle is clicked, the runner has not moved in two seconds.
			Assert.Equal(0f, body.velocity.x);
			Assert.Equal(100f, runner.GetComponentInChildren<SkinnedMeshRenderer>().GetBlendShapeWeight(0));
			Assert.Equal(50f, runner.GetComponentInChildren<SkinnedMeshRenderer>().GetBlendShapeWeight(1));

			game.Run("click toggleAuto\nwait 3.1");
			// A third argument of 1 compares after rounding to one decimal, so 2.96 passes as 3.
			Assert.Equal(3f, body.velocity.x, 1);
			// Dragging the slider by -40 lowers the shown limit to 2, so the speed must settle
			// between 1 and 3.
			Assert.Contains("limitValue: 2", game.Run("drag slideLimit -40\nwait 4\nshow"));
			Assert.InRange(body.velocity.x, 1f, 3f);
			Assert.Equal(runner.transform.position.x + 0.5f, GameObject.FindGameObjectWithTag("MainCamera").transform.position.x, 3);
		}

		[Fact]
		public void TheArrowKeysMoveAndTurnTheLocalCapsuleAndTheCameraKeepsBehindItOnceItHasFlownIn()
		{
			using var game = new TestGame(scene: "TestCapsule");
			var capsule = GameObject.Find("PlayerCapsule").transform;
			var camera = GameObject.FindGameObjectWithTag("MainCamera").transform;
			Assert.Equal(Color.blue, capsule.GetComponent<MeshRenderer>().material.color);
			game.Run("key Vertical 1\nwait 1\nkey Vertical 0");
			Assert.Equal(3f, capsule.position.z, 1);
			// After one second the camera is still 15 behind on z, farther than the 5 it keeps
			// later.
			Assert.Equal(-12f, camera.position.z, 1);

			// The 3-second wait lets the camera finish; 0.6 s of Horizontal turns the capsule to
			// 90°, and the next second of Vertical moves it along x.
			game.Run("wait 3\nkey Horizontal 1\nwait 0.6\nkey Horizontal 0\nkey Vertical 1\nwait 1\nkey Vertical 0\nwait 0.1");
			Assert.Equal(90f, capsule.eulerAngles.y, 0);
			Assert.Equal(3f, capsule.position.x, 1);
			Assert.Equal(capsule.position.z - 5f, camera.position.z, 3);
		}
	}
}
