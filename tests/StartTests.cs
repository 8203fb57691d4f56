using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
	public class StartTests : GameTest
	{
		[Fact]
		public void PlayerStartsTheLauncherWhichAsksForTheMainScene()
		{
			Player.Program.Run(2);

			Assert.Equal("main_optim", SceneManager.GetActiveScene().name);
		}
	}
}
