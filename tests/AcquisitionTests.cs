/*
 * Runs whole acquisitions through the main window. Each case first initialises the unit and sets
 * controls by reflection. Pendant schedules an action that fires while the blocking Start click is
 * still running. Afterwards the case checks the .dat recording, the companion .txt file, the
 * unit's request log and the button states. A recording is a sequence of frames of 32-bit words
 * with the counter in word 0, so file size and counter continuity are checked together. Two cases
 * call fn_callback directly on a prepared ring of eight transfers, which tests counter checking
 * and timeout handling without a live run.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using MegamicrosACQ32;
using Xunit;

public class AcquisitionTests : Banc
{
    /// <summary>
    /// Init must run first so the unit is open. acqui_name is set directly, which skips the save
    /// dialog.
    /// </summary>
    private string Preparer(string nom)
    {
        Clic("button_Init");
        fenetre.acqui_name = Path.Combine(dossier, nom + ".dat");
        return fenetre.acqui_name;
    }

    [Fact]
    public void Une_seconde_de_tous_les_micros_avec_le_compteur_est_enregistree_avec_son_commentaire()
    {
        string dat = Preparer("fixe");
        // The text typed between the two clicks must end up in the .txt file.
        Clic("button_Comment");
        Champ<TextBox>("textBox_Comment").Text = "Essai en chambre sourde";
        Clic("button_Comment");
        Champ<NumericUpDown>("numericUpDown_Duree").Value = 1;
        var couleurs = new HashSet<int>();
        // Samples the panel colours 500 ms into the run. More than five distinct colours shows
        // that the display follows live data.
        Pendant(500, () => { foreach (Panel p in fenetre.grid_n) couleurs.Add(p.BackColor.ToArgb()); });

        Clic("button_Start");

        // One second at 50 000 frames/s, times 33 words (32 micros plus the counter), times 4
        // bytes, gives 6 600 000 bytes.
        Assert.Equal(50000L * 33 * 4, new FileInfo(dat).Length);
        Compteur_continu(Mots(dat), 33);
        Assert.True(couleurs.Count > 5);
        Assert.Contains("Commentaire : Essai en chambre sourde", File.ReadAllText(Path.ChangeExtension(dat, ".txt")));
        Assert.DoesNotContain("Erreur", Info);
        // Skip(7) drops the seven requests sent by Init. The count 50 000 appears little-endian as
        // 50 C3 00 00.
        Assert.Equal(new[] { "B1 01 0A", "B1 07 0A", "B4 04 50 C3 00 00", "B5 05 FF FF FF FF 01", "B1 06 00", "B1 02 00" }, Unite().Skip(7));
        Assert.True(Champ<Button>("button_Start").Visible && Champ<Button>("button_Start").Enabled);
    }

    [Fact]
    public void Une_acquisition_sans_duree_finit_sur_Stop()
    {
        string dat = Preparer("ouverte");
        // Unchecking the box makes the run open-ended. The count sent becomes zero, and the run
        // ends on Stop, with B1 03 00 as the final request.
        Clic(Champ<CheckBox>("checkBox_Definie"));
        Pendant(600, () => Clic("button_Stop"));

        Clic("button_Start");

        Assert.Contains("B4 04 00 00 00 00", Unite());
        Assert.Equal("B1 03 00", Unite().Last());
        int[] mots = Mots(dat);
        // 600 ms at 50 000 frames/s is about 30 000 frames. Only more than half a second (825 000
        // words) is required, which leaves timing slack. The file must hold whole frames only.
        Assert.True(mots.Length > 50000 * 33 / 2);
        Assert.Equal(0, mots.Length % 33);
        Compteur_continu(mots, 33);
        Assert.False(Champ<Button>("button_Stop").Visible);
    }

    [Fact]
    public void Abort_arrete_l_acquisition_avant_la_fin_et_remet_les_micros_a_zero()
    {
        string dat = Preparer("abandon");

        // Abort at 400 ms must leave a non-empty file strictly shorter than five seconds of
        // 33-word frames.
        Pendant(400, () => Clic("button_Abort"));
        Clic("button_Start");

        // The run must end with B1 02 00 and then B0 00, the same tail that Init sends.
        Assert.Equal(new[] { "B1 02 00", "B0 00" }, Unite().Skip(Unite().Length - 2));
        long octets = new FileInfo(dat).Length;
        Assert.InRange(octets, 1, 50000L * 33 * 4 * 5 - 1);
        Compteur_continu(Mots(dat), 33);
        Assert.False(Champ<Button>("button_Abort").Visible);
        Assert.True(Champ<Button>("button_Start").Enabled);
    }

    /// <summary>
    /// With 3 channels, the counter sits at word 2 of packet 0 and word 1 of packet 1. The expected
    /// value is 100 + 87 382 - 1 = 87 481, so reading 87 482 must raise the error.
    /// </summary>
    [Theory]
    [InlineData(87481, false)]
    [InlineData(87482, true)]
    public unsafe void Le_controle_du_compteur_signale_un_echantillon_saute(int lu, bool erreur)
    {
        Clic("button_Init");
        // Trois voies : d'un paquet au suivant le compteur passe de la place 2 à la place 1,
        // et sa valeur avance de 87 382 - 1.
        Principale.record = false;
        Principale.nb_voies = 3;
        Principale.compteur = true;
        Principale.increment_compteur = 87382;
        Principale.increment_position = 2;
        Principale.position_compteur = 2;
        Principale.val_compteur = 100;
        Principale.erreur_compteur = false;
        Principale.num_pkt = 1;
        for (int k = 0; k < 8; k++)
        {
            // Only transfer 1 remains in flight, so the callback treats packet 1 as the last
            // active transfer.
            Principale.transf_arret[k] = (k != 1);
        }
        ((int*)Principale.buffers[1])[1] = lu;
        Principale.transfert[1]->status = libusb_transfer_status.LIBUSB_TRANSFER_COMPLETED;
        // 4096 bytes, which is 1024 words.
        Principale.transfert[1]->actual_length = 4096;

        Principale.fn_callback();

        Assert.Equal(erreur, Principale.erreur_compteur);
        Assert.Equal(erreur, Info.Contains("Erreur sur le compteur paquet : 1"));
    }

    [Fact]
    public unsafe void Un_transfert_en_timeout_est_arrete_et_compte_pour_la_fin()
    {
        Clic("button_Init");
        // Le dernier transfert de l'anneau encore en vol revient en timeout : il n'y a plus rien
        // à annuler, la tâche doit être arrêtée ici et l'anneau fini.
        Principale.num_pkt = 1;
        Principale.fini = false;
        for (int k = 0; k < 8; k++)
        {
            Principale.transf_arret[k] = (k != 1);
        }
        Principale.transfert[1]->status = libusb_transfer_status.LIBUSB_TRANSFER_TIMED_OUT;

        Principale.fn_callback();

        // The callback itself must mark the transfer stopped and set fini, because no later
        // completion would do so.
        Assert.True(Principale.transf_arret[1]);
        Assert.True(Principale.fini);
        Assert.Contains("TIMEOUT lors du transfert du paquet 1", Info);
    }

    [Fact]
    public void Sept_voies_en_flottant_sur_Trig1_tiennent_le_compteur_d_un_paquet_a_l_autre()
    {
        // The first paq_T click clears all micros. Five micros of beam 1, plus the counter and the
        // status word, give 7 channels. 2.5 s at 50 000 frames/s gives 125 000 frames.
        string dat = Preparer("sept");
        Clic(Champ<CheckBox>("checkBox_Test"));
        Clic(Champ<CheckBox>("checkBox_Status"));
        Clic(Champ<RadioButton>("radioButton_Float"));
        Clic(fenetre.paq_T);
        for (int j = 0; j < 5; j++)
        {
            Clic(fenetre.grid[1, j]);
        }
        Clic(Champ<RadioButton>("radioButton_Start_Trig1"));
        Clic(Champ<RadioButton>("radioButton_Start_FD"));
        Champ<NumericUpDown>("numericUpDown_Duree").Value = 2.5m;

        Clic("button_Start");

        // 262144 mots par paquet, 7 voies : ceil(262144 / 7) = 37450 trames, 6 mots de trop.
        Assert.Equal(37450, Principale.increment_compteur);
        // 37 450 × 7 = 262 150 words, which is 6 more than a packet holds.
        Assert.Equal(6, Principale.increment_position);
        Assert.DoesNotContain("Erreur", Info);
        Assert.Equal(new[] { "B5 05 00 1F 00 00 03", "B1 06 01", "B1 02 11" }, Unite().Skip(Unite().Length - 3));
        int[] mots = Mots(dat);
        Assert.Equal(125000 * 7, mots.Length);
        Compteur_continu(mots, 7);
        // Micro 12, le cinquième : un sinus flottant d'amplitude 1000 x 13² ; le status en dernier.
        float[] micro = Enumerable.Range(0, 125000).Select(i => BitConverter.ToSingle(BitConverter.GetBytes(mots[i * 7 + 5]), 0)).ToArray();
        // The peak of 1000 × 169 = 169 000 lies at the top of the range. The lower bound allows
        // for samples that fall just off the peak.
        Assert.InRange(micro.Max(), 168000f, 169000f);
        // Word 6 of the first frame is the status word.
        Assert.Equal(0x1101, mots[6]);
        Assert.Contains("Trig : Trig1 Front descendant", File.ReadAllText(Path.ChangeExtension(dat, ".txt")));
    }

    [Fact]
    public void Sans_fichier_choisi_l_enregistrement_ne_part_pas()
    {
        Clic("button_Init");
        int avant = Unite().Length;

        // Cancelling the save dialog leaves no file, so Start must stop before sending B1 02 00.
        Pendant(300, () => Repondre(false));
        Clic("button_Start");

        Assert.Contains("Aucun fichier choisi", Info);
        Assert.DoesNotContain("B1 02 00", Unite().Skip(avant));
        Assert.True(Champ<Button>("button_Start").Visible);
    }
}
