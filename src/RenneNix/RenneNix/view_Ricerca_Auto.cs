/*
 * Builds a screen that scans for nearby Bluetooth LE devices and lists those that are not yet
 * saved as cars. Tapping the bottom button calls CaricaAuto. It clears App.deviceList and the
 * list, shows a spinner and hooks a handler to App.adapter.DeviceDiscovered for the length of one
 * scan. The handler keeps only named devices starting with "T_" that are neither already found nor
 * present in App.listaAuto, and posts a row for each to the main thread. When the scan ends, an
 * empty result goes to App.myPadre.NessunaCentralina; otherwise the rows are rebuilt if their
 * count disagrees with App.deviceList. Tapping a row hands "name;id" to App.myPadre.Nuova.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using RenneNix.Resx;
using Plugin.BLE.Abstractions.Contracts;

namespace RenneNix
{
    public class view_Ricerca_Auto : ContentView
    {
        StackLayout slElenco;
        Frame frPulsante;
        ScrollView scrollView;
        ActivityIndicator indicatoreRes;
        c_Funzioni funzioni = new c_Funzioni();

        public view_Ricerca_Auto()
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
                Text = AppResources.titolo_new_car,
                Style = (Style)Application.Current.Resources["lbTitolo"]
            };

            StackLayout slInfo = new StackLayout { Style = (Style)Application.Current.Resources["slMenuTitolo"] };
            var slInfoTapGestureRecognizer = new TapGestureRecognizer();
            slInfoTapGestureRecognizer.Tapped += TapInfo_Tapped;
            // A Binding with only a Source and no Path yields the source object itself, so the
            // command parameter is the constant "info_newcar". TapInfo_Tapped reads it back
            // through TappedEventArgs.Parameter.
            slInfoTapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding { Source = "info_newcar", });
            slInfo.GestureRecognizers.Add(slInfoTapGestureRecognizer);

            Image imgInfo = new Image
            {
                Source = "information_variant_white.png",
                Style = (Style)Application.Current.Resources["imgMenuTitolo"]
            };

            slInfo.Children.Add(imgInfo);

            slTitolo.Children.Add(lbTitolo);
            slTitolo.Children.Add(slInfo);

            scrollView = new ScrollView();

            slElenco = new StackLayout { Style = (Style)Application.Current.Resources["slElenco"] };

            indicatoreRes = new ActivityIndicator
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Color = (Color)Application.Current.Resources["colore_principale"],
                IsRunning = true,
                IsVisible = true
            };

            // The spinner is the first child of slElenco, and rows are appended after it. The
            // later check `Children.Count - 1` relies on the spinner staying in the list, even
            // when hidden.
            slElenco.Children.Add(indicatoreRes);

            scrollView.Content = slElenco;

            frPulsante = new Frame
            {
                Style = (Style)Application.Current.Resources["frPulsante"],
                BackgroundColor = (Color)Application.Current.Resources["colore_principale"],
            };

            Label lbPulsante = new Label
            {
                Text = AppResources.btn_scan,
                Style = (Style)Application.Current.Resources["lbPulsante"],
                TextColor = (Color)Application.Current.Resources["colore_secondario"],
            };

            var frTapGestureRecognizer = new TapGestureRecognizer();
            frTapGestureRecognizer.Tapped += TapPulsante_Tapped;

            frPulsante.Content = lbPulsante;
            frPulsante.GestureRecognizers.Add(frTapGestureRecognizer);

            stackContenitore.Children.Add(slTitolo);
            stackContenitore.Children.Add(scrollView);
            stackContenitore.Children.Add(frPulsante);

            this.Content = stackContenitore;
        }

        void TapInfo_Tapped(object sender, EventArgs e)
        {
            TappedEventArgs argomento = (TappedEventArgs)e;
            // The parameter string is handed to pag_Messaggio, which decides what to show. The
            // page is pushed without animation.
            App.MyNavigationPage.PushAsync(new pag_Messaggio(argomento.Parameter.ToString()), false);
        }

        void TapPulsante_Tapped(object sender, EventArgs e)
        {
            CaricaAuto();
        }

        void TapAuto_Tapped(object sender, EventArgs e)
        {
            TappedEventArgs argomento = (TappedEventArgs)e;

            // The parameter has the form "Name;Id" built when the row was created, so Nuova
            // receives both the device name and its id in one string.
            App.myPadre.Nuova(argomento.Parameter.ToString());
        }

        public async void  CaricaAuto()
        {
            // The scan button stays hidden until the end of this method, so a second scan cannot
            // start while the handler is still subscribed.
            frPulsante.IsVisible = false;
            App.deviceList.Clear();
            slElenco.Children.Clear();
            indicatoreRes.IsVisible = true;

            // The spinner is re-added after the Clear so that, during the scan, the child count
            // equals the number of rows plus one.
            slElenco.Children.Add(indicatoreRes);

            EventHandler<Plugin.BLE.Abstractions.EventArgs.DeviceEventArgs> dispositivoTrovato = (s, a) =>
            {
                String nomeDis;
                Boolean flag;

                // A null name is turned into "" so that the next check drops unnamed devices
                // without a null dereference.
                if (a.Device.Name == null)
                {
                    nomeDis = "";
                }
                else
                {
                    nomeDis = a.Device.Name;
                }

                if (nomeDis != "")
                {
                    if (nomeDis.StartsWith("T_", StringComparison.Ordinal))
                    {
                        flag = true;

                        // Adverts for the same device can arrive more than once in a scan, so a
                        // device whose name is already in App.deviceList is skipped.
                        for (int i = 0; i < App.deviceList.Count; i++)
                        {
                            if (nomeDis == App.deviceList[i].Name)
                            {
                                flag = false;
                                break;
                            }
                        }

                        if (flag == true)
                        {
                            // Devices whose name matches the nome of a saved car are not offered
                            // again. When App.listaAuto is null, only duplicates within this scan
                            // are filtered.
                            if (App.listaAuto != null)
                            {
                                for (int i = 0; i < App.listaAuto.Count; i++)
                                {
                                    if (nomeDis == App.listaAuto[i].nome)
                                    {
                                        flag = false;
                                        break;
                                    }
                                }
                            }
                        }

                        if (flag == true)
                        {
                            App.deviceList.Add(a.Device);
                            // The count is captured now so the label shows the device's position
                            // at discovery. For example, the third accepted device gets
                            // titolo_new_car followed by " 3".
                            int numero = App.deviceList.Count;
                            // Row creation is posted to the main thread through
                            // Device.BeginInvokeOnMainThread after a 10 ms delay, so UI objects
                            // are not touched from the event's thread.
                            Task.Run(async () =>
                            {
                                await Task.Delay(10);

                                Device.BeginInvokeOnMainThread(() =>
                                {
                                    Frame frElenco = new Frame
                                    {
                                        Style = (Style)Application.Current.Resources["frAuto"],
                                        BackgroundColor = (Color)Application.Current.Resources["colore_secondario"],
                                    };

                                    Label lbAuto = new Label
                                    {
                                        Text = AppResources.titolo_new_car + " " + numero,
                                        Style = (Style)Application.Current.Resources["lbAuto"],
                                        TextColor = (Color)Application.Current.Resources["colore_principale"],
                                    };

                                     var frTapGestureRecognizer = new TapGestureRecognizer();
                                    frTapGestureRecognizer.Tapped += TapAuto_Tapped;

                                    // The parameter joins name and Id with ';' (for example "T_1;"
                                    // followed by the id). TapAuto_Tapped forwards it unchanged to
                                    // App.myPadre.Nuova.
                                    frTapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding
                                    {
                                        Source = a.Device.Name + ";" + a.Device.Id,
                                    });

                                    frElenco.Content = lbAuto;
                                    // The spinner is hidden as soon as the first row appears, but
                                    // it stays in Children.
                                    indicatoreRes.IsVisible = false;
                                    frElenco.GestureRecognizers.Add(frTapGestureRecognizer);
                                    slElenco.Children.Add(frElenco);

                                });
                            });
                        }
                    }
                }
            };

            App.adapter.DeviceDiscovered += dispositivoTrovato;

            // How long the scan runs is decided by the adapter. Control returns here only when
            // that task completes.
            await App.adapter.StartScanningForDevicesAsync();

            await App.adapter.StopScanningForDevicesAsync();
            // Unsubscribing is required because the handler is a new lambda on each call. Left
            // attached, every later scan would add rows through old handlers as well.
            App.adapter.DeviceDiscovered -= dispositivoTrovato;

            if (App.deviceList.Count == 0)
            {
                App.myPadre.NessunaCentralina();
            }
            else
            {
                await Task.Run(async () =>
                {
                    await Task.Delay(10);

                    Device.BeginInvokeOnMainThread(() =>
                {
                    // The rows in slElenco are Children.Count minus the spinner. If that differs
                    // from App.deviceList.Count (for example, 3 devices but only 2 posted rows so
                    // far), the whole list is rebuilt from App.deviceList with labels numbered 1
                    // to 3.
                    if (App.deviceList.Count != slElenco.Children.Count - 1)
                    {
                        this.scrollView.Content = null;

                        slElenco.Children.Clear();

                        // After a rebuild the spinner is not re-added, so slElenco then holds only
                        // rows. The next CaricaAuto clears and re-adds it.
                        for (int i = 0; i < App.deviceList.Count; i++)
                        {
                            Frame frElenco = new Frame
                            {
                                Style = (Style)Application.Current.Resources["frAuto"],
                                BackgroundColor = (Color)Application.Current.Resources["colore_secondario"],
                            };

                            Label lbAuto = new Label
                            {
                                Text = AppResources.titolo_new_car + " " + (i + 1),
                                Style = (Style)Application.Current.Resources["lbAuto"],
                                TextColor = (Color)Application.Current.Resources["colore_principale"],
                            };

                            var frTapGestureRecognizer = new TapGestureRecognizer();
                            frTapGestureRecognizer.Tapped += TapAuto_Tapped;

                            frTapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding
                            {
                                Source = App.deviceList[i].Name + ";" + App.deviceList[i].Id,
                            });

                            frElenco.Content = lbAuto;
                            indicatoreRes.IsVisible = false;
                            frElenco.GestureRecognizers.Add(frTapGestureRecognizer);
                            slElenco.Children.Add(frElenco);
                        }

                        this.scrollView.Content = slElenco;
                    }
                });
                    
                });
            }

            // This runs on both branches, hiding the spinner and showing the scan button again so
            // the user can repeat the search.
            indicatoreRes.IsVisible = false;

            frPulsante.IsVisible = true;
        }
    }
}
