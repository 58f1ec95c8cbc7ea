/*
 * A single executable serves as per-user installer, launcher and uninstaller for a browser game
 * kept as an embedded HTML resource, and its first command-line argument picks the role.
 * Installing copies the executable into a folder under local app data, writes the HTML beside it,
 * creates desktop and Start menu shortcuts that rerun that copy with --play, and registers an
 * uninstall entry whose command reruns it with --uninstall. Playing opens the HTML in Edge app
 * mode with a profile folder inside the install directory. Uninstalling removes shortcuts, HTML
 * and registry entry, then hands deletion of the running executable to a delayed script.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Win32;

class Installer {
    /// <summary>
    /// Install, play and uninstall all derive their paths from these fields, so changing one moves
    /// every role at once.
    /// </summary>
    static string dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "FENDATRO", "Water Polo Manager");
    static string exe = Path.Combine(dir, "WaterPoloManager.exe");
    static string desktop = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory), "Water Polo Manager.lnk");
    static string menu = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Programs), "Water Polo Manager.lnk");
    const string key = @"Software\Microsoft\Windows\CurrentVersion\Uninstall\FendatroWaterPoloManager";

    static string Edge() {
        // Checks both Program Files folders, then per-user local app data, and returns the first
        // msedge.exe found, or null when none exists.
        foreach (string root in new[] { Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86), Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) }) {
            string path = Path.Combine(root, "Microsoft", "Edge", "Application", "msedge.exe");
            if (File.Exists(path)) return path;
        }
        return null;
    }

    static void Extract(string path) {
        // File.Create overwrites an existing file, so reinstalling replaces the HTML.
        using (var source = Assembly.GetExecutingAssembly().GetManifestResourceStream("game.html"))
        using (var target = File.Create(path)) source.CopyTo(target);
    }

    static void Shortcut(string path) {
        // Creates the shortcut through late-bound COM, and the link targets the installed copy
        // rather than the file currently running.
        var type = Type.GetTypeFromProgID("WScript.Shell");
        dynamic shell = Activator.CreateInstance(type);
        dynamic link = shell.CreateShortcut(path);
        link.TargetPath = exe;
        link.Arguments = "--play";
        link.WorkingDirectory = dir;
        link.Description = "Water Polo Manager - FENDATRO";
        link.Save();
    }

    [STAThread]
    static void Main(string[] args) {
        Application.EnableVisualStyles();
        try {
            // Writes the embedded HTML to the given path and exits without showing any dialog.
            if (args.Length == 2 && args[0] == "--verify-payload") {
                Extract(args[1]);
                return;
            }
            if (args.Length > 0 && args[0] == "--uninstall") {
                if (MessageBox.Show("Remover o Water Polo Manager? Os dados de jogo serao preservados.", "Water Polo Manager", MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes) return;
                foreach (string path in new[] { desktop, menu, Path.Combine(dir, "game.html") })
                    if (File.Exists(path)) File.Delete(path);
                // Passing false means a missing key is ignored instead of throwing.
                Registry.CurrentUser.DeleteSubKeyTree(key, false);
                // A loaded executable cannot delete itself, so a uniquely named temp script waits
                // two seconds for this process to exit, then deletes the executable and itself.
                // Quotes in the path are doubled for the VBScript string literal. The Dados
                // profile folder is not deleted, so game data remains.
                string script = Path.Combine(Path.GetTempPath(), "wpm-remove-" + Guid.NewGuid().ToString("N") + ".vbs");
                File.WriteAllText(script, "WScript.Sleep 2000\r\nOn Error Resume Next\r\nSet f = CreateObject(\"Scripting.FileSystemObject\")\r\nf.DeleteFile \"" + exe.Replace("\"", "\"\"") + "\", True\r\nf.DeleteFile WScript.ScriptFullName, True\r\n");
                Process.Start(new ProcessStartInfo("wscript.exe", "\"" + script + "\"") { CreateNoWindow = true, UseShellExecute = false });
                return;
            }
            // Edge is checked before both playing and installing, so installation stops when it is
            // absent.
            string browser = Edge();
            if (browser == null) { MessageBox.Show("Instale o Microsoft Edge para abrir este jogo.", "Water Polo Manager"); return; }
            if (args.Length > 0 && args[0] == "--play") {
                // AbsoluteUri turns the path into a file URI, with a space becoming %20, and
                // --user-data-dir keeps Edge's profile and the game's storage in dir\Dados.
                Process.Start(new ProcessStartInfo(browser, "--app=\"" + new Uri(Path.Combine(dir, "game.html")).AbsoluteUri + "\" --user-data-dir=\"" + Path.Combine(dir, "Dados") + "\"") { UseShellExecute = true });
                return;
            }
            if (MessageBox.Show("Instalar o Water Polo Manager neste computador?\n\nSerao criados atalhos no Ambiente de Trabalho e no menu Iniciar. Nao requer permissao de administrador.", "Water Polo Manager - Instalacao", MessageBoxButtons.OKCancel, MessageBoxIcon.Information) != DialogResult.OK) return;
            Directory.CreateDirectory(dir);
            string source = Assembly.GetExecutingAssembly().Location;
            // When already running from the installed location, copying the file onto itself is
            // skipped, and the comparison ignores case as Windows paths do.
            if (!string.Equals(source, exe, StringComparison.OrdinalIgnoreCase)) File.Copy(source, exe, true);
            Extract(Path.Combine(dir, "game.html"));
            Shortcut(desktop);
            Shortcut(menu);
            using (var item = Registry.CurrentUser.CreateSubKey(key)) {
                item.SetValue("DisplayName", "Water Polo Manager");
                item.SetValue("DisplayVersion", "1.1");
                item.SetValue("Publisher", "FENDATRO");
                item.SetValue("InstallLocation", dir);
                item.SetValue("UninstallString", "\"" + exe + "\" --uninstall");
                // These flags leave only removal offered in the installed-apps list.
                item.SetValue("NoModify", 1, RegistryValueKind.DWord);
                item.SetValue("NoRepair", 1, RegistryValueKind.DWord);
            }
            // Starts the installed copy with --play, the same path the shortcuts use.
            if (MessageBox.Show("Instalacao concluida. Abrir o jogo agora?", "Water Polo Manager", MessageBoxButtons.YesNo, MessageBoxIcon.Information) == DialogResult.Yes) Process.Start(exe, "--play");
        } catch (Exception error) {
            MessageBox.Show("Nao foi possivel concluir: " + error.Message, "Water Polo Manager", MessageBoxButtons.OK, MessageBoxIcon.Error);
            // Main returns void, so the exit code is how a caller sees the failure.
            Environment.ExitCode = 1;
        }
    }
}
