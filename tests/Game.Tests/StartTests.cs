/*
 * Each test drives a GameSession through game startup. It waits with WaitFor until a UI path
 * shows, a label gets text or a level loads, and it acts by guest login or by Do commands that
 * type into inputs and send messages to objects. Assertions then check labels, the loaded level
 * name, and state in GenericSingleton<UserInfo> and ResourceManager.
 */
using UnityEngine;
using Xunit;

// The start: Splash, Loading, login and download, then the scene the account leads to.
public class StartTests
{
	[Fact]
	public void AnAccountWithANicknameReachesItsHomeBase()
	{
		// The using block disposes the session when the test ends, also when an assertion throws.
		using (var game = new GameSession("Commander"))
		{
			game.WaitFor(() => game.Shows("UI Root/InstantPanel/ConfirmContractPopup"));
			Assert.Equal("v1.0.38", game.Label("UI Root/lbVersionLabel"));
			game.LogInAsGuest();
			game.WaitFor(() => Application.loadedLevelName == "Defense" && game.Shows("UI Root/UI"));
			Assert.Equal("Commander", GenericSingleton<UserInfo>.Instance.nickname);
			Assert.NotEmpty(GenericSingleton<UserInfo>.Instance.defensesData);
			Assert.NotNull(Object.FindObjectOfType(typeof(DefenseSpaceObjectCore)));
		}
	}

	[Fact]
	public void ATakenNicknameIsRefusedAndAFreeOneLeadsOn()
	{
		using (var game = new GameSession())
		{
			game.LogInAsGuest();
			string input = "UI Root/InstantPanel/IntroNicknamePopup/inputLabel";
			game.WaitFor(() => game.Shows(input));
			game.Do("input " + input + "/mInput Rival");
			game.Do("send " + input + " ClickOK");
			// The message label is read only after it holds text, so the assertion compares the
			// refusal message rather than an empty label.
			game.WaitFor(() => game.Label("UI Root/InstantPanel/InstantMessage/msgLabel").Length > 0);
			Assert.Equal("다른 사람이 이미 사용중인 닉네임입니다.", game.Label("UI Root/InstantPanel/InstantMessage/msgLabel"));
			// The refused nickname keeps the Intro level loaded, so the same popup takes the
			// second name.
			Assert.Equal("Intro", Application.loadedLevelName);
			game.Do("input " + input + "/mInput Newcomer");
			game.Do("send " + input + " ClickOK");
			game.WaitFor(() => Application.loadedLevelName == "Play");
			Assert.Equal("Newcomer", GenericSingleton<UserInfo>.Instance.nickname);
		}
	}

	[Fact]
	public void ABundleThatCannotBeDownloadedStopsTheLoading()
	{
		using (var game = new GameSession("Commander", "ConfirmContract", "SignInMode"))
		{
			string popup = "UI Root/InstantPanel/ConfirmPopupSystem";
			game.WaitFor(() => game.Shows(popup));
			// the download question is answered with the bundles' server out of reach (nothing listens on port 1)
			System.Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:1");
			game.Do("send " + popup + " OnClickOk");
			// The null-conditional call and == true let WaitFor keep polling while the label is
			// missing instead of throwing.
			game.WaitFor(() => game.Label(popup + "/label")?.StartsWith("추가 파일을 다운로드하지 못했습니다.") == true);
			Assert.False(ResourceManager.Instance.IsLoadingOk());
			Assert.Equal("Loading", Application.loadedLevelName);
		}
	}
}
