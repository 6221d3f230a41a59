/*
 * Reads the saved attempt counts for 24 levels and submits one of them to a leaderboard on
 * request. Start copies each PlayerPrefs key attemptsN into the matching levelScoreN field, so the
 * fields hold the values saved when the component started. Each ScoreSendN opens the platform
 * leaderboard UI through Unity's Social API and reports levelScoreN under the ID Attempts_N, with
 * HighScoreCheck logging the result. Level N ties together key attemptsN, field levelScoreN,
 * method ScoreSendN and ID Attempts_N, so adding a level means adding all four by hand.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;

[System.Serializable]
public class LevelLeader : MonoBehaviour
{
	/// <summary>
	/// One field per level from 1 to 24, each holding that level's saved attempt count; being
	/// public, they are serialized and visible in the Inspector.
	/// </summary>
	public int levelScore1;
	public int levelScore2;
	public int levelScore3;
	public int levelScore4;
	public int levelScore5;
	public int levelScore6;
	public int levelScore7;
	public int levelScore8;
	public int levelScore9;
	public int levelScore10;
	public int levelScore11;
	public int levelScore12;
	public int levelScore13;
	public int levelScore14;
	public int levelScore15;
	public int levelScore16;
	public int levelScore17;
	public int levelScore18;
	public int levelScore19;
	public int levelScore20;
	public int levelScore21;
	public int levelScore22;
	public int levelScore23;
	public int levelScore24;
	
	/// <summary>
	/// PlayerPrefs.GetInt returns 0 for a key that was never saved, so a level with no stored count
	/// reads as 0 attempts. Values written to PlayerPrefs after Start are not seen here until the
	/// component starts again.
	/// </summary>
	public void Start () 
	{
		// The key's number matches the field's number; a key that does not match a saved one loads
		// 0 without any error.
		levelScore1 = PlayerPrefs.GetInt("attempts1");
		levelScore2 = PlayerPrefs.GetInt("attempts2");
		levelScore3 = PlayerPrefs.GetInt("attempts3");
		levelScore4 = PlayerPrefs.GetInt("attempts4");
		levelScore5 = PlayerPrefs.GetInt("attempts5");
		levelScore6 = PlayerPrefs.GetInt("attempts6");
		levelScore7 = PlayerPrefs.GetInt("attempts7");
		levelScore8 = PlayerPrefs.GetInt("attempts8");
		levelScore9 = PlayerPrefs.GetInt("attempts9");
		levelScore10 = PlayerPrefs.GetInt("attempts10");
		levelScore11 = PlayerPrefs.GetInt("attempts11");
		levelScore12 = PlayerPrefs.GetInt("attempts12");
		levelScore13 = PlayerPrefs.GetInt("attempts13");
		levelScore14 = PlayerPrefs.GetInt("attempts14");
		levelScore15 = PlayerPrefs.GetInt("attempts15");
		levelScore16 = PlayerPrefs.GetInt("attempts16");
		levelScore17 = PlayerPrefs.GetInt("attempts17");
		levelScore18 = PlayerPrefs.GetInt("attempts18");
		levelScore19 = PlayerPrefs.GetInt("attempts19");
		levelScore20 = PlayerPrefs.GetInt("attempts20");
		levelScore21 = PlayerPrefs.GetInt("attempts21");
		levelScore22 = PlayerPrefs.GetInt("attempts22");
		levelScore23 = PlayerPrefs.GetInt("attempts23");
		levelScore24 = PlayerPrefs.GetInt("attempts24");
	}

	public void Update () 
	{

	}

	/// <summary>
	/// Reports level 1; the method takes no arguments, so it can be bound as a parameterless event
	/// handler.
	/// </summary>
	public void ScoreSend1() {
		Social.ShowLeaderboardUI();
		// The int field widens to long because Social.ReportScore takes a long score, so 37
		// attempts is reported as 37.
		long myScore = levelScore1;
		// Attempts_1 has to match a leaderboard ID known to the active social platform;
		// HighScoreCheck receives the outcome as a bool.
		Social.ReportScore(myScore,"Attempts_1",HighScoreCheck);
	}

	/// <summary>
	/// Levels 2 to 24 repeat the same three steps with their own field and Attempts_N ID.
	/// </summary>
	public void ScoreSend2() {
		Social.ShowLeaderboardUI();
		long myScore = levelScore2;
		Social.ReportScore(myScore,"Attempts_2",HighScoreCheck);
	}

	public void ScoreSend3() {
		Social.ShowLeaderboardUI();
		long myScore = levelScore3;
		Social.ReportScore(myScore,"Attempts_3",HighScoreCheck);
	}

	public void ScoreSend4() {
		Social.ShowLeaderboardUI();
		long myScore = levelScore4;
		Social.ReportScore(myScore,"Attempts_4",HighScoreCheck);
	}

	public void ScoreSend5() {
		Social.ShowLeaderboardUI();
		long myScore = levelScore5;
		Social.ReportScore(myScore,"Attempts_5",HighScoreCheck);
	}

	public void ScoreSend6() {
		Social.ShowLeaderboardUI();
		long myScore = levelScore6;
		Social.ReportScore(myScore,"Attempts_6",HighScoreCheck);
	}

	public void ScoreSend7() {
		Social.ShowLeaderboardUI();
		long myScore = levelScore7;
		Social.ReportScore(myScore,"Attempts_7",HighScoreCheck);
	}

	public void ScoreSend8() {
		Social.ShowLeaderboardUI();
		long myScore = levelScore8;
		Social.ReportScore(myScore,"Attempts_8",HighScoreCheck);
	}

	public void ScoreSend9() {
		Social.ShowLeaderboardUI();
		long myScore = levelScore9;
		Social.ReportScore(myScore,"Attempts_9",HighScoreCheck);
	}

	public void ScoreSend10() {
		Social.ShowLeaderboardUI();
		long myScore = levelScore10;
		Social.ReportScore(myScore,"Attempts_10",HighScoreCheck);
	}

	public void ScoreSend11() {
		Social.ShowLeaderboardUI();
		long myScore = levelScore11;
		Social.ReportScore(myScore,"Attempts_11",HighScoreCheck);
	}

	public void ScoreSend12() {
		Social.ShowLeaderboardUI();
		long myScore = levelScore12;
		Social.ReportScore(myScore,"Attempts_12",HighScoreCheck);
	}

	public void ScoreSend13() {
		Social.ShowLeaderboardUI();
		long myScore = levelScore13;
		Social.ReportScore(myScore,"Attempts_13",HighScoreCheck);
	}

	public void ScoreSend14() {
		Social.ShowLeaderboardUI();
		long myScore = levelScore14;
		Social.ReportScore(myScore,"Attempts_14",HighScoreCheck);
	}

	public void ScoreSend15() {
		Social.ShowLeaderboardUI();
		long myScore = levelScore15;
		Social.ReportScore(myScore,"Attempts_15",HighScoreCheck);
	}

	public void ScoreSend16() {
		Social.ShowLeaderboardUI();
		long myScore = levelScore16;
		Social.ReportScore(myScore,"Attempts_16",HighScoreCheck);
	}

	public void ScoreSend17() {
		Social.ShowLeaderboardUI();
		long myScore = levelScore17;
		Social.ReportScore(myScore,"Attempts_17",HighScoreCheck);
	}

	public void ScoreSend18() {
		Social.ShowLeaderboardUI();
		long myScore = levelScore18;
		Social.ReportScore(myScore,"Attempts_18",HighScoreCheck);
	}

	public void ScoreSend19() {
		Social.ShowLeaderboardUI();
		long myScore = levelScore19;
		Social.ReportScore(myScore,"Attempts_19",HighScoreCheck);
	}

	public void ScoreSend20() {
		Social.ShowLeaderboardUI();
		long myScore = levelScore20;
		Social.ReportScore(myScore,"Attempts_20",HighScoreCheck);
	}

	public void ScoreSend21() {
		Social.ShowLeaderboardUI();
		long myScore = levelScore21;
		Social.ReportScore(myScore,"Attempts_21",HighScoreCheck);
	}

	public void ScoreSend22() {
		Social.ShowLeaderboardUI();
		long myScore = levelScore22;
		Social.ReportScore(myScore,"Attempts_22",HighScoreCheck);
	}

	public void ScoreSend23() {
		Social.ShowLeaderboardUI();
		long myScore = levelScore23;
		Social.ReportScore(myScore,"Attempts_23",HighScoreCheck);
	}

	/// <summary>
	/// Last level; the IDs run from Attempts_1 to Attempts_24 with no gaps.
	/// </summary>
	public void ScoreSend24() {
		Social.ShowLeaderboardUI();
		long myScore = levelScore24;
		Social.ReportScore(myScore,"Attempts_24",HighScoreCheck);
	}
	/// <summary>
	/// Static callback shared by every ScoreSendN; it only writes a log line, so a failed
	/// submission is not retried or shown to the player.
	/// </summary>
	public static void HighScoreCheck (bool result) {
		if (result)
			Debug.Log ("score submission successful");
		else
			Debug.Log ("score submission failed");
	}
}
