// Stand-in for Google Play Games' PlayGamesPlatform and PlayGamesLocalUser, written for this project's callers: signs in a local user and gives an id token made from the user's name.
using System;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
	public class PlayGamesPlatform : ISocialPlatform
	{
		static PlayGamesPlatform s_Instance;
		readonly PlayGamesLocalUser m_LocalUser = new PlayGamesLocalUser();

		public static bool DebugLogEnabled { get; set; }

		public static PlayGamesPlatform Instance { get { return s_Instance ?? (s_Instance = new PlayGamesPlatform()); } }

		// Makes this the platform behind Social.Active / Social.localUser.
		public static PlayGamesPlatform Activate()
		{
			Social.Active = Instance;
			return Instance;
		}

		public ILocalUser localUser { get { return m_LocalUser; } }

		public void SignOut() { m_LocalUser.m_Authenticated = false; }

		internal static void ResetForHost() { s_Instance = null; }
	}

	// The user's name is $GPG_USER, else "localuser"; the id token is "idtoken-" + that name.
	public class PlayGamesLocalUser : ILocalUser
	{
		internal bool m_Authenticated;

		static string Name
		{
			get
			{
				string n = Environment.GetEnvironmentVariable("GPG_USER");
				return string.IsNullOrEmpty(n) ? "localuser" : n;
			}
		}

		public string userName { get { return m_Authenticated ? Name : ""; } }
		public string id { get { return m_Authenticated ? "gpg-" + Name : "0"; } }
		public bool authenticated { get { return m_Authenticated; } }

		public void Authenticate(Action<bool> callback)
		{
			m_Authenticated = true;
			if (callback != null) callback(true);
		}

		// The token of the signed-in user; null when nobody is signed in.
		public void GetIdToken(Action<string> idTokenCallback)
		{
			if (idTokenCallback != null) idTokenCallback(m_Authenticated ? "idtoken-" + Name : null);
		}
	}
}
