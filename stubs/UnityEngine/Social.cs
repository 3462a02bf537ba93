// Stand-in for UnityEngine.Social and UnityEngine.SocialPlatforms (Unity engine), written for this project's callers; also the namespaces UnityEngine.SceneManagement and UnityEngine.UI, which some files import without using a type.
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
	public interface IUserProfile
	{
		string userName { get; }
		string id { get; }
	}

	public interface ILocalUser : IUserProfile
	{
		void Authenticate(Action<bool> callback);
		bool authenticated { get; }
	}

	public interface ISocialPlatform
	{
		ILocalUser localUser { get; }
	}

	// The platform before a sign-in service is activated: its user cannot sign in.
	internal sealed class Local : ISocialPlatform, ILocalUser
	{
		public ILocalUser localUser { get { return this; } }
		public string userName { get { return ""; } }
		public string id { get { return "0"; } }
		public bool authenticated { get { return false; } }
		public void Authenticate(Action<bool> callback) { if (callback != null) callback(false); }
	}
}

namespace UnityEngine
{
	// Social.Active is the activated platform (GooglePlayGames.PlayGamesPlatform.Activate sets it).
	public static class Social
	{
		static ISocialPlatform s_Active;

		public static ISocialPlatform Active
		{
			get { return s_Active ?? (s_Active = new Local()); }
			set { s_Active = value; }
		}

		public static ILocalUser localUser { get { return Active.localUser; } }

		/// <summary>
		/// Not part of Unity's Social: it clears the activated platform, so the next Active read
		/// makes a new Local.
		/// </summary>
		internal static void ResetForHost() { s_Active = null; }
	}
}

namespace UnityEngine.SceneManagement
{
	// Placeholder: files import this namespace but use none of its types.
	internal static class SceneManager
	{
	}
}

namespace UnityEngine.UI
{
	// Placeholder: files import this namespace but use none of its types.
	internal class Text
	{
	}
}
