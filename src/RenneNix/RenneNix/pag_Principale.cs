/*
 * Hosts the app's main screen: a fixed top bar with the logo and the menu button sits over a body
 * area whose single child is swapped by public methods such as Seleziona, Ricerca, Commander or
 * Info_Centralina, and the page publishes itself as App.myPadre. Bluetooth state drives startup.
 * When the radio is on, CaricaAuto restores the saved cars, the last reading and the login flag
 * from local JSON files, then Seleziona shows either the saved-car list or a new search; when it
 * is off, a warning view is shown. Before swapping views, most of these methods call
 * StoppaLetturaDati to stop the running characteristic updates. Disconnetti drops the BLE link,
 * folds App.listaPunti into the eight extremes of App.lettura, saves them to Lettura.txt and
 * returns to Seleziona.
 */
using Newtonsoft.Json;
using PCLStorage;
using Plugin.BLE;
using Plugin.BLE.Abstractions;
using Plugin.BLE.Abstractions.Contracts;
using Plugin.BLE.Abstractions.Exceptions;
using Plugin.BLE.Abstractions.EventArgs;
using Plugin.Messaging;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Services;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using RenneNix.Model;
using RenneNix.Resx;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace RenneNix
{
    /// <summary>
    /// Pagina Principale dell applicazione
    /// </summary>
	public class pag_Principale : ContentPage
	{
        /// <summary>
        /// Layout corpo
        /// </summary>
        StackLayout slCorpo;
        /// <summary>
        /// Blocco uscita da app
        /// </summary>
        bool flagUscita = true;

        /// <summary>
        /// Costruttore
        /// </summary>
		public pag_Principale ()
		{
            // Mia pagina
            App.myPadre = this;

            // Nome pagina visibile
            App.nomeView = "";

            // Barra di navigazione
            NavigationPage.SetHasNavigationBar(this, false);

            // Click menu
            TapGestureRecognizer TapMenu = new TapGestureRecognizer();
            TapMenu.Tapped += TapMenu_Tapped;

            // Click Logo
            TapGestureRecognizer TapRenneNix = new TapGestureRecognizer();
            TapRenneNix.Tapped += TapRenneNix_Tapped;


            // ---------------
            // Crea il layout
            // ---------------
            // Stack generale
            StackLayout slGeneral = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Spacing = 0,
            };

            // Stack barre
            StackLayout slBarra = new StackLayout
            {
                Style = (Style)Application.Current.Resources["slBarra"],
            };

            // Stack corpo 
            slCorpo = new StackLayout
            {
                Style = (Style)Application.Current.Resources["slCorpo"],
            };

            // Stack contenitore pulsanti
            StackLayout slPulsanti = new StackLayout
            {
                Style = (Style)Application.Current.Resources["slPulsanti"],
            };

            // Stack Menu Bar
            StackLayout slMenu = new StackLayout
            {
                Style = (Style)Application.Current.Resources["slMenu"],
            };

            // Immagine logo centraggio
            Image imgLogo = new Image
            {
                Source = "logo_rennenix.png",
                Style = (Style)Application.Current.Resources["imgLogo"],
            };
            imgLogo.GestureRecognizers.Add(TapRenneNix);

            // Immagine menu
            Image imgMenu = new Image
            {
                Source = "menu.png",
                Style = (Style)Application.Current.Resources["imgMenu"],
            };

            // Costruzione Gerarchica del Layout
            slMenu.GestureRecognizers.Add(TapMenu);
            // slMenu carries the tap recognizer rather than the image, so the whole menu area
            // responds to a tap.
            slMenu.Children.Add(imgMenu);
            slPulsanti.Children.Add(slMenu);
            slBarra.Children.Add(imgLogo);
            slBarra.Children.Add(slPulsanti);
            slGeneral.Children.Add(slBarra);
            slGeneral.Children.Add(slCorpo);
            // From here on only slCorpo has its content replaced; the bar and the menu stay for
            // the page's lifetime.
            Content = slGeneral;


            //---------------
            // Avvio motore
            //---------------
            IBluetoothLE ble = CrossBluetoothLE.Current;
            // On iOS the initial state is not checked and nothing is put in the body here; the
            // screen is filled only when StateChanged reports a state and runs the same branch.
            if (App.sistema_operativo != "IOS")
            {
                if (ble.IsOn)
                {
                    CaricaAuto();
                }
                else
                {
                    // With the radio off at start, CaricaAuto is not run, so the stored data is
                    // not loaded until StateChanged reports the radio on.
                    BLSpento();
                }
            }

            // Registra un cambio dello stato del ble
            ble.StateChanged += (s, a) =>
            {
                // This runs on every state change. Turning Bluetooth back on reloads the files and
                // reselects the view, and turning it off replaces whatever view is shown with the
                // warning.
                if (ble.IsOn)
                {
                    CaricaAuto();
                }
                else
                {
                    BLSpento();
                }
            };
		}
        
        /// <summary>
        /// Carica l'ultima auto
        /// </summary>
        private async void CaricaAuto()
        {
            // --------------------
            // Carica l'ultima auto da file se esiste
            // --------------------
            IFolder rootFolder = FileSystem.Current.LocalStorage;
            // This is an async void method, so exceptions from reading or deserialising the files
            // are not caught here and cannot reach the constructor that started it.
            if (await rootFolder.CheckExistsAsync("Auto.txt") == ExistenceCheckResult.FileExists)
            {
                string text = await (await rootFolder.GetFileAsync("Auto.txt")).ReadAllTextAsync();
                // Auto.txt holds a JSON array of ana_Auto. A non-null list makes Seleziona show
                // the saved-car view, even if the array is empty, instead of starting a search.
                App.listaAuto = JsonConvert.DeserializeObject<List<ana_Auto>>(text);
            }
            else
            {
                // Seleziona tests for null, not for an empty list, to mean "no saved cars".
                App.listaAuto = null;
            }

            // --------------------
            // Carica l'ultima posizione da file se esiste
            // --------------------
            if (await rootFolder.CheckExistsAsync("Lettura.txt") == ExistenceCheckResult.FileExists)
            {
                string text = await (await rootFolder.GetFileAsync("Lettura.txt")).ReadAllTextAsync();
                // Unlike the car list, App.lettura is left untouched when Lettura.txt is absent,
                // so a value already in memory survives.
                App.lettura = JsonConvert.DeserializeObject<ana_Lettura>(text);
            }

            // --------------------
            // Carica la presenza del login da file se esiste
            // --------------------
            if (await rootFolder.CheckExistsAsync("Login.txt") == ExistenceCheckResult.FileExists)
            {
                // Only the file's existence matters and its contents are never read. The flag is
                // never set back to false here; Resetta is what clears it.
                App.loginEffettuato = true;
            }


            // Seleziona
            Seleziona();
        }

        
        /// <summary>
        /// Visualizza se Bluetooth spento
        /// </summary>
        private void BLSpento()
        {
            // Stoppa la lettura dati
            StoppaLetturaDati();

            // Cancella view precedente
            if (slCorpo.Children.Count > 0)
            {
                // The body holds one view at a time, so removing index 0 empties it before the new
                // view is added. StoppaLetturaDati depends on index 0 being the current view.
                slCorpo.Children.RemoveAt(0);
            }

            // Rinfresca l'area di visualizzazione
            slCorpo.BackgroundColor = (Color)Application.Current.Resources["colore_principale"];

            // Visualizza la pagina bluettoth spento
            View myView = new view_Attenzione(AppResources.mes_attenzione, AppResources.mes_bluetooth_spento, (Color)Application.Current.Resources["colore_secondario"])
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
            };
            
            // Visualizza
            slCorpo.Children.Add(myView);
        }

        /// <summary>
        /// Nessuna Centralina Trovata
        /// </summary>
        public void NessunaCentralina()
        {
            // Stoppa la lettura dati
            StoppaLetturaDati();

            // Cancella view precedente
            if (slCorpo.Children.Count > 0)
            {
                // This is the same swap as BLSpento, showing the mes_nessuna_centralina text on
                // the colore_principale background.
                slCorpo.Children.RemoveAt(0);
            }

            // Rinfresca l'area di visualizzazione
            slCorpo.BackgroundColor = (Color)Application.Current.Resources["colore_principale"];

            // Visualizza la pagina nessuna centralina
            View myView = new view_Attenzione(AppResources.mes_attenzione, AppResources.mes_nessuna_centralina, (Color)Application.Current.Resources["colore_secondario"])
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
            };

            // Visualizza
            slCorpo.Children.Add(myView);
        }

        /// <summary>
        /// Centralina Occupata
        /// </summary>
        public void CentralinaOccupata()
        {
            // ---------
            // Messaggio
            // ---------
            App.MyNavigationPage.PushAsync(new pag_Messaggio("centralina_occupata"), false);
        }


        /// <summary>
        /// Click su Logo
        /// </summary>
        private void TapRenneNix_Tapped(object sender, EventArgs e)
        {
        }

        
        /// <summary>
        /// Click su Menu
        /// </summary>
        private void TapMenu_Tapped(object sender, EventArgs e)
        {
            // Blocco attesa
            if (!App.attesaApp)
            {
                // ---------
                // Menu
                // ---------
                App.MyNavigationPage.PushAsync(new pag_Menu("Principale"), false);
            }
        }

        /// <summary>
        /// Comando il Telecomando
        /// </summary>
        public void Commander(string tab)
        {
            // Stoppa la lettura dati
            StoppaLetturaDati();

            // Cancella view precedente
            if (slCorpo.Children.Count > 0)
            {
                // tab is passed straight to view_TeleGrafico. Trake_Mode below makes the same call
                // with the fixed value "Grafico".
                slCorpo.Children.RemoveAt(0);
            }

            // Rinfresca l'area di visualizzazione
            slCorpo.BackgroundColor = (Color)Application.Current.Resources["colore_bianco"];

            // --------------
            // Visualizza
            // --------------
            View myView = new view_TeleGrafico(tab)
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            // Visualizza
            slCorpo.Children.Add(myView);
        }

        /// <summary>
        /// Seleziona il radiocomando
        /// </summary>
        public void Radiocomando()
        {
            // Stoppa la lettura dati
            StoppaLetturaDati();

            // Cancella view precedente
            if (slCorpo.Children.Count > 0)
            {
                slCorpo.Children.RemoveAt(0);
            }

            // Rinfresca l'area di visualizzazione
            slCorpo.BackgroundColor = (Color)Application.Current.Resources["colore_bianco"];

            // --------------
            // Visualizza
            // --------------
            View myView = new view_Radiocomando()
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            // Visualizza
            slCorpo.Children.Add(myView);
        }

        /// <summary>
        /// Seleziona modalita traking
        /// </summary>
        public void Trake_Mode()
        {
            // Stoppa la lettura dati
            StoppaLetturaDati();

            // Cancella view precedente
            if (slCorpo.Children.Count > 0)
            {
                slCorpo.Children.RemoveAt(0);
            }

            // Rinfresca l'area di visualizzazione
            slCorpo.BackgroundColor = (Color)Application.Current.Resources["colore_bianco"];

            // --------------
            // Visualizza
            // --------------
            View myView = new view_TeleGrafico("Grafico")
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            // Visualizza
            slCorpo.Children.Add(myView);
        }

        /// <summary>
        /// Seleziona auto
        /// </summary>
        public void Seleziona()
        {
            // Bluetooth acceso
            if (CrossBluetoothLE.Current.IsOn)
            {
                // ----------------------------
                // Non ci sono Auto memorizzate
                // ----------------------------
                if (App.listaAuto == null)
                {
                    // With Bluetooth on and no stored list, the page goes straight to the search
                    // view. This path neither calls StoppaLetturaDati nor resets the background
                    // colour.
                    Ricerca();
                }
                // ------------------
                // Ci sono Auto  memorizzate
                // ------------------
                else
                {
                    // Cancella view precedente
                    if (slCorpo.Children.Count > 0)
                    {
                        // The saved-car view appears on whatever background colour the previous
                        // view left behind.
                        slCorpo.Children.RemoveAt(0);
                    }

                    // Visualizza pagina centrale
                    View myView = new view_Seleziona_Auto()
                    {
                        VerticalOptions = LayoutOptions.FillAndExpand,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                    };

                    // Visualizza
                    slCorpo.Children.Add(myView);
                }
            }
            // Bluetooth spento
            else
            {
                // Seleziona rechecks the radio itself, so a caller such as Disconnetti lands on
                // the warning view if Bluetooth went off in the meantime.
                BLSpento();
            }
        }

        /// <summary>
        /// Ricerca una nuova auto
        /// </summary>
        public void Ricerca()
        {
            // Cancella view precedente
            if (slCorpo.Children.Count > 0)
            {
                slCorpo.Children.RemoveAt(0);
                // RemoveAt(0) followed by Clear empties the body completely, even if more than one
                // child had been added.
                slCorpo.Children.Clear();
            }

            // Visualizza la ricerca
            View myView = new view_Ricerca_Auto
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
            };

            // Visualizza
            slCorpo.Children.Add(myView);

            // Avvia la ricerca
            view_Ricerca_Auto myView_Ricerca_Auto = (view_Ricerca_Auto)myView;
            // The search starts only after the view is in the body, through the view's own
            // CaricaAuto, which is distinct from this page's method of the same name.
            myView_Ricerca_Auto.CaricaAuto();
        }

        /// <summary>
        /// Nuova Auto
        /// </summary>
        public void Nuova(string id)
        {
            // Stoppa la lettura dati
            StoppaLetturaDati();

            // Cancella view precedente
            if (slCorpo.Children.Count > 0)
            {
                slCorpo.Children.RemoveAt(0);
            }
            
            // Rinfresca l'area di visualizzazione
            slCorpo.BackgroundColor = (Color)Application.Current.Resources["colore_bianco"];

            // --------------
            // Visualizza
            // --------------
            View myView = new view_Nuova_Auto(id)
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            // Visualizza
            slCorpo.Children.Add(myView);
        }

        /// <summary>
        /// Nuovo Telecomando
        /// </summary>
        public void Nuovo_Telecomando()
        {

            // Stoppa la lettura dati
            StoppaLetturaDati();

            // Cancella view precedente
            if (slCorpo.Children.Count > 0)
            {
                slCorpo.Children.RemoveAt(0);
            }

            // Rinfresca l'area di visualizzazione
            slCorpo.BackgroundColor = (Color)Application.Current.Resources["colore_bianco"];

            // --------------
            // Visualizza
            // --------------
            View myView = new view_Nuovo_Telecomando()
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            // Visualizza
            slCorpo.Children.Add(myView);
        }

        /// <summary>
        /// Informazioni Centralina
        /// </summary>
        public void Info_Centralina()
        {
            // Stoppa la lettura dati
            StoppaLetturaDati();

            // Cancella view precedente
            if (slCorpo.Children.Count > 0)
            {
                slCorpo.Children.RemoveAt(0);
            }

            // Rinfresca l'area di visualizzazione
            slCorpo.BackgroundColor = (Color)Application.Current.Resources["colore_bianco"];

            // --------------
            // Visualizza
            // --------------
            View myView = new view_Info()
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            // Visualizza
            slCorpo.Children.Add(myView);
        }


        /// <summary>
        /// Resetta l'applicazione
        /// </summary>
        public async void Resetta()
        {
            // Catch Eccezione
            try
            {
                // ---------------
                // Elimina Valori
                // ---------------
                App.listaAuto = null;
                // With App.lettura null and App.listaPunti empty, the later Disconnetti rebuilds
                // an all-zero reading and, if the disconnect succeeds, writes it back to
                // Lettura.txt.
                App.lettura = null;
                // The login flag is cleared in memory here; deleting Login.txt below keeps
                // CaricaAuto from setting it again at the next start.
                App.loginEffettuato = false;
                // Clear is called on App.listaPunti directly, so the list is expected to exist.
                App.listaPunti.Clear();

                // --------------------
                // Cancella dati da file
                // --------------------
                IFolder rootFolder = FileSystem.Current.LocalStorage;
                // Each file is deleted only if it is present, so a reset with no saved data still
                // reaches the confirmation. Because listaAuto is now null, the Seleziona at the
                // end of Disconnetti opens the search view.
                if (await rootFolder.CheckExistsAsync("Auto.txt") == ExistenceCheckResult.FileExists)
                {
                    await (await rootFolder.GetFileAsync("Auto.txt")).DeleteAsync();
                }
                if (await rootFolder.CheckExistsAsync("Lettura.txt") == ExistenceCheckResult.FileExists)
                {
                    await (await rootFolder.GetFileAsync("Lettura.txt")).DeleteAsync();
                }
                if(await rootFolder.CheckExistsAsync("Login.txt")== ExistenceCheckResult.FileExists)
                {
                    await (await rootFolder.GetFileAsync("Login.txt")).DeleteAsync();
                }
                
                // ----------------
                // Conferma Reset
                // ----------------
                await App.MyNavigationPage.DisplayAlert(AppResources.mes_informazione, AppResources.mes_cancellazione_effettuata, "OK");

                // -----------------
                // Disconnetti
                // -----------------
                Disconnetti();
            }
            // Se ci sono problemi riprova
            catch
            {
                Resetta();
            }
        }

        /// <summary>
        /// Stoppa la lettura dei dati
        /// </summary>
        async private void StoppaLetturaDati()
        {
            // Catch Eccezione
            try
            {
                // --------------
                // Telegrafico
                // --------------
                if (App.nomeView == "Grafico")
                {
                    // Visualizza
                    if (slCorpo.Children.Count > 0)
                    {
                        // Recupera la pagina
                        view_TeleGrafico myView = (view_TeleGrafico)slCorpo.Children[0];

                        // Stoppa la lettura dati
                        myView.ChiusuraDati();
                    }
                }
                // nomeView is cleared even when no graph was shown, so a later call does not cast
                // a different view in the body to view_TeleGrafico.
                App.nomeView = "";

                // Stop lettura
                if(App.leggi!=null)
                {
                    // Disconnetti sets App.leggi to null, which turns this step into a no-op
                    // afterwards. Callers do not await this async void method, so they go on
                    // swapping views while the stop is still pending, and any failure ends in the
                    // empty catch.
                    await App.leggi.StopUpdatesAsync();
                }
            }
            catch
            {
            }
        }


        /// <summary>
        /// Disconnetti app
        /// </summary>
        public async void Disconnetti()
        {
            // Controlla se sto riavviando
            if (App.nomeView != "Resetta")
            {
                // Stoppo la lettura
                StoppaLetturaDati();

                // Sul telefono continuo
                App.nomeView = "";
            }
            else
            {
                // Attendo
                await Task.Delay(1000);
            }

            // Riavvio IOS
            if (App.sistema_operativo == "IOS")
            {
                // On iOS, the id of the device being dropped and a moment 30 seconds ahead are
                // stored in App. When nomeView is "Resetta", the branch above instead waits one
                // second and leaves data reading and nomeView as they are.
                App.dispoDisconnessione = App.connesso;
                App.dataDisconnessione = DateTime.Now.AddSeconds(30);
            }

            // ---------------
            // Tolleranza
            // ---------------
            short tolleranza = 20;

            // -----------------
            // Disconnetti
            // -----------------
            try
            {
                // ----------------
                // Dispositivo
                // ----------------
                App.leggi = null;
                // The characteristic references are dropped before the disconnect, so a later
                // StoppaLetturaDati finds App.leggi null and does nothing.
                App.info = null;
                App.scrivi = null;
                await App.adapter.DisconnectDeviceAsync(App.Dispositivo);
                // App.connesso is cleared only if DisconnectDeviceAsync returns normally. If it
                // throws, the old value stays, and the extremes below are neither computed nor
                // saved; control goes straight to Seleziona.
                App.connesso = "";

                // Se non c'e' lettura
                if (App.lettura == null)
                {
                    // ------------
                    // Lettura
                    // ------------
                    App.lettura = new ana_Lettura();
                    // A missing reading starts from zero in all eight fields. The fields that keep
                    // a highest value therefore only grow above zero, and p4, p5, p6 and p7, which
                    // keep a lowest value, only drop below zero.
                    App.lettura.p1 = 0;
                    App.lettura.p2 = 0;
                    App.lettura.p3 = 0;
                    App.lettura.p4 = 0;
                    App.lettura.p5 = 0;
                    App.lettura.p6 = 0;
                    App.lettura.p7 = 0;
                    // With tolleranza 20, the loop below keeps an extreme of the points lying
                    // strictly near one line: x near 0 for p1 (highest y) and p5 (lowest y); y
                    // near 0 for p3 (highest x) and p7 (lowest x); y near x for p2 (highest y) and
                    // p6 (lowest y); the absolute value of y near x for p4 (lowest y); y near -x
                    // for p8 (highest y). Example: for the point (5, 80), |5| < 20 and 80 > 0, so
                    // p1 becomes 80, but p2 is not updated because 80 is not below 5 + 20.
                    App.lettura.p8 = 0;
                }

                // --------------------------------------------------------
                // Recupera i valori massimi
                // --------------------------------------------------------
                foreach (ana_Punti myPunti in App.listaPunti)
                {
                    // 12
                    if (myPunti.x > -tolleranza && myPunti.x < tolleranza && myPunti.y > App.lettura.p1)
                    {
                        // Aggiorno il Valore massimo
                        App.lettura.p1 = myPunti.y;
                    }
                    // 3
                    if (myPunti.y > -tolleranza && myPunti.y < tolleranza && myPunti.x > App.lettura.p3)
                    {
                        // Aggiorno il Valore massimo
                        App.lettura.p3 = myPunti.x;
                    }
                    // 6
                    if (myPunti.x > -tolleranza && myPunti.x < tolleranza && myPunti.y < App.lettura.p5)
                    {
                        // Aggiorno il Valore massimo
                        App.lettura.p5 = myPunti.y;
                    }
                    // 9
                    if (myPunti.y > -tolleranza && myPunti.y < tolleranza && myPunti.x < App.lettura.p7)
                    {
                        // Aggiorno il Valore massimo
                        App.lettura.p7 = myPunti.x;
                    }
                    // 1
                    if (myPunti.y > (myPunti.x - tolleranza) && myPunti.y < (myPunti.x + tolleranza) && myPunti.y > App.lettura.p2)
                    {
                        // Aggiorno il Valore massimo
                        App.lettura.p2 = myPunti.y;
                    }
                    // 4
                    if (Math.Abs(myPunti.y) > (myPunti.x - tolleranza) && Math.Abs(myPunti.y) < (myPunti.x + tolleranza) && myPunti.y < App.lettura.p4)
                    {
                        // Aggiorno il Valore massimo
                        App.lettura.p4 = myPunti.y;
                    }
                    // 7
                    if (myPunti.y > (myPunti.x - tolleranza) && myPunti.y < (myPunti.x + tolleranza) && myPunti.y < App.lettura.p6)
                    {
                        // Aggiorno il Valore massimo
                        App.lettura.p6 = myPunti.y;
                    }
                    // 10
                    if (myPunti.y > (-myPunti.x - tolleranza) && myPunti.y < (-myPunti.x + tolleranza) && myPunti.y > App.lettura.p8)
                    {
                        // Aggiorno il Valore massimo
                        App.lettura.p8 = myPunti.y;
                    }
                }

                // --------------------
                // Salvo su file
                // --------------------
                string scrivi = JsonConvert.SerializeObject(App.lettura);
                // ReplaceExisting overwrites the previous Lettura.txt, which CaricaAuto reads back
                // into App.lettura at the next start.
                await (await FileSystem.Current.LocalStorage.CreateFileAsync("Lettura.txt", CreationCollisionOption.ReplaceExisting)).WriteAllTextAsync(scrivi);

            }
            catch (Plugin.BLE.Abstractions.Exceptions.DeviceConnectionException)
            {
            }
            catch (Plugin.BLE.Abstractions.Exceptions.DeviceDiscoverException)
            {
            }
            catch (Plugin.BLE.Abstractions.Exceptions.CharacteristicReadException)
            {
            }
            catch(Exception)
            {
            }

            // ------------------
            // Seleziona
            // ------------------
            Seleziona();
        }

        /// <summary>
        /// Installatore login
        /// </summary>
        public void Installatore_Login()
        {
            // Stoppa la lettura dati
            StoppaLetturaDati();

            // Cancella view precedente
            if (slCorpo.Children.Count > 0)
            {
                slCorpo.Children.RemoveAt(0);
            }

            // Rinfresca l'area di visualizzazione
            slCorpo.BackgroundColor = (Color)Application.Current.Resources["colore_bianco"];

            // --------------
            // Visualizza
            // --------------
            View myView = new view_Installatore_Login()
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            // Visualizza
            slCorpo.Children.Add(myView);
        }

        /// <summary>
        /// Stato Installazione pulsanti
        /// </summary>
        public void Installatore_Stato()
        {
            // Stoppa la lettura dati
            StoppaLetturaDati();

            // Cancella view precedente
            if (slCorpo.Children.Count > 0)
            {
                slCorpo.Children.RemoveAt(0);
            }

            // Rinfresca l'area di visualizzazione
            slCorpo.BackgroundColor = (Color)Application.Current.Resources["colore_bianco"];

            // --------------
            // Visualizza
            // --------------
            View myView = new view_StatoInstallazione()
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            // Visualizza
            slCorpo.Children.Add(myView);
        }


        /// <summary>
        /// Pulsante Android Uscita App
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            // Controlla se e' su android con telefono connesso
            if (App.sistema_operativo != "IOS" && App.connesso != "")
            {
                // Returning true tells Xamarin.Forms that the back press is handled, so the app
                // stays open while the question is shown. A Yes answer only disconnects, which
                // ends in Seleziona rather than leaving the app.
                flagUscita = true;
                // The dialog is scheduled on the main thread because this override must return its
                // answer synchronously, before the user replies.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    // Domanda
                    if (await DisplayAlert(AppResources.mes_attenzione, AppResources.mes_uscita, AppResources.btn_si, AppResources.btn_no))
                    {
                        // Disconnette
                        Disconnetti();
                    }
                });
            }
            // Altrimenti esce direttamente
            else
            {
                // Returning false lets the platform carry out the default back action.
                flagUscita = false;
            }


            // Ritorna esci app
            return flagUscita;
        }
    }
}
