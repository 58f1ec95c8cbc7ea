/*
 * Checks --verify-payload. Given a writable path, it writes a byte-for-byte copy of game.html and
 * exits with 0; when the parent folder is missing, it shows one box and exits with 1.
 */
using Xunit;

public class Payload {
    [Fact]
    public void WritesThePage() {
        string home = Box.Home(), file = Path.Combine(home, "page.html");
        Assert.Equal(0, Box.Run(home, "", "--verify-payload", file));
        Assert.Equal(File.ReadAllBytes(Box.Page), File.ReadAllBytes(file));
    }

    [Fact]
    public void FailsWithABoxAndCodeOne() {
        string home = Box.Home();
        Assert.Equal(1, Box.Run(home, "Return", "--verify-payload", Path.Combine(home, "none", "page.html")));
    }
}
