/*
 * Runs the real wizard in a message loop and clicks its buttons by visible text, or calls
 * Instalace directly. Each test class instance gets a fresh temporary folder. Dispose kills every
 * process with the application's name and deletes that folder. Shortcut and Run-key checks use the
 * real desktop and registry of the current user.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

/// <summary>Průvodce a instalace, jak je spouští uživatel a aplikace, v dočasné složce.</summary>
public class PruvodceTesty : IDisposable
{
    readonly string cil = Path.Combine(Path.GetTempPath(), "kds_" + Guid.NewGuid().ToString("N"));
    static readonly string Zastupce = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory), Znacka.Nazev + ".url");
    /// <summary>
    /// Called with a button's text just before that button is clicked.
    /// </summary>
    Action<string> predKliknutim = _ => { };

    /// <summary>
    /// Null when either the Run key or the value is missing.
    /// </summary>
    static object Autostart() { return Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Run")?.GetValue(Znacka.Nazev); }

    /// <summary>
    /// /cil comes last, so it overrides any /cil= in the extra arguments.
    /// </summary>
    Volby Volby(params string[] dalsi) { return new Volby(dalsi.Concat(new[] { "/cil=" + cil }).ToArray()); }

    /// <summary>Spustí průvodce a kliká na tlačítka v daném pořadí, jak se objevují.</summary>
    int Klikej(Volby volby, params string[] tlacitka)
    {
        var pruvodce = new Pruvodce(volby);
        var fronta = new Queue<string>(tlacitka);
        var tiku = 0;
        using (var casovac = new Timer { Interval = 100 })
        {
            // Each 100-ms tick clicks at most one button, the head of the queue, and only once it
            // is visible. After 300 ticks (about 30 s) the wizard is closed so that a stuck run
            // still ends.
            casovac.Tick += (s, e) =>
            {
                var tlacitko = fronta.Count > 0 ? Najdi(pruvodce, fronta.Peek()) : null;
                if (tlacitko != null) { predKliknutim(fronta.Dequeue()); tlacitko.PerformClick(); }
                if (++tiku > 300) pruvodce.Close();
            };
            // Starting only after Shown ensures the first lookup sees the built controls.
            pruvodce.Shown += (s, e) => casovac.Start();
            Application.Run(pruvodce);
        }
        return pruvodce.NavratovyKod;
    }

    static Button Najdi(Control rodic, string text)
    {
        foreach (Control c in rodic.Controls)
        {
            // Depth-first search; Visible is false for buttons on hidden pages, so those are
            // skipped.
            var b = c is Button && c.Visible && c.Text == text ? (Button)c : Najdi(c, text);
            if (b != null) return b;
        }
        return null;
    }

    void Nainstaluj(Volby volby) { Instalace.Proved(volby, (a, b, c) => { }); }

    public void Dispose()
    {
        foreach (var p in Process.GetProcessesByName("lansavan_kds")) p.Kill();
        if (Directory.Exists(cil)) Directory.Delete(cil, true);
    }

    [Fact]
    public void PruvodceNainstalujeVytvoriZastupceASpustiAplikaci()
    {
        // With Plocha and Autostart off, this install removes any earlier shortcut and Run entry;
        // the folder is then deleted, so the wizard must recreate everything itself.
        Nainstaluj(Volby());
        Directory.Delete(cil, true);
        Assert.Equal(0, Klikej(Volby(), "NAINSTALOVAT", "DOKONČIT"));
        Assert.Equal(Verze.Cislo, Instalace.NainstalovanaVerze(cil));
        Assert.True(Instalace.AplikaceBezi(cil));
        Assert.True(File.Exists(Zastupce));
        Assert.NotNull(Autostart());
    }

    [Fact]
    public void ZastupceZustanouBezVolbyANezaskrtnuteSeOdstrani()
    {
        var volby = Volby();
        // The first install creates both entries, /bezzastupcu keeps them, and a plain install
        // with both flags off removes them.
        volby.Plocha = volby.Autostart = true;
        Nainstaluj(volby);
        Nainstaluj(Volby("/bezzastupcu"));
        Assert.True(File.Exists(Zastupce));
        Assert.NotNull(Autostart());

        Nainstaluj(Volby());
        Assert.False(File.Exists(Zastupce));
        Assert.Null(Autostart());
    }

    [Fact]
    public void PreinstalaceStarsiVerzeZachovaNastaveni()
    {
        Directory.CreateDirectory(cil);
        // An older version plus a settings file that the package does not contain.
        File.WriteAllText(Path.Combine(cil, "verze.txt"), "26.11.6");
        File.WriteAllText(Path.Combine(cil, "tiskarny.ini"), "pokladna");

        Assert.Equal(0, Klikej(Volby("/nespoustet"), "NAINSTALOVAT", "DOKONČIT"));
        Assert.Equal(Verze.Cislo, Instalace.NainstalovanaVerze(cil));
        Assert.Equal("pokladna", File.ReadAllText(Path.Combine(cil, "tiskarny.ini")));
        Assert.False(Instalace.AplikaceBezi(cil));
    }

    [Fact]
    public void BeziciAplikaceSeZavrePredInstalaci()
    {
        Nainstaluj(Volby("/bezzastupcu"));
        Instalace.SpustAplikaci(cil);
        Assert.True(Instalace.AplikaceBezi(cil));

        // The extra button appears only because the application is running.
        Assert.Equal(0, Klikej(Volby("/nespoustet"), "NAINSTALOVAT", "ZAVŘÍT APLIKACI A POKRAČOVAT", "DOKONČIT"));
        Assert.False(Instalace.AplikaceBezi(cil));
    }

    [Fact]
    public void AktualizaceZavreAplikaciNainstalujeAZnovuJiSpusti()
    {
        Nainstaluj(Volby("/bezzastupcu"));
        Instalace.SpustAplikaci(cil);
        var puvodni = Process.GetProcessesByName("lansavan_kds").Single().Id;

        // In update mode no clicks are needed; a different process id shows the application was
        // restarted.
        Assert.Equal(0, Klikej(Volby("/aktualizace")));
        Assert.NotEqual(puvodni, Process.GetProcessesByName("lansavan_kds").Single().Id);
    }

    [Fact]
    public void NepovedenaAktualizaceZkusiZnovuAPakSpustiStavajiciVerzi()
    {
        Nainstaluj(Volby("/bezzastupcu"));
        File.Delete(Path.Combine(cil, "verze.txt"));
        // A directory in place of verze.txt makes NainstalovanaVerze return null and makes the
        // final version write throw.
        Directory.CreateDirectory(Path.Combine(cil, "verze.txt"));
        // Aplikaci ze složky znovu nakopíruje jen další pokus.
        predKliknutim = t => { if (t == "ZKUSIT ZNOVU") File.Delete(Path.Combine(cil, "lansavan_kds.exe")); };

        Assert.Equal(1, Klikej(Volby("/aktualizace", "/bezzastupcu"), "ZKUSIT ZNOVU", "SPUSTIT STÁVAJÍCÍ VERZI"));
        // It runs although the executable was deleted, because the retry copied it again before
        // failing at the version file.
        Assert.True(Instalace.AplikaceBezi(cil));
    }

    [Fact]
    public void ZruseniSkonciBezInstalace()
    {
        // Cancelling yields exit code 2, and the target folder is never created.
        Assert.Equal(2, Klikej(Volby(), "ZRUŠIT"));
        Assert.False(Directory.Exists(cil));
    }

    [Fact]
    public void NovejsiPorovnavaPoCastechJakoCisla()
    {
        Assert.True(Instalace.Novejsi("26.11.10", "26.11.9"));
        Assert.False(Instalace.Novejsi("26.11.7", "26.11.7"));
    }
}
