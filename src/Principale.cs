/*
 * Drives the acquisition unit from a Windows form through libusb. Vendor control requests
 * configure the unit, and a ring of eight bulk IN transfers receives its data stream. Settings go
 * out as request 0xB0 plus the argument count, with the sub-command in buf[0]; button_Start_Click
 * sends whatever is not yet set, then the channel mask, data type and trigger, and pumps libusb
 * events until nb_en_vol falls to 0. Each returning transfer passes through rappel_transfert to
 * fn_callback, which adds to the byte totals, writes the packet to the open file, checks the
 * counter channel, and either resubmits the slot or, on a short packet, cancels the others. The
 * static flags and buffers (transf_arret, buffers, a_ecrire, num_pkt, ntr) are shared between that
 * callback and the form's display code. reset_micros clears clock_def and count_def so that the
 * next Start resends the frequency and the count.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.IO;
using System.Drawing;

using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace MegamicrosACQ32
{
    public partial class Principale : Form
    {
        /// <summary>
        /// Open libusb handle to the unit, null while no interface is claimed; every control
        /// request in this class is sent through it.
        /// </summary>
        public unsafe libusb_device_handle* handle;

        public bool initialisation_FX3;
        public bool initialisation;
        /// <summary>
        /// clock_def and count_def say whether the frequency and the sample count have been sent.
        /// reset_micros and changes to the related controls clear them, so that button_Start_Click
        /// sends them again.
        /// </summary>
        public bool clock_def;
        public bool count_def;
        public bool started;
        public bool file_open;
        public bool stopped;
        public bool aborted;
        public bool commentaires;
        /// <summary>
        /// Set by fn_callback once all eight slot flags in transf_arret are set.
        /// </summary>
        public static bool fini;
        /// <summary>
        /// Read by fn_callback to decide whether each packet is written to Filep.
        /// </summary>
        public static bool record;
        public static bool test;
        /// <summary>
        /// When set, channel 0 of each frame carries the counter that fn_callback checks.
        /// </summary>
        public static bool compteur;
        public static bool status;
        public static bool erreur_compteur;
        /// <summary>
        /// True only while initialise runs its probe; it silences the timeout message in
        /// fn_callback.
        /// </summary>
        public static bool test_init;
        /// <summary>
        /// Set by fn_callback when any transfer times out; cleared by lancer_transferts.
        /// </summary>
        public static bool err_timeout;

        /// <summary>
        /// One flag per ring slot, allocated in the static constructor. A flag is set once its slot
        /// must not be resubmitted: cancelled, failed, short, or never submitted.
        /// </summary>
        public static unsafe bool *transf_arret;
        /// <summary>
        /// Counter word position that fn_callback records for each slot.
        /// </summary>
        public static unsafe uint *pos_compteur;

        /// <summary>
        /// val_compteur is the counter value expected at position_compteur in the latest packet.
        /// The two increments, set by lancer_transferts, give how both move from one 262144-word
        /// packet to the next.
        /// </summary>
        public static int val_compteur;
        public static int increment_compteur;
        public static int increment_position;
        public static uint position_compteur;

        /// <summary>
        /// C file stream opened by button_Start_Click when recording; fn_callback writes raw
        /// packets to it.
        /// </summary>
        public static unsafe _iobuf* Filep;
        public StreamWriter log;
        public FileStream Mu;

        public static TextBox txtBox_Info;
        /// <summary>
        /// Number of samples to acquire, sent by calcul_count; 0 means no set duration.
        /// </summary>
        public uint count = 0;
        public uint n_pkt = 0;
        public uint num_pkt_aff = 0;

        /// <summary>
        /// Count of callbacks handled since lancer_transferts. num_pkt % 8 is the slot that
        /// fn_callback treats as just finished, so slots are walked in submission order.
        /// </summary>
        public static uint num_pkt;
        public static ulong ntr;                               /* Nombre total d'octets transférés */
        /// <summary>
        /// Bytes written to the file so far, as returned by fwrite.
        /// </summary>
        public static ulong ntw;
        /// <summary>
        /// Ring of eight libusb transfers; each one uses the 1048576-byte buffer with the same
        /// index in buffers.
        /// </summary>
        public static unsafe libusb_transfer **transfert;

        public int retour;
        public int nb_micros;
      
        public static int TimeOut;              // En millisecondes
        public static int nb_voies;
        public static int nb_en_vol;                            // Transferts de l'anneau encore soumis
        /// <summary>
        /// Kept in a static field so that the delegate stays reachable while libusb holds the
        /// native pointer made from it; otherwise the garbage collector could reclaim it.
        /// </summary>
        private static unsafe libusb_transfer_cb_fn rappel = new libusb_transfer_cb_fn(rappel_transfert);
        private static IntPtr pointeur_rappel = Marshal.GetFunctionPointerForDelegate(rappel);

        public int num_freq;

        /// <summary>
        /// Clock divisor for each row of listBox_Freq. The rate is 500000 / FREQ[i] Hz: row 0 gives
        /// 50000 Hz and row 16 gives 2000 Hz.
        /// </summary>
        public static int[] FREQ = new int[17] { 10, 11, 12, 13, 14, 15, 16, 20, 25, 40, 50, 80, 100, 125, 160, 200, 250 };
        /// <summary>
        /// Delay byte sent with sub-command 7 for each frequency row when advanced mode is off.
        /// </summary>
        public static int[] DELAY = new int[17] { 10, 9, 9, 9, 9, 9, 9, 8, 8, 7, 7, 7, 7, 7, 7, 7, 7 };
        /// <summary>
        /// Enable state of the form's groups, applied by enable(), which holds the index mapping.
        /// </summary>
        public static bool[] enabled = new bool[12];
        /// <summary>
        /// Byte length of each slot's last completion. affiche_niveaux uses it to know how many
        /// words to scan.
        /// </summary>
        public static uint[] a_ecrire = new uint[8];
        /// <summary>
        /// 64-byte command buffer: byte 0 holds the sub-command and the following bytes its
        /// arguments.
        /// </summary>
        public unsafe byte* buf;
        /// <summary>
        /// Per-slot 1048576-byte packet buffers, allocated on first use in lancer_transferts.
        /// </summary>
        public static unsafe sbyte** buffers;
        /// <summary>
        /// Micro numbers (beam × 8 + micro) of the checked boxes, in stream order, filled by
        /// button_Start_Click.
        /// </summary>
        public unsafe int* num_mic_valid;

        public float duree_max;
        public float duree;
        public float frequence;

        public CheckBox[,] grid;
        public Panel[,] grid_n;
        public CheckBox[] faisceaux_T;
        public Label[] num_faisceaux;
        public Label[] num_micros;
        public CheckBox paq_T;

        public string acqui_name;
        public string commentaire;

        /// <summary>
        /// Red, green and blue tables of 128 entries for the level colour scale, filled by
        /// init_colorbar.
        /// </summary>
        public unsafe int* R_jet;
        public unsafe int* V_jet;
        public unsafe int* B_jet;

        #region Windows Form Designer generated code

        private PictureBox pictureBox_CALBETOR;
        private PictureBox pictureBox_ZENRINEX;
        private Panel panel_Init;
        private ListBox listBox_Freq;
        private Label label_Init;
        private CheckBox checkBox_Record;
        private Button button_Init;
        private GroupBox groupBox_Data_Type;
        private RadioButton radioButton_Float;
        private RadioButton radioButton_Integer;
        private CheckBox checkBox_Compteur;
        private CheckBox checkBox_Definie;
        private Button button_Fichier;
        private Panel panel_Duree;
        private NumericUpDown numericUpDown_Duree;
        private Label label_Duree;
        private Button button_Start;
        private Button button_Stop;
        private CheckBox checkBox_Test;
        private GroupBox groupBox_Test;
        private GroupBox groupBox_Micros;
        private Panel panel_dB;
        private Label label_0;
        private Label label_60;
        private Label label_120;
        private PictureBox pictureBox_ColorBar;
        private Label label_Faisceaux;
        private Label label_Micros;
        private Button button_Comment;
        private GroupBox groupBox_Comment;
        private TextBox textBox_Comment;
        private TextBox textBox_Info;
        private Panel panel_Progress;
        private Label label_Progress;
        private ProgressBar progressBar_Progress;
        private SaveFileDialog saveFileDialog_Data;
        private CheckBox checkBox_Status;
        private Button button_Reset_PH;
        private Button button_Reset_FX3;
        private Button button_Reset_Micros;
        private Panel panel_Start;
        private GroupBox groupBox_Start_Trig_Mode;
        private RadioButton radioButton_Start_EB;
        private RadioButton radioButton_Start_EH;
        private RadioButton radioButton_Start_FD;
        private RadioButton radioButton_Start_FM;
        private GroupBox groupBox_Start_Trig;
        private RadioButton radioButton_Start_Trig2;
        private RadioButton radioButton_Start_Trig1;
        private RadioButton radioButton_Start_Soft;
        private Label label_Duree_Ecoulee;
        private Button button_Abort;
        private GroupBox groupBox_Delay;
        private NumericUpDown numericUpDown_Delay;

        /// <summary>
        /// Variable nécessaire au concepteur.
        /// </summary>
        private System.ComponentModel.Container components;

        #endregion

        /// <summary>
        /// Allocates the native state shared with the callback: eight stop flags, eight counter
        /// positions, and eight transfer and eight buffer pointers. Only transfert is nulled,
        /// because lancer_transferts tests it to decide when to allocate a slot and its buffer
        /// together.
        /// </summary>
        static unsafe Principale()
        {
            int k;

            transf_arret = (bool*)Module1.malloc(8u);
            pos_compteur = (uint*)Module1.malloc(32u);
            transfert = (libusb_transfer**)Module1.malloc((uint)(8 * IntPtr.Size));
            buffers = (sbyte**)Module1.malloc((uint)(8 * IntPtr.Size));
            for (k = 0; k < 8; k++)
            {
                transfert[k] = null;
            }
        }

        public unsafe Principale()
        {
            int i;

            InitializeComponent();
            // Gives the static call_verb access to the form's message box; it must be set before
            // any message is shown.
            txtBox_Info = textBox_Info;
            // Sizes: 64 command bytes, 128 colour entries per table, and room for 32 micro
            // numbers.
            buf = (byte*)Module1.malloc(64u);
            R_jet = (int*)Module1.malloc(128u * 4u);
            V_jet = (int*)Module1.malloc(128u * 4u);
            B_jet = (int*)Module1.malloc(128u * 4u);
            num_mic_valid = (int*)Module1.malloc(32u * 4u);
            // Timeout in milliseconds for control requests and for the probe's transfers.
            TimeOut = 1000;
            creation_cases();
            init_colorbar();

            // Seul le bouton Init est actif tant que le boîtier n'est pas initialisé.
            for (i = 0; i < 12; i++)
            {
                enabled[i] = false;
            }
            enabled[0] = true;
            enable();
        }

        protected unsafe override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The try keeps base.Dispose running even if releasing the device throws.
                try 
                {
                    liberer_ressources();
                }
                finally 
                {
                    base.Dispose(true);
                }
            }
            else
            {
                base.Dispose(false);
            }
        }
        private unsafe void liberer_ressources()
        {
            if (handle != null)
            {
                // The reset sub-command is sent while the handle is still open, before the
                // interface is released and the default libusb context is ended.
                reset_micros();
                Module1.libusb_release_interface(handle, 0);
                Module1.libusb_close(handle);
                Module1.libusb_exit(null);
            }
            if (components != null)
            {
                components.Dispose();
            }
        }
        /// <summary>
        /// Sends one vendor, host-to-device control request with wValue and wIndex at 0 and length
        /// bytes from data. It returns what libusb_control_transfer returns: the number of bytes
        /// sent, or a negative libusb error.
        /// </summary>
        public static unsafe int write_command(libusb_device_handle *udh, int request, byte *data, int length)
        {
            byte bmRequestType;
            byte bRequest;
            ushort wValue;
            ushort wIndex;
            ushort wLength;
            int r;
            
            wValue = 0;
            wIndex = 0;
            bmRequestType = 0x40;       /* Requête vendeur, sens hôte vers périphérique */
            bRequest = (byte)request;
            wLength = (ushort)length;
            r = Module1.libusb_control_transfer(udh, bmRequestType, bRequest, wValue, wIndex, data, wLength, (uint)TimeOut);

            return r;
        }
        
        public static void call_verb(string verbose, int flag)
        {
            // Turning this off stops WinForms from rejecting the append when it runs off the
            // form's thread; the setting applies to every control. Flag 1 also raises a warning
            // dialog, and any other flag only appends the text.
            Control.CheckForIllegalCrossThreadCalls = false;
            {
                switch (flag)
                {
                    case 0:
                        {
                            txtBox_Info.AppendText(verbose);
                            break;
                        }
                    case 1:
                        {
                            txtBox_Info.AppendText(verbose);
                            MessageBox.Show(string.Concat("Alerte : ", verbose), "Erreur", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                            break;
                        }
                    default:
                        {
                            txtBox_Info.AppendText(verbose);
                            break;
                        }
                }
            }
        }
        /// <summary>
        /// Opens the acquisition unit by its vendor and product ids and claims interface 0. Returns
        /// 0 when found and claimed, -1 otherwise; initialisation_FX3 is the flag the other handlers
        /// check before sending anything.
        /// </summary>
        public unsafe int init_USB()
        {
            int r = 0; 


            // A handle left from an earlier call is released and closed before the device is
            // opened again.
            if (handle != null)
            {
                Module1.libusb_release_interface(handle, 0);
                Module1.libusb_close(handle);
            }
            
            initialisation_FX3 = false;
            handle = null;
            r = Module1.libusb_init(null);
            Module1.libusb_set_debug(null, 3);
            // libusb returns null here when no device with these ids is attached or it cannot be
            // opened.
            handle = Module1.libusb_open_device_with_vid_pid(null, 0xFE27, 0xAC03);
            
            if (handle != null)
            {
                r = Module1.libusb_claim_interface(handle, 0);
                // Interface 0 held by another program: the unit cannot be driven from here.
                if (r != 0)
                {
                    Module1.libusb_close(handle);
                    handle = null;
                    call_verb(string.Format("Megamicros non disponible (interface occupée), retour = {0:G} !\r\n", r), 1);
                    return -1;
                }
                call_verb("Liaison USB activée !\r\n", 0);
                initialisation_FX3 = true;
                return 0;
            }
            else
            {
                call_verb("Pas de détection de Megamicros !\r\n", 1);
                return -1;
            }
        }
        /// <summary>
        /// Sends the command prepared in buf as vendor request 0xB0 + nb_arg, carrying nb_arg + 1
        /// bytes: the sub-command in buf[0] followed by its arguments. For example, commande(4)
        /// sends the sample count as request 0xB4 with five bytes.
        /// </summary>
        public unsafe int commande(int nb_arg)
        {

            int r;

            r = write_command(handle, 0xB0 + nb_arg, buf, nb_arg + 1);
            return r;
        }
        /// <summary>
        /// Builds the microphone grid inside groupBox_Micros. Column i is beam i at x = 96 + 23·i
        /// and row j is micro j at y = 45 + 19·j, so grid[2,5] (micro 21) sits at (142, 140). Each
        /// box has a hidden Panel at the same spot, which affiche_cases swaps in as a level
        /// indicator. The beam boxes and the global box (at x = 188) sit on a row placed at y =
        /// 216, labelled T.
        /// </summary>
        public void creation_cases()
        {
            int i;
            int j;

            grid = new CheckBox[4, 8];
            grid_n = new Panel[4, 8];
            faisceaux_T = new CheckBox[4];
            num_faisceaux = new Label[4];
            num_micros = new Label[9];
            
            for(i=0; i < 8; i++)
            {
                num_micros[i] = new Label();
                num_micros[i].Location = new Point(73, (i * 19) + 45);
                num_micros[i].Name = string.Format("Label_M{0:G}", i);
                num_micros[i].Text = string.Format("{0:G}", i);
                num_micros[i].Font = new Font(num_micros[i].Font.Name, 10, num_micros[i].Font.Style, num_micros[i].Font.Unit);
                num_micros[i].Size = new Size(16, 16);
                groupBox_Micros.Controls.Add(num_micros[i]);
            }
            num_micros[8] = new Label();
            num_micros[8].Location = new Point(73, (9 * 19) + 45);
            num_micros[8].Name = "Label_MT";
            num_micros[8].Text = "T";
            num_micros[8].Font = new Font(num_micros[8].Font.Name, 10, num_micros[8].Font.Style, num_micros[8].Font.Unit);
            num_micros[8].Size = new Size(16, 16);
            groupBox_Micros.Controls.Add(num_micros[8]);

            for (i = 0; i < 4; i++)
            {

                for (j = 0; j < 8; j++)
                {

                    grid[i, j] = new CheckBox();
                    grid[i, j].Location = new Point((i * 23) + 96, (j * 19) + 45);
                    grid[i, j].Name = "Case_" + i + "_" + j;
                    grid[i, j].Size = new Size(16, 16);
                    grid[i, j].UseVisualStyleBackColor = true;
                    grid[i, j].Checked = true;

                    groupBox_Micros.Controls.Add(grid[i, j]);
                    grid[i, j].Click += new EventHandler(this.micro_valide);

                        grid_n[i, j] = new Panel();
                        grid_n[i, j].Location = new Point((i * 23) + 96, (j * 19) + 45);
                        grid_n[i, j].Name = "Case_n_" + i + "_" + j;
                        grid_n[i, j].Size = new Size(16, 16);
                        grid_n[i, j].BackColor = Color.FromName("White");
                        groupBox_Micros.Controls.Add(grid_n[i, j]);
                        grid_n[i, j].Hide();
                        }

                faisceaux_T[i] =  new CheckBox();
                faisceaux_T[i].Location = new Point((i * 23) + 96, (9 * 19) + 45);
                faisceaux_T[i].Name = "Faisceau_" + i;
                faisceaux_T[i].Size = new Size(16, 16);
                faisceaux_T[i].UseVisualStyleBackColor = true;
                faisceaux_T[i].Checked = true;

                groupBox_Micros.Controls.Add(faisceaux_T[i]);
                faisceaux_T[i].Click += new EventHandler(this.faisceaux_valide);

                num_faisceaux[i] = new Label();
                num_faisceaux[i].Location = new Point((i * 23) + 96, 26);
                num_faisceaux[i].Name = string.Format("Label_F{0:G}", i);
                num_faisceaux[i].Text = string.Format("{0:G}", i);
                
                num_faisceaux[i].Font = new Font(num_faisceaux[i].Font.Name, 10, num_faisceaux[i].Font.Style, num_faisceaux[i].Font.Unit);
                num_faisceaux[i].Size = new Size(16, 16);

                groupBox_Micros.Controls.Add(num_faisceaux[i]);
                faisceaux_T[i].Click += new EventHandler(this.faisceaux_valide);

            }
            paq_T = new CheckBox();
            paq_T.Location = new Point(188, (9 * 19) + 45);
            paq_T.Name = "Tous";
            paq_T.Size = new Size(16, 16);
            paq_T.UseVisualStyleBackColor = true;
            paq_T.Checked = true;
            groupBox_Micros.Controls.Add(paq_T);
            paq_T.Click += new EventHandler(this.tout_valide);
        }       

        /// <summary>
        /// With niv true, switches to the acquisition view: boxes hidden, level panels shown and
        /// reset to white, colour bar shown; niv false switches back. The progress panel is toggled
        /// only when a sample count is set, and the elapsed-time label only when none is set or the
        /// duration exceeds 59.9 s. A 5 s run therefore shows only the progress bar, and a 120 s
        /// run shows both.
        /// </summary>
        public void affiche_cases(bool niv)
        {
            int i;
            int j;

            num_micros[8].Visible = !niv;
            paq_T.Visible = !niv;
            
            panel_dB.Visible = niv;
            progressBar_Progress.Value = 0;
            if (this.count != 0)
            {
                panel_Progress.Visible = niv;
            }
            if (this.count == 0 || duree > 59.9)
            {
                label_Duree_Ecoulee.Visible = niv;
            }
            for (i = 0; i < 4; i++)
            {
                for (j = 0; j < 8; j++)
                {
                    grid[i, j].Visible = !niv;
                    grid_n[i, j].Visible = niv;
                    grid_n[i, j].BackColor = Color.FromName("White");
                }
                faisceaux_T[i].Visible = !niv;
                      }                
        }
        /// <summary>
        /// Copies the clicked beam box's state to its eight micro boxes, then checks the global box
        /// only if all four beam boxes are checked. f stays 0 if the sender is not a beam box.
        /// </summary>
        public void faisceaux_valide(Object sender, EventArgs e)
        {
            int f = 0;
            int i;
            int j;
            CheckBox FT = (CheckBox)sender;

            for (i = 0; i < 4; i++)
            {
                if (FT == faisceaux_T[i]) { f = i; }
            }


            faisceaux_T[f].Checked = FT.Checked;
            for (j = 0; j < 8; j++)
            {
                grid[f, j].Checked = FT.Checked;
            }
            
            paq_T.Checked = true;
            for (i = 0; i < 4; i++)
            {
                if (faisceaux_T[i].Checked == false)
                {
                    paq_T.Checked = false;
                }
            }
        }

        /// <summary>
        /// Copies the global box's state to every beam box and every micro box.
        /// </summary>
        public void tout_valide(Object sender, EventArgs e)
        {
            int i;
            int j;
            CheckBox TT = (CheckBox)sender;

            for (i = 0; i < 4; i++)
            {
                faisceaux_T[i].Checked = TT.Checked;
                for (j = 0; j < 8; j++)
                {
                    grid[i, j].Checked = TT.Checked;
                }
            }
           
        }

        /// <summary>
        /// Finds the column of the clicked micro box and checks its beam box only if all eight
        /// micros of that beam are checked. The global box is then recomputed the same way from the
        /// four beam boxes.
        /// </summary>
        public void micro_valide(Object sender, EventArgs e)
        {
            int i = 0;
            int j;
            int k = 0;
            CheckBox MT = (CheckBox)sender;

            for (i = 0; i < 4; i++)
            {
                for (j = 0; j < 8; j++)
                {
                    
                    if (MT == grid[i, j])
                    {
                        k = i;
                    }
                }
            }
           
            faisceaux_T[k].Checked = true;
            for (j = 0; j < 8; j++)
            {
                if (grid[k, j].Checked == false)
                {
                    faisceaux_T[k].Checked = false;
                }
            }
            paq_T.Checked = true;
            for (i = 0; i < 4; i++)
            {
                if (faisceaux_T[i].Checked == false)
                {
                    paq_T.Checked = false;
                }
            }
        }

        /// <summary>
        /// Méthode permettant de rendre les cases du formulaire sélectionnable.
        /// </summary>
        public void enable()
        {
            // Index mapping: 0 Init, 1 frequency, 2 duration, 3 counter, 4 data type, 5 record, 6
            // file and comment, 7 microphone grid, 8 advanced mode, 9 start and trigger, 10 stop,
            // 11 info box.
            button_Init.Enabled = enabled[0];
            panel_Init.Enabled = enabled[1];
            panel_Duree.Enabled = enabled[2];
            checkBox_Definie.Enabled = enabled[2];
            checkBox_Compteur.Enabled = enabled[3];
            groupBox_Data_Type.Enabled = enabled[4];
            checkBox_Record.Enabled = enabled[5];
            button_Fichier.Enabled = enabled[6];
            button_Comment.Enabled = enabled[6];
            checkBox_Test.Enabled = enabled[8];
            groupBox_Test.Enabled = enabled[8];
            button_Start.Enabled = enabled[9];
            panel_Start.Enabled = enabled[9];
            button_Stop.Enabled = enabled[10];
            groupBox_Micros.Enabled = enabled[7];
            textBox_Info.Enabled = enabled[11];
        }
        /// <summary>
        /// Sends the number of samples as sub-command 4. It first opens the link and sends the
        /// frequency if these are not done, since the count is computed from frequence.
        /// </summary>
        public unsafe void calcul_count(Object sender, EventArgs e)
        {
            int n_oct = 4;

            if (!initialisation_FX3)
                retour = init_USB();
            if (retour != 0)
            {
                return;
            }
            if (clock_def == false)
            {
                listBox_Freq_Click(sender, e);
            }
            if (retour != 0)
            {
                return;
            }
            duree = Convert.ToSingle(Decimal.ToDouble(numericUpDown_Duree.Value));
            
            // The value is scaled by 10 and then divided as an integer, which truncates: 5 s at
            // 50000 Hz gives 2500000 / 10 = 250000 samples.
            count = (uint)((ulong)(duree * 10.0 * frequence) / 10);

            // Without a set duration the count sent is 0.
            if (checkBox_Definie.Checked==false)
            {
                count = 0;
            }
            
            // The count is sent little-endian after the sub-command byte: 250000 = 0x0003D090 goes
            // out as 90 D0 03 00.
            buf[0] = (byte)n_oct;
            buf[1] = (byte)(count & 0x000000FF);
            buf[2] = (byte)((count & 0x0000FF00) >> 8);
            buf[3] = (byte)((count & 0x00FF0000) >> 16);
            buf[4] = (byte)((count & 0xFF000000) >> 24);

            this.commande(n_oct);
            count_def = true;
        }

        /// <summary>
        /// Handles ring slot num_pkt % 8 after one of its transfers comes back, as cancelled,
        /// failed or completed. A completed packet is counted, written and counter-checked unless
        /// its slot is already stopped. A packet shorter than 1048576 bytes ends the stream: its
        /// slot stops and every slot still running is cancelled. A slot that is still running is
        /// resubmitted. Every case advances num_pkt, so the next call looks at the next slot.
        /// </summary>
        public static unsafe void fn_callback()
        {
           

            int i;
            uint actual_length;
            libusb_transfer *transfert_k = transfert[num_pkt % 8];
            actual_length = (uint)transfert_k->actual_length;
            if (test)
            {
                call_verb(string.Format(" {0:G} ", num_pkt), 0);
            }

            // A cancelled slot is marked stopped, and fini is set once all eight flags are set,
            // whatever stopped each slot.
            if (transfert_k->status == libusb_transfer_status.LIBUSB_TRANSFER_CANCELLED)
            {
                ushort nb_cancel = 0;

                transf_arret[num_pkt % 8] = true;

                for (i = 0; i < 8; i++)
                {
                    if (transf_arret[i])
                    {
                        nb_cancel++;
                    }
                }
                if (nb_cancel == 8)
                {
                    fini = true;
                }

                if (test)
                {
                    call_verb(string.Format(" status == LIBUSB_TRANSFER_CANCELLED -> Tâche {0:G} annulée, test_fini : {1:N0} \r\n", (num_pkt % 8), nb_cancel), 0);

                    if (fini)
                    {
                        call_verb("   fini\r\n", 0);
                    }
                }
                num_pkt++;

            }
            
            else if (transfert_k->status != libusb_transfer_status.LIBUSB_TRANSFER_COMPLETED)
            {
                // On a timeout or any other failure the transfer has already come back, so there
                // is nothing left to cancel: the slot is marked stopped instead of resubmitted and
                // counted toward fini as a cancelled slot is.
                if (transfert_k->status == libusb_transfer_status.LIBUSB_TRANSFER_TIMED_OUT)
                {
                    err_timeout = true;
                    if (!test_init)
                    {
                        call_verb(string.Format("TIMEOUT lors du transfert du paquet {0:N0}\r\n", num_pkt), 0);
                    }
                }
                else
                {
                    call_verb(string.Format("Erreur lors du transfert du paquet {0:N0} status {1:G}\r\n", num_pkt, (int)transfert_k->status), 0);
                }
                transf_arret[num_pkt % 8] = true;
                fini = true;
                for (i = 0; i < 8; i++)
                {
                    fini = fini && transf_arret[i];
                }
                num_pkt++;

            }
            else
            {
                // The length is kept even for a stopped slot.
                a_ecrire[(num_pkt % 8)] = actual_length;
                if (actual_length != 1048576 && test)
                {
                    call_verb(string.Format(" - {0:N0} octets de moins qu'un paquet\r\n", (1048576 - actual_length)), 0);
                }
                // Data arriving in a slot that is already stopped is neither counted nor written.
                if (transf_arret[num_pkt % 8] == false)
                {
                    ntr += actual_length;

                    if (record)
                    {
                        ntw += Module1.fwrite(buffers[num_pkt % 8], 1, actual_length, Filep);
                    }
                    // The counter is checked only while no error has been seen and the packet
                    // holds more than four frames (nb_voies × 16 bytes), so the word at
                    // position_compteur, which is below nb_voies, lies inside the received data.
                    if (!erreur_compteur && compteur && (actual_length > nb_voies * 16))
                    {
                        uint position;
                        int* buf = (int*)buffers[num_pkt % 8];


                        // The first packet starts on a frame boundary, so the counter is word 0
                        // and its value becomes the reference.
                        if (num_pkt == 0)
                        {

                            position_compteur = 0U;
                            val_compteur = buf[position_compteur];
                            pos_compteur[0] = position_compteur;
                        }
                        else
                        {

                            // From one packet to the next, the counter word moves
                            // increment_position places modulo nb_voies and its value gains
                            // increment_compteur; a wrap of the position means one frame fewer.
                            // With 33 voies the position goes 0, 8, 16, 24, 32, then (32 + 8) % 33
                            // = 7, which is below 32, so the value gains 7944 − 1 = 7943.
                            position = (uint)((long)position_compteur + increment_position) % (uint)nb_voies;

                            val_compteur += increment_compteur;
                            if (position < position_compteur)
                            {
                                val_compteur -= 1;
                            }

                            position_compteur = position;

                            // A mismatch is reported once; erreur_compteur then stops further
                            // checks until the next lancer_transferts.
                            if (val_compteur != buf[position_compteur])
                            {
                                call_verb(string.Format("\r\nErreur sur le compteur paquet : {0:N0}\r\n", num_pkt), 0);
                                erreur_compteur = true;
                            }
                            pos_compteur[num_pkt % 8] = position;

                        }
                    }
                }
                // A packet shorter than the buffer marks the end of the stream. This slot stops,
                // and every slot still running is cancelled and marked stopped so that none is
                // resubmitted; their cancelled completions come back through the first case.
                if (actual_length < 1048576)
                {
                    if (actual_length != 0 && test)
                    {
                        call_verb("   fin en cours \r\n", 0);
                    }
                    transf_arret[num_pkt % 8] = true;


                    for (i = 0; i < 8; i++)
                    {
                        if (transf_arret[i] == false)
                        {
                            int retour = Module1.libusb_cancel_transfer(transfert[i]);
                            if (test)
                            {
                                call_verb(string.Format("Arrêt du transfert {0:G} retour {1:G} \r\n", i, retour), 0);
                            }
                            transf_arret[i] = true;
                        }
                    }

                }
                // Only a slot still running is resubmitted. It reuses the same buffer, so the
                // packet has to be written and checked before this point.
                if (transf_arret[num_pkt % 8] == false)
                {
                    int retour = Module1.libusb_submit_transfer(transfert_k);
                    if (retour != 0)
                    {
                        call_verb(string.Format("Erreur lancement transfert du paquet {0:N0}, retour = {1:N0}\r\n", num_pkt + 8, retour), 0);
                    }
                }
                num_pkt++;
            }
        }

        /// <summary>
        /// Fills the 128-entry jet colour tables and paints them into pictureBox_ColorBar. Blue
        /// climbs from 143 to 255 over entries 0–14, holds 255 up to 46, and falls to 7 at 77.
        /// Green rises over 15–45, holds 255 up to 78, and falls to 7 at 109. Red rises over 47–77,
        /// holds 255 over 78–110, and falls to 119 at 127. Each rising or falling run steps by 8
        /// from the entry before it.
        /// </summary>
        public unsafe void init_colorbar()
        {
            int i;
            int j;
            Bitmap imageBarColor;
            Color c;

            // Entries that no later loop sets stay at 0.
            for (i = 0; i < 128; i++)
            {
                R_jet[i] = 0;
                V_jet[i] = 0;
                B_jet[i] = 0;
            }
            for (i = 47; i < 78; i++)
            {
                R_jet[i] = R_jet[i - 1] + 8;
            }
            for (i = 78; i < 111; i++)
            {
                R_jet[i] = 255;
            }
            for (i = 111; i < 128; i++)
            {
                R_jet[i] = R_jet[i - 1] - 8;
            }

            for (i = 15; i < 46; i++)
            {
                V_jet[i] = V_jet[i - 1] + 8;
            }
            for (i = 46; i < 79; i++)
            {
                V_jet[i] = 255;
            }
            for (i = 79; i < 110; i++)
            {
                V_jet[i] = V_jet[i - 1] - 8;
            }
            
            for (i = 0; i < 15; i++)
            {
                B_jet[i] = (i * 8) + 143;
            }
            for (i = 15; i < 47; i++)
            {
                B_jet[i] = 255;
            }
            for (i = 47; i < 78; i++)
            {
                B_jet[i] = B_jet[i - 1] - 8;
            }

          
            imageBarColor = new Bitmap(pictureBox_ColorBar.Width, pictureBox_ColorBar.Height);

            for (i = 0; i < 128; i++)
            {
                c = Color.FromArgb(255, R_jet[i], V_jet[i], B_jet[i]);
                for (j = 0; j < pictureBox_ColorBar.Width; j++)
                {
                    
                    // Row 127 − i puts entry 0 at the bottom and entry 127 at the top, matching
                    // the 0 and 120 labels beside the bar.
                    imageBarColor.SetPixel(j, 127 - i, c);
                }
            }
            pictureBox_ColorBar.Image = imageBarColor;
            pictureBox_ColorBar.Refresh();
        }
        /// <summary>
        /// Sends sub-command 0 (request 0xB0, one byte) and clears clock_def, count_def and
        /// started, so that the next button_Start_Click sends the frequency and the sample count
        /// again. It returns without sending if the link cannot be opened.
        /// </summary>
        public unsafe void reset_micros()
        {
            int nb_arg = 0;

            if (!initialisation_FX3)
            {
                init_USB();
            }
            if (!initialisation_FX3)
            {
                return;
            }
            buf[0] = 0x00;
            commande(nb_arg);
            initialisation = true;
            clock_def = false;
            count_def = false;
            started = false;
            if (test)
            {
                call_verb("Reset B0\r\n", 0);
            }
        }

        /// <summary>
        /// Runs the three resets with a ref_t pause after each, then probes the unit with
        /// test_boitier. Returns −1 if the link is down or the probe fails, and 0 otherwise.
        /// </summary>
        public int initialise()
        {
            EventArgs e = null;
            uint ref_t = 10;

            button_Reset_FX3_Click(this, e);
            if (!initialisation_FX3)
            {
                return -1;
            }          
            Module1.Sleep(ref_t);
            button_Reset_PH_Click(this, e);
            Module1.Sleep(ref_t);
            button_Reset_Micros_Click(this, e);
            Module1.Sleep(ref_t);

            // During the probe a timeout is the very failure being looked for, so fn_callback does
            // not report it.
            test_init = true;
            if (test_boitier() != 0)
            {
                call_verb("Megamicros 32 ne répond pas ! \r\n", 1);
                test_init = false;
                return -1;
            }
            
            // The probe overwrote record and the stream settings, so they are taken from the form
            // again; num_freq −1 marks that no frequency row has been sent.
            test = checkBox_Test.Checked;
            test_init = false;
            call_verb("Megamicros 32 détecté `\r\n\r\n", 0);
            clock_def = false;
            num_freq = -1;
            count_def = false;
            started = false;
            stopped = false;
            file_open = false;
            record = checkBox_Record.Checked;
            return 0;
        }
        /// <summary>
        /// Sonde le boîtier après les resets : une courte acquisition de quelques échantillons du
        /// seul compteur, en départ logiciel, par le même anneau de transferts que Start. Renvoie 0
        /// si le boîtier a envoyé ses données sans timeout ni erreur, -1 sinon ; le boîtier est
        /// ensuite remis à zéro.
        /// </summary>
        public unsafe int test_boitier()
        {
            uint nb_echantillons = 16;
            int n_oct = 4;
            int nb_arg = 1;

            // fn_callback écrirait dans Filep si l'enregistrement restait actif.
            record = false;
            compteur = true;
            status = false;
            nb_voies = 1;

            buf[0] = (byte)n_oct;
            // 16 samples, sent as a little-endian count with only the low byte set.
            buf[1] = (byte)nb_echantillons;
            buf[2] = 0;
            buf[3] = 0;
            buf[4] = 0;
            commande(n_oct);
            // A mask of 0 with compteur set leaves the counter alone in the stream, which matches
            // nb_voies = 1.
            envoi_voies(0);
            lancer_transferts((uint)TimeOut);

            // Sous-commande 2 : départ, ici logiciel (0).
            buf[0] = 2;
            buf[1] = 0;
            commande(nb_arg);
            // Waits until every slot has come back for good. The 64-byte packet is short, so
            // fn_callback cancels the other seven; if no data comes, each transfer times out after
            // TimeOut ms instead.
            while (nb_en_vol > 0)
            {
                traite_evenements();
            }
            // The reset also clears count_def, so the user's next Start replaces the probe's
            // 16-sample count.
            reset_micros();

            // A good probe delivers exactly 16 samples of 4 bytes each, so ntr must be 64.
            if (err_timeout || ntr != nb_echantillons * 4)
            {
                return -1;
            }
            return 0;
        }

        /// <summary>
        /// Envoie la sélection des voies, sous-commande 5 : un octet par faisceau (bit j pour le
        /// micro j), puis un octet avec le compteur (bit 0) et le status (bit 1).
        /// </summary>
        public unsafe int envoi_voies(uint masque)
        {
            int nb_arg = 5;
            int i;

            buf[0] = 5;
            for (i = 0; i < 4; i++)
            {
                // Byte i of the mask is beam i. Mask 0x00000103 gives 03 01 00 00: micros 0 and 1
                // of beam 0, and micro 0 of beam 1. The command goes out as request 0xB5 with six
                // bytes.
                buf[1 + i] = (byte)(masque >> (8 * i));
            }
            buf[5] = (byte)((compteur ? 1 : 0) | (status ? 2 : 0));
            return commande(nb_arg);
        }

        /// <summary>
        /// Prépare et soumet l'anneau des huit transferts bulk que parcourt fn_callback (point
        /// d'accès 0x81, paquets de 1048576 octets, un timeout de delai ms chacun), après avoir
        /// remis son état à zéro. Sert à Start comme à la sonde test_boitier.
        /// </summary>
        public unsafe void lancer_transferts(uint delai)
        {
            int k;
            int r;

            // Shared counters and flags are cleared before the ring is submitted, since
            // fn_callback relies on num_pkt starting at 0 in step with slot 0.
            num_pkt = 0;
            ntr = 0;
            ntw = 0;
            fini = false;
            erreur_compteur = false;
            err_timeout = false;
            stopped = false;
            aborted = false;
            nb_en_vol = 0;

            // D'un paquet de 262144 mots au suivant, le mot compteur avance de increment_position
            // places modulo nb_voies et sa valeur de increment_compteur.
            increment_compteur = (262144 + nb_voies - 1) / nb_voies;
            // increment_compteur is 262144 / nb_voies rounded up, and increment_position is how
            // far that overshoots. With 33 voies these are 7944 and 7944 × 33 − 262144 = 8; with
            // 32 voies they are 8192 and 0.
            increment_position = increment_compteur * nb_voies - 262144;

            for (k = 0; k < 8; k++)
            {
                // Les transferts et leurs tampons sont alloués une fois pour toutes.
                if (transfert[k] == null)
                {
                    transfert[k] = Module1.libusb_alloc_transfer(0);
                    buffers[k] = (sbyte*)Module1.malloc(1048576u);
                }
                // The fields are rewritten on every call because the handle and the timeout can
                // change from one run to the next.
                transfert[k]->dev_handle = handle;
                // Endpoint 0x81 is IN endpoint 1, device to host.
                transfert[k]->endpoint = 0x81;
                transfert[k]->type = Module1.LIBUSB_TRANSFER_TYPE_BULK;
                transfert[k]->timeout = delai;
                transfert[k]->buffer = (byte*)buffers[k];
                transfert[k]->length = 1048576;
                transfert[k]->callback = pointeur_rappel;
                transf_arret[k] = false;
            }
            for (k = 0; k < 8; k++)
            {
                r = Module1.libusb_submit_transfer(transfert[k]);
                // A slot that fails to submit is marked stopped and left out of nb_en_vol, so
                // neither fini nor the wait loops wait for it. If all eight fail, nb_en_vol stays
                // 0 and the wait loops end at once.
                if (r != 0)
                {
                    call_verb(string.Format("Erreur lancement transfert {0:G}, retour = {1:G}\r\n", k, r), 0);
                    transf_arret[k] = true;
                }
                else
                {
                    nb_en_vol++;
                }
            }
        }

        /// <summary>
        /// Rappel de libusb pour chaque transfert de l'anneau. fn_callback ne remet en file qu'un
        /// paquet complet dont la tâche n'est pas arrêtée ; nb_en_vol suit ainsi les transferts
        /// encore soumis, car fini peut arriver avant le retour des derniers annulés.
        /// </summary>
        private static unsafe void rappel_transfert(libusb_transfer* transfert_k)
        {
            // k is read before fn_callback, which advances num_pkt.
            uint k = num_pkt % 8;
            bool complet = (transfert_k->status == libusb_transfer_status.LIBUSB_TRANSFER_COMPLETED);

            // The returning transfer is counted out. It is counted back in only if fn_callback
            // left its slot running after a completed packet, which is when fn_callback resubmits
            // it.
            nb_en_vol--;
            fn_callback();
            if (complet && !transf_arret[k])
            {
                nb_en_vol++;
            }
        }

        /// <summary>
        /// Traite les événements libusb pendant au plus 10 ms : les transferts terminés passent
        /// alors par rappel_transfert.
        /// </summary>
        public static unsafe void traite_evenements()
        {
            timeval tv;

            tv.tv_sec = 0;
            tv.tv_usec = 10000;
            // Passing null uses the default context that init_USB opened.
            Module1.libusb_handle_events_timeout(null, &tv);
        }

        /// <summary>
        /// Colore la case de chaque micro sélectionné d'après son niveau dans le paquet k :
        /// 20·log10 de la valeur efficace de ses échantillons, sur l'échelle 0-120 dB de la barre.
        /// Les trames sont repérées par la position du paquet dans le flux.
        /// </summary>
        public unsafe void affiche_niveaux(uint k, bool flottant)
        {
            uint nb_mots = a_ecrire[k] / 4;
            // ntr already includes this packet, so ntr minus its length is the byte offset of its
            // first word, and that word index modulo nb_voies is the channel it carries. With 33
            // voies and an offset of 262144 words, decalage = 262144 % 33 = 25.
            int decalage = (int)(((ntr - a_ecrire[k]) / 4) % (ulong)nb_voies);
            int premiere = compteur ? 1 : 0;
            int* mots = (int*)buffers[k];
            float* reels = (float*)buffers[k];
            int m;
            int indice;
            uint i;
            uint n;
            double somme;
            double x;

            for (m = 0; m < nb_micros; m++)
            {
                somme = 0;
                n = 0;
                // First word of micro m's channel, with the counter first and then the micros.
                // With the counter on and decalage 25, micro 0 is channel 1, found at (1 + 0 − 25
                // + 33) % 33 = 9, and then every nb_voies words.
                for (i = (uint)((premiere + m - decalage + nb_voies) % nb_voies); i < nb_mots; i += (uint)nb_voies)
                {
                    x = flottant ? reels[i] : mots[i];
                    somme += x * x;
                    n++;
                }
                if (n == 0)
                {
                    continue;
                }
                // 10·log10 of the mean square, scaled so that 120 dB maps to entry 127. An RMS of
                // 1000 gives 60 dB and entry 63.
                indice = (int)(10.0 * Math.Log10(somme / n) * 127.0 / 120.0);
                // Kept within the 128 colour entries.
                indice = Math.Max(0, Math.Min(127, indice));
                grid_n[num_mic_valid[m] / 8, num_mic_valid[m] % 8].BackColor = Color.FromArgb(R_jet[indice], V_jet[indice], B_jet[indice]);
            }
        }
        #region Code généré par le Concepteur Windows Form

        /// <summary>
        /// Méthode requise pour la prise en charge du concepteur - ne modifiez pas
        /// le contenu de cette méthode avec l'éditeur de code.
        /// </summary>
        public void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(Principale));
            this.pictureBox_CALBETOR = new PictureBox();
            this.pictureBox_ZENRINEX = new PictureBox();
            this.panel_Init = new Panel();
            this.listBox_Freq = new ListBox();
            this.label_Init = new Label();
            this.checkBox_Record = new CheckBox();
            this.button_Init = new Button();
            this.groupBox_Data_Type = new GroupBox();
            this.radioButton_Float = new RadioButton();
            this.radioButton_Integer = new RadioButton();
            this.checkBox_Compteur = new CheckBox();
            this.checkBox_Definie = new CheckBox();
            this.button_Fichier = new Button();
            this.panel_Duree = new Panel();
            this.numericUpDown_Duree = new NumericUpDown();
            this.label_Duree = new Label();
            this.button_Start = new Button();
            this.button_Stop = new Button();
            this.checkBox_Test = new CheckBox();
            this.groupBox_Test = new GroupBox();
            this.groupBox_Delay = new GroupBox();
            this.numericUpDown_Delay = new NumericUpDown();
            this.button_Reset_PH = new Button();
            this.button_Reset_FX3 = new Button();
            this.button_Reset_Micros = new Button();
            this.checkBox_Status = new CheckBox();
            this.groupBox_Micros = new GroupBox();
            this.panel_dB = new Panel();
            this.label_0 = new Label();
            this.label_60 = new Label();
            this.label_120 = new Label();
            this.pictureBox_ColorBar = new PictureBox();
            this.label_Micros = new Label();
            this.label_Faisceaux = new Label();
            this.button_Comment = new Button();
            this.groupBox_Comment = new GroupBox();
            this.textBox_Comment = new TextBox();
            this.textBox_Info = new TextBox();
            this.panel_Progress = new Panel();
            this.label_Progress = new Label();
            this.progressBar_Progress = new ProgressBar();
            this.saveFileDialog_Data = new SaveFileDialog();
            this.panel_Start = new Panel();
            this.groupBox_Start_Trig_Mode = new GroupBox();
            this.radioButton_Start_EB = new RadioButton();
            this.radioButton_Start_EH = new RadioButton();
            this.radioButton_Start_FD = new RadioButton();
            this.radioButton_Start_FM = new RadioButton();
            this.groupBox_Start_Trig = new GroupBox();
            this.radioButton_Start_Trig2 = new RadioButton();
            this.radioButton_Start_Trig1 = new RadioButton();
            this.radioButton_Start_Soft = new RadioButton();
            this.button_Abort = new Button();
            this.label_Duree_Ecoulee = new Label();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox_CALBETOR)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox_ZENRINEX)).BeginInit();
            this.panel_Init.SuspendLayout();
            this.groupBox_Data_Type.SuspendLayout();
            this.panel_Duree.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_Duree)).BeginInit();
            this.groupBox_Test.SuspendLayout();
            this.groupBox_Delay.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_Delay)).BeginInit();
            this.groupBox_Micros.SuspendLayout();
            this.panel_dB.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox_ColorBar)).BeginInit();
            this.groupBox_Comment.SuspendLayout();
            this.panel_Progress.SuspendLayout();
            this.panel_Start.SuspendLayout();
            this.groupBox_Start_Trig_Mode.SuspendLayout();
            this.groupBox_Start_Trig.SuspendLayout();
            this.SuspendLayout();
            // 
            // pictureBox_CALBETOR
            // 
            this.pictureBox_CALBETOR.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox_CALBETOR.Image")));
            this.pictureBox_CALBETOR.Location = new System.Drawing.Point(6, 11);
            this.pictureBox_CALBETOR.Name = "pictureBox_CALBETOR";
            this.pictureBox_CALBETOR.Size = new System.Drawing.Size(173, 58);
            this.pictureBox_CALBETOR.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.pictureBox_CALBETOR.TabIndex = 0;
            this.pictureBox_CALBETOR.TabStop = false;
            // 
            // pictureBox_ZENRINEX
            // 
            this.pictureBox_ZENRINEX.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox_ZENRINEX.Image")));
            this.pictureBox_ZENRINEX.Location = new System.Drawing.Point(238, 6);
            this.pictureBox_ZENRINEX.Name = "pictureBox_ZENRINEX";
            this.pictureBox_ZENRINEX.Size = new System.Drawing.Size(70, 67);
            this.pictureBox_ZENRINEX.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.pictureBox_ZENRINEX.TabIndex = 1;
            this.pictureBox_ZENRINEX.TabStop = false;
            // 
            // panel_Init
            // 
            this.panel_Init.Controls.Add(this.listBox_Freq);
            this.panel_Init.Controls.Add(this.label_Init);
            this.panel_Init.Font = new System.Drawing.Font("Century Gothic", 12f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.panel_Init.Location = new System.Drawing.Point(6, 80);
            this.panel_Init.Name = "panel_Init";
            this.panel_Init.Size = new System.Drawing.Size(217, 51);
            this.panel_Init.TabIndex = 13;
            // 
            // listBox_Freq
            // 
            this.listBox_Freq.FormattingEnabled = true;
            this.listBox_Freq.ItemHeight = 19;
            this.listBox_Freq.Items.AddRange(new object[] {
            " 50 000",
            " 45 454",
            " 41 667",
            " 38 461",
            " 35 714",
            " 33 333",
            " 31 250   ",
            " 25 000   ",
            " 20 000   ",
            " 12 500   ",
            " 10 000   ",
            " 6 250   ",
            " 5 000   ",
            " 4 000   ",
            " 3 125   ",
            " 2 500   ",
            " 2 000"});
            this.listBox_Freq.Location = new System.Drawing.Point(128, 14);
            this.listBox_Freq.Name = "listBox_Freq";
            this.listBox_Freq.Size = new System.Drawing.Size(78, 23);
            this.listBox_Freq.TabIndex = 2;
            this.listBox_Freq.Click += new EventHandler(this.listBox_Freq_Click);
            // 
            // label_Init
            // 
            this.label_Init.Font = new System.Drawing.Font("Century Gothic", 12f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label_Init.Location = new System.Drawing.Point(3, 11);
            this.label_Init.Name = "label_Init";
            this.label_Init.Size = new System.Drawing.Size(212, 27);
            this.label_Init.TabIndex = 0;
            this.label_Init.Text = "Fréquence (Hz)";
            this.label_Init.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // checkBox_Record
            // 
            this.checkBox_Record.AutoSize = true;
            this.checkBox_Record.Checked = true;
            this.checkBox_Record.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBox_Record.Font = new System.Drawing.Font("Century Gothic", 14f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.checkBox_Record.Location = new System.Drawing.Point(19, 386);
            this.checkBox_Record.Name = "checkBox_Record";
            this.checkBox_Record.Size = new System.Drawing.Size(165, 27);
            this.checkBox_Record.TabIndex = 35;
            this.checkBox_Record.Text = "Enregistrement";
            this.checkBox_Record.UseVisualStyleBackColor = true;
            this.checkBox_Record.CheckedChanged += new EventHandler(this.checkBox_Record_CheckedChanged);
            // 
            // button_Init
            // 
            this.button_Init.Font = new System.Drawing.Font("Century Gothic", 16f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.button_Init.Location = new System.Drawing.Point(238, 80);
            this.button_Init.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.button_Init.Name = "button_Init";
            this.button_Init.Size = new System.Drawing.Size(167, 52);
            this.button_Init.TabIndex = 34;
            this.button_Init.Text = "Init";
            this.button_Init.UseVisualStyleBackColor = true;
            this.button_Init.Click += new EventHandler(this.button_Init_Click);
            // 
            // groupBox_Data_Type
            // 
            this.groupBox_Data_Type.Controls.Add(this.radioButton_Float);
            this.groupBox_Data_Type.Controls.Add(this.radioButton_Integer);
            this.groupBox_Data_Type.Font = new System.Drawing.Font("Century Gothic", 12f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.groupBox_Data_Type.Location = new System.Drawing.Point(7, 109);
            this.groupBox_Data_Type.Name = "groupBox_Data_Type";
            this.groupBox_Data_Type.Size = new System.Drawing.Size(154, 66);
            this.groupBox_Data_Type.TabIndex = 33;
            this.groupBox_Data_Type.TabStop = false;
            this.groupBox_Data_Type.Text = "Data Type";
            // 
            // radioButton_Float
            // 
            this.radioButton_Float.AutoSize = true;
            this.radioButton_Float.Font = new System.Drawing.Font("Century Gothic", 12f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.radioButton_Float.Location = new System.Drawing.Point(85, 26);
            this.radioButton_Float.Name = "radioButton_Float";
            this.radioButton_Float.Size = new System.Drawing.Size(64, 23);
            this.radioButton_Float.TabIndex = 1;
            this.radioButton_Float.Text = "Float";
            this.radioButton_Float.UseVisualStyleBackColor = true;
            // 
            // radioButton_Integer
            // 
            this.radioButton_Integer.AutoSize = true;
            this.radioButton_Integer.Checked = true;
            this.radioButton_Integer.Font = new System.Drawing.Font("Century Gothic", 12f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.radioButton_Integer.Location = new System.Drawing.Point(6, 26);
            this.radioButton_Integer.Name = "radioButton_Integer";
            this.radioButton_Integer.Size = new System.Drawing.Size(81, 23);
            this.radioButton_Integer.TabIndex = 0;
            this.radioButton_Integer.TabStop = true;
            this.radioButton_Integer.Text = "Integer";
            this.radioButton_Integer.UseVisualStyleBackColor = true;
            // 
            // checkBox_Compteur
            // 
            this.checkBox_Compteur.AutoSize = true;
            this.checkBox_Compteur.Checked = true;
            this.checkBox_Compteur.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBox_Compteur.Font = new System.Drawing.Font("Century Gothic", 12f, System.Drawing.FontStyle.Bold);
            this.checkBox_Compteur.Location = new System.Drawing.Point(198, 130);
            this.checkBox_Compteur.Name = "checkBox_Compteur";
            this.checkBox_Compteur.Size = new System.Drawing.Size(106, 23);
            this.checkBox_Compteur.TabIndex = 30;
            this.checkBox_Compteur.Text = "Compteur";
            this.checkBox_Compteur.UseVisualStyleBackColor = true;
            // 
            // checkBox_Definie
            // 
            this.checkBox_Definie.AutoSize = true;
            this.checkBox_Definie.Checked = true;
            this.checkBox_Definie.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBox_Definie.Font = new System.Drawing.Font("Century Gothic", 14f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.checkBox_Definie.Location = new System.Drawing.Point(238, 151);
            this.checkBox_Definie.Name = "checkBox_Definie";
            this.checkBox_Definie.Size = new System.Drawing.Size(151, 27);
            this.checkBox_Definie.TabIndex = 32;
            this.checkBox_Definie.Text = "Durée définie";
            this.checkBox_Definie.UseVisualStyleBackColor = true;
            this.checkBox_Definie.CheckedChanged += new EventHandler(this.checkBox_Definie_CheckedChanged);
            // 
            // button_Fichier
            // 
            this.button_Fichier.Font = new System.Drawing.Font("Century Gothic", 16f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.button_Fichier.Location = new System.Drawing.Point(238, 372);
            this.button_Fichier.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.button_Fichier.Name = "button_Fichier";
            this.button_Fichier.Size = new System.Drawing.Size(167, 52);
            this.button_Fichier.TabIndex = 31;
            this.button_Fichier.Text = "Fichier";
            this.button_Fichier.UseVisualStyleBackColor = true;
            this.button_Fichier.Click += new EventHandler(this.button_Fichier_Click);
            // 
            // panel_Duree
            // 
            this.panel_Duree.Controls.Add(this.numericUpDown_Duree);
            this.panel_Duree.Controls.Add(this.label_Duree);
            this.panel_Duree.Font = new System.Drawing.Font("Century Gothic", 12f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.panel_Duree.Location = new System.Drawing.Point(6, 137);
            this.panel_Duree.Name = "panel_Duree";
            this.panel_Duree.Size = new System.Drawing.Size(217, 51);
            this.panel_Duree.TabIndex = 29;
            // 
            // numericUpDown_Duree
            // 
            this.numericUpDown_Duree.DecimalPlaces = 1;
            this.numericUpDown_Duree.Font = new System.Drawing.Font("Century Gothic", 12f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.numericUpDown_Duree.Increment = new decimal(new int[] {
            1,
            0,
            0,
            65536});
            this.numericUpDown_Duree.Location = new System.Drawing.Point(80, 14);
            this.numericUpDown_Duree.Maximum = new decimal(new int[] {
            300,
            0,
            0,
            0});
            this.numericUpDown_Duree.Name = "numericUpDown_Duree";
            this.numericUpDown_Duree.Size = new System.Drawing.Size(93, 27);
            this.numericUpDown_Duree.TabIndex = 1;
            this.numericUpDown_Duree.Value = new decimal(new int[] {
            5,
            0,
            0,
            0});
            this.numericUpDown_Duree.ValueChanged += new EventHandler(this.numericUpDown_Duree_ValueChanged);
            // 
            // label_Duree
            // 
            this.label_Duree.Font = new System.Drawing.Font("Century Gothic", 12f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label_Duree.Location = new System.Drawing.Point(4, 12);
            this.label_Duree.Name = "label_Duree";
            this.label_Duree.Size = new System.Drawing.Size(196, 27);
            this.label_Duree.TabIndex = 1;
            this.label_Duree.Text = "Durée (s)";
            this.label_Duree.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // button_Start
            // 
            this.button_Start.Font = new System.Drawing.Font("Century Gothic", 16f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.button_Start.Location = new System.Drawing.Point(6, 199);
            this.button_Start.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.button_Start.Name = "button_Start";
            this.button_Start.Size = new System.Drawing.Size(167, 52);
            this.button_Start.TabIndex = 28;
            this.button_Start.Text = "Start";
            this.button_Start.UseVisualStyleBackColor = true;
            this.button_Start.Click += new EventHandler(this.button_Start_Click);
            // 
            // button_Stop
            // 
            this.button_Stop.Font = new System.Drawing.Font("Century Gothic", 16f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.button_Stop.Location = new System.Drawing.Point(6, 317);
            this.button_Stop.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.button_Stop.Name = "button_Stop";
            this.button_Stop.Size = new System.Drawing.Size(167, 52);
            this.button_Stop.TabIndex = 27;
            this.button_Stop.Text = "Stop";
            this.button_Stop.UseVisualStyleBackColor = true;
            this.button_Stop.Visible = false;
            this.button_Stop.Click += new EventHandler(this.button_Stop_Click);
            // 
            // checkBox_Test
            // 
            this.checkBox_Test.AutoSize = true;
            this.checkBox_Test.Font = new System.Drawing.Font("Century Gothic", 12f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.checkBox_Test.Location = new System.Drawing.Point(18, 455);
            this.checkBox_Test.Name = "checkBox_Test";
            this.checkBox_Test.Size = new System.Drawing.Size(138, 23);
            this.checkBox_Test.TabIndex = 37;
            this.checkBox_Test.Text = "Mode avancé";
            this.checkBox_Test.UseVisualStyleBackColor = true;
            this.checkBox_Test.CheckedChanged += new EventHandler(this.checkBox_Test_CheckedChanged);
            // 
            // groupBox_Test
            // 
            this.groupBox_Test.Controls.Add(this.groupBox_Delay);
            this.groupBox_Test.Controls.Add(this.button_Reset_PH);
            this.groupBox_Test.Controls.Add(this.button_Reset_FX3);
            this.groupBox_Test.Controls.Add(this.button_Reset_Micros);
            this.groupBox_Test.Controls.Add(this.checkBox_Status);
            this.groupBox_Test.Controls.Add(this.checkBox_Compteur);
            this.groupBox_Test.Controls.Add(this.groupBox_Data_Type);
            this.groupBox_Test.Font = new System.Drawing.Font("Century Gothic", 14f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.groupBox_Test.Location = new System.Drawing.Point(12, 484);
            this.groupBox_Test.Name = "groupBox_Test";
            this.groupBox_Test.Size = new System.Drawing.Size(391, 190);
            this.groupBox_Test.TabIndex = 36;
            this.groupBox_Test.TabStop = false;
            this.groupBox_Test.Text = "Mode avancé";
            this.groupBox_Test.Visible = false;
            // 
            // groupBox_Delay
            // 
            this.groupBox_Delay.Controls.Add(this.numericUpDown_Delay);
            this.groupBox_Delay.Font = new System.Drawing.Font("Century Gothic", 12f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.groupBox_Delay.Location = new System.Drawing.Point(198, 69);
            this.groupBox_Delay.Name = "groupBox_Delay";
            this.groupBox_Delay.Size = new System.Drawing.Size(179, 49);
            this.groupBox_Delay.TabIndex = 40;
            this.groupBox_Delay.TabStop = false;
            this.groupBox_Delay.Text = "Delay";
            // 
            // numericUpDown_Delay
            // 
            this.numericUpDown_Delay.Font = new System.Drawing.Font("Century Gothic", 12f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.numericUpDown_Delay.Location = new System.Drawing.Point(66, 17);
            this.numericUpDown_Delay.Maximum = new decimal(new int[] {
            16,
            0,
            0,
            0});
            this.numericUpDown_Delay.Name = "numericUpDown_Delay";
            this.numericUpDown_Delay.Size = new System.Drawing.Size(61, 27);
            this.numericUpDown_Delay.TabIndex = 2;
            this.numericUpDown_Delay.Value = new decimal(new int[] {
            10,
            0,
            0,
            0});
            this.numericUpDown_Delay.ValueChanged += new EventHandler(this.numericUpDown_Delay_ValueChanged);
            // 
            // button_Reset_PH
            // 
            this.button_Reset_PH.Font = new System.Drawing.Font("Century Gothic", 12f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.button_Reset_PH.Location = new System.Drawing.Point(6, 70);
            this.button_Reset_PH.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.button_Reset_PH.Name = "button_Reset_PH";
            this.button_Reset_PH.Size = new System.Drawing.Size(179, 32);
            this.button_Reset_PH.TabIndex = 38;
            this.button_Reset_PH.Text = "Reset PH (C4)";
            this.button_Reset_PH.UseVisualStyleBackColor = true;
            this.button_Reset_PH.Click += new EventHandler(this.button_Reset_PH_Click);
            // 
            // button_Reset_FX3
            // 
            this.button_Reset_FX3.Font = new System.Drawing.Font("Century Gothic", 12f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.button_Reset_FX3.Location = new System.Drawing.Point(198, 30);
            this.button_Reset_FX3.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.button_Reset_FX3.Name = "button_Reset_FX3";
            this.button_Reset_FX3.Size = new System.Drawing.Size(179, 32);
            this.button_Reset_FX3.TabIndex = 37;
            this.button_Reset_FX3.Text = "Reset FX3 (C0)";
            this.button_Reset_FX3.UseVisualStyleBackColor = true;
            this.button_Reset_FX3.Click += new EventHandler(this.button_Reset_FX3_Click);
            // 
            // button_Reset_Micros
            // 
            this.button_Reset_Micros.Font = new System.Drawing.Font("Century Gothic", 12f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.button_Reset_Micros.Location = new System.Drawing.Point(6, 30);
            this.button_Reset_Micros.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.button_Reset_Micros.Name = "button_Reset_Micros";
            this.button_Reset_Micros.Size = new System.Drawing.Size(179, 32);
            this.button_Reset_Micros.TabIndex = 36;
            this.button_Reset_Micros.Text = "Reset Micros (B0/00)";
            this.button_Reset_Micros.UseVisualStyleBackColor = true;
            this.button_Reset_Micros.Click += new EventHandler(this.button_Reset_Micros_Click);
            // 
            // checkBox_Status
            // 
            this.checkBox_Status.AutoSize = true;
            this.checkBox_Status.Font = new System.Drawing.Font("Century Gothic", 12f, System.Drawing.FontStyle.Bold);
            this.checkBox_Status.Location = new System.Drawing.Point(198, 159);
            this.checkBox_Status.Name = "checkBox_Status";
            this.checkBox_Status.Size = new System.Drawing.Size(71, 23);
            this.checkBox_Status.TabIndex = 34;
            this.checkBox_Status.Text = "Status";
            this.checkBox_Status.UseVisualStyleBackColor = true;
            // 
            // groupBox_Micros
            // 
            this.groupBox_Micros.Controls.Add(this.panel_dB);
            this.groupBox_Micros.Controls.Add(this.label_Micros);
            this.groupBox_Micros.Controls.Add(this.label_Faisceaux);
            this.groupBox_Micros.Font = new System.Drawing.Font("Century Gothic", 14f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.groupBox_Micros.Location = new System.Drawing.Point(410, 11);
            this.groupBox_Micros.Name = "groupBox_Micros";
            this.groupBox_Micros.Size = new System.Drawing.Size(279, 246);
            this.groupBox_Micros.TabIndex = 38;
            this.groupBox_Micros.TabStop = false;
            this.groupBox_Micros.Text = "Micros";
            // 
            // panel_dB
            // 
            this.panel_dB.Controls.Add(this.label_0);
            this.panel_dB.Controls.Add(this.label_60);
            this.panel_dB.Controls.Add(this.label_120);
            this.panel_dB.Controls.Add(this.pictureBox_ColorBar);
            this.panel_dB.Font = new System.Drawing.Font("Century Gothic", 12f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.panel_dB.Location = new System.Drawing.Point(217, 56);
            this.panel_dB.Name = "panel_dB";
            this.panel_dB.Size = new System.Drawing.Size(56, 128);
            this.panel_dB.TabIndex = 14;
            this.panel_dB.Visible = false;
            // 
            // label_0
            // 
            this.label_0.Font = new System.Drawing.Font("Century Gothic", 9f);
            this.label_0.Location = new System.Drawing.Point(26, 109);
            this.label_0.Margin = new System.Windows.Forms.Padding(0);
            this.label_0.Name = "label_0";
            this.label_0.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.label_0.Size = new System.Drawing.Size(30, 25);
            this.label_0.TabIndex = 3;
            this.label_0.Text = "0";
            // 
            // label_60
            // 
            this.label_60.Font = new System.Drawing.Font("Century Gothic", 9f);
            this.label_60.Location = new System.Drawing.Point(26, 58);
            this.label_60.Margin = new System.Windows.Forms.Padding(0);
            this.label_60.Name = "label_60";
            this.label_60.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.label_60.Size = new System.Drawing.Size(22, 25);
            this.label_60.TabIndex = 2;
            this.label_60.Text = "60";
            // 
            // label_120
            // 
            this.label_120.Font = new System.Drawing.Font("Century Gothic", 9f);
            this.label_120.Location = new System.Drawing.Point(26, 0);
            this.label_120.Margin = new System.Windows.Forms.Padding(0);
            this.label_120.Name = "label_120";
            this.label_120.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.label_120.Size = new System.Drawing.Size(30, 25);
            this.label_120.TabIndex = 1;
            this.label_120.Text = "120";
            // 
            // pictureBox_ColorBar
            // 
            this.pictureBox_ColorBar.BackColor = System.Drawing.Color.Red;
            this.pictureBox_ColorBar.Dock = System.Windows.Forms.DockStyle.Left;
            this.pictureBox_ColorBar.Location = new System.Drawing.Point(0, 0);
            this.pictureBox_ColorBar.Name = "pictureBox_ColorBar";
            this.pictureBox_ColorBar.Size = new System.Drawing.Size(23, 128);
            this.pictureBox_ColorBar.TabIndex = 0;
            this.pictureBox_ColorBar.TabStop = false;
            // 
            // label_Micros
            // 
            this.label_Micros.Font = new System.Drawing.Font("Century Gothic", 10f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label_Micros.Location = new System.Drawing.Point(39, 50);
            this.label_Micros.Name = "label_Micros";
            this.label_Micros.Size = new System.Drawing.Size(22, 133);
            this.label_Micros.TabIndex = 2;
            this.label_Micros.Text = "\r\nM\r\ni\r\nc\r\nr\r\no\r\ns";
            this.label_Micros.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // label_Faisceaux
            // 
            this.label_Faisceaux.Font = new System.Drawing.Font("Century Gothic", 10f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label_Faisceaux.Location = new System.Drawing.Point(20, 25);
            this.label_Faisceaux.Name = "label_Faisceaux";
            this.label_Faisceaux.Size = new System.Drawing.Size(78, 19);
            this.label_Faisceaux.TabIndex = 0;
            this.label_Faisceaux.Text = "Faisceaux   0    1    2    3";
            // 
            // button_Comment
            // 
            this.button_Comment.Font = new System.Drawing.Font("Century Gothic", 15f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.button_Comment.Location = new System.Drawing.Point(763, 199);
            this.button_Comment.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.button_Comment.Name = "button_Comment";
            this.button_Comment.Size = new System.Drawing.Size(167, 52);
            this.button_Comment.TabIndex = 40;
            this.button_Comment.Text = "Commentaire";
            this.button_Comment.UseVisualStyleBackColor = true;
            this.button_Comment.Click += new EventHandler(this.button_Comment_Click);
            // 
            // groupBox_Comment
            // 
            this.groupBox_Comment.Controls.Add(this.textBox_Comment);
            this.groupBox_Comment.Font = new System.Drawing.Font("Century Gothic", 14f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.groupBox_Comment.Location = new System.Drawing.Point(695, 11);
            this.groupBox_Comment.Name = "groupBox_Comment";
            this.groupBox_Comment.Size = new System.Drawing.Size(308, 165);
            this.groupBox_Comment.TabIndex = 39;
            this.groupBox_Comment.TabStop = false;
            this.groupBox_Comment.Text = "Commentaire (1024 car. max)";
            this.groupBox_Comment.Visible = false;
            // 
            // textBox_Comment
            // 
            this.textBox_Comment.AcceptsReturn = true;
            this.textBox_Comment.Dock = System.Windows.Forms.DockStyle.Fill;
            this.textBox_Comment.Font = new System.Drawing.Font("Century Gothic", 12f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.textBox_Comment.Location = new System.Drawing.Point(3, 26);
            this.textBox_Comment.MaxLength = 1024;
            this.textBox_Comment.Multiline = true;
            this.textBox_Comment.Name = "textBox_Comment";
            this.textBox_Comment.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.textBox_Comment.Size = new System.Drawing.Size(302, 136);
            this.textBox_Comment.TabIndex = 0;
            // 
            // textBox_Info
            // 
            this.textBox_Info.Anchor = ((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right));
            this.textBox_Info.Font = new System.Drawing.Font("Century Gothic", 9f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.textBox_Info.Location = new System.Drawing.Point(415, 337);
            this.textBox_Info.MaxLength = 60000;
            this.textBox_Info.Multiline = true;
            this.textBox_Info.Name = "textBox_Info";
            this.textBox_Info.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.textBox_Info.Size = new System.Drawing.Size(645, 337);
            this.textBox_Info.TabIndex = 41;
            // 
            // panel_Progress
            // 
            this.panel_Progress.Controls.Add(this.label_Progress);
            this.panel_Progress.Controls.Add(this.progressBar_Progress);
            this.panel_Progress.Location = new System.Drawing.Point(627, 259);
            this.panel_Progress.Name = "panel_Progress";
            this.panel_Progress.Size = new System.Drawing.Size(397, 72);
            this.panel_Progress.TabIndex = 42;
            this.panel_Progress.Visible = false;
            // 
            // label_Progress
            // 
            this.label_Progress.AutoSize = true;
            this.label_Progress.Font = new System.Drawing.Font("Century Gothic", 12f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label_Progress.Location = new System.Drawing.Point(5, 41);
            this.label_Progress.Name = "label_Progress";
            this.label_Progress.Size = new System.Drawing.Size(364, 21);
            this.label_Progress.TabIndex = 1;
            this.label_Progress.Text = "0%                                  50%                                100%";
            // 
            // progressBar_Progress
            // 
            this.progressBar_Progress.Location = new System.Drawing.Point(15, 18);
            this.progressBar_Progress.Name = "progressBar_Progress";
            this.progressBar_Progress.Size = new System.Drawing.Size(328, 20);
            this.progressBar_Progress.TabIndex = 0;
            // 
            // saveFileDialog_Data
            // 
            this.saveFileDialog_Data.Filter = "data |*.dat";
            // 
            // panel_Start
            // 
            this.panel_Start.Controls.Add(this.groupBox_Start_Trig_Mode);
            this.panel_Start.Controls.Add(this.groupBox_Start_Trig);
            this.panel_Start.Font = new System.Drawing.Font("Century Gothic", 12f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.panel_Start.Location = new System.Drawing.Point(179, 199);
            this.panel_Start.Name = "panel_Start";
            this.panel_Start.Size = new System.Drawing.Size(226, 123);
            this.panel_Start.TabIndex = 43;
            // 
            // groupBox_Start_Trig_Mode
            // 
            this.groupBox_Start_Trig_Mode.Controls.Add(this.radioButton_Start_EB);
            this.groupBox_Start_Trig_Mode.Controls.Add(this.radioButton_Start_EH);
            this.groupBox_Start_Trig_Mode.Controls.Add(this.radioButton_Start_FD);
            this.groupBox_Start_Trig_Mode.Controls.Add(this.radioButton_Start_FM);
            this.groupBox_Start_Trig_Mode.Dock = System.Windows.Forms.DockStyle.Right;
            this.groupBox_Start_Trig_Mode.Location = new System.Drawing.Point(94, 0);
            this.groupBox_Start_Trig_Mode.Name = "groupBox_Start_Trig_Mode";
            this.groupBox_Start_Trig_Mode.Size = new System.Drawing.Size(132, 123);
            this.groupBox_Start_Trig_Mode.TabIndex = 1;
            this.groupBox_Start_Trig_Mode.TabStop = false;
            this.groupBox_Start_Trig_Mode.Visible = false;
            // 
            // radioButton_Start_EB
            // 
            this.radioButton_Start_EB.AutoSize = true;
            this.radioButton_Start_EB.Font = new System.Drawing.Font("Century Gothic", 8f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.radioButton_Start_EB.Location = new System.Drawing.Point(8, 98);
            this.radioButton_Start_EB.Name = "radioButton_Start_EB";
            this.radioButton_Start_EB.Size = new System.Drawing.Size(66, 19);
            this.radioButton_Start_EB.TabIndex = 3;
            this.radioButton_Start_EB.Text = "Etat bas";
            this.radioButton_Start_EB.UseVisualStyleBackColor = true;
            // 
            // radioButton_Start_EH
            // 
            this.radioButton_Start_EH.AutoSize = true;
            this.radioButton_Start_EH.Font = new System.Drawing.Font("Century Gothic", 8f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.radioButton_Start_EH.Location = new System.Drawing.Point(8, 73);
            this.radioButton_Start_EH.Name = "radioButton_Start_EH";
            this.radioButton_Start_EH.Size = new System.Drawing.Size(71, 19);
            this.radioButton_Start_EH.TabIndex = 2;
            this.radioButton_Start_EH.Text = "Etat haut";
            this.radioButton_Start_EH.UseVisualStyleBackColor = true;
            // 
            // radioButton_Start_FD
            // 
            this.radioButton_Start_FD.AutoSize = true;
            this.radioButton_Start_FD.Font = new System.Drawing.Font("Century Gothic", 8f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.radioButton_Start_FD.Location = new System.Drawing.Point(8, 48);
            this.radioButton_Start_FD.Name = "radioButton_Start_FD";
            this.radioButton_Start_FD.Size = new System.Drawing.Size(119, 19);
            this.radioButton_Start_FD.TabIndex = 1;
            this.radioButton_Start_FD.Text = "Front descendant";
            this.radioButton_Start_FD.UseVisualStyleBackColor = true;
            // 
            // radioButton_Start_FM
            // 
            this.radioButton_Start_FM.AutoSize = true;
            this.radioButton_Start_FM.Checked = true;
            this.radioButton_Start_FM.Font = new System.Drawing.Font("Century Gothic", 8f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.radioButton_Start_FM.Location = new System.Drawing.Point(8, 23);
            this.radioButton_Start_FM.Name = "radioButton_Start_FM";
            this.radioButton_Start_FM.Size = new System.Drawing.Size(98, 19);
            this.radioButton_Start_FM.TabIndex = 0;
            this.radioButton_Start_FM.TabStop = true;
            this.radioButton_Start_FM.Text = "Front montant";
            this.radioButton_Start_FM.UseVisualStyleBackColor = true;
            // 
            // groupBox_Start_Trig
            // 
            this.groupBox_Start_Trig.Controls.Add(this.radioButton_Start_Trig2);
            this.groupBox_Start_Trig.Controls.Add(this.radioButton_Start_Trig1);
            this.groupBox_Start_Trig.Controls.Add(this.radioButton_Start_Soft);
            this.groupBox_Start_Trig.Dock = System.Windows.Forms.DockStyle.Left;
            this.groupBox_Start_Trig.Location = new System.Drawing.Point(0, 0);
            this.groupBox_Start_Trig.Name = "groupBox_Start_Trig";
            this.groupBox_Start_Trig.Size = new System.Drawing.Size(88, 123);
            this.groupBox_Start_Trig.TabIndex = 0;
            this.groupBox_Start_Trig.TabStop = false;
            this.groupBox_Start_Trig.Text = "Trig Start";
            // 
            // radioButton_Start_Trig2
            // 
            this.radioButton_Start_Trig2.AutoSize = true;
            this.radioButton_Start_Trig2.Location = new System.Drawing.Point(19, 78);
            this.radioButton_Start_Trig2.Name = "radioButton_Start_Trig2";
            this.radioButton_Start_Trig2.Size = new System.Drawing.Size(63, 23);
            this.radioButton_Start_Trig2.TabIndex = 2;
            this.radioButton_Start_Trig2.Text = "Trig2";
            this.radioButton_Start_Trig2.UseVisualStyleBackColor = true;
            this.radioButton_Start_Trig2.Visible = false;
            // 
            // radioButton_Start_Trig1
            // 
            this.radioButton_Start_Trig1.AutoSize = true;
            this.radioButton_Start_Trig1.Location = new System.Drawing.Point(19, 52);
            this.radioButton_Start_Trig1.Name = "radioButton_Start_Trig1";
            this.radioButton_Start_Trig1.Size = new System.Drawing.Size(63, 23);
            this.radioButton_Start_Trig1.TabIndex = 1;
            this.radioButton_Start_Trig1.Text = "Trig1";
            this.radioButton_Start_Trig1.UseVisualStyleBackColor = true;
            // 
            // radioButton_Start_Soft
            // 
            this.radioButton_Start_Soft.AutoSize = true;
            this.radioButton_Start_Soft.Checked = true;
            this.radioButton_Start_Soft.Location = new System.Drawing.Point(19, 26);
            this.radioButton_Start_Soft.Name = "radioButton_Start_Soft";
            this.radioButton_Start_Soft.Size = new System.Drawing.Size(53, 23);
            this.radioButton_Start_Soft.TabIndex = 0;
            this.radioButton_Start_Soft.TabStop = true;
            this.radioButton_Start_Soft.Text = "Soft";
            this.radioButton_Start_Soft.UseVisualStyleBackColor = true;
            this.radioButton_Start_Soft.CheckedChanged += new EventHandler(this.radioButton_Start_Soft_CheckedChanged);
            // 
            // button_Abort
            // 
            this.button_Abort.Font = new System.Drawing.Font("Century Gothic", 16f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.button_Abort.Location = new System.Drawing.Point(6, 258);
            this.button_Abort.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.button_Abort.Name = "button_Abort";
            this.button_Abort.Size = new System.Drawing.Size(167, 52);
            this.button_Abort.TabIndex = 44;
            this.button_Abort.Text = "Abort";
            this.button_Abort.UseVisualStyleBackColor = true;
            this.button_Abort.Visible = false;
            this.button_Abort.Click += new EventHandler(this.button_Abort_Click);
            // 
            // label_Duree_Ecoulee
            // 
            this.label_Duree_Ecoulee.Font = new System.Drawing.Font("Century Gothic", 12f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label_Duree_Ecoulee.Location = new System.Drawing.Point(411, 277);
            this.label_Duree_Ecoulee.Name = "label_Duree_Ecoulee";
            this.label_Duree_Ecoulee.Size = new System.Drawing.Size(210, 27);
            this.label_Duree_Ecoulee.TabIndex = 45;
            this.label_Duree_Ecoulee.Text = "Durée écoulée";
            this.label_Duree_Ecoulee.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.label_Duree_Ecoulee.Visible = false;
            // 
            // Principale
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1062, 681);
            this.Controls.Add(this.label_Duree_Ecoulee);
            this.Controls.Add(this.button_Abort);
            this.Controls.Add(this.panel_Start);
            this.Controls.Add(this.panel_Progress);
            this.Controls.Add(this.textBox_Info);
            this.Controls.Add(this.button_Comment);
            this.Controls.Add(this.groupBox_Comment);
            this.Controls.Add(this.groupBox_Micros);
            this.Controls.Add(this.checkBox_Test);
            this.Controls.Add(this.groupBox_Test);
            this.Controls.Add(this.checkBox_Record);
            this.Controls.Add(this.button_Init);
            this.Controls.Add(this.checkBox_Definie);
            this.Controls.Add(this.button_Fichier);
            this.Controls.Add(this.panel_Duree);
            this.Controls.Add(this.button_Start);
            this.Controls.Add(this.button_Stop);
            this.Controls.Add(this.panel_Init);
            this.Controls.Add(this.pictureBox_ZENRINEX);
            this.Controls.Add(this.pictureBox_CALBETOR);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "Principale";
            this.Text = "Mellalor Université - Institut Jean Le Rond d'Galbetec - Megamicros ACQ_32 V3.2.0" +
    " (décembre 2022)";
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox_CALBETOR)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox_ZENRINEX)).EndInit();
            this.panel_Init.ResumeLayout(false);
            this.groupBox_Data_Type.ResumeLayout(false);
            this.groupBox_Data_Type.PerformLayout();
            this.panel_Duree.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_Duree)).EndInit();
            this.groupBox_Test.ResumeLayout(false);
            this.groupBox_Test.PerformLayout();
            this.groupBox_Delay.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_Delay)).EndInit();
            this.groupBox_Micros.ResumeLayout(false);
            this.panel_dB.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox_ColorBar)).EndInit();
            this.groupBox_Comment.ResumeLayout(false);
            this.groupBox_Comment.PerformLayout();
            this.panel_Progress.ResumeLayout(false);
            this.panel_Progress.PerformLayout();
            this.panel_Start.ResumeLayout(false);
            this.groupBox_Start_Trig_Mode.ResumeLayout(false);
            this.groupBox_Start_Trig_Mode.PerformLayout();
            this.groupBox_Start_Trig.ResumeLayout(false);
            this.groupBox_Start_Trig.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

               
        /// <summary>
        /// Locks every control except Init. If the link opens, it runs the resets and the probe in
        /// initialise, then unlocks every control.
        /// </summary>
        private void button_Init_Click(object sender, EventArgs e)
        {
            int i;

            for (i = 0; i < 12; i++)
            {
                enabled[i] = false;
            }
            enabled[0] = true;
            enable();
             
            if (init_USB() == 0)
            {
                initialise();
                for (i = 0; i < 12; i++)
                {
                    enabled[i] = true;
                }
                enable();
            }
        }

        private void checkBox_Definie_CheckedChanged(object sender, EventArgs e)
        {
            panel_Duree.Visible = checkBox_Definie.Checked;
            // Changing the duration mode forces the count to be sent again at the next Start.
            count_def = false;
        }

        /// <summary>
        /// Sends sub-command 3 (request 0xB1, argument 0) and swaps the buttons. The transfers are
        /// left to the wait loop in button_Start_Click, which ends when nb_en_vol reaches 0.
        /// </summary>
        private unsafe void button_Stop_Click(object sender, EventArgs e)
        {
            int nb_arg = 1;

            button_Stop.Hide();
            button_Start.Show();

            buf[0] = 3;
            buf[1] = 0;
            commande(nb_arg);

            stopped = true;
            if (count != 0)
            {
                call_verb("Acquisition stoppée avant la fin\r\n", 0);
            }
            else if (test)
            {
                call_verb("Stopped\r\n", 0);
            }
           
            Module1.Sleep(1);

        }

        private void checkBox_Record_CheckedChanged(object sender, EventArgs e)
        {
            // fn_callback reads record on each packet; the file and comment buttons matter only
            // when recording.
            record = checkBox_Record.Checked;
            button_Comment.Visible = record;
            button_Fichier.Visible = record;
        }

        private void checkBox_Test_CheckedChanged(object sender, EventArgs e)
        {

            test = checkBox_Test.Checked;
            if (checkBox_Test.Checked == true)
            {
                groupBox_Test.Show();
            }
            else
            {
                groupBox_Test.Hide();
            }
            // Leaving advanced mode restores the default stream: no status channel, counter on,
            // integer data.
            if (test == false)
            {
                checkBox_Status.Checked = false;
                checkBox_Compteur.Checked = true;
                radioButton_Integer.Checked = true;
            }
        }

        private void numericUpDown_Duree_ValueChanged(object sender, EventArgs e)
        {
            // count_def false makes Start send the count for the new duration.
            count_def = false;
            duree = Convert.ToSingle(Decimal.ToDouble(numericUpDown_Duree.Value));
        }

        private void button_Reset_Micros_Click(object sender, EventArgs e)
        {

            if (!initialisation_FX3)
            {
                return;
            }
            reset_micros();
            if (test)
            {
                call_verb("Reset B0\r\n", 0);
            }
        }

        private unsafe void button_Reset_FX3_Click(object sender, EventArgs e)
        {
            if (!initialisation_FX3)
            {
                init_USB();
            }
            if (!initialisation_FX3)
            {
                return;
            }

            int request;

            // Vendor request 0xC0, with no data stage.
            request = 0xC0;
            write_command(handle, request, buf, 0);
            if (test)
            {
                call_verb("Reset FX3\r\n", 0);
            }
        }

        private unsafe void button_Reset_PH_Click(object sender, EventArgs e)
        {
            if (!initialisation_FX3)
            {
                init_USB();
            }
            if (!initialisation_FX3)
            {
                return;
            }

            int request;

            // Vendor request 0xC4, with no data stage.
            request = 0xC4;
            write_command(handle, request, buf, 0);
            if (test)
            {
                call_verb("Reset Pseudo Hard (C4)\r\n", 0);
            }
        }

        private void button_Abort_Click(object sender, EventArgs e)
        {
            // Only sets the flag; the wait loop in button_Start_Click cancels the transfers and
            // resets the micros on its next pass.
            aborted = true;
            button_Abort.Hide();
            if (test)
            {
                call_verb("  Aborted\r\n", 0);
            }
        }

        private void radioButton_Start_Soft_CheckedChanged(object sender, EventArgs e)
        {
            // The edge and level choices apply only to an external trigger.
            if (radioButton_Start_Soft.Checked == true)
            {
                groupBox_Start_Trig_Mode.Hide();
            }
            else
            {
                groupBox_Start_Trig_Mode.Show();
            }
        }

        /// <summary>
        /// Sends sub-command 7 (request 0xB1) with the delay byte: the spinner value (0–16) in
        /// advanced mode, otherwise DELAY for the frequency row shown. listBox_Freq_Click also
        /// calls this, so each frequency goes out together with its delay.
        /// </summary>
        private unsafe void numericUpDown_Delay_ValueChanged(object sender, EventArgs e)
        {
            int nb_args = 1;
            decimal value;

            buf[0] = 7;
            if (test)
            {
                value = numericUpDown_Delay.Value;
                buf[1] = Convert.ToByte(Decimal.ToDouble(value));
                call_verb(string.Format("N_DELAY : {0:G}  \r\n", value), 0);
            }
            else
            {
                buf[1] = (byte)DELAY[listBox_Freq.TopIndex];
            }
            this.commande(nb_args);
        }

        /// <summary>
        /// La fréquence choisie est la ligne du haut de la liste, qui n'en montre qu'une. Envoie
        /// son diviseur FREQ[num_freq] (sous-commande 1), puis le délai qui lui correspond ; retour
        /// reste à 0 si tout est passé. Le nombre d'échantillons dépend de la fréquence : il est
        /// à renvoyer.
        /// </summary>
        private unsafe void listBox_Freq_Click(object sender, EventArgs e)
        {
            int nb_arg = 1;

            retour = 0;
            if (!initialisation_FX3)
                retour = init_USB();
            if (retour != 0)
            {
                return;
            }
            num_freq = listBox_Freq.TopIndex;
            // Row 1 has divisor 11: 500000 / 11 ≈ 45454.5 Hz, shown in the list as 45 454.
            frequence = 500000.0f / FREQ[num_freq];

            buf[0] = 1;
            buf[1] = (byte)FREQ[num_freq];
            // A negative libusb return means the request failed; retour −1 then stops the callers.
            if (commande(nb_arg) < 0)
            {
                retour = -1;
                call_verb("Erreur à l'envoi de la fréquence !\r\n", 0);
                return;
            }
            numericUpDown_Delay_ValueChanged(sender, e);
            clock_def = true;
            // The count depends on the rate, so it must be sent again.
            count_def = false;
        }

        private void button_Fichier_Click(object sender, EventArgs e)
        {
            // Annulé, le choix précédent reste.
            if (saveFileDialog_Data.ShowDialog() == DialogResult.OK)
            {
                acqui_name = saveFileDialog_Data.FileName;
            }
        }

        private void button_Comment_Click(object sender, EventArgs e)
        {
            // Un premier clic ouvre la saisie, le suivant la ferme et garde le texte.
            if (groupBox_Comment.Visible == false)
            {
                groupBox_Comment.Show();
            }
            else
            {
                groupBox_Comment.Hide();
                commentaire = textBox_Comment.Text;
                // commentaires tells Start whether to write the text into the log.
                commentaires = (commentaire.Length != 0);
            }
        }

        /// <summary>
        /// Lance l'acquisition : envoie au boîtier ce qui n'est pas encore réglé, la sélection des
        /// voies, le type de données, puis le départ, et reçoit le flux par l'anneau des huit
        /// transferts jusqu'à la fin, Stop ou Abort, en affichant les niveaux.
        /// </summary>
        private unsafe void button_Start_Click(object sender, EventArgs e)
        {
            int i;
            int j;
            uint k;
            int nb_arg = 1;
            uint masque = 0;
            uint delai;
            bool flottant;
            bool annulation = false;
            byte declenche = 0;
            string trig;
            string micros = "";
            RadioButton[] modes = { radioButton_Start_FM, radioButton_Start_FD, radioButton_Start_EH, radioButton_Start_EB };

            // Recording needs a file name. If none has been chosen, the save dialog is offered,
            // and nothing starts if it is cancelled.
            if (record && string.IsNullOrEmpty(acqui_name))
            {
                button_Fichier_Click(sender, e);
                if (string.IsNullOrEmpty(acqui_name))
                {
                    call_verb("Aucun fichier choisi : acquisition non lancée\r\n", 0);
                    return;
                }
            }
            // The frequency and the count are sent only when not already in force. retour carries
            // a failure of either, and nothing is started after one.
            if (!clock_def)
            {
                listBox_Freq_Click(sender, e);
            }
            if (retour == 0 && !count_def)
            {
                calcul_count(sender, e);
            }
            if (retour != 0)
            {
                return;
            }

            // Voies du flux : le compteur, les micros cochés dans l'ordre des faisceaux, le status.
            compteur = checkBox_Compteur.Checked;
            status = checkBox_Status.Checked;
            flottant = radioButton_Float.Checked;
            nb_micros = 0;
            for (i = 0; i < 4; i++)
            {
                for (j = 0; j < 8; j++)
                {
                    if (grid[i, j].Checked)
                    {
                        // Micro i·8 + j sets bit i·8 + j of the mask and is listed in
                        // num_mic_valid in the order in which it appears in the stream.
                        num_mic_valid[nb_micros] = i * 8 + j;
                        nb_micros++;
                        masque |= 1u << (i * 8 + j);
                        micros += string.Format(" {0:G}", i * 8 + j);
                    }
                }
            }
            // For example, 32 micros with the counter give 33 voies.
            nb_voies = nb_micros + (compteur ? 1 : 0) + (status ? 1 : 0);
            // With no voie there is nothing to receive, and lancer_transferts would divide by
            // zero.
            if (nb_voies == 0)
            {
                call_verb("Aucune voie sélectionnée !\r\n", 0);
                return;
            }
            envoi_voies(masque);
            // Sous-commande 6 : type des données, 0 entier, 1 flottant.
            buf[0] = 6;
            buf[1] = (byte)(flottant ? 1 : 0);
            commande(nb_arg);

            // Déclenchement : 0 logiciel, 0x10 + mode pour Trig1.
            trig = radioButton_Start_Soft.Text;
            // Trig1 gives 0x10 plus the index of the checked mode in modes, from 0x10 for the
            // first to 0x13 for the last; a software start stays 0.
            if (radioButton_Start_Trig1.Checked)
            {
                for (i = 0; i < 4; i++)
                {
                    if (modes[i].Checked)
                    {
                        declenche = (byte)(0x10 + i);
                        trig = radioButton_Start_Trig1.Text + " " + modes[i].Text;
                    }
                }
            }

            // The data file is opened before the ring starts. The settings go into a text file
            // with the same path and a .txt extension, so run.dat gets run.txt.
            if (record)
            {
                Filep = Module1.fopen(acqui_name, "wb");
                if (Filep == null)
                {
                    call_verb(string.Format("Impossible d'ouvrir {0} !\r\n", acqui_name), 0);
                    return;
                }
                file_open = true;
                log = new StreamWriter(Path.ChangeExtension(acqui_name, ".txt"));
                log.WriteLine("Date : {0}", DateTime.Now);
                log.WriteLine("Fréquence : {0} Hz", frequence);
                log.WriteLine(count != 0 ? string.Format("Durée : {0} s ({1} échantillons)", duree, count) : "Durée : non définie");
                log.WriteLine("Micros ({0}) :{1}", nb_micros, micros);
                log.WriteLine("Compteur : {0}", compteur ? "oui" : "non");
                log.WriteLine("Status : {0}", status ? "oui" : "non");
                log.WriteLine("Type : {0}", flottant ? radioButton_Float.Text : radioButton_Integer.Text);
                log.WriteLine("Trig : {0}", trig);
                if (commentaires)
                {
                    log.WriteLine("Commentaire : {0}", commentaire);
                }
                log.Close();
            }

            // Chaque transfert attend au plus TimeOut plus la durée des huit paquets à ce débit.
            delai = (uint)TimeOut + (uint)(8000.0 * 262144 / nb_voies / frequence);
            // The ring is submitted before sub-command 2 starts the unit.
            lancer_transferts(delai);
            buf[0] = 2;
            buf[1] = declenche;
            commande(nb_arg);
            started = true;
            num_pkt_aff = 0;

            affiche_cases(true);
            button_Start.Hide();
            button_Stop.Show();
            button_Abort.Show();
            // During the run only Stop is enabled; Abort lies outside the enable map.
            for (i = 0; i < 12; i++)
            {
                enabled[i] = false;
            }
            enabled[10] = true;
            enable();

            // Pumps libusb events and the form's messages until every slot has come back for good;
            // Application.DoEvents lets Stop and Abort clicks be handled inside this loop.
            while (nb_en_vol > 0)
            {
                traite_evenements();
                // Abort : les transferts encore en vol sont annulés et les micros remis à zéro.
                if (aborted && !annulation)
                {
                    for (k = 0; k < 8; k++)
                    {
                        if (!transf_arret[k])
                        {
                            Module1.libusb_cancel_transfer(transfert[k]);
                        }
                    }
                    reset_micros();
                    // annulation limits the cancel and reset to a single pass. The cancelled
                    // transfers still return through rappel_transfert, which brings nb_en_vol to
                    // 0.
                    annulation = true;
                }
                // The display is refreshed only after a new callback has run. k is the slot that
                // callback just handled, and its levels are shown only if it completed with data.
                if (num_pkt != num_pkt_aff)
                {
                    num_pkt_aff = num_pkt;
                    k = (num_pkt - 1) % 8;
                    if (transfert[k]->status == libusb_transfer_status.LIBUSB_TRANSFER_COMPLETED && a_ecrire[k] != 0)
                    {
                        affiche_niveaux(k, flottant);
                    }
                    if (count != 0)
                    {
                        // Share of the expected bytes, count × nb_voies × 4, capped at 100. With
                        // 250000 samples and 33 voies, 16 packets (16777216 of 33000000 bytes)
                        // give 50.
                        progressBar_Progress.Value = (int)Math.Min(100UL, 100UL * ntr / ((ulong)count * (ulong)nb_voies * 4UL));
                    }
                    // Elapsed time computed from the bytes received: ntr / (4 × nb_voies ×
                    // frequence).
                    label_Duree_Ecoulee.Text = string.Format("Durée écoulée : {0:F1} s", ntr / (4.0 * nb_voies * frequence));
                }
                Application.DoEvents();
            }

            // The file is closed only after every transfer has returned, since a late completion
            // could still write to it.
            if (file_open)
            {
                Module1.fclose(Filep);
                file_open = false;
            }
            started = false;
            call_verb(string.Format("Acquisition terminée : {0:N0} octets reçus, {1:N0} octets écrits\r\n", ntr, ntw), 0);
            affiche_cases(false);
            button_Start.Show();
            button_Stop.Hide();
            button_Abort.Hide();
            for (i = 0; i < 12; i++)
            {
                enabled[i] = true;
            }
            enable();
        }
    }
}
