/*
 * Builds the screen that lists saved cars from App.listaAuto by alias and marks with a check the
 * one whose id equals App.connesso. Tapping a row connects to that car over Bluetooth LE through
 * App.adapter and loads the write, read and info characteristics into App.scrivi, App.leggi and
 * App.info. It then records the id in App.connesso and opens "Telecomando" through
 * App.myPadre.Commander. The shared App.connesso string drives the choice among three cases:
 * nothing connected, the same car tapped again, or another car tapped after the user confirms.
 * When switching cars, App.lettura is reloaded from Lettura.txt before reconnecting. Any exception
 * in the tap handler ends in App.myPadre.CentralinaOccupata. The bottom button leads to the search
 * view through App.myPadre.Ricerca.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using RenneNix.Model;
using Newtonsoft.Json;
using RenneNix.Resx;
using Plugin.BLE.Abstractions.Contracts;
using Plugin.BLE.Abstractions;
using PCLStorage;

namespace RenneNix
{
    public class view_Seleziona_Auto : ContentView
    {
        ActivityIndicator indicatoreRes;
        StackLayout slElenco;
        c_Funzioni funzioni = new c_Funzioni();

        public view_Seleziona_Auto()
        {
            StackLayout stackContenitore = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = (Color)Application.Current.Resources["colore_bianco"],
            };

            StackLayout slTitolo = new StackLayout { Style = (Style)Application.Current.Resources["slTitolo"] };

            Label lbTitolo = new Label
            {
                Text = AppResources.titolo_my_car,
                Style = (Style)Application.Current.Resources["lbTitolo"]
            };

            slTitolo.Children.Add(lbTitolo);
           

            ScrollView scrollView = new ScrollView();

            slElenco = new StackLayout { Style = (Style)Application.Current.Resources["slElenco"] };

            // App.listaAuto.Count is read directly here, so this constructor requires
            // App.listaAuto to be non-null.
            for (int i = 0; i < App.listaAuto.Count; i++)
            {
                Frame frElenco = new Frame
                {
                    Style = (Style)Application.Current.Resources["frAuto"],
                    BackgroundColor = (Color)Application.Current.Resources["colore_principale"],
                };

                Grid grContenuto = new Grid()
                {
                    ColumnSpacing = 0,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                };

                // With 9 and 1 star units, the alias column takes 90% of the row width and the
                // check-mark column takes 10%.
                grContenuto.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(9, GridUnitType.Star) });
                grContenuto.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

                Label lbAuto = new Label
                {
                    Text = App.listaAuto[i].alias,
                    Style = (Style)Application.Current.Resources["lbAuto"],
                    TextColor = (Color)Application.Current.Resources["colore_secondario"],
                };

                Image imgCheck = new Image
                {
                    Source = "check.png",
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    Aspect = Aspect.AspectFit,
                    IsVisible = false,
                };

                // App.connesso holds the id string of the connected car, or "" when none is
                // connected. Only the row with that exact id shows the check.
                if (App.connesso == App.listaAuto[i].id)
                {
                    imgCheck.IsVisible = true;
                }
                else
                {
                    imgCheck.IsVisible = false;
                }

                grContenuto.Children.Add(lbAuto, 0, 0);
                grContenuto.Children.Add(imgCheck, 1, 0);

                frElenco.Content = grContenuto;

                var frTapGestureRecognizer = new TapGestureRecognizer();
                    frTapGestureRecognizer.Tapped += TapAuto_Tapped;

                    // The row's parameter is the car id. TapAuto_Tapped parses it as a Guid for
                    // the connection and stores it in App.connesso on success.
                    frTapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding
                    {
                        Source = App.listaAuto[i].id
                    });

                    frElenco.GestureRecognizers.Add(frTapGestureRecognizer);

                    slElenco.Children.Add(frElenco);
            }

            scrollView.Content = slElenco;

            Frame frPulsante = new Frame
            {
                Style = (Style)Application.Current.Resources["frPulsante"],
                BackgroundColor = (Color)Application.Current.Resources["colore_secondario"],
            };

            Label lbPulsante = new Label
            {
                Text = AppResources.titolo_new_car,
                Style = (Style)Application.Current.Resources["lbPulsante"],
                TextColor = (Color)Application.Current.Resources["colore_principale"],
            };

            var frTapGestureRecognizer2 = new TapGestureRecognizer();
            frTapGestureRecognizer2.Tapped += TapPulsante_Tapped;

            frPulsante.Content = lbPulsante;
            frPulsante.GestureRecognizers.Add(frTapGestureRecognizer2);

            stackContenitore.Children.Add(slTitolo);
            stackContenitore.Children.Add(scrollView);
            stackContenitore.Children.Add(frPulsante);

            this.Content = stackContenitore;
        }

        void TapPulsante_Tapped(object sender, EventArgs e)
        {
            App.myPadre.Ricerca();
        }

        async void TapAuto_Tapped(object sender, EventArgs e)
        {
            try
            {
                TappedEventArgs argomento = (TappedEventArgs)e;

                int numServizio;
                int numSerInfo;
                IList<IService> services;
                Guid Id;

                // An empty App.connesso means no car is connected, so a fresh connection is made.
                if (App.connesso == "")
                {
                    if (App.sistema_operativo == "IOS")
                    {
                        // On iOS, re-tapping the device recorded in App.dispoDisconnessione before
                        // App.dataDisconnessione has passed shows the "disconnessione" message and
                        // returns without connecting.
                        if (argomento.Parameter.ToString() == App.dispoDisconnessione)
                        {
                            if (DateTime.Now < App.dataDisconnessione)
                            {
                                await App.MyNavigationPage.PushAsync(new pag_Messaggio("disconnessione"), false);
                                return;
                            }
                        }
                    }

                    // If the text is not a GUID, TryParse leaves Id as Guid.Empty, and that value
                    // reaches ConnectToKnownDeviceAsync.
                    Guid.TryParse(argomento.Parameter.ToString(), out Id);

                    if (App.sistema_operativo == "IOS")
                    {
                        // Started before the connect call and not awaited. After about five
                        // seconds it reports CentralinaOccupata if App.connesso is still "".
                        ControlloConnessione();
                    }

                    // The car list is replaced by a spinner for the duration of the connection.
                    // This view does not restore the list afterwards.
                    slElenco.Children.Clear();

                    indicatoreRes = new ActivityIndicator
                    {
                        HorizontalOptions = LayoutOptions.CenterAndExpand,
                        VerticalOptions = LayoutOptions.CenterAndExpand,
                        Color = (Color)Application.Current.Resources["colore_principale"],
                        IsRunning = true,
                        IsVisible = true
                    };

                    slElenco.Children.Add(indicatoreRes);

                    App.Dispositivo = await App.adapter.ConnectToKnownDeviceAsync(Id);

                    // The services are picked by position, not by UUID. On iOS the command service
                    // is at index 1 and the info service at 0; elsewhere they are at 3 and 2. A
                    // device exposing fewer services throws here and lands in the catch.
                    if (App.sistema_operativo == "IOS")
                    {
                        numServizio = 1;
                        numSerInfo = 0;
                    }
                    else
                    {
                        numServizio = 3;
                        numSerInfo = 2;
                    }

                    // Characteristics are fetched only when App.scrivi is still null. Otherwise
                    // the ones already stored in App are reused for this connection.
                    if (App.scrivi == null)
                    {
                        services = await App.Dispositivo.GetServicesAsync();
                        App.scrivi = await services[numServizio].GetCharacteristicAsync(Guid.Parse("45adc301-58aa-1093-7821-cd3265213409"));
                        App.leggi = await services[numServizio].GetCharacteristicAsync(Guid.Parse("45adc302-58aa-1093-7821-cd3265213409"));
                        App.info = await services[numSerInfo].GetCharacteristicsAsync();
                    }

                    // App.connesso is set only after every await has succeeded. Until then,
                    // ControlloConnessione still sees "" and can report the device as busy.
                    App.connesso = argomento.Parameter.ToString();

                    App.myPadre.Commander("Telecomando");
                }
                else
                {
                    // Tapping the car that is already connected goes straight to the remote screen
                    // without reconnecting.
                    if (App.connesso == argomento.Parameter.ToString())
                    {
                        App.myPadre.Commander("Telecomando");
                    }
                    else
                    {
                        // Answering no leaves the current connection and all App state untouched.
                        if (await App.myPadre.DisplayAlert(AppResources.mes_attenzione, AppResources.mes_domanda_collegati, AppResources.btn_si, AppResources.btn_no))
                        {
                            App.myPadre.Disconnetti();

                            IFolder rootFolder = FileSystem.Current.LocalStorage;

                            // When Lettura.txt exists, its JSON replaces App.lettura with a new
                            // ana_Lettura. When it does not exist, fields p1 to p8 of the existing
                            // App.lettura are zeroed, so App.lettura must already be non-null.
                            if (await rootFolder.CheckExistsAsync("Lettura.txt") == ExistenceCheckResult.FileExists)
                            {
                                string json1 = await (await rootFolder.GetFileAsync("Lettura.txt")).ReadAllTextAsync();
                                App.lettura = JsonConvert.DeserializeObject<ana_Lettura>(json1);
                            }
                            else
                            {
                                App.lettura.p1 = 0;
                                App.lettura.p2 = 0;
                                App.lettura.p3 = 0;
                                App.lettura.p4 = 0;
                                App.lettura.p5 = 0;
                                App.lettura.p6 = 0;
                                App.lettura.p7 = 0;
                                App.lettura.p8 = 0;
                            }

                            Guid.TryParse(argomento.Parameter.ToString(), out Id);

                            if (App.sistema_operativo == "IOS")
                            {
                                ControlloConnessione();
                            }


                            App.Dispositivo = await App.adapter.ConnectToKnownDeviceAsync(Id);

                            if (App.sistema_operativo == "IOS")
                            {
                                numServizio = 1;
                                numSerInfo = 0;
                            }
                            else
                            {
                                numServizio = 3;
                                numSerInfo = 2;
                            }

                            // Unlike the first-connection branch, the characteristics are always
                            // refetched here, because the stored ones belong to the previous
                            // device.
                            services = await App.Dispositivo.GetServicesAsync();
                            App.scrivi = await services[numServizio].GetCharacteristicAsync(Guid.Parse("45adc301-58aa-1093-7821-cd3265213409"));
                            App.leggi = await services[numServizio].GetCharacteristicAsync(Guid.Parse("45adc302-58aa-1093-7821-cd3265213409"));
                            App.info = await services[numSerInfo].GetCharacteristicsAsync();

                            App.connesso = argomento.Parameter.ToString();

                            App.myPadre.Commander("Telecomando");
                        }
                    }
                }
            }
            catch
            {
                // Any failure in any branch, such as a connect error, a missing service index or a
                // missing characteristic, is reported as CentralinaOccupata.
                App.myPadre.CentralinaOccupata();
            }
        }

        /// <summary>
        /// A watchdog for iOS connections: on a pool thread it loops until five seconds have passed
        /// by the clock, then checks App.connesso on the main thread. Callers start it without
        /// waiting, so the connection attempt continues in parallel.
        /// </summary>
        private async void ControlloConnessione()
        {
            Task.Run(async () =>
            {
                DateTime Tempo = DateTime.Now.AddSeconds(5);

                do
                {

                } while (Tempo >= DateTime.Now);

                Device.BeginInvokeOnMainThread(() =>
                {
                    // An id is written to App.connesso only at the end of a successful connection,
                    // so "" here means the attempt has not finished within five seconds.
                    if (App.connesso == "")
                    {
                        App.myPadre.CentralinaOccupata();
                    }
                });

                return;
            });
        }
    }
}
