/*
 * Turns command-line switches into public fields that the wizard and Instalace read. Unknown
 * arguments are ignored, and a later /cil= overrides an earlier one.
 */
using System;
using System.IO;

/// <summary>Volby instalace z příkazové řádky.</summary>
internal class Volby
{
    /// <summary>Složka instalace pro přihlášeného uživatele.</summary>
    public string Cil = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Programs", Znacka.Nazev);

    public bool Aktualizace, Nespoustet, BezZastupcu;

    /// <summary>Zaškrtávátka z úvodní stránky.</summary>
    public bool Plocha, Autostart;

    public Volby(string[] args)
    {
        foreach (var a in args)
        {
            // The value is made absolute against the current directory; matching is
            // case-sensitive, so "/CIL=" is ignored.
            if (a.StartsWith("/cil=")) Cil = Path.GetFullPath(a.Substring(5));
            else if (a == "/aktualizace") Aktualizace = true;
            else if (a == "/nespoustet") Nespoustet = true;
            else if (a == "/bezzastupcu") BezZastupcu = true;
        }
    }
}
