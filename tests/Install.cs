/*
 * Checks installing and playing end to end. Escape at the first box leaves nothing behind, Return
 * copies the running exe and the page into the install folder, and --play passes the stub Edge an
 * app URL and a profile folder of its own.
 */
using Xunit;

public class Install {
    [Fact]
    public void CopiesItselfAndThePageOnlyWhenAsked() {
        string home = Box.Home(), dir = Box.Dir(home);
        Box.Edge(home);
        Box.Run(home, "Escape");
        Assert.False(Directory.Exists(dir));
        // Then it stops at the first shortcut, as Mono has no COM; that box is answered too.
        Box.Run(home, "Return Return");
        Assert.Equal(File.ReadAllBytes(Box.Exe), File.ReadAllBytes(Path.Combine(dir, "WaterPoloManager.exe")));
        Assert.Equal(File.ReadAllBytes(Box.Page), File.ReadAllBytes(Path.Combine(dir, "game.html")));
    }

    [Fact]
    public void PlayOpensThePageInItsOwnProfile() {
        string home = Box.Home(), dir = Box.Dir(home), args = Path.Combine(dir, "Dados", "args");
        Box.Edge(home);
        Box.Run(home, "Return Return");
        // With no keys, Run expects --play to exit with code 0 without showing a box.
        Assert.Equal(0, Box.Run(home, "", "--play"));
        // The args file may appear after Run returns, so it is polled for.
        Box.Wait(() => File.Exists(args));
        // In the URL, spaces become %20 ("Water Polo Manager" becomes "Water%20Polo%20Manager"),
        // while the profile path keeps them as they are.
        Assert.Equal(new[] { "--app=file://" + dir.Replace(" ", "%20") + "/game.html", "--user-data-dir=" + dir + "/Dados" }, File.ReadAllLines(args));
    }

    [Fact]
    public void PlayWithoutEdgeSaysSoAndStartsNothing() {
        string home = Box.Home();
        // Without Edge, a single Return answers the box, and the exit code is still 0.
        Assert.Equal(0, Box.Run(home, "Return", "--play"));
        Assert.False(Directory.Exists(Box.Dir(home)));
    }
}
