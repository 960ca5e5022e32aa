using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using PCLStorage;
using Plugin.BLE;
using RenneNix.Model;
using Xamarin.Forms;
using Xunit;

// L'app tiene stato statico: una prova alla volta
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace RenneNix.Tests
{
    /// <summary>
    /// L'app avviata come dal head, con le centraline in portata, i file gia' salvati e una memoria locale sua
    /// </summary>
    public sealed class Sessione : IDisposable
    {
        public readonly string Cartella = Directory.CreateTempSubdirectory("rennenix").FullName;
        public readonly Telefono Telefono;

        public Sessione(Centralina[] inPortata, Centralina[] salvate = null, bool login = false, ana_Lettura lettura = null, string piattaforma = Device.Android)
        {
            // The app reads its files from this folder, so this is set before any file is written,
            // and each session gets its own empty folder.
            FileSystem.LocalStoragePath = Cartella;
            if (salvate != null)
            {
                File.WriteAllText(Percorso("Auto.txt"), JsonConvert.SerializeObject(salvate.Select(c => new ana_Auto
                {
                    nome = c.Name, id = c.Id.ToString(), alias = c.Name.Substring(2), marca = "Fiat", modello = "Panda",
                })));
            }
            if (login)
            {
                File.WriteAllText(Percorso("Login.txt"), "{}");
            }
            if (lettura != null)
            {
                File.WriteAllText(Percorso("Lettura.txt"), JsonConvert.SerializeObject(lettura));
            }
            CrossBluetoothLE.Current = new Radio(inPortata) { ScanTimeout = 500 };
            Device.RuntimePlatform = piattaforma;
            // Created last, after storage, radio and platform are set.
            Telefono = new Telefono();
        }

        public string Percorso(string nome) => Path.Combine(Cartella, nome);

        /// <summary>
        /// Quanti gestori dell'evento l'app tiene sull'oggetto
        /// </summary>
        public static int Gestori(object fonte, string evento)
        {
            var gestori = (Delegate)fonte.GetType().GetField(evento, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(fonte);
            // A null field means no handlers and gives 0; a missing field throws.
            return gestori?.GetInvocationList().Length ?? 0;
        }

        /// <summary>
        /// Esegue le righe come il head; torna l'ultimo schermo
        /// </summary>
        public string Esegui(params string[] righe)
        {
            string schermo = null;
            foreach (string riga in righe)
            {
                schermo = Telefono.Esegui(riga);
            }
            // Null when no lines are given.
            return schermo;
        }

        /// <summary>
        /// Attende che lo schermo mostri il testo
        /// </summary>
        public string Attendi(string testo, int secondi = 10)
        {
            Stopwatch tempo = Stopwatch.StartNew();
            string schermo;
            while (!(schermo = Telefono.Schermo()).Contains(testo))
            {
                // Fails once the limit passes, showing the last screen; polls every 100 ms.
                Assert.True(tempo.Elapsed.TotalSeconds < secondi, $"'{testo}' is not shown:\n{schermo}");
                System.Threading.Thread.Sleep(100);
            }
            return schermo;
        }

        /// <summary>
        /// Connette l'auto dalla lista My cars e attende il telecomando
        /// </summary>
        public string Connetti(string alias)
        {
            Attendi(alias);
            Esegui("tap " + alias);
            return Attendi("(mode0.png)");
        }

        public void Dispose()
        {
            // Static state is restored here because tests share it and run one at a time.
            Device.StartMainThread();
            Device.RuntimePlatform = Device.Android;
            // Only IOException is ignored; other errors still fail the test.
            try { Directory.Delete(Cartella, true); } catch (IOException) { }
        }
    }
}
