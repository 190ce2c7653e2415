/*
 * Runs the game's leaderboard page against a ScoreboardServer on a free local port, whose address
 * reaches the game through the SCOREBOARD_URL environment variable. One test posts a second player
 * straight to the server, then opens the page and checks the list, the player's rank and the
 * server's count of entries. The other test points the game at a port where nothing listens and
 * expects the no-internet message. Both clear the variable in finally, so the address doesn't
 * outlive the test.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Xunit;

/// <summary>
/// The leaderboard page posting to the scoreboard server stand-in, through the Game scene.
/// </summary>
public class LeaderboardTests
{
    static string FreeUrl()
    {
        // Binding to port 0 lets the system pick an unused port, which is read back from the local
        // endpoint before the probe stops.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        return "http://localhost:" + port + "/";
    }

    [Fact]
    public async Task TwoPlayersPostAndTheListShowsBothInOrderWithThePostersRank()
    {
        string url = FreeUrl();
        var server = new ScoreboardServer(url);
        try
        {
            // Another device posts level 20, mixed with its key as the game does.
            string mixed = (20 ^ 77).ToString();
            // 20 ^ 77 is 89, so the form carries Level=89 and Key=77, with a lowercase hex SHA-256
            // of the id, 89 and 77 joined in that order.
            string hash = Convert.ToHexStringLower(SHA256.HashData(Encoding.UTF8.GetBytes("other-device" + mixed + "77")));
            (await new HttpClient().PostAsync(url, new StringContent("Id=other-device&Name=Sara&Level=" + mixed + "&Key=77&Hash=" + hash, Encoding.UTF8, "application/x-www-form-urlencoded"))).EnsureSuccessStatusCode();

            Environment.SetEnvironmentVariable("SCOREBOARD_URL", url);
            Session.StartLevel(12, 0);
            Session.Run("press Menu ShowPage LeaderboardPage", "wait 0.1");
            var shown = Session.Show().Replace("\n", " ");
            // The saved name starts as the Persian word for user, whatever the language.
            Assert.Contains("MyDegree: 2 MyName: کاربر MyLevel: 12 Degree: 1 Name: Sara Score: 20 Degree: 2 Name: کاربر Score: 12", shown);
            // The two entries are Sara's post and the one the game made when the page opened.
            Assert.Equal(2, server.Count);

            Session.StartLevel(12, 0);
            // An empty saved name must be refused before anything is posted, so the count stays at
            // 2.
            GlobalSettings.MyInstance.SavedName = "";
            Session.Run("press Menu ShowPage LeaderboardPage", "wait 0.1");
            Assert.Contains("Info: The name is not valid.", Session.Show());
            Assert.Equal(2, server.Count);
        }
        finally
        {
            server.Stop();
            Environment.SetEnvironmentVariable("SCOREBOARD_URL", null);
        }
    }

    [Fact]
    public void WithNoServerNoInternetIsShown()
    {
        // Nothing listens on this fresh port, so the connection fails and the page reports no
        // internet.
        Environment.SetEnvironmentVariable("SCOREBOARD_URL", FreeUrl());
        try
        {
            Session.StartLevel(12, 0);
            Session.Run("press Menu ShowPage LeaderboardPage", "wait 0.1");
            Assert.Contains("Info: No internet connection.", Session.Show());
        }
        finally
        {
            Environment.SetEnvironmentVariable("SCOREBOARD_URL", null);
        }
    }
}
