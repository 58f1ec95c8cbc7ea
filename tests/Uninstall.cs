/*
 * Fakes an installed copy with empty files and a Dados folder. Escape must keep everything, while
 * Return must remove the page and the desktop link but keep Dados.
 */
using Xunit;

public class Uninstall {
    [Fact]
    public void RemovesAllButTheSavedDataOnlyWhenAsked() {
        string home = Box.Home(), dir = Box.Dir(home), exe = Path.Combine(dir, "WaterPoloManager.exe"), page = Path.Combine(dir, "game.html"), link = Path.Combine(home, "Desktop", "Water Polo Manager.lnk");
        Directory.CreateDirectory(Path.Combine(dir, "Dados"));
        Directory.CreateDirectory(Path.Combine(home, "Desktop"));
        foreach (string file in new[] { exe, page, link }) File.WriteAllText(file, "");
        Box.Run(home, "Escape", "--uninstall");
        Assert.True(File.Exists(exe) && File.Exists(page) && File.Exists(link));
        Assert.Equal(0, Box.Run(home, "Return", "--uninstall"));
        Assert.False(File.Exists(page) || File.Exists(link));
        Assert.True(Directory.Exists(Path.Combine(dir, "Dados")));
        // Right after the installer exits, exactly one .vbs file sits in home, which is also
        // TMPDIR; the wait then expects both the exe and that script to disappear.
        Assert.Single(Directory.GetFiles(home, "*.vbs"));
        Box.Wait(() => !File.Exists(exe) && Directory.GetFiles(home, "*.vbs").Length == 0);
    }
}
