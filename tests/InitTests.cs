/*
 * Checks the request sequence Init sends to the unit, the advanced-mode buttons and the reset of
 * their options, and that closing the window returns the micros to zero and releases the USB
 * interface.
 */
using System.Linq;
using System.Windows.Forms;
using MegamicrosACQ32;
using Xunit;

public class InitTests : Banc
{
    [Fact]
    public void Init_remet_a_zero_sonde_le_boitier_et_active_la_fenetre()
    {
        Clic("button_Init");

        // The full Init sequence, in order. It ends with B0 00, which is also the last request
        // after Abort and Close.
        Assert.Equal(new[] { "C0", "C4", "B0 00", "B4 04 10 00 00 00", "B5 05 00 00 00 00 01", "B1 02 00", "B0 00" }, Unite());
        Assert.Contains("Liaison USB activée", Info);
        Assert.Contains("Megamicros 32 détecté", Info);
        Assert.True(Champ<Button>("button_Start").Enabled);
        Assert.True(Champ<GroupBox>("groupBox_Micros").Enabled);
        Assert.True(Principale.record);
    }

    [Fact]
    public void Le_mode_avance_envoie_ses_commandes_et_remet_les_options_en_sortant()
    {
        Clic("button_Init");
        int avant = Unite().Length;

        Clic(Champ<CheckBox>("checkBox_Test"));
        Assert.True(Champ<GroupBox>("groupBox_Test").Visible);
        Clic("button_Reset_FX3");
        Clic("button_Reset_PH");
        Clic("button_Reset_Micros");
        Champ<NumericUpDown>("numericUpDown_Delay").Value = 5;
        // Each reset button sends one request (C0, C4, B0 00, in click order). Changing the delay
        // sends B1 07 with the new value at once.
        Assert.Equal(new[] { "C0", "C4", "B0 00", "B1 07 05" }, Unite().Skip(avant));

        Clic(Champ<CheckBox>("checkBox_Status"));
        Clic(Champ<CheckBox>("checkBox_Compteur"));
        Clic(Champ<RadioButton>("radioButton_Float"));
        // Leaving advanced mode turns the status word off, turns the counter back on and restores
        // integer samples, whatever was set before.
        Clic(Champ<CheckBox>("checkBox_Test"));
        Assert.False(Champ<GroupBox>("groupBox_Test").Visible);
        Assert.False(Champ<CheckBox>("checkBox_Status").Checked);
        Assert.True(Champ<CheckBox>("checkBox_Compteur").Checked);
        Assert.True(Champ<RadioButton>("radioButton_Integer").Checked);
    }

    [Fact]
    public unsafe void Fermer_la_fenetre_remet_les_micros_a_zero_et_libere_le_boitier()
    {
        Clic("button_Init");

        fenetre.Close();

        Assert.True(fenetre.IsDisposed);
        Assert.Equal("B0 00", Unite()[Unite().Length - 1]);
        // A claim of interface 0 from a new handle succeeds only if closing the window released
        // it.
        libusb_device_handle* autre = Module1.libusb_open_device_with_vid_pid(null, 0xFE27, 0xAC03);
        Assert.Equal(0, Module1.libusb_claim_interface(autre, 0));
        Module1.libusb_close(autre);
    }
}
