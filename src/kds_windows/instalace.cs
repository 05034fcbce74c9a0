/*
 * Installs the "aplikace" folder that sits next to the running wizard into the target folder.
 * Running copies started from that folder are closed first. Files are then copied with overwrite,
 * and the desktop shortcut and the Run-key entry are created or removed. The version file is
 * written last, so a failed copy leaves the previous version number in place.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Microsoft.Win32;

/// <summary>Vlastní instalace: zavře aplikaci, zkopíruje soubory, vytvoří zástupce a zapíše verzi.</summary>
internal static class Instalace
{
    /// <summary>
    /// Aplikace is both the process name matched by Bezici and the base name of the installed
    /// executable.
    /// </summary>
    const string Aplikace = "lansavan_kds", SouborVerze = "verze.txt";

    /// <summary>Verze nainstalovaná ve složce, nebo null.</summary>
    public static string NainstalovanaVerze(string cil)
    {
        var soubor = Path.Combine(cil, SouborVerze);
        // File.Exists is false for a directory, so a folder named verze.txt also yields null; Trim
        // drops a trailing newline.
        return File.Exists(soubor) ? File.ReadAllText(soubor).Trim() : null;
    }

    /// <summary>Porovná verze po částech jako čísla.</summary>
    public static bool Novejsi(string verze, string nez)
    {
        // System.Version compares each part as a number, so "26.11.10" beats "26.11.9", while
        // plain string order would say the opposite; a null or malformed string throws.
        return new Version(verze) > new Version(nez);
    }

    public static bool AplikaceBezi(string cil)
    {
        return Bezici(cil).Any();
    }

    /// <summary>Procesy aplikace spuštěné ze složky cil.</summary>
    static Process[] Bezici(string cil)
    {
        // The trailing separator is trimmed so that "C:\x\" matches the "C:\x" returned by
        // GetDirectoryName.
        var slozka = cil.TrimEnd(Path.DirectorySeparatorChar);
        return Process.GetProcessesByName(Aplikace).Where(p =>
        {
            // Processes whose main module can't be read raise Win32Exception and are counted as
            // not ours.
            try { return string.Equals(Path.GetDirectoryName(p.MainModule.FileName), slozka, StringComparison.OrdinalIgnoreCase); }
            catch (Win32Exception) { return false; }
        }).ToArray();
    }

    public static void SpustAplikaci(string cil)
    {
        Process.Start(new ProcessStartInfo(Path.Combine(cil, Aplikace + ".exe")) { WorkingDirectory = cil, UseShellExecute = false });
    }

    /// <summary>Nainstaluje balík „aplikace“ vedle průvodce do volby.Cil a hlásí průběh.</summary>
    public static void Proved(Volby volby, Action<int, int, string> hlas)
    {
        // Each copy gets a polite close and up to 5 s to exit, then a kill, then an unbounded
        // wait, so its files are unlocked before copying.
        foreach (var p in Bezici(volby.Cil))
        {
            hlas(0, 1, "Zavírám " + Znacka.Nazev + "…");
            p.CloseMainWindow();
            if (!p.WaitForExit(5000)) p.Kill();
            p.WaitForExit();
        }

        var balik = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "aplikace");
        var soubory = Directory.GetFiles(balik, "*", SearchOption.AllDirectories);
        for (var i = 0; i < soubory.Length; i++)
        {
            // Strips the package path and its separator: "D:\w\aplikace\sub\a.dll" becomes
            // "sub\a.dll".
            var soubor = soubory[i].Substring(balik.Length + 1);
            // Progress is reported before each copy, so the total is reached only by the final
            // report.
            hlas(i, soubory.Length, "Kopíruji " + soubor + "…");
            var kam = Path.Combine(volby.Cil, soubor);
            Directory.CreateDirectory(Path.GetDirectoryName(kam));
            // Overwrites package files; files that are absent from the package, such as user
            // settings, stay untouched.
            File.Copy(soubory[i], kam, true);
        }

        // With BezZastupcu, the existing shortcut and Run entry are left exactly as they are,
        // whatever Plocha and Autostart say.
        if (!volby.BezZastupcu)
        {
            var exe = Path.Combine(volby.Cil, Aplikace + ".exe");
            // Zástupce .url, protože .lnk potřebuje COM.
            var plocha = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
            var zastupce = Path.Combine(plocha, Znacka.Nazev + ".url");
            if (volby.Plocha)
            {
                Directory.CreateDirectory(plocha);
                File.WriteAllText(zastupce, "[InternetShortcut]\r\nURL=" + new Uri(exe).AbsoluteUri + "\r\n");
            }
            else if (File.Exists(zastupce)) File.Delete(zastupce);

            using (var run = Registry.CurrentUser.CreateSubKey(@"Software\Microsoft\Windows\CurrentVersion\Run"))
            {
                // The path is quoted because it may contain spaces; DeleteValue with false does
                // not throw when the value is missing.
                if (volby.Autostart) run.SetValue(Znacka.Nazev, "\"" + exe + "\"");
                else run.DeleteValue(Znacka.Nazev, false);
            }
        }

        // Throws if this path is a directory, and then the "Hotovo." report is never sent.
        File.WriteAllText(Path.Combine(volby.Cil, SouborVerze), Verze.Cislo);
        hlas(soubory.Length, soubory.Length, "Hotovo.");
    }
}
