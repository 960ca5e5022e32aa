/*
 * Builds a two-tab panel and runs timed byte-command sequences through App.scrivi when a tab's
 * button is tapped. slNome records the active tab, and Nuovo and Resetta swap which panel is
 * visible and which tab is highlighted. The constructor creates the tab strip first, then
 * CreaNuovo and CreaResetta append their panels below it, and only then is a tab selected, because
 * Nuovo and Resetta touch both panels. A button tap sets App.attesaApp and shows a waiting layout
 * while the commands are written with pauses. The reset path then restores the panel, the other
 * path hands control to App.myPadre.Commander, and any exception goes to Errore.
 */
using System;
using Plugin.BLE.Abstractions.Exceptions;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using RenneNix.Resx;
using Xamarin.Forms;

namespace RenneNix
{
    /// <summary>
    /// Holds the layout pieces as fields so the tab handlers and the async button handler can
    /// change the same controls after construction.
    /// </summary>
    public class view_Radiocomando : ContentView
    {
        StackLayout slGlobale, slNuovo, slResetta, slCorpoRes, slCorpoNuo, slTab;
        Label lbTab1, lbTab2;
        BoxView boxTab1, boxTab2;
        /// <summary>
        /// Holds the title of the active tab; TapTab_Tapped compares it to the resource strings so
        /// that tapping the tab already shown does nothing.
        /// </summary>
        string slNome;
        Frame frPulsanteNuo, frPulsanteRes;
        Label lbDescrizioneNuo, lbDescrizioneRes;
        /// <summary>
        /// Added to the reset panel hidden and already running, so later code only switches its
        /// visibility.
        /// </summary>
        ActivityIndicator indicatoreRes;
        c_Funzioni funzioni = new c_Funzioni();
        public view_Radiocomando()
        {
            slNome = AppResources.titolo_nuovo_radiocomando;
            TapGestureRecognizer tapTab = new TapGestureRecognizer();
            tapTab.Tapped += TapTab_Tapped;

            //layout globale
            slGlobale = new StackLayout() { Orientation = StackOrientation.Vertical, VerticalOptions = LayoutOptions.FillAndExpand, HorizontalOptions = LayoutOptions.FillAndExpand, Spacing = 0 };

            //tastone tabs
            slTab = new StackLayout() { Style = (Style)Application.Current.Resources["slTitolo"] };
            //tast tab1

            StackLayout slTab1 = new StackLayout() { Style = (Style)Application.Current.Resources["slTab"] };
            // Each tab's recognizer gets its own title as CommandParameter, and TapTab_Tapped
            // compares that value to the resource strings to tell the two tabs apart.
            tapTab.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding { Source = AppResources.titolo_nuovo_radiocomando });

            slTab1.GestureRecognizers.Add(tapTab);
            //tast tab2
            StackLayout slTab2 = new StackLayout() { Style = (Style)Application.Current.Resources["slTab"] };
            // A new recognizer is needed because each instance carries its own CommandParameter;
            // the first one stays attached to slTab1.
            tapTab = new TapGestureRecognizer();
            tapTab.Tapped += TapTab_Tapped;
            tapTab.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding { Source = AppResources.titolo_resetta_radiocomando });
            slTab2.GestureRecognizers.Add(tapTab);
            lbTab1 = new Label() { Text = AppResources.titolo_nuovo_radiocomando, Style = (Style)Application.Current.Resources["lbTab"] };
            lbTab2 = new Label() { Text = AppResources.titolo_resetta_radiocomando, Style = (Style)Application.Current.Resources["lbTab"] };
            boxTab1 = new BoxView() { Style = (Style)Application.Current.Resources["boxTab"] };
            boxTab2 = new BoxView() { Style = (Style)Application.Current.Resources["boxTab"] };

            slTab1.Children.Add(lbTab1);
            slTab1.Children.Add(boxTab1);
            slTab2.Children.Add(lbTab2);
            slTab2.Children.Add(boxTab2);
            slTab.Children.Add(slTab1);
            slTab.Children.Add(slTab2);
            // The tab strip becomes the first child of slGlobale, so the two panels added later by
            // CreaNuovo and CreaResetta appear below it.
            slGlobale.Children.Add(slTab);

            //setto lo slGlobale come “corpo della pagina”.
            Content = slGlobale;

            // These must run before Nuovo or Resetta, which dereference slNuovo and slResetta, and
            // their order fixes the order of the panels inside slGlobale.
            CreaNuovo();
            CreaResetta();
            // slNome was set to the new-remote title at the top of the constructor, so the view
            // opens on that tab.
            if (slNome == AppResources.titolo_nuovo_radiocomando) Nuovo();
            else Resetta();
        }

        /// <summary>
        /// Each branch runs only when the tapped title differs from slNome, so slNome is updated
        /// before the panel switch and a repeated tap is ignored.
        /// </summary>
        void TapTab_Tapped(object sender, EventArgs e)
        {
            TappedEventArgs t = e as TappedEventArgs;
            if (t.Parameter.ToString() == AppResources.titolo_nuovo_radiocomando && slNome != AppResources.titolo_nuovo_radiocomando)
            {
                slNome = AppResources.titolo_nuovo_radiocomando;
                Nuovo();
            }
            if (t.Parameter.ToString() == AppResources.titolo_resetta_radiocomando && slNome != AppResources.titolo_resetta_radiocomando)
            {
                slNome = AppResources.titolo_resetta_radiocomando;
                Resetta();
            }
        }

        /// <summary>
        /// Shows the new-remote panel and hides the reset panel, then gives tab one's label and
        /// underline colore_secondario while tab two gets white text and a colore_principale
        /// underline.
        /// </summary>
        void Nuovo()
        {
            slNuovo.IsVisible = true;
            slResetta.IsVisible = false;
            lbTab1.TextColor = (Color)Application.Current.Resources["colore_secondario"];
            boxTab1.BackgroundColor = (Color)Application.Current.Resources["colore_secondario"];
            lbTab2.TextColor = (Color)Application.Current.Resources["colore_bianco"];
            boxTab2.BackgroundColor = (Color)Application.Current.Resources["colore_principale"];
        }

        /// <summary>
        /// Mirror of Nuovo: the reset panel is shown and the tab highlight colours are swapped.
        /// </summary>
        void Resetta()
        {
            slNuovo.IsVisible = false;
            slResetta.IsVisible = true;
            lbTab1.TextColor = (Color)Application.Current.Resources["colore_bianco"];
            boxTab1.BackgroundColor = (Color)Application.Current.Resources["colore_principale"];
            lbTab2.TextColor = (Color)Application.Current.Resources["colore_secondario"];
            boxTab2.BackgroundColor = (Color)Application.Current.Resources["colore_secondario"];
        }


        /// <summary>
        /// Builds the new-remote panel, with a centred scrollable description above a framed
        /// button, and appends it to slGlobale.
        /// </summary>
        void CreaNuovo()
        {
            slNuovo = new StackLayout() { Orientation = StackOrientation.Vertical, VerticalOptions = LayoutOptions.FillAndExpand, HorizontalOptions = LayoutOptions.FillAndExpand, Spacing = 0 };
            ScrollView sv = new ScrollView { VerticalOptions = LayoutOptions.CenterAndExpand };
            slCorpoNuo = new StackLayout() { Style = (Style)Application.Current.Resources["slCentrale"] };
            lbDescrizioneNuo = new Label()
            {
                Text = AppResources.mes_avvio_nuovo_tel,
                TextColor = (Color)Application.Current.Resources["colore_grigio"],
                Style = (Style)Application.Current.Resources["lbDescrizione"]
            };
            slCorpoNuo.Children.Add(lbDescrizioneNuo);
            sv.Content = slCorpoNuo;

            frPulsanteNuo = new Frame
            {
                Style = (Style)Application.Current.Resources["frPulsante"],
                BackgroundColor = (Color)Application.Current.Resources["colore_secondario"]
            };
            Label lbAvvia = new Label()
            {
                Text = AppResources.btn_avvia,
                Style = (Style)Application.Current.Resources["lbPulsante"],
                TextColor = (Color)Application.Current.Resources["colore_principale"]
            };

            TapGestureRecognizer tapPulsante = new TapGestureRecognizer();
            // The string "Nuovo" lets the shared TapPulsante_Tapped tell this button from the
            // reset one; any parameter other than "Resetta" takes the new-remote branch.
            tapPulsante.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding { Source = "Nuovo" });
            tapPulsante.Tapped += TapPulsante_Tapped;

            frPulsanteNuo.Content = lbAvvia;
            frPulsanteNuo.GestureRecognizers.Add(tapPulsante);

            slNuovo.Children.Add(sv);
            slNuovo.Children.Add(frPulsanteNuo);

            slGlobale.Children.Add(slNuovo);
        }

        void CreaResetta()
        {
            slResetta = new StackLayout() { Orientation = StackOrientation.Vertical, VerticalOptions = LayoutOptions.FillAndExpand, HorizontalOptions = LayoutOptions.FillAndExpand, Spacing = 0 };
            ScrollView sv = new ScrollView { VerticalOptions = LayoutOptions.CenterAndExpand };
            slCorpoRes = new StackLayout() { Style = (Style)Application.Current.Resources["slCentrale"] };
            lbDescrizioneRes = new Label()
            {
                Text = AppResources.mes_reset_tel,
                TextColor = (Color)Application.Current.Resources["colore_grigio"],
                Style = (Style)Application.Current.Resources["lbDescrizione"]
            };
            slCorpoRes.Children.Add(lbDescrizioneRes);

            // The indicator is white so it shows against the colore_principale background that the
            // reset branch sets while waiting.
            indicatoreRes = new ActivityIndicator();
            indicatoreRes.Color = Color.White;
            indicatoreRes.IsRunning = true;
            indicatoreRes.IsVisible = false;
            slCorpoRes.Children.Add(indicatoreRes);

            sv.Content = slCorpoRes;

            frPulsanteRes = new Frame
            {
                Style = (Style)Application.Current.Resources["frPulsante"],
                BackgroundColor = (Color)Application.Current.Resources["colore_secondario"]
            };
            Label lbResetta = new Label()
            {
                Text = AppResources.btn_reset,
                Style = (Style)Application.Current.Resources["lbPulsante"],
                TextColor = (Color)Application.Current.Resources["colore_principale"]
            };

            TapGestureRecognizer tapPulsante = new TapGestureRecognizer();
            // The handler compares this exact string "Resetta" to pick the reset sequence.
            tapPulsante.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding { Source = "Resetta" });
            tapPulsante.Tapped += TapPulsante_Tapped;

            frPulsanteRes.Content = lbResetta;
            frPulsanteRes.GestureRecognizers.Add(tapPulsante);

            slResetta.Children.Add(sv);
            slResetta.Children.Add(frPulsanteRes);

            slGlobale.Children.Add(slResetta);
        }



        /// <summary>
        /// All work is inside one try, so a failed write or any other exception ends in Errore. UI
        /// changes are queued with BeginInvokeOnMainThread, which does not block, so the writes
        /// that follow are not held back by the redraw.
        /// </summary>
        async void TapPulsante_Tapped(object sender, EventArgs e)
        {
            try
            {
                TappedEventArgs t = e as TappedEventArgs;
                byte[] comando;
                if (t.Parameter.ToString() == "Resetta")
                {

                    // Hides the tab strip and the button while the sequence runs, so the user can
                    // neither switch tabs nor start a second sequence, and switches the panel to
                    // its waiting colours and message.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        App.attesaApp = true;
                        slTab.IsVisible = false;
                        frPulsanteRes.IsVisible = false;
                        slResetta.BackgroundColor = (Color)Application.Current.Resources["colore_principale"];
                        slCorpoRes.BackgroundColor = (Color)Application.Current.Resources["colore_principale"];
                        lbDescrizioneRes.Text = AppResources.mes_attendere_reset;
                        lbDescrizioneRes.TextColor = (Color)Application.Current.Resources["colore_bianco"];
                        indicatoreRes.IsVisible = true;
                    });

                    // Four writes alternate between two eight-byte commands that differ only in
                    // the fifth byte, with pauses of 2000, 1000 and 5000 ms, so the sequence takes
                    // at least 8 seconds plus the write time.
                    comando = new byte[] { 0x01, 0x06, 0x10, 0x00, 0x10, 0x00, 0x00, 0x00 };
                    await App.scrivi.WriteAsync(comando);
                    await System.Threading.Tasks.Task.Delay(2000);
                    comando = new byte[] { 0x01, 0x06, 0x10, 0x00, 0x00, 0x00, 0x00, 0x00 };
                    await App.scrivi.WriteAsync(comando);
                    await System.Threading.Tasks.Task.Delay(1000);
                    comando = new byte[] { 0x01, 0x06, 0x10, 0x00, 0x10, 0x00, 0x00, 0x00 };
                    await App.scrivi.WriteAsync(comando);
                    await System.Threading.Tasks.Task.Delay(5000);
                    comando = new byte[] { 0x01, 0x06, 0x10, 0x00, 0x00, 0x00, 0x00, 0x00 };
                    await App.scrivi.WriteAsync(comando);

                    // Undoes every change made before the writes: the flag is cleared, the tabs
                    // and button come back, and the white background, the original text and the
                    // grey colour are restored.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        App.attesaApp = false;
                        slTab.IsVisible = true;
                        frPulsanteRes.IsVisible = true;
                        slResetta.BackgroundColor = (Color)Application.Current.Resources["colore_bianco"];
                        slCorpoRes.BackgroundColor = (Color)Application.Current.Resources["colore_bianco"];
                        lbDescrizioneRes.Text = AppResources.mes_reset_tel;
                        lbDescrizioneRes.TextColor = (Color)Application.Current.Resources["colore_grigio"];
                        indicatoreRes.IsVisible = false;
                    });
                }
                else
                {
                    // Same waiting setup for the new-remote panel, except the description shows
                    // the mes_premere_pulsante prompt and the button frame is hidden.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        App.attesaApp = true;
                        slTab.IsVisible = false;
                        slNuovo.BackgroundColor = (Color)Application.Current.Resources["colore_principale"];
                        slCorpoNuo.BackgroundColor = (Color)Application.Current.Resources["colore_principale"];
                        lbDescrizioneNuo.Text = AppResources.mes_premere_pulsante;
                        lbDescrizioneNuo.TextColor = (Color)Application.Current.Resources["colore_bianco"];
                        frPulsanteNuo.IsVisible = false;
                    });

                    // Two writes separated by 2000 ms, then a further 4000 ms wait, so this path
                    // takes at least 6 seconds before it hands control over.
                    comando = new byte[] { 0x01, 0x06, 0x10, 0x00, 0x10, 0x00, 0x00, 0x00 };
                    await App.scrivi.WriteAsync(comando);
                    await System.Threading.Tasks.Task.Delay(2000);
                    comando = new byte[] { 0x01, 0x06, 0x10, 0x00, 0x00, 0x00, 0x00, 0x00 };
                    await App.scrivi.WriteAsync(comando);
                    await System.Threading.Tasks.Task.Delay(4000);

                    // This panel is not restored here; the flag is cleared and
                    // App.myPadre.Commander is called with "Telecomando" instead.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        App.attesaApp = false;
                        App.myPadre.Commander("Telecomando");
                    });
                }
            }
            catch (DeviceConnectionException)
            {
                // Connection failures and all other exceptions are handled the same way, and the
                // waiting layout left on this view is not undone here, only through Errore.
                Errore();
            }
            catch (Exception)
            {
                Errore();
            }
        }

        //centralina non raggiunta: fine attesa, radiocomando da capo e messaggio
        void Errore()
        {
            // Queued on the main thread because Errore is reached from the async handler after
            // awaits. The flag is cleared first, then App.myPadre.Radiocomando and
            // CentralinaOccupata are called in that order.
            Device.BeginInvokeOnMainThread(() =>
            {
                App.attesaApp = false;
                App.myPadre.Radiocomando();
                App.myPadre.CentralinaOccupata();
            });
        }
    }
}
