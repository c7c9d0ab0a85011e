// Stand-in for the Google Play games plug-in's sign-in and leaderboards: scores kept in memory, no network.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public enum GPBoardTimeSpan { ALL_TIME }
public enum GPCollectionType { GLOBAL }

public class GooglePlayResult
{
	public bool IsSucceeded { get; }
	public GooglePlayResult(bool succeeded) { IsSucceeded = succeeded; }
}

public class GooglePlayerTemplate
{
	public string playerId;
	public string name;
	public GooglePlayerTemplate(string playerId, string name) { this.playerId = playerId; this.name = name; }
}

public class GPScore
{
	public int Rank;
	public long LongScore;
	public string playerId;
	public GooglePlayerTemplate Player;
}

public class GPLeaderBoard
{
	readonly string currentPlayerId;
	List<GPScore> scores = new List<GPScore>();

	public GPLeaderBoard(string currentPlayerId) { this.currentPlayerId = currentPlayerId; }

	// Keeps each player's best (lowest, as for lap times) score; ranks run 1.. by ascending score.
	public void Submit(GooglePlayerTemplate player, long score)
	{
		GPScore s = scores.Find(x => x.playerId == player.playerId);
		if (s == null)
			scores.Add(new GPScore { playerId = player.playerId, Player = player, LongScore = score });
		else if (score < s.LongScore)
			s.LongScore = score;
		scores = scores.OrderBy(x => x.LongScore).ToList();
		for (int i = 0; i < scores.Count; i++)
			scores[i].Rank = i + 1;
	}

	public GPScore GetCurrentPlayerScore(GPBoardTimeSpan span, GPCollectionType collection)
	{
		return scores.Find(x => x.playerId == currentPlayerId);
	}

	public GPScore GetScore(int index, GPBoardTimeSpan span, GPCollectionType collection)
	{
		return index >= 0 && index < scores.Count ? scores[index] : null;
	}
}

public class GooglePlayManager : MonoBehaviour
{
	public static event Action<GooglePlayResult> ActionLeaderboardsLoaded;
	public static event Action<GooglePlayResult> ActionScoresListLoaded;

	// Stand-in setting for the host: the sign-in state.
	public static bool signedIn = true;

	public readonly GooglePlayerTemplate player = new GooglePlayerTemplate("me", "Player");
	readonly Dictionary<string, GPLeaderBoard> boards = new Dictionary<string, GPLeaderBoard>();
	readonly Dictionary<string, GooglePlayerTemplate> players = new Dictionary<string, GooglePlayerTemplate>();

	// Submitting needs a signed-in player, as the service does.
	public void SubmitScore(string leaderboardId, long score)
	{
		if (signedIn)
			GetLeaderBoard(leaderboardId).Submit(player, score);
	}

	public void LoadLeaderBoards()
	{
		ActionLeaderboardsLoaded?.Invoke(new GooglePlayResult(signedIn));
	}

	public void LoadTopScores(string leaderboardId, GPBoardTimeSpan span, GPCollectionType collection, int maxResults)
	{
		// maxResults, span and collection are ignored here, and the event fires at once with the
		// sign-in state. The plug-in instead requests up to maxResults scores from the Google Play
		// Games service and reports when the reply arrives.
		ActionScoresListLoaded?.Invoke(new GooglePlayResult(signedIn));
	}

	public GPLeaderBoard GetLeaderBoard(string leaderboardId)
	{
		if (!boards.TryGetValue(leaderboardId, out GPLeaderBoard board))
			boards[leaderboardId] = board = new GPLeaderBoard(player.playerId);
		return board;
	}

	public GooglePlayerTemplate GetPlayerById(string playerId)
	{
		if (playerId == player.playerId)
			return player;
		return players.TryGetValue(playerId, out GooglePlayerTemplate p) ? p : null;
	}

	// Stand-in only: the host adds another player's score (and so makes the player known).
	public void AddScore(string leaderboardId, GooglePlayerTemplate other, long score)
	{
		players[other.playerId] = other;
		GetLeaderBoard(leaderboardId).Submit(other, score);
	}
}
