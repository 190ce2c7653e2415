// Stand-in for the sign-in and leaderboard service: signing in always succeeds, posts are lines on standard output.
using System;

public class GoogleCloudSaveManager
{
    public bool Authenticating { get; }
    public bool Authenticated { get; private set; }

    public void Authenticate()
    {
        Authenticated = true;
        Console.WriteLine("sign-in: signed in");
    }

    public void PostToLeaderboardAndShow(int value)
    {
        Console.WriteLine("sign-in: posted " + value + " to the leaderboard");
    }
}
