/*
 * Base form for the wizard windows. It holds a coloured header docked at the top, a footer of
 * buttons docked at the bottom, and a fill panel that stacks pages. A subclass builds a page with
 * Stranka, adds rows with Pridej, then calls Dokonci, which hides the page and inserts it. It
 * switches pages with Ukaz and swaps the footer buttons with TlacitkaVPaticce. The helpers only
 * create styled controls; adding them is left to the caller.
 */
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

/// <summary>Okno v barvách a písmu značky: záhlaví, stránky a patička s tlačítky.</summary>
internal class ZnackoveOkno : Form
{
    /// <summary>
    /// 546 = 600 client width − 24 − 24 page padding − 3 − 3 label margins, the usable width of a
    /// page row.
    /// </summary>
    const int Sirka = 546;

    readonly Panel zahlavi, stranky;
    readonly FlowLayoutPanel paticka;

    public ZnackoveOkno(string titulek)
    {
        Text = titulek;
        Font = Znacka.Pismo(10);
        BackColor = Znacka.Surface;
        ForeColor = Znacka.TextDark;
        FormBorderStyle = FormBorderStyle.FixedDialog;
        MaximizeBox = false;
        StartPosition = FormStartPosition.CenterScreen;
        ClientSize = new Size(600, 440);

        // Výplň první, aby ji záhlaví a patička neskryly.
        stranky = new Panel { Dock = DockStyle.Fill, Padding = new Padding(24, 16, 24, 0) };
        // Header 76 plus footer 60 leaves 304 px of the 440-px client height for the pages.
        zahlavi = new Panel { Dock = DockStyle.Top, Height = 76, BackColor = Znacka.Primary, ForeColor = Color.White };
        // RightToLeft flow puts the first added control at the right edge.
        paticka = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 60, FlowDirection = FlowDirection.RightToLeft, Padding = new Padding(16, 12, 16, 0) };
        Controls.AddRange(new Control[] { stranky, zahlavi, paticka });
    }

    /// <summary>Záhlaví: logo, nadpis a pod ním menší řádek.</summary>
    protected void NastavNadpis(string nadpis, string podnadpis)
    {
        // 24 matches the page padding; a logo is 48 px wide with a 12-px gap, so the texts move to
        // 84.
        var x = 24;
        if (Znacka.Logo() != null)
        {
            zahlavi.Controls.Add(new PictureBox { Image = Znacka.Logo(), SizeMode = PictureBoxSizeMode.Zoom, Bounds = new Rectangle(x, 14, 48, 48) });
            x += 60;
        }
        zahlavi.Controls.Add(new Label { Text = nadpis, AutoSize = true, Location = new Point(x, 12), Font = Znacka.Pismo(16, FontStyle.Bold) });
        // The subtitle sits at 46, below the 16-pt bold title.
        zahlavi.Controls.Add(new Label { Text = podnadpis, AutoSize = true, Location = new Point(x, 46), ForeColor = Znacka.Line });
    }

    protected TableLayoutPanel Stranka()
    {
        return new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 1 };
    }

    protected void Pridej(TableLayoutPanel stranka, Control prvek)
    {
        // Post-increment places the control in the current last row and then grows the count: the
        // first call uses row 0 and leaves RowCount 1.
        stranka.RowStyles.Add(new RowStyle(SizeType.AutoSize));
        stranka.Controls.Add(prvek, 0, stranka.RowCount++);
    }

    /// <summary>Poslední řádek vyplní zbytek výšky a skrytá stránka se vloží do okna.</summary>
    protected void Dokonci(TableLayoutPanel stranka)
    {
        // A final empty 100 % row absorbs the leftover height, so the autosized rows stay packed
        // at the top.
        stranka.RowStyles.Add(new RowStyle(SizeType.Percent, 100));
        stranka.RowCount++;
        // Pages stay hidden until Ukaz selects one.
        stranka.Visible = false;
        stranky.Controls.Add(stranka);
    }

    protected void Ukaz(TableLayoutPanel stranka)
    {
        // Shows only the given page; a page that was never passed to Dokonci leaves all pages
        // hidden.
        foreach (Control c in stranky.Controls)
            c.Visible = c == stranka;
    }

    protected Label Nadpis(string text)
    {
        return new Label { Text = text, AutoSize = true, Font = Znacka.Pismo(16, FontStyle.Bold), Margin = new Padding(3, 0, 3, 12) };
    }

    protected Label Odstavec(string text) { return Odstavec(text, Znacka.TextMuted); }

    /// <summary>Odstavec se zalamuje na šířku stránky a roste s delším textem.</summary>
    protected Label Odstavec(string text, Color barva)
    {
        // Height 0 in MaximumSize means no height limit, so AutoSize wraps at Sirka and the label
        // grows downwards.
        return new Label { Text = text, AutoSize = true, MaximumSize = new Size(Sirka, 0), ForeColor = barva, Margin = new Padding(3, 0, 3, 10) };
    }

    protected CheckBox Zaskrtavatko(string text, bool zaskrtnuto)
    {
        return new CheckBox { Text = text, Checked = zaskrtnuto, AutoSize = true };
    }

    protected ProgressBar Prubeh()
    {
        return new ProgressBar { Width = Sirka };
    }

    /// <summary>Hlavní tlačítko v barvě značky, ostatní obyčejná s rámečkem.</summary>
    protected Button Tlacitko(string text, bool hlavni)
    {
        var tlacitko = new Button { Text = text, AutoSize = true, Height = 36, Padding = new Padding(12, 0, 12, 0), FlatStyle = FlatStyle.Flat };
        // The flat style is what lets FlatAppearance.BorderColor take effect.
        tlacitko.FlatAppearance.BorderColor = hlavni ? Znacka.Accent : Znacka.Line;
        if (hlavni)
        {
            tlacitko.BackColor = Znacka.Accent;
            tlacitko.ForeColor = Color.White;
        }
        return tlacitko;
    }

    /// <summary>Nahradí tlačítka v patičce těmito, vpravo v daném pořadí.</summary>
    protected void TlacitkaVPaticce(params Button[] tlacitka)
    {
        paticka.Controls.Clear();
        // Reversing undoes the right-to-left flow: (Zpět, Další) adds Další first at the right
        // edge and Zpět to its left.
        paticka.Controls.AddRange(tlacitka.Reverse().ToArray());
    }
}
