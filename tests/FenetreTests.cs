/*
 * Checks the main window as its constructor leaves it: 32 micro checkboxes in 4 beams of 8, the
 * colour bar, and controls that stay disabled until Init. It also checks that the micro grid, the
 * per-beam boxes and the all-micros box stay consistent after each click. Every case starts from a
 * freshly opened window supplied by the base class.
 */
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Xunit;

public class FenetreTests : Banc
{
    [Fact]
    public unsafe void Le_constructeur_construit_la_grille_la_barre_et_n_active_que_Init()
    {
        // All 32 micros start checked and visible.
        Assert.Equal(32, fenetre.grid.Cast<CheckBox>().Count(c => c.Checked && c.Visible));
        Assert.Equal(4, fenetre.faisceaux_T.Count(c => c.Checked));
        Assert.True(fenetre.paq_T.Checked);

        // La barre va du bleu de jet[0] en bas au rouge sombre de jet[127] en haut.
        Assert.Equal(new[] { 0, 0, 143 }, new[] { fenetre.R_jet[0], fenetre.V_jet[0], fenetre.B_jet[0] });
        Assert.Equal(new[] { 119, 0, 0 }, new[] { fenetre.R_jet[127], fenetre.V_jet[127], fenetre.B_jet[127] });
        var barre = (Bitmap)Champ<PictureBox>("pictureBox_ColorBar").Image;
        // Bitmap rows run in reverse: row 127 at the bottom takes jet[0], and row 0 at the top
        // takes jet[127].
        Assert.Equal(Color.FromArgb(0, 0, 143).ToArgb(), barre.GetPixel(0, 127).ToArgb());
        Assert.Equal(Color.FromArgb(119, 0, 0).ToArgb(), barre.GetPixel(0, 0).ToArgb());

        Assert.True(Champ<Button>("button_Init").Enabled);
        Assert.False(Champ<Button>("button_Start").Enabled);
        Assert.False(Champ<GroupBox>("groupBox_Micros").Enabled);
        Assert.False(Champ<Panel>("panel_Init").Enabled);
    }

    [Fact]
    public void La_selection_garde_faisceaux_et_tous_d_accord_avec_les_micros()
    {
        CheckBox micro = fenetre.grid[1, 3];

        // Clearing one micro of beam 1 clears that beam's box and the all-micros box, and leaves
        // beam 0 untouched.
        Clic(micro);
        Assert.False(micro.Checked);
        Assert.False(fenetre.faisceaux_T[1].Checked);
        Assert.True(fenetre.faisceaux_T[0].Checked);
        Assert.False(fenetre.paq_T.Checked);

        Clic(micro);
        Assert.True(fenetre.faisceaux_T[1].Checked);
        Assert.True(fenetre.paq_T.Checked);

        // A beam click affects only that beam's eight micros.
        Clic(fenetre.faisceaux_T[2]);
        Assert.All(Enumerable.Range(0, 8), j => Assert.False(fenetre.grid[2, j].Checked));
        Assert.True(fenetre.grid[1, 0].Checked);
        Assert.False(fenetre.paq_T.Checked);

        // When unchecked, the all-micros box selects every micro and beam. A second click clears
        // every micro.
        Clic(fenetre.paq_T);
        Assert.True(fenetre.paq_T.Checked);
        Assert.All(fenetre.grid.Cast<CheckBox>(), c => Assert.True(c.Checked));
        Assert.All(fenetre.faisceaux_T, c => Assert.True(c.Checked));

        Clic(fenetre.paq_T);
        Assert.All(fenetre.grid.Cast<CheckBox>(), c => Assert.False(c.Checked));
    }
}
