using UnityEngine;
using UnityEngine.UI;

namespace Play
{
	/// <summary>
	/// The chest strip: chestManager on "Chests" under the Canvas, three chests whose children it finds by name
	/// (suffixed with the chest's number, which its button's parent ends in), the prize reveal (prizeGui), the
	/// pay-to-open question and the not-enough message.
	/// </summary>
	public static partial class MainMenu
	{
		static RectTransform chestStrip;

		// Built before the account, so the chests' Start has found their parts when the sign-in starts them.
		static void BuildChests()
		{
			var strip = chestStrip = Make.Panel("Chests", canvas);
			var manager = strip.gameObject.AddComponent<chestManager>();
			manager.blockPanel = Make.Panel("ChestBlock", strip);
			manager.currencyIcon = new[] { Make.Sprite("coin"), Make.Sprite("gem") };
			manager.chests = new RectTransform[3];
			for (int i = 0; i < 3; i++)
			{
				var chest = manager.chests[i] = Make.Panel("Chest" + i, strip);
				Make.Image("bgimage" + i, chest);
				Make.Image("bgchest" + i, chest);
				Make.Image("chestimage" + i, chest).gameObject.AddComponent<Animator>();
				Make.Text("state" + i, chest).gameObject.AddComponent<Animation>();
				Make.Text("price" + i, chest);
				Make.Image("currency" + i, chest);
				Make.Text("timerhour" + i, chest);
				Make.Text("texth" + i, chest);
				Make.Text("timerminute" + i, chest);
				Make.Text("textm" + i, chest);
				Make.Text("textready" + i, chest, "Ready!");
				Make.Text("textagain" + i, chest, "Try again later");
				Make.Object("ChestFX" + i, chest, typeof(ParticleSystem));
				Make.Panel("loadingpanel" + i, chest);
				Make.Button("BtnChest" + i, chest, manager, "onClickChestButton", label: "Chest " + (i + 1));
			}

			// the reveal: the chest opening, then each prize; a tap anywhere moves on
			var reveal = Make.Panel("PrizePanel", canvas, false);
			manager.prizePanel = reveal;
			reveal.gameObject.AddComponent<AudioSource>();
			var prizes = reveal.gameObject.AddComponent<prizeGui>();
			Make.Button("BtnTapPrize", reveal, prizes, "onTouchScreen", label: "Tap");
			prizes.chestGO = Make.Object("PrizeChest", reveal, typeof(Animator), typeof(AudioSource));
			Make.Object("PrizeLight", prizes.chestGO.transform, typeof(Light), typeof(AudioSource), typeof(playSound)).GetComponent<AudioSource>().clip = Make.Clip("shine");
			prizes.fxparticleGO = Make.Object("PrizeFX", reveal, typeof(ParticleSystem));
			prizes.prizePanel = Make.Panel("PrizeShow", reveal);
			prizes.prizePanel.gameObject.AddComponent<Animator>();
			prizes.textType = Make.Text("PrizeType", prizes.prizePanel);
			prizes.textAmount = Make.Text("PrizeAmount", prizes.prizePanel);
			prizes.prizeImage = Make.Image("PrizeImage", prizes.prizePanel);
			prizes.backImage = Make.Image("PrizeBack", prizes.prizePanel);
			prizes.prizeIcon = manager.currencyIcon;
			prizes.prizeSounds = new[] { Make.Clip("coins"), Make.Clip("gems") };
			Make.Fill(prizes);

			// pay to open a counting chest, or not enough to pay
			var pay = manager.payPanel = Make.Panel("PayPanel", canvas, false);
			Make.Text("PayText", pay, "Open this chest now?");
			var payButton = Make.Button("BtnPay", pay, manager, "payButton", label: "Pay");
			payButton.onClick.AddPersistentListener(pay.gameObject, "SetActive", false);
			Make.Button("BtnClosePay", pay, pay.gameObject, "SetActive", false, "Cancel");
			var message = manager.messagePanel = Make.Panel("MessagePanel", canvas, false);
			Make.Text("MessageText", message, "Not enough to open this chest");
			Make.Button("BtnCloseMessage", message, message.gameObject, "SetActive", false, "Ok");
		}
	}
}
