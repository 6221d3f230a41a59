/*
 * Tests the per-level best-attempt records and the leaderboard reporting. The first test adds
 * every LoadBest script to a goal trigger and plays it once with the cube and once with the
 * avatar. PlayerPrefs is shared between the two runs, so the avatar run must keep the cube's
 * better record. The second test checks that LevelLeader reports each stored attempt count and
 * that the three unlockers report and save their level when the player enters them.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class RecordTests : SceneTest
{
    /// <summary>
    /// Builds a rig tagged Player, with a BoxCollider, a Player component and a Text that shows the
    /// best attempt count.
    /// </summary>
    static GameObject Rig(string name)
    {
        var player = Make<BoxCollider>(name, default, "Player").gameObject.AddComponent<Player>();
        player.BestAttempts = Make<Text>(name + "Best");
        return player.gameObject;
    }

    [Fact]
    public void EachLevelKeepsTheFewestAttemptsForCubeAndAvatar()
    {
        // Collects every type whose name starts with "LoadBest"; the count of 22 means a script
        // added or removed from that set fails the test.
        var levels = typeof(Player).Assembly.GetTypes().Where(t => t.Name.StartsWith("LoadBest")).ToList();
        Assert.Equal(22, levels.Count);
        foreach (var type in levels)
            foreach (string mode in new[] { "PlayNormal", "PlaySOLBENIX" })
            {
                Assert.Empty(Host.errors);
                Host.NewScene();
                // Both mode keys are cleared so that only the chosen mode is set; the attempts
                // keys are kept on purpose, so the second mode runs against the first mode's
                // record.
                PlayerPrefs.DeleteKey("PlayNormal");
                PlayerPrefs.DeleteKey("PlaySOLBENIX");
                PlayerPrefs.SetInt(mode, 1);
                var rigs = Make<CheckPlayerOrCube>("Players");
                rigs.PlayerCube = Rig("Cube");
                rigs.Avatar = Rig("Avatar");
                var rig = mode == "PlayNormal" ? rigs.PlayerCube : rigs.Avatar;
                Trigger("Enemy", 10, "Enemy");
                var goal = Trigger("Goal", 20).AddComponent(type);
                // Some scripts take the CheckPlayerOrCube holder through a field named obj, and
                // the rest take the active rig's Player through a field named player.
                if (type.GetField("obj") != null) type.GetField("obj").SetValue(goal, rigs);
                else type.GetField("player").SetValue(goal, rig.GetComponent<Player>());
                Host.Step();
                // Strips the 8-character "LoadBest" prefix, so a type named LoadBest5 reads and
                // writes "attempts5".
                string key = "attempts" + type.Name.Substring(8);
                int stored = PlayerPrefs.GetInt(key);
                // A box that isn't the player passes through the goal, and the stored record must
                // stay as it was.
                PassOther(20);
                Assert.Equal(stored, PlayerPrefs.GetInt(key));
                // The cube finishes first after 2 deaths; the avatar's later run with 3 deaths keeps that best.
                for (int d = mode == "PlayNormal" ? 2 : 3; d > 0; d--)
                {
                    // Entering the enemy at x=10 and going back to x=0 is one death.
                    MoveTo(rig, 10);
                    MoveTo(rig, 0);
                }
                MoveTo(rig, 20);
                // The cube reaches the goal on attempt 3 after 2 deaths and stores 3; the avatar
                // reaches it on attempt 4 after 3 deaths, so the stored 3 stays.
                Assert.Equal(3, PlayerPrefs.GetInt(key));
                Assert.Equal("3", rig.GetComponent<Player>().BestAttempts.text);
            }
    }

    [Fact]
    public void LevelLeaderReportsEachLevelsAttemptsAndTheUnlockersSaveTheLevel()
    {
        // Seeds attempts1 to attempts24 with 101 to 124, so each reported value shows which key it
        // came from.
        for (int n = 1; n <= 24; n++) PlayerPrefs.SetInt("attempts" + n, 100 + n);
        Social.reported.Clear();
        Social.leaderboardShown = 0;
        var leader = Make<LevelLeader>("LevelLeader");
        for (int k = 1; k <= 3; k++)
        {
            // Finds Level1_Unlocker to Level3_Unlocker by name and puts each at x=10, 20 and 30,
            // all pointing at the one LevelLeader.
            var type = typeof(LevelLeader).Assembly.GetType("Level" + k + "_Unlocker");
            type.GetField("obj").SetValue(Trigger(type.Name, 10 * k).AddComponent(type), leader);
        }
        var cube = Make<BoxCollider>("Cube", default, "Player").gameObject;
        Host.Step();
        // Boxes that aren't tagged Player enter all three unlockers, and nothing may be reported.
        PassOther(10, 20, 30);
        Assert.Empty(Social.reported);
        for (int n = 1; n <= 24; n++)
        {
            // ScoreSend1 to ScoreSend24 are called by reflection, and each must report
            // "Attempts_n" with its stored value.
            typeof(LevelLeader).GetMethod("ScoreSend" + n).Invoke(leader, null);
            Assert.Equal(("Attempts_" + n, 100L + n), Social.reported.Last());
        }
        for (int k = 1; k <= 3; k++)
        {
            MoveTo(cube, 10 * k);
            Assert.Equal(("Attempts_" + k, 100L + k), Social.reported.Last());
            // Entering unlocker k stores k under SavedLevelk.
            Assert.Equal(k, PlayerPrefs.GetInt("SavedLevel" + k));
        }
        // 27 is the 24 ScoreSend calls plus the 3 unlocker entries, so each of these shows the
        // leaderboard exactly once.
        Assert.Equal(27, Social.leaderboardShown);
    }
}
