/*
 * Checks that choosing a sample rate sends its divisor and delay to the unit, and that a duration
 * then sends the sample count. Also checks that the save dialog sets acqui_name only when
 * accepted.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

public class FrequenceFichierTests : Banc
{
    [Fact]
    public void Choisir_une_frequence_envoie_son_diviseur_son_delai_puis_le_compte_de_la_duree()
    {
        Clic("button_Init");
        int avant = Unite().Length;
        ListBox liste = Champ<ListBox>("listBox_Freq");

        liste.TopIndex = 7;
        // The click must pick entry 7, which is 25 000 Hz. The count stays undefined until a
        // duration is computed.
        Clic(liste);
        Assert.Equal(25000f, fenetre.frequence);
        Assert.True(fenetre.clock_def);
        Assert.False(fenetre.count_def);

        Champ<NumericUpDown>("numericUpDown_Duree").Value = 2;
        // Called directly as an event handler, with a null sender and null args.
        fenetre.calcul_count(null, null);
        // Diviseur 20, délai 8, puis 2 s à 25 000 Hz : 50 000 échantillons.
        Assert.Equal(new[] { "B1 01 14", "B1 07 08", "B4 04 50 C3 00 00" }, Unite().Skip(avant));
    }

    [Fact]
    public void Le_fichier_choisi_devient_acqui_name_et_annuler_ne_change_rien()
    {
        Clic("button_Init");
        string dat = Path.Combine(dossier, "choisi.dat");
        Champ<SaveFileDialog>("saveFileDialog_Data").FileName = dat;

        // Accepting the dialog adopts the preset name. Cancelling it afterwards must leave
        // acqui_name unchanged.
        Pendant(300, () => Repondre(true));
        Clic("button_Fichier");
        Assert.Equal(dat, fenetre.acqui_name);

        Champ<SaveFileDialog>("saveFileDialog_Data").FileName = Path.Combine(dossier, "autre.dat");
        Pendant(300, () => Repondre(false));
        Clic("button_Fichier");
        Assert.Equal(dat, fenetre.acqui_name);
    }
}
