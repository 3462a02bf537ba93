using UnityEngine;
using Xunit;

// Tutorials and advice, settings and account, quit.
public class SettingsTests
{
	[Fact]
	public void TheBackKeyClosesPopupsThenAsksAndQuits()
	{
		using (var game = GameSession.AtHomeBase())
		{
			string exit = "UI Root/InstantPanel/OKCancelPopupExit";
			for (int i = 0; i < 5 && !game.Shows(exit); i++) game.Do("key Escape");
			Assert.Equal("게임을 종료하시겠습니까?", game.Label(exit + "/label"));
			Assert.False(GamePlayer.Boot.Quit);
			game.Do("send " + exit + " OnClickOk");
			Assert.True(GamePlayer.Boot.Quit);
		}
	}
}
