/*
 * Runs the install wizard in one window. The constructor builds five pages up front, and the Ukaz*
 * methods switch between them and rebuild the footer buttons. The interactive path is intro, then
 * the running-app page if needed, then progress, then either done or error; retry re-enters
 * Instalovat. In update mode (volby.Aktualizace) the wizard skips the intro, starts installing
 * once the form is shown, and on success launches the app and closes. NavratovyKod carries the
 * outcome to whoever runs the form.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Forms;

/// <summary>Průvodce instalací — okno se značkou LansaVan KDS.</summary>
internal class Pruvodce : ZnackoveOkno
{
    /// <summary>0 po úspěšné instalaci, 1 po chybě, 2 když průvodce skončí bez instalace.</summary>
    public int NavratovyKod = 2;

    readonly Volby volby;
    readonly TableLayoutPanel uvod, bezi, prubeh, hotovo, chyba;
    readonly CheckBox plocha, autostart, spustit;
    readonly Label stav, duvod, hotovoText;
    readonly ProgressBar ukazatel;

    public Pruvodce(Volby volby) : base("LansaVan KDS – instalace")
    {
        this.volby = volby;

        var nainstalovana = Instalace.NainstalovanaVerze(volby.Cil);
        // Only the wording of the title and pages depends on this local flag. The actual flow is
        // steered by volby.Aktualizace alone.
        var aktualizace = volby.Aktualizace || (nainstalovana != null && Instalace.Novejsi(Verze.Cislo, nainstalovana));
        NastavNadpis(aktualizace ? "Aktualizace " + Znacka.Nazev : "Instalace " + Znacka.Nazev, "verze " + Verze.Cislo);

        // — úvodní stránka —
        uvod = Stranka();
        Pridej(uvod, Nadpis(aktualizace ? "Nová verze je připravená" : "Vítejte"));
        // Three intro texts are possible: an update over an existing installation, a reinstall
        // over one, or a fresh install.
        if (nainstalovana != null && aktualizace)
            Pridej(uvod, Odstavec("Nainstalovaná verze " + nainstalovana + " se nahradí verzí " + Verze.Cislo + ". Spárování s restaurací i nastavení tiskáren zůstanou."));
        else if (nainstalovana != null)
            Pridej(uvod, Odstavec("Verze " + nainstalovana + " už je nainstalovaná a přeinstaluje se. Spárování s restaurací i nastavení tiskáren zůstanou."));
        else
            Pridej(uvod, Odstavec("Průvodce nainstaluje kuchyňský a pokladní displej " + Znacka.Nazev + " pro přihlášeného uživatele Windows. Nepotřebuje práva správce."));
        Pridej(uvod, Odstavec("Složka: " + volby.Cil));

        plocha = Zaskrtavatko("Vytvořit zástupce na ploše", true);
        autostart = Zaskrtavatko("Spouštět " + Znacka.Nazev + " po přihlášení do Windows", true);
        // Both checkboxes are created even when hidden, because Instalovat reads them. When
        // hidden, their default of true still flows into volby.
        if (!volby.BezZastupcu)
        {
            Pridej(uvod, plocha);
            Pridej(uvod, autostart);
        }
        Dokonci(uvod);

        // — aplikace běží —
        bezi = Stranka();
        Pridej(bezi, Nadpis(Znacka.Nazev + " právě běží"));
        Pridej(bezi, Odstavec("Před instalací se musí zavřít, aby šly vyměnit jeho soubory. Objednávky zůstávají na serveru, o nic nepřijdete — a na konci ho průvodce zase spustí."));
        Dokonci(bezi);

        // — průběh —
        prubeh = Stranka();
        Pridej(prubeh, Nadpis(aktualizace ? "Aktualizuji…" : "Instaluji…"));
        stav = Odstavec("");
        ukazatel = Prubeh();
        Pridej(prubeh, stav);
        Pridej(prubeh, ukazatel);
        Pridej(prubeh, Odstavec("Trvá to jen chvilku. Okno se zavře samo."));
        Dokonci(prubeh);

        // — hotovo / chyba —
        hotovo = Stranka();
        Pridej(hotovo, Nadpis("Hotovo"));
        hotovoText = Odstavec("");
        spustit = Zaskrtavatko("Spustit " + Znacka.Nazev, true);
        Pridej(hotovo, hotovoText);
        if (!volby.Aktualizace)
            Pridej(hotovo, spustit);
        Dokonci(hotovo);

        chyba = Stranka();
        Pridej(chyba, Nadpis("Instalace se nepovedla"));
        duvod = Odstavec("", Znacka.Danger);
        Pridej(chyba, duvod);
        Pridej(chyba, Odstavec("Zkuste to znovu. Když to nepůjde, zavolejte podporu LansaVanu a řekněte jim text výše."));
        Dokonci(chyba);

        // The install is started from Shown so the progress page is visible before work begins.
        // Update mode also skips the running-app check in Instalovat.
        if (volby.Aktualizace) { UkazPrubeh(); Shown += (_, e) => Instalovat(false); }
        else UkazUvod();
    }

    void UkazUvod()
    {
        Ukaz(uvod);
        var instaluj = Tlacitko("NAINSTALOVAT", true);
        var zrus = Tlacitko("ZRUŠIT", false);
        instaluj.Click += (_, e) => Instalovat(false);
        zrus.Click += (_, e) => Close();
        TlacitkaVPaticce(instaluj, zrus);
        AcceptButton = instaluj;
        CancelButton = zrus;
    }

    void UkazBezi()
    {
        Ukaz(bezi);
        var zavri = Tlacitko("ZAVŘÍT APLIKACI A POKRAČOVAT", true);
        var zpet = Tlacitko("ZPĚT", false);
        zavri.Click += (_, e) => Instalovat(true);
        zpet.Click += (_, e) => UkazUvod();
        TlacitkaVPaticce(zavri, zpet);
        AcceptButton = zavri;
        CancelButton = zpet;
    }

    void UkazPrubeh()
    {
        Ukaz(prubeh);
        TlacitkaVPaticce();
        AcceptButton = CancelButton = null;
        // Hiding the control box removes the close button while the install runs.
        ControlBox = false;
    }

    void UkazHotovo()
    {
        hotovoText.Text = Znacka.Nazev + " " + Verze.Cislo + " je nainstalován.";
        Ukaz(hotovo);
        ControlBox = true;
        var dokonci = Tlacitko("DOKONČIT", true);
        dokonci.Click += (_, e) =>
        {
            // volby.Nespoustet overrides the user's checkbox.
            if (spustit.Checked && !volby.Nespoustet)
                Instalace.SpustAplikaci(volby.Cil);
            Close();
        };
        TlacitkaVPaticce(dokonci);
        AcceptButton = dokonci;
    }

    void UkazChybu(string text)
    {
        // This is set before the page appears; a later successful retry sets it back to 0.
        NavratovyKod = 1;
        duvod.Text = text;
        Ukaz(chyba);
        ControlBox = true;
        var zkus = Tlacitko("ZKUSIT ZNOVU", true);
        // The label matches what OnFormClosed will do for a failed update.
        var zavri = Tlacitko(AktualizaceBezAplikace ? "SPUSTIT STÁVAJÍCÍ VERZI" : "ZAVŘÍT", false);
        zkus.Click += (_, e) => Instalovat(false);
        zavri.Click += (_, e) => Close();
        TlacitkaVPaticce(zkus, zavri);
        AcceptButton = zkus;
        CancelButton = zavri;
    }

    /// <summary>Aktualizace, která se nepovedla a po které se má aplikace znovu spustit —
    /// po zavření okna se pak spustí stávající verze.</summary>
    bool AktualizaceBezAplikace => volby.Aktualizace && !volby.Nespoustet && NavratovyKod != 0;

    /// <summary>Po nepovedené aktualizaci spustí stávající verzi, pokud ještě neběží.</summary>
    protected override void OnFormClosed(FormClosedEventArgs e)
    {
        base.OnFormClosed(e);
        // NavratovyKod starts at 2, so any close in update mode without a success, not only after
        // an error, leads to a relaunch.
        if (!AktualizaceBezAplikace) return;
        // Exceptions are swallowed so that a failed relaunch cannot disturb the closing of the
        // form.
        try
        {
            if (Instalace.AplikaceBezi(volby.Cil)) return;
            if (File.Exists(Path.Combine(volby.Cil, "lansavan_kds.exe")))
                Instalace.SpustAplikaci(volby.Cil);
        }
        catch (Exception) { }
    }

    /// <summary>
    /// The `zavritBezici` flag only bypasses the running-app check below. It is true when the user
    /// confirmed on the running-app page.
    /// </summary>
    async void Instalovat(bool zavritBezici)
    {
        // The checkbox states are copied again on every attempt, retries included.
        volby.Plocha = plocha.Checked;
        volby.Autostart = autostart.Checked;

        if (!zavritBezici && !volby.Aktualizace && Instalace.AplikaceBezi(volby.Cil))
        {
            UkazBezi();
            return;
        }

        UkazPrubeh();
        // The Progress object is created on the UI thread, so ZobrazStav runs there even though
        // reports come from the worker task.
        IProgress<Stav> hlasit = new Progress<Stav>(ZobrazStav);

        // Any exception from Proved shows the error page with its message and leaves NavratovyKod
        // at 1.
        try
        {
            // Instalace běží mimo vlákno okna, aby okno dál reagovalo.
            await Task.Run(() => Instalace.Proved(volby, (hotovoKusu, celkem, text) =>
                hlasit.Report(new Stav(hotovoKusu, celkem, text))));
        }
        catch (Exception e) { UkazChybu(e.Message); return; }

        // On success an update closes at once and may relaunch the app; a normal install shows the
        // done page instead.
        NavratovyKod = 0;
        if (volby.Aktualizace)
        {
            if (!volby.Nespoustet) Instalace.SpustAplikaci(volby.Cil);
            Close();
        }
        else UkazHotovo();
    }

    void ZobrazStav(Stav s)
    {
        stav.Text = s.Text;
        // The maximum is kept at 1 or more, and Value is clamped so ProgressBar does not throw.
        // For example, Celkem 0 gives Maximum 1, and Hotovo 12 with Celkem 10 gives Value 10.
        ukazatel.Maximum = Math.Max(1, s.Celkem);
        ukazatel.Value = Math.Min(s.Hotovo, ukazatel.Maximum);
    }

    /// <summary>
    /// An immutable snapshot of one progress report: finished count, total and status text.
    /// </summary>
    class Stav
    {
        public readonly int Hotovo, Celkem;
        public readonly string Text;
        public Stav(int hotovo, int celkem, string text)
        {
            Hotovo = hotovo; Celkem = celkem; Text = text;
        }
    }
}
