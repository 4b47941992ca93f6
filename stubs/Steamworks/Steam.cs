// Stand-in for the Steam service (Steamworks.NET's SteamManager, SteamUserStats, SteamFriends and the leaderboard UI): kept in memory.
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;

public class SteamManager : MonoBehaviour
{
    /// The stand-in service is up whenever the host runs it.
    public static bool Initialized = true;
}

namespace Steamworks
{
    public static class SteamUserStats
    {
        public static readonly HashSet<string> Achievements = new HashSet<string>();
        private static readonly HashSet<string> Stored = new HashSet<string>();

        public static bool SetAchievement(string name)
        {
            Achievements.Add(name);
            return SteamManager.Initialized;
        }

        /// Stores what was set; each achievement is logged once, when it is first stored.
        public static bool StoreStats()
        {
            foreach (var a in Achievements.Where(a => Stored.Add(a)).ToList())
                Debug.Log("Steam: achievement unlocked " + a);
            return SteamManager.Initialized;
        }

        public static void Reset()
        {
            Achievements.Clear();
            Stored.Clear();
        }
    }

    public static class SteamFriends
    {
        public static string GetPersonaName()
        {
            return Environment.UserName;
        }
    }
}

namespace LapinerTools.Steam.UI
{
    /// <summary>
    /// Keeps the best score per board; downloads show the board's entries on its texts and in the log.
    /// </summary>
    public class SteamLeaderboardsUI : MonoBehaviour
    {
        public static readonly Dictionary<string, int> Boards = new Dictionary<string, int>();
        public TextMeshProUGUI[] entryTexts = new TextMeshProUGUI[0];

        public static void UploadScore(string leaderboardName, int score)
        {
            if (Boards.TryGetValue(leaderboardName, out var best) && best >= score) return;
            Boards[leaderboardName] = score;
            Debug.Log("Steam: leaderboard " + leaderboardName + " score " + score);
        }

        private void Show(string leaderboardName)
        {
            var entries = Boards.TryGetValue(leaderboardName, out var s)
                ? new[] {"1. " + Steamworks.SteamFriends.GetPersonaName() + " " + s}
                : new string[0];
            Debug.Log("Steam: leaderboard " + leaderboardName + ": " + (entries.Length == 0 ? "no entries" : string.Join(", ", entries)));
            for (var i = 0; i < entryTexts.Length; i++)
                entryTexts[i].SetText(i < entries.Length ? entries[i] : "");
        }

        public void DownloadScores(string leaderboardName)
        {
            Show(leaderboardName);
        }

        public void DownloadScoresAroundUser(string leaderboardName, int range)
        {
            Show(leaderboardName);
        }
    }
}
