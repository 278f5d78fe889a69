/*
 * Plays the tutorial frame by frame through Play and taps through its panel messages. The
 * demonstration part runs with gameMode 2 and must reach 33 in judgeCount[6] on its own. Eleven
 * timed taps then raise it to 44, after which the relaunched speeds and game mode must be back. A
 * second test checks that an empty optional message is dropped from the panel list.
 */
using UnityEngine;
using Xunit;

/// <summary>The tutorial.</summary>
public class TutorialJobTests
{
	static Play ToTutorial(Play p) { return p.ToMode().Run("tap 3 -2.1").UntilScene("Tutorial"); }

	/// <summary>Taps through every panel message until play resumes or the scene changes.</summary>
	static void ThroughPanels(Play p)
	{
		// The 3000 cap ends the loop even if no panel ever becomes interactable.
		for (int i = 0; i < 3000 && p.Scene == "Tutorial" && TutorialMainScript.gameStatus != 1; i++)
		{
			TutorialPanelScript panel = p.Find<TutorialPanelScript>();
			if (panel != null && panel.interactable) p.Run("tap 0 2");
			else p.host.Frame();
		}
	}

	[Fact]
	public void TutorialDemonstratesThenLetsThePlayerPlayAndRestoresSettings()
	{
		using (Play p = new Play())
		{
			// These non-default values must be restored once the tutorial ends.
			p.Relaunch(("sidespeed", 300), ("centerspeed", 250), ("gamemode", 1));
			ToTutorial(p);
			Assert.Equal(2, Session.gameMode);
			int lastExact = 0;
			while (Session.gameMode == 2 && p.Scene == "Tutorial")
			{
				ThroughPanels(p);
				while (TutorialMainScript.gameStatus == 1 && Session.gameMode == 2) p.host.Frame();
				// judgeCount[6] never drops from one demonstration round to the next.
				Assert.True(Session.judgeCount[6] >= lastExact);
				lastExact = Session.judgeCount[6];
			}
			Assert.Equal(33, Session.judgeCount[6]);
			Assert.NotEqual("<size=50>0</size>", p.Text("Score/Score Text"));
			ThroughPanels(p);
			Assert.Equal(0, Session.gameMode);
			for (int i = 0; i < 11; i++)
			{
				// Each tap waits until trackTime reaches 59000 + 500*i - 8, so 58992 for i=0 and
				// 63992 for i=10, capped at 600 frames.
				for (int f = 0; f < 600 && TutorialMainScript.trackTime < 59000 + 500 * i - 8; f++) p.host.Frame();
				p.Run(i % 2 == 0 ? "tap -0.5 -0.1" : "tap 0.5 0.1");
			}
			Assert.Equal(44, Session.judgeCount[6]);
			for (int i = 0; i < 1200 && TutorialMainScript.gameStatus != 3; i++) p.host.Frame();
			// One extra frame after gameStatus 3, before the settings are checked.
			p.host.Frame();
			Assert.Equal(300, Session.sideSpeed);
			Assert.Equal(250, Session.centerSpeed);
			Assert.Equal(1, Session.gameMode);
			ThroughPanels(p);
			p.UntilScene("Songs");
		}
	}

	[Fact]
	public void EmptyOptionalMessagesAreLeftOut()
	{
		using (Play p = new Play())
		{
			ToTutorial(p);
			for (int i = 0; i < 600 && p.Find<TutorialPanelScript>() == null; i++) p.host.Frame();
			// With tutorialbasic2 empty, only 3 messages are queued.
			Assert.Equal(3, p.Find<TutorialMainScript>().tutorialMsg.Count);
			// Restarts so the locale text can be changed before the scene is entered again.
			p.Start();
			p.Run("wait 0.1");
			DataManager.localeData["tutorialbasic2"].en = "Watch the dials.";
			ToTutorial(p);
			for (int i = 0; i < 600 && p.Find<TutorialPanelScript>() == null; i++) p.host.Frame();
			Assert.Equal(new[] { "Welcome to the tutorial.", "Watch how notes are hit.", "Watch the dials.", "Notes arrive at three dials." },
				p.Find<TutorialMainScript>().tutorialMsg.ToArray());
		}
	}
}
