using System.Linq;
using Xunit;

// The small components scenes and prefabs attach, on the start screen left up by a server that is down.
public class SceneComponentsTests
{
    [Fact]
    public void TheLogoBobsAndTurnsAndPopupButtonsShowTheHandCursor()
    {
        string[] screens = new PlayerRun().Run(TestServer.UnusedUrl(), "wait 2\nshow\nmouse 960 540\nwait 0.5\nshow\nmouse 10 10\nwait 0.1\nshow")
            .Split("-- EntryPoint\n").Skip(1).ToArray();
        string Logo(string screen) => screen.Split('\n').Single(l => l.StartsWith("Logo "));
        Assert.Contains(" turned ", Logo(screens[0]));
        Assert.NotEqual(Logo(screens[0]), Logo(screens[1]));
        Assert.DoesNotContain("cursor:", screens[0]);
        Assert.StartsWith("cursor: zingcursor_hand\n", screens[1]);
        Assert.DoesNotContain("cursor:", screens[2]);
    }
}
