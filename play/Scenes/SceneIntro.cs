using UnityEngine;

namespace Play
{
	/// <summary>SceneIntro: the launch scene, with IntroGame.</summary>
	static class SceneIntro
	{
		[Scene("SceneIntro")]
		public static void Build()
		{
			new GameObject("IntroGame").AddComponent<IntroGame>();
		}
	}
}
