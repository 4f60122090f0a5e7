using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Play
{
	/// <summary>
	/// LobbyPseudo, the online race's rival search: lobbyPseudo on "Lobby" (its AudioSource ticks while the faces
	/// spin, one face a character and three stars by level), the event's title, the loading panel, the message line,
	/// the player's panel (face, name, level, star) against the rival's (face and name that spin, then its level and
	/// star; the panel's "playerChoose" animation), the "VS" text with its "txtVSAnim", and the Back button.
	/// </summary>
	static class LobbyPseudo
	{
		[Scene("LobbyPseudo")]
		static void Build()
		{
			Make.Object("EventSystem", null, typeof(EventSystem));
			var canvas = Make.Panel("Canvas", null);
			canvas.gameObject.AddComponent<Canvas>();
			var lobby = Make.Object("Lobby", null, typeof(AudioSource)).AddComponent<lobbyPseudo>();
			lobby.GetComponent<AudioSource>().clip = Make.Clip("tick", 0.1f);
			foreach (string character in Runners.Characters) lobby.charFaces_list.Add(Make.Sprite(character + "Face"));
			lobby.stars = new[] { Make.Sprite("star1"), Make.Sprite("star2"), Make.Sprite("star3") };
			lobby.title100m = Make.Text("Title100m", canvas, "100 Metres Dash").rectTransform;
			lobby.title110m = Make.Text("Title110m", canvas, "110 Metres Hurdles").rectTransform;
			lobby.loadingPanel = Make.Panel("LoadingPanel", canvas).gameObject;
			Make.Text("LoadingText", lobby.loadingPanel.transform, "Searching...");
			lobby.messageTXT = Make.Text("MessageTXT", canvas);

			var player1 = Make.Panel("Player1Panel", canvas);
			lobby.player1Panel = player1.gameObject;
			lobby.imgPlayer1 = Make.Image("ImgPlayer1", player1);
			lobby.namePlayer1 = Make.Text("NamePlayer1", player1);
			lobby.xpPlayer1 = Make.Text("XpPlayer1", player1);
			lobby.user1Star = Make.Image("User1Star", player1);

			var player2 = Make.Panel("Player2Panel", canvas);
			player2.gameObject.AddComponent<Animation>();
			lobby.player2Panel = player2.gameObject;
			lobby.imgPlayer2 = Make.Image("ImgPlayer2", player2);
			lobby.namePlayer2 = Make.Text("NamePlayer2", player2);
			lobby.imgXp2 = Make.Image("ImgXp2", player2);
			lobby.xpPlayer2 = Make.Text("XpPlayer2", player2);
			lobby.user2Star = Make.Image("User2Star", player2);

			lobby.VsText = Make.Text("VsText", canvas, "VS").gameObject;
			lobby.VsText.AddComponent<Animation>();
			Make.Button("BtnBack", canvas, lobby, "toMainMenu", label: "Back");
		}
	}
}
