// What the job tests share: the start driven by typed commands, and what the player sees.
using System.Linq;
using UnityEngine;
using Xunit;

static class Game
{
    public static string Do(string command)
    {
        return HostGame.Do(command);
    }

    public static GameObject Go(string path)
    {
        return GameObject.Find(path);
    }

    // the number a digit display shows
    public static string Shows(string path)
    {
        return HostGame.Shown(Go(path));
    }

    public static bool Logged(string part, int from = 0)
    {
        return HostGame.Log.Skip(from).Any(l => l.Contains(part));
    }

    public static void NoException()
    {
        Assert.DoesNotContain(HostGame.Log, l => l.Contains("Exception"));
    }

    // Boot, then the title until its menu; the seed makes the stages and traps the same each run.
    public static void ToMenu(bool keepData = false, string lang = "en")
    {
        HostGame.Start(lang, keepData);
        Random.InitState(1);
        Do("wait 6");
    }

    // A run that jumps off a block, passes one flag and ends by the D key, until the result screen is up.
    public static void PlayToResult()
    {
        Do("click /TitleScene/Canvas/UI/btnPlay");
        Do("wait 1");
        Do("collide enter Player @Bar");
        Do("wait 0.2");
        Do("tap");
        Do("collide exit Player @Bar");
        Do("wait 3");
        Do("trigger enter Player STAGE_Flag0/STAGE_BasePoint/Block_Flag/flag");
        Do("wait 1");
        Do("key D");
        Do("wait 4");
    }
}
