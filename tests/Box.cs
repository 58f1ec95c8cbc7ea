/*
 * Test helpers for the installer. Home gives each test an empty folder that serves as both HOME
 * and TMPDIR, so installed files and temp scripts land where the test can inspect them. Dir and
 * Edge set up paths and a stub browser inside it. Run starts the process, waits for each new
 * window, answers it, and returns the exit code.
 */
using System.Diagnostics;
using Xunit;

// The runs share one display, so one box at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Runs the built installer with mono as a user would, in a home of its own that is also its temp
// folder, and answers each box it shows with the next of the keys.
static class Box {
    public static string Exe = Path.Combine(AppContext.BaseDirectory, "Installer.exe"), Page = Path.Combine(AppContext.BaseDirectory, "game.html");

    /// <summary>
    /// Each call makes a new folder in the system temp path, named with a GUID, so one run never
    /// sees another's files.
    /// </summary>
    public static string Home() => Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "installer-test-" + Guid.NewGuid().ToString("N"))).FullName;

    /// <summary>
    /// Only builds the path where the tests expect the install to go; nothing is created.
    /// </summary>
    public static string Dir(string home) => Path.Combine(home, ".local", "share", "FENDATRO", "Water Polo Manager");

    /// <summary>
    /// File.Copy throws if the stub already exists, so call this once per home.
    /// </summary>
    public static void Edge(string home) {
        string dir = Directory.CreateDirectory(Path.Combine(home, ".local", "share", "Microsoft", "Edge", "Application")).FullName;
        File.Copy(Path.Combine(AppContext.BaseDirectory, "stubs", "msedge.exe"), Path.Combine(dir, "msedge.exe"));
    }

    public static int Run(string home, string keys, params string[] args) {
        var info = new ProcessStartInfo("mono", new[] { Exe }.Concat(args));
        // TMPDIR is set to home too, so temp files such as the .vbs counted by the uninstall test
        // appear inside home.
        info.Environment["HOME"] = info.Environment["TMPDIR"] = home;
        // The stubs folder goes first on PATH, so its programs shadow any system ones with the
        // same name.
        info.Environment["PATH"] = Path.Combine(AppContext.BaseDirectory, "stubs") + ":" + info.Environment["PATH"];
        var p = Process.Start(info);
        try {
            var seen = new List<string>();
            // Keys are answered in order, one per new window: "Return Return" answers two boxes,
            // and an empty string answers none.
            foreach (string key in keys.Split(' ', StringSplitOptions.RemoveEmptyEntries)) {
                string id = null;
                // A window counts only if its id has not been answered yet. If the process exits
                // first, id stays null and the assert below fails, naming the key.
                Wait(() => p.HasExited || (id = Xdo("search --onlyvisible --name \"Water Polo\"").FirstOrDefault(w => !seen.Contains(w))) != null);
                Assert.True(id != null, "no box answered " + key);
                seen.Add(id);
                Xdo("windowfocus --sync " + id + " key " + key);
            }
            // The finally kills the installer if this wait or an earlier assert fails.
            Assert.True(p.WaitForExit(20000), "still running");
            return p.ExitCode;
        } finally {
            if (!p.HasExited) p.Kill();
        }
    }

    public static void Wait(Func<bool> done) {
        // Polls every 100 ms and fails once the check has been false 100 times, about ten seconds.
        for (int i = 0; !done(); i++) {
            Assert.True(i < 100, "timed out");
            Thread.Sleep(100);
        }
    }

    static string[] Xdo(string args) {
        var p = Process.Start(new ProcessStartInfo("xdotool", args) { RedirectStandardOutput = true, RedirectStandardError = true });
        // Only stdout is returned, one entry per non-empty line; for a search, each entry is one
        // window id.
        return p.StandardOutput.ReadToEnd().Split('\n', StringSplitOptions.RemoveEmptyEntries);
    }
}
