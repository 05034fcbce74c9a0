/*
 * Runs the wizard with the command-line options and returns its NavratovyKod as the process exit
 * code.
 */
using System;
using System.Windows.Forms;

/// <summary>Spuštění průvodce z příkazové řádky.</summary>
internal static class Start
{
    [STAThread]
    static int Main(string[] args)
    {
        var pruvodce = new Pruvodce(new Volby(args));
        Application.Run(pruvodce);
        return pruvodce.NavratovyKod;
    }
}
