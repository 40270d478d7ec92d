// Stands in for the game's server (a game's server is not rebuilt): one player's state, kept in memory
// and changed only by the requests, with its lives clock and daily-visit count.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;
using Amf;

namespace GameServerStub
{
	public class PlayerState
	{
		/// <summary>The server's own id; a guest's mobileId.</summary>
		public string UserId;
		public string DeviceId;
		public string FbId;
		public string Username;
		public string PhotoPath;
		public int CurrentLevel;
		public int MaxLevel;
		public int Coins;
		public int Cash;
		public int Value;
		/// <summary>Level id to its best {score, stars}, cleared levels only.</summary>
		public readonly SortedDictionary<int, int[]> Best = new SortedDictionary<int, int[]>();
		public readonly SortedSet<int> Areas = new SortedSet<int>();
		public readonly Dictionary<string, int> Boosters = new Dictionary<string, int>();

		public int Lives;
		public int LifeSlots;
		/// <summary>Seconds per regenerated life.</summary>
		public int LifeTimeDelta;
		/// <summary>When the life now regenerating started; null while lives are full.</summary>
		public DateTime? RegenStart;
		public DateTime UnlimitedUntil;

		public DateTime? LastVisit;
		public int Consecutive;

		/// <summary>For GameServer.StateFile.</summary>
		[JsonConstructor]
		PlayerState()
		{
		}

		public PlayerState(string userId, JsonElement start)
		{
			UserId = userId;
			PhotoPath = start.GetProperty("photoPath").GetString();
			CurrentLevel = start.GetProperty("currentLevel").GetInt32();
			MaxLevel = start.GetProperty("maxLevel").GetInt32();
			Coins = start.GetProperty("coins").GetInt32();
			Cash = start.GetProperty("cash").GetInt32();
			Value = start.GetProperty("value").GetInt32();
			foreach (string area in start.GetProperty("maps").GetString().Split(','))
				Areas.Add(int.Parse(area));
			Lives = start.GetProperty("lives").GetInt32();
			LifeSlots = start.GetProperty("lifeSlots").GetInt32();
			LifeTimeDelta = start.GetProperty("lifeTimeDelta").GetInt32();
			foreach (JsonProperty booster in start.GetProperty("boosters").EnumerateObject())
				Boosters[booster.Name] = booster.Value.GetInt32();
		}

		#region lives clock
		/// <summary>
		/// Adds the lives regenerated since RegenStart, one per LifeTimeDelta seconds, up to the slots.
		/// </summary>
		public void CatchUp(DateTime now)
		{
			if (Lives >= LifeSlots)
			{
				RegenStart = null;
				return;
			}
			if (RegenStart == null) RegenStart = now;
			int gained = (int)((now - RegenStart.Value).TotalSeconds / LifeTimeDelta);
			if (gained <= 0) return;
			Lives = Math.Min(LifeSlots, Lives + gained);
			RegenStart = Lives >= LifeSlots ? (DateTime?)null : RegenStart.Value.AddSeconds(gained * LifeTimeDelta);
		}

		/// <summary>While unlimited lives run, playing costs none.</summary>
		public void RemoveLife(DateTime now)
		{
			CatchUp(now);
			if (UnlimitedUntil > now || Lives <= 0) return;
			Lives--;
			CatchUp(now);
		}

		public void AddLife(DateTime now)
		{
			CatchUp(now);
			Lives = Math.Min(LifeSlots, Lives + 1);
			CatchUp(now);
		}

		public void Refill()
		{
			Lives = LifeSlots;
			RegenStart = null;
		}

		public void AddSlotAndRefill()
		{
			LifeSlots++;
			Refill();
		}

		public void AddUnlimited(int seconds, DateTime now)
		{
			UnlimitedUntil = (UnlimitedUntil > now ? UnlimitedUntil : now).AddSeconds(seconds);
		}

		/// <summary>
		/// lives, lifeSlots, lifeTimeDelta, lifeTimeLeft (seconds to the next life, at least 1 while
		/// not full, else 0) and freeLives (seconds of unlimited lives left), all integers.
		/// </summary>
		public Amf3Array LivesBlock(DateTime now)
		{
			CatchUp(now);
			int left = 0;
			if (Lives < LifeSlots)
				left = Math.Max(1, LifeTimeDelta - (int)(now - RegenStart.Value).TotalSeconds);
			var block = new Amf3Array();
			block.Add("lives", Lives);
			block.Add("lifeSlots", LifeSlots);
			block.Add("lifeTimeDelta", LifeTimeDelta);
			block.Add("lifeTimeLeft", left);
			block.Add("freeLives", UnlimitedUntil > now ? (int)Math.Ceiling((UnlimitedUntil - now).TotalSeconds) : 0);
			return block;
		}
		#endregion

		/// <summary>
		/// A visit on a new calendar day (UTC) gives the daily bonus; consecutive counts the days in a
		/// row, starting again at 1 after a missed day. A new player's first day gives none.
		/// </summary>
		public bool Visit(DateTime now)
		{
			bool bonus = false;
			if (LastVisit == null) Consecutive = 1;
			else if (LastVisit.Value.Date != now.Date)
			{
				Consecutive = LastVisit.Value.Date == now.Date.AddDays(-1) ? Consecutive + 1 : 1;
				bonus = true;
			}
			LastVisit = now;
			return bonus;
		}

		/// <summary>
		/// Coins and cash move by the diffs; a cleared level keeps its best score and stars and opens
		/// the next level (when there is one) and that level's area.
		/// </summary>
		public void SaveResult(int levelNo, int score, int stars, bool cleared, int coinsDiff, int cashDiff, GameData data)
		{
			Coins += coinsDiff;
			Cash += cashDiff;
			if (!cleared) return;
			int[] best;
			if (!Best.TryGetValue(levelNo, out best)) Best[levelNo] = best = new int[2];
			best[0] = Math.Max(best[0], score);
			best[1] = Math.Max(best[1], stars);
			int next = levelNo + 1;
			if (data.LevelAreas.ContainsKey(next))
			{
				MaxLevel = Math.Max(MaxLevel, next);
				CurrentLevel = Math.Max(CurrentLevel, next);
				Areas.Add(data.LevelAreas[next]);
			}
		}

		public int OverallScore()
		{
			return Best.Values.Sum(b => b[0]);
		}

		/// <summary>"score-stars" per level from 1 to the highest cleared one, "0-0" for gaps.</summary>
		public string HighScores()
		{
			int last = Best.Count == 0 ? 0 : Best.Keys.Max();
			var parts = new List<string>();
			for (int level = 1; level <= last; level++)
			{
				int[] best;
				parts.Add(Best.TryGetValue(level, out best) ? best[0] + "-" + best[1] : "0-0");
			}
			return string.Join(",", parts);
		}

		public string Maps()
		{
			return string.Join(",", Areas);
		}

		/// <summary>Every key FillData reads.</summary>
		public Amf3Object UserData()
		{
			var user = new Amf3Object();
			user["userId"] = UserId;
			user["username"] = Username;
			user["photoPath"] = PhotoPath;
			user["currentLevel"] = CurrentLevel;
			user["maxLevel"] = MaxLevel;
			user["overallScore"] = OverallScore();
			user["coins"] = Coins;
			user["cash"] = Cash;
			user["value"] = Value;
			user["highScores"] = HighScores();
			user["maps"] = Maps();
			return user;
		}

		/// <summary>A friend's progress; userId is the Facebook id the client matches.</summary>
		public Amf3Object FriendData()
		{
			var friend = new Amf3Object();
			friend["userId"] = FbId;
			friend["maxLevel"] = MaxLevel;
			friend["overallScore"] = OverallScore();
			friend["highScores"] = HighScores();
			return friend;
		}

		/// <summary>
		/// Takes in a guest's progress: the better level progress, scores and areas, and the sum of
		/// coins, cash and booster stock. Lives stay this player's.
		/// </summary>
		public void MergeFrom(PlayerState guest)
		{
			MaxLevel = Math.Max(MaxLevel, guest.MaxLevel);
			CurrentLevel = Math.Max(CurrentLevel, guest.CurrentLevel);
			foreach (var pair in guest.Best)
			{
				int[] best;
				if (!Best.TryGetValue(pair.Key, out best)) Best[pair.Key] = best = new int[2];
				best[0] = Math.Max(best[0], pair.Value[0]);
				best[1] = Math.Max(best[1], pair.Value[1]);
			}
			Areas.UnionWith(guest.Areas);
			Coins += guest.Coins;
			Cash += guest.Cash;
			foreach (var pair in guest.Boosters)
			{
				int count;
				Boosters.TryGetValue(pair.Key, out count);
				Boosters[pair.Key] = count + pair.Value;
			}
		}
	}
}
