/*
 * Shared installer branding: the product name, a fixed colour palette, a Segoe UI font factory and
 * a logo image loaded from an embedded resource and cached. It also holds the version string that
 * the wizard shows and compares against the installed version.
 */
using System.Drawing;
using System.Reflection;

/// <summary>Barvy a písmo značky KDS.</summary>
internal static class Znacka
{
    public const string Nazev = "LansaVan KDS";
    public static readonly Color Primary = Color.FromArgb(0, 40, 85), PrimaryLight = Color.FromArgb(0, 62, 133),
        Accent = Color.FromArgb(255, 140, 0), AccentDark = Color.FromArgb(204, 112, 0),
        Surface = Color.FromArgb(248, 250, 252), TextDark = Color.FromArgb(15, 23, 42),
        TextMuted = Color.FromArgb(71, 85, 105), Line = Color.FromArgb(226, 232, 240),
        Danger = Color.FromArgb(185, 28, 28), Success = Color.FromArgb(21, 128, 61);

    public static Font Pismo(float body) { return Pismo(body, FontStyle.Regular); }
    /// <summary>
    /// Each call creates a new Font sized in points, so repeated calls do not share one object.
    /// </summary>
    public static Font Pismo(float body, FontStyle styl) { return new Font("Segoe UI", body, styl, GraphicsUnit.Point); }

    static Image logo;
    /// <summary>Logo se načte jednou a zůstane v paměti.</summary>
    public static Image Logo()
    {
        if (logo != null) return logo;
        using (var s = Assembly.GetExecutingAssembly().GetManifestResourceStream("logo.png"))
        { if (s == null) return null; logo = new Bitmap(Image.FromStream(s)); }
        return logo;
    }
}

internal static class Verze
{
    public const string Cislo = "26.11.7";
}
