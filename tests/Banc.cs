using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using MegamicrosACQ32;
using Xunit;

// La fenêtre et le boîtier simulé sont partagés : un essai à la fois.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Banc d'essai : la fenêtre ouverte sur le boîtier simulé (stubs/), et ce que le boîtier a
/// imprimé sur sa sortie d'erreur, redirigée dans un fichier le temps de l'essai.
/// </summary>
public abstract class Banc : IDisposable
{
    protected readonly Principale fenetre;
    protected readonly string dossier = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
    private readonly FileStream journal;
    private readonly int sortie_erreur;

    [DllImport("libc")] private static extern int dup(int fd);
    [DllImport("libc")] private static extern int dup2(int fd, int fd2);
    [DllImport("libc")] private static extern int close(int fd);

    protected Banc()
    {
        Directory.CreateDirectory(dossier);
        journal = new FileStream(Path.Combine(dossier, "unite.log"), FileMode.Create, FileAccess.Write, FileShare.ReadWrite);
        sortie_erreur = dup(2);
        dup2((int)journal.SafeFileHandle.DangerousGetHandle(), 2);
        fenetre = new Principale();
        fenetre.Show();
    }

    public void Dispose()
    {
        if (!fenetre.IsDisposed)
        {
            fenetre.Close();
        }
        dup2(sortie_erreur, 2);
        close(sortie_erreur);
        journal.Dispose();
        Directory.Delete(dossier, true);
    }

    /// <summary>Les requêtes que le boîtier a prises, sans le préfixe « unit: ».</summary>
    protected string[] Unite()
    {
        using (var lecteur = new StreamReader(new FileStream(journal.Name, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
        {
            return lecteur.ReadToEnd().Split('\n').Where(l => l.StartsWith("unit: ")).Select(l => l.Substring(6)).ToArray();
        }
    }

    protected T Champ<T>(string nom)
    {
        return (T)typeof(Principale).GetField(nom, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(fenetre);
    }

    protected string Info => Champ<TextBox>("textBox_Info").Text;

    protected void Clic(string bouton)
    {
        Champ<Button>(bouton).PerformClick();
    }

    /// <summary>Un clic de souris sur un contrôle sans PerformClick : case à cocher, liste.</summary>
    protected static void Clic(Control controle)
    {
        typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(controle, new object[] { EventArgs.Empty });
    }

    /// <summary>Fait action une fois, ms après, pendant qu'un clic tourne (acquisition, dialogue).</summary>
    protected static void Pendant(int ms, Action action)
    {
        var minuterie = new Timer { Interval = ms };
        minuterie.Tick += (s, e) => { minuterie.Stop(); action(); };
        minuterie.Start();
    }

    /// <summary>Répond au dialogue ouvert par-dessus la fenêtre : Enregistrer ou Annuler.</summary>
    protected static void Repondre(bool accepter)
    {
        Form dialogue = Application.OpenForms.Cast<Form>().Last(f => !(f is Principale));
        ((Button)(accepter ? dialogue.AcceptButton : dialogue.CancelButton)).PerformClick();
    }

    /// <summary>Les mots de 32 bits d'un enregistrement.</summary>
    protected static int[] Mots(string fichier)
    {
        byte[] octets = File.ReadAllBytes(fichier);
        int[] mots = new int[octets.Length / 4];
        Buffer.BlockCopy(octets, 0, mots, 0, mots.Length * 4);
        return mots;
    }

    /// <summary>Vérifie que le compteur, voie 0 de nb_voies, monte de un à chaque trame.</summary>
    protected static void Compteur_continu(int[] mots, int nb_voies)
    {
        for (int i = 0; i < mots.Length / nb_voies; i++)
        {
            Assert.Equal(i, mots[i * nb_voies]);
        }
    }
}
