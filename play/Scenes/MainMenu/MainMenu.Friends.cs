/*
 * Hooks MyFacebook's picture and texts into the header and account, then builds the friends
 * ranking panel. The panel holds facebookFriends with its scroll list, loading and error panels
 * and its row prefab, and a Friends button on the main menu calls startLoadFriends.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Play
{
	/// <summary>Facebook: MyFacebook's picture and messages, and the friends ranking (facebookFriends, its scroll list, row prefab and stop button).</summary>
	public static partial class MainMenu
	{
		static void BuildFriends()
		{
			// Reads the MyFacebook that BuildAccount added to account, so BuildAccount must run
			// first.
			var facebook = account.GetComponent<MyFacebook>();
			facebook.FbPicture = Make.Image("FbPicture", Make.Panel("FbPictureFrame", header));
			facebook.fbTXT = Make.Text("FbTXT", account.transform);
			facebook.todo = Make.Text("FbProfile", account.transform);

			var panel = Panel("FriendsMenu");
			var friends = panel.gameObject.AddComponent<facebookFriends>();
			friends.panelManagerGO = canvas.gameObject;
			// registerPanel is set in BuildMenu, so this copies null unless BuildMenu has already
			// run.
			friends.registerPanel = panelManager.registerPanel;
			var scroll = Make.Panel("FriendsScroll", panel.transform);
			// One RectTransform is both the ScrollRect's content and the list's content, so rows
			// placed there scroll.
			scroll.gameObject.AddComponent<ScrollRect>().content = friends.friendListContent = Make.Panel("FriendsContent", scroll);
			friends.loadingImage = Make.Panel("FriendsLoading", panel.transform, false);
			Make.Button("BtnStopFriends", friends.loadingImage, friends, "stopSearch", label: "Stop");
			friends.errorPanel = Make.Panel("FriendsError", panel.transform, false);
			Make.Text("FriendsErrorText", friends.errorPanel, "Could not load your friends, try again");
			// The row is built in the scene and handed to Engine.MakeAsset. facebookFriends keeps
			// the result as its row prefab.
			friends.facebookFriendGO = Engine.MakeAsset(FriendRow());
			Make.Button("BtnFriends", Panel("MainMenu").transform, friends, "startLoadFriends", label: "Friends");
		}

		/// <summary>The row prefab: rank, name, trophies, level and its star, picture ("nouser" until downloaded), background.</summary>
		static GameObject FriendRow()
		{
			var row = Make.Panel("friendFacebook", null);
			var f = row.gameObject.AddComponent<friendFacebook>();
			f.backImage = row.gameObject.AddComponent<Image>();
			f.rankTXT = Make.Text("FriendRank", row);
			f.playernameTXT = Make.Text("FriendName", row);
			f.trophyImage = Make.Image("FriendTrophyImage", row);
			f.trophiesTXT = Make.Text("FriendTrophies", row);
			f.levelImage = Make.Image("FriendStar", row);
			f.levelTXT = Make.Text("FriendLevel", row);
			f.userPicture = Make.Image("FriendPicture", row);
			f.userPicture.sprite = Make.Sprite("nouser");
			f.stars = new[] { Make.Sprite("star1"), Make.Sprite("star2"), Make.Sprite("star3") };
			// No flag sprites are given: flags is an empty array, not null.
			f.flags = new Sprite[0];
			return row.gameObject;
		}
	}
}
