/*
 * Provides a two-tab installation view that sends valve duty and frequency settings, or calibrates
 * the mounting orientation, to a device over Bluetooth LE, writing through App.scrivi and reading
 * notifications from App.leggi. The constructor builds a tab header and both panels, then opens on
 * the valve tab. Each panel holds a form grid and a hidden wait/result panel; a run swaps between
 * the two, and TapTab_Tapped swaps them back. The orientation run calls ScriviAssi over and over;
 * each call writes axis values and re-subscribes a handler that fills vX and vY, and the smallest
 * readings steer a 10-unit step search on X and then Y. Both runs set App.attesaApp while active
 * and call App.myPadre.CentralinaOccupata on any exception.
 */
using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Text;
using Xamarin.Forms;
using Newtonsoft.Json;
using Plugin.Messaging;
using Rg.Plugins.Popup.Extensions;
using RenneNix.Resx;
using Plugin.BLE;
using Plugin.BLE.Abstractions.Contracts;
using Plugin.BLE.Abstractions;
using System.Threading;


namespace RenneNix
{
	public class view_StatoInstallazione : ContentView
	{
		/// <summary>
		/// Root vertical stack. It holds the tab header, then slValvola, then slOrientamento, in
		/// the order they are added, and only one of the two panels is visible at a time.
		/// </summary>
		StackLayout slGlobale;
        StackLayout slValvola, slOrientamento;
        StackLayout slMesValvola, slMesOrientamento;
        StackLayout slCorpoValvola;
        /// <summary>
        /// These initial grids are replaced by CreaValvola and CreaOrientamento, so tab switching
        /// only works on the grids built there.
        /// </summary>
        Grid grOrientamento = new Grid();
        Grid grValvola = new Grid();
        Label lbTab1, lbTab2;
        BoxView boxTab1, boxTab2;

        /// <summary>
        /// Name of the tab last chosen by tapping. It starts empty, so the first tap on either tab,
        /// even the one already shown, goes through the switch path.
        /// </summary>
        String slNome = "";
        /// <summary>
        /// Current orientation image file name. It serves both as the picture source and as the key
        /// TapOrientamento_Tapped uses to pick the starting axis values.
        /// </summary>
        String nomeImmagine;
        Image imgOrientamento;
        /// <summary>
        /// Samples appended by the notification handler. They are replaced with new lists before
        /// each axis write, so each measurement mostly sees only readings taken after that write.
        /// </summary>
        List<int> vY, vX;
        /// <summary>
        /// Created anew for each orientation run and captured by the handler built in ScriviAssi;
        /// cancelling it makes the handler drop further notifications.
        /// </summary>
        CancellationTokenSource cts;
        /// <summary>
        /// Kept in a field so the previous handler can be detached before a new one is attached,
        /// and again at the end of a calibration run.
        /// </summary>
        EventHandler<Plugin.BLE.Abstractions.EventArgs.CharacteristicUpdatedEventArgs> assiAggiornati;
        Label lbAperto, lbChiuso, lbFrequenza, lbOrientamentoPredefinito;
        Label lbMesValvola, lbMesOrientamento;
        Entry edAperto, edChiuso, edFrequenza;
        ActivityIndicator aiValvola, aiOrientamento;
		
		public view_StatoInstallazione()
        {
            // Each tab gets its own recognizer. Both route to TapTab_Tapped and are told apart
            // only by their CommandParameter string.
            TapGestureRecognizer tgrTab = new TapGestureRecognizer();
            tgrTab.Tapped += TapTab_Tapped;

            App.nomeView = "Installazione";

            slGlobale = new StackLayout { Orientation = StackOrientation.Vertical, Spacing = 0, VerticalOptions = LayoutOptions.FillAndExpand, HorizontalOptions=LayoutOptions.FillAndExpand};

            StackLayout slTitolo = new StackLayout { Style = (Style)Application.Current.Resources["slTitolo"] };
            StackLayout slTabSinistra = new StackLayout { Style = (Style)Application.Current.Resources["slTab"] };
            // A Binding with only a Source sets the parameter to that literal string, which must
            // match the comparisons in TapTab_Tapped.
            tgrTab.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding { Source = "Valvola" });
            slTabSinistra.GestureRecognizers.Add(tgrTab);

            StackLayout slTabDestra = new StackLayout { Style = (Style)Application.Current.Resources["slTab"] };
            tgrTab = new TapGestureRecognizer();
            tgrTab.Tapped += TapTab_Tapped;
            tgrTab.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding { Source = "Orientamento" });
            slTabDestra.GestureRecognizers.Add(tgrTab);


            lbTab1 = new Label { Text = RenneNix.Resx.AppResources.titolo_cambia_valvola, Style = (Style)Application.Current.Resources["lbTab"]};
            lbTab2 = new Label { Text = RenneNix.Resx.AppResources.titolo_cambia_orientamento, Style = (Style)Application.Current.Resources["lbTab"] };
            boxTab1 = new BoxView { Style = (Style)Application.Current.Resources["boxTab"]};
            boxTab2 = new BoxView { Style = (Style)Application.Current.Resources["boxTab"] };

            slTabSinistra.Children.Add(lbTab1);
            slTabSinistra.Children.Add(boxTab1);

            slTabDestra.Children.Add(lbTab2);
            slTabDestra.Children.Add(boxTab2);

            slTitolo.Children.Add(slTabSinistra);
            slTitolo.Children.Add(slTabDestra);
            slGlobale.Children.Add(slTitolo);
            // Content is set before the panels exist; CreaValvola and CreaOrientamento append
            // their panels to slGlobale below the header.
            Content = slGlobale;

            // Order matters: Valvola() reads slValvola and slOrientamento, so both builders must
            // run first or it hits null fields.
            CreaValvola();
            CreaOrientamento();

            Valvola();
        }

        /// <summary>
        /// Acts only when the tapped tab differs from slNome. On a switch it hides that panel's
        /// wait/result message and shows its form again, so a finished run can be repeated. Tapping
        /// the tab already recorded in slNome does nothing.
        /// </summary>
        void TapTab_Tapped(object sender, EventArgs e)
        {
            TappedEventArgs tappy = (TappedEventArgs)e;
            if (tappy.Parameter.ToString() == "Valvola")
            {
                if (slNome != "Valvola")
                {
                    slNome = "Valvola";
                    slMesValvola.IsVisible = false;
                    grValvola.IsVisible = true;
                    Valvola();
                }
            }
            if (tappy.Parameter.ToString() == "Orientamento")
            {
                if (slNome != "Orientamento")
                {
                    slNome = "Orientamento";
                    slMesOrientamento.IsVisible = false;
                    grOrientamento.IsVisible = true;
                    Orientamento();
                }
            }
        }

        /// <summary>
        /// Shows the valve panel and styles tab 1 as active (secondary colour text and underline)
        /// and tab 2 as inactive. It does not update slNome; Orientamento below is its mirror.
        /// </summary>
        void Valvola()
        {
            slOrientamento.IsVisible = false;
            slValvola.IsVisible = true;
            lbTab1.TextColor = (Color)Application.Current.Resources["colore_secondario"];
            boxTab1.BackgroundColor = (Color)Application.Current.Resources["colore_secondario"];
            lbTab2.TextColor = (Color)Application.Current.Resources["colore_bianco"];
            boxTab2.BackgroundColor = (Color)Application.Current.Resources["colore_principale"];
        }

        void Orientamento()
        {
            slValvola.IsVisible = false;
            slOrientamento.IsVisible = true;
            lbTab1.TextColor = (Color)Application.Current.Resources["colore_bianco"];
            boxTab1.BackgroundColor = (Color)Application.Current.Resources["colore_principale"];
            lbTab2.TextColor = (Color)Application.Current.Resources["colore_secondario"];
            boxTab2.BackgroundColor = (Color)Application.Current.Resources["colore_secondario"];
        }

        #region crea pagine

        /// <summary>
        /// Builds slValvola with two children: slMesValvola, a hidden message-and-spinner panel,
        /// and grValvola, the title, entries and send button. TapValvola_Tapped toggles between
        /// them.
        /// </summary>
        void CreaValvola()
        {
            slValvola = new StackLayout { Orientation = StackOrientation.Vertical, Spacing = 0, VerticalOptions = LayoutOptions.FillAndExpand, HorizontalOptions = LayoutOptions.FillAndExpand, BackgroundColor=(Color)Application.Current.Resources["colore_principale"]};

            slMesValvola = new StackLayout { Orientation = StackOrientation.Vertical, Spacing = 0, IsVisible = false, VerticalOptions = LayoutOptions.FillAndExpand, HorizontalOptions = LayoutOptions.FillAndExpand, BackgroundColor = (Color)Application.Current.Resources["colore_principale"] };
            ScrollView scrlMesValvola = new ScrollView { VerticalOptions = LayoutOptions.CenterAndExpand };
            StackLayout slScrlMesValvola = new StackLayout { Style = (Style)Application.Current.Resources["slCentrale"], BackgroundColor = (Color)Application.Current.Resources["colore_principale"] };
            lbMesValvola = new Label { Text = AppResources.mes_attendere_installazione, TextColor = (Color)Application.Current.Resources["colore_bianco"], Style = (Style)Application.Current.Resources["lbDescrizione"] };
            slScrlMesValvola.Children.Add(lbMesValvola);
            aiValvola = new ActivityIndicator { Color = (Color)Application.Current.Resources["colore_principale"], IsRunning = true };
            slScrlMesValvola.Children.Add(aiValvola);
            scrlMesValvola.Content = slScrlMesValvola;
            slMesValvola.Children.Add(scrlMesValvola);

            grValvola = new Grid { RowSpacing = 0, VerticalOptions = LayoutOptions.FillAndExpand, HorizontalOptions = LayoutOptions.FillAndExpand, BackgroundColor = (Color)Application.Current.Resources["colore_bianco"] };
            grValvola.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });  //1 Titolo
            grValvola.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star }); //2 form
            grValvola.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto }); //3  bottone

            slCorpoValvola = new StackLayout { Orientation = StackOrientation.Vertical, Spacing = 0, VerticalOptions = LayoutOptions.FillAndExpand };
            StackLayout slTitoloValvola = new StackLayout { Style = (Style)Application.Current.Resources["slTitoloGrandeValvola"] };
            Label lbTitoloValvola = new Label { Text = AppResources.titolo_valvola, Style = (Style)Application.Current.Resources["lbTitolo"] };
            StackLayout slMenuTitoloValvola = new StackLayout { Style = (Style)Application.Current.Resources["slMenuTitolo"] };
            TapGestureRecognizer tgrInformazioneValvola = new TapGestureRecognizer();
            tgrInformazioneValvola.Tapped += TapInfo_Tapped;
            tgrInformazioneValvola.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding { Source = "mes_valvola" });
            slMenuTitoloValvola.GestureRecognizers.Add(tgrInformazioneValvola);
            // The info icon starts hidden, but its container still carries the recognizer that
            // opens the "mes_valvola" message.
            Image imgInfoValvola = new Image { Source = "information_variant_white.png", Style = (Style)Application.Current.Resources["imgMenuTitolo"], IsVisible = false };
            slMenuTitoloValvola.Children.Add(imgInfoValvola);
            slTitoloValvola.Children.Add(lbTitoloValvola);
            slTitoloValvola.Children.Add(slMenuTitoloValvola);
            slCorpoValvola.Children.Add(slTitoloValvola);

            ScrollView scrCentroValvola = new ScrollView();
            StackLayout slCentroValvola = new StackLayout { Spacing = 0, Orientation = StackOrientation.Vertical, BackgroundColor = Color.White };
            Label lbPredefinitoValvola = new Label { Text = AppResources.label_valvola_predefinita, Style = (Style)Application.Current.Resources["lbEditPredefinito"] };
            StackLayout slChiusaValvola = new StackLayout { Spacing = 0, Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.FillAndExpand };
            lbChiuso = new Label { Text = AppResources.label_duty_chiusa, Style = (Style)Application.Current.Resources["lbEditValvola"] };
            edChiuso = new Entry { Style = (Style)Application.Current.Resources["edEditValvola"] };
            // The defaults 0, 100 and 100 fall inside the ranges TapValvola_Tapped enforces:
            // 0–100, 0–100 and 5–2000.
            edChiuso.Text = "0";
            slChiusaValvola.Children.Add(lbChiuso);
            slChiusaValvola.Children.Add(edChiuso);
            StackLayout slApertaValvola = new StackLayout { Spacing = 0, Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.FillAndExpand };
            lbAperto = new Label { Text = AppResources.label_duty_aperta, Style = (Style)Application.Current.Resources["lbEditValvola"] };
            edAperto = new Entry { Style = (Style)Application.Current.Resources["edEditValvola"] };
            edAperto.Text = "100";
            slApertaValvola.Children.Add(lbAperto);
            slApertaValvola.Children.Add(edAperto);

            StackLayout slFrequenzaValvola = new StackLayout { Spacing = 0, Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.FillAndExpand };
            lbFrequenza = new Label { Text = AppResources.label_duty_frequenza, Style = (Style)Application.Current.Resources["lbEditValvola"] };
            edFrequenza = new Entry { Style = (Style)Application.Current.Resources["edEditValvola"] };
            edFrequenza.Text = "100";
            slFrequenzaValvola.Children.Add(lbFrequenza);
            slFrequenzaValvola.Children.Add(edFrequenza);



            slCentroValvola.Children.Add(lbPredefinitoValvola);
            slCentroValvola.Children.Add(slChiusaValvola);
            slCentroValvola.Children.Add(slApertaValvola);
            slCentroValvola.Children.Add(slFrequenzaValvola);
            scrCentroValvola.Content = slCentroValvola;

            // The send button is a Frame made tappable by a gesture recognizer, not a Button.
            Frame frValvola = new Frame { Style = (Style)Application.Current.Resources["frPulsante"], BackgroundColor = (Color)Application.Current.Resources["colore_principale"] };
            Label lbValvola = new Label { Text = AppResources.btn_valvola, Style = (Style)Application.Current.Resources["lbPulsante"], TextColor = (Color)Application.Current.Resources["colore_secondario"] };
            TapGestureRecognizer btnValvola = new TapGestureRecognizer();
            btnValvola.Tapped += TapValvola_Tapped;
            frValvola.Content = lbValvola;
            frValvola.GestureRecognizers.Add(btnValvola);

            grValvola.Children.Add(slCorpoValvola, 0, 0);
            grValvola.Children.Add(scrCentroValvola, 0, 1);
            grValvola.Children.Add(frValvola, 0, 2);

            slValvola.Children.Add(slMesValvola);
            slValvola.Children.Add(grValvola);
            slGlobale.Children.Add(slValvola);
        }

        /// <summary>
        /// Builds slOrientamento with the same message/form pair. The middle row stacks an up
        /// chevron, the orientation image and a down chevron, and the chevrons cycle nomeImmagine.
        /// </summary>
        void CreaOrientamento()
        {
            slOrientamento = new StackLayout { Orientation = StackOrientation.Vertical, Spacing = 0, VerticalOptions = LayoutOptions.FillAndExpand, HorizontalOptions = LayoutOptions.FillAndExpand };
            slMesOrientamento = new StackLayout { Orientation = StackOrientation.Vertical, Spacing = 0, IsVisible = false, VerticalOptions = LayoutOptions.FillAndExpand, HorizontalOptions = LayoutOptions.FillAndExpand, BackgroundColor = (Color)Application.Current.Resources["colore_principale"] };
            ScrollView scrlMesOrientamento = new ScrollView { VerticalOptions = LayoutOptions.CenterAndExpand };
            StackLayout slScrlMesOrientamento = new StackLayout { Style = (Style)Application.Current.Resources["slCentrale"], BackgroundColor = (Color)Application.Current.Resources["colore_principale"] };
            lbMesOrientamento = new Label { Text = AppResources.mes_attendere_installazione, TextColor = (Color)Application.Current.Resources["colore_bianco"], Style = (Style)Application.Current.Resources["lbDescrizione"] };
            slScrlMesOrientamento.Children.Add(lbMesOrientamento);
            aiOrientamento = new ActivityIndicator { Color = Color.White, IsRunning = true };
            slScrlMesOrientamento.Children.Add(aiOrientamento);
            scrlMesOrientamento.Content = slScrlMesOrientamento;
            slMesOrientamento.Children.Add(scrlMesOrientamento);

            grOrientamento = new Grid { RowSpacing = 0, VerticalOptions = LayoutOptions.FillAndExpand, HorizontalOptions = LayoutOptions.FillAndExpand, BackgroundColor = (Color)Application.Current.Resources["colore_principale"] };
            grOrientamento.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });  //1 Titolo
            grOrientamento.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star }); //2 Immagine
            grOrientamento.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto }); //3 pulsante

            StackLayout slCorpoOrientamento = new StackLayout { Orientation = StackOrientation.Vertical, Spacing = 0, BackgroundColor = (Color)Application.Current.Resources["colore_principale"] };
            StackLayout slTitoloGrandeOrientamento = new StackLayout { Style = (Style)Application.Current.Resources["slTitoloGrande"] };
            Label lbTitoloGrandeOrientamento = new Label { Text = AppResources.titolo_scegli_orientamento, Style = (Style)Application.Current.Resources["lbTitolo"] };
            StackLayout slMenuTitoloOrientamento = new StackLayout { Style = (Style)Application.Current.Resources["slMenuTitolo"] };
            TapGestureRecognizer tgrInformazioneOrientamento = new TapGestureRecognizer();
            tgrInformazioneOrientamento.Tapped += TapInfo_Tapped;
            tgrInformazioneOrientamento.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding { Source = "mes_orientamento1" });
            slMenuTitoloOrientamento.GestureRecognizers.Add(tgrInformazioneOrientamento);
            Image imgInfoOrientamento = new Image { Source = "information_variant_white.png", Style = (Style)Application.Current.Resources["imgMenuTitolo"] };
            slMenuTitoloOrientamento.Children.Add(imgInfoOrientamento);
            slTitoloGrandeOrientamento.Children.Add(lbTitoloGrandeOrientamento);
            slTitoloGrandeOrientamento.Children.Add(slMenuTitoloOrientamento);
            slCorpoOrientamento.Children.Add(slTitoloGrandeOrientamento);

            lbOrientamentoPredefinito = new Label { Text = AppResources.label_orientamento_predefinito, Style = (Style)Application.Current.Resources["lbEditPredefinito"], BackgroundColor = (Color)Application.Current.Resources["colore_principale"], TextColor = (Color)Application.Current.Resources["colore_bianco"] };
            slCorpoOrientamento.Children.Add(lbOrientamentoPredefinito);

            StackLayout slInizioSu = new StackLayout { Style = (Style)Application.Current.Resources["slTitolo"] };
            Image imgInizioSu = new Image { Source = "chevron_up.png", Style = (Style)Application.Current.Resources["imgDirezione"] };
            slInizioSu.Children.Add(imgInizioSu);
            TapGestureRecognizer tgrInizioSu = new TapGestureRecognizer();
            tgrInizioSu.Tapped += TapSu_Tapped;
            slInizioSu.GestureRecognizers.Add(tgrInizioSu);

            // Starts on flat_rear with nomeImmagine kept in step. lbOrientamentoPredefinito starts
            // visible because the tap handlers show it only for flat_rear.
            imgOrientamento = new Image { Source = "flat_rear.jpg", Aspect = Aspect.AspectFill };
            nomeImmagine = "flat_rear.jpg";

            StackLayout slInizioGiu = new StackLayout { Style = (Style)Application.Current.Resources["slTitolo"] };
            Image imgInizioGiu = new Image { Source = "chevron_down.png", Style = (Style)Application.Current.Resources["imgDirezione"] };
            slInizioGiu.Children.Add(imgInizioGiu);
            TapGestureRecognizer tgrInizioGiu = new TapGestureRecognizer();
            tgrInizioGiu.Tapped += TapDown_Tapped;
            slInizioGiu.GestureRecognizers.Add(tgrInizioGiu);

            // Star/Auto/Star rows let the image take its natural height while the two chevron rows
            // split the remaining space.
            Grid grInizioOrientamento = new Grid { RowSpacing = 0, VerticalOptions = LayoutOptions.FillAndExpand, HorizontalOptions = LayoutOptions.FillAndExpand };
            grInizioOrientamento.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            grInizioOrientamento.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grInizioOrientamento.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

            grInizioOrientamento.Children.Add(slInizioSu, 0, 0);
            grInizioOrientamento.Children.Add(imgOrientamento, 0, 1);
            grInizioOrientamento.Children.Add(slInizioGiu, 0, 2);


            Frame frOrientamento = new Frame { Style = (Style)Application.Current.Resources["frPulsante"], BackgroundColor = (Color)Application.Current.Resources["colore_secondario"] };
            Label lbOrientamento = new Label { Text = AppResources.btn_orientamento, Style = (Style)Application.Current.Resources["lbPulsante"], TextColor = (Color)Application.Current.Resources["colore_principale"] };
            TapGestureRecognizer btnOrientamento = new TapGestureRecognizer();
            btnOrientamento.Tapped += TapOrientamento_Tapped;
            frOrientamento.Content = lbOrientamento;
            frOrientamento.GestureRecognizers.Add(btnOrientamento);

            grOrientamento.Children.Add(slCorpoOrientamento, 0, 0);
            grOrientamento.Children.Add(grInizioOrientamento, 0, 1);
            grOrientamento.Children.Add(frOrientamento, 0, 2);


            slOrientamento.Children.Add(slMesOrientamento);
            slOrientamento.Children.Add(grOrientamento);
            slGlobale.Children.Add(slOrientamento);

        }
        #endregion

        /// <summary>
        /// Steps forward through a fixed five-image cycle: down → right → left → rear → front →
        /// down. For example, one tap from the default rear gives front. Any name outside the cycle
        /// becomes an empty source.
        /// </summary>
        void TapSu_Tapped(object sender, EventArgs e)
        {
            switch (nomeImmagine)
            {
                case "flat_down.jpg":
                    nomeImmagine = "flat_right.jpg";
                    lbOrientamentoPredefinito.IsVisible = false;
                    break;
                case "flat_right.jpg":
                    nomeImmagine = "flat_left.jpg";
                    lbOrientamentoPredefinito.IsVisible = false;
                    break;
                case "flat_left.jpg":
                    nomeImmagine = "flat_rear.jpg";
                    lbOrientamentoPredefinito.IsVisible = true;
                    break;
                case "flat_rear.jpg":
                    nomeImmagine = "flat_front.jpg";
                    lbOrientamentoPredefinito.IsVisible = false;
                    break;
                case "flat_front.jpg":
                    nomeImmagine = "flat_down.jpg";
                    lbOrientamentoPredefinito.IsVisible = false;
                    break;
                default:
                    nomeImmagine = "";
                    break;
            }
            imgOrientamento.Source = nomeImmagine;
        }

        /// <summary>
        /// Walks the same cycle in reverse, so one up tap followed by one down tap returns to the
        /// starting image; for example, rear → left.
        /// </summary>
        void TapDown_Tapped(object sender, EventArgs e)
        {
            switch (nomeImmagine)
            {
                case "flat_down.jpg":
                    nomeImmagine = "flat_front.jpg";
                    lbOrientamentoPredefinito.IsVisible = false;
                    break;
                case "flat_front.jpg":
                    nomeImmagine = "flat_rear.jpg";
                    lbOrientamentoPredefinito.IsVisible = true;
                    break;
                case "flat_rear.jpg":
                    nomeImmagine = "flat_left.jpg";
                    lbOrientamentoPredefinito.IsVisible = false;
                    break;
                case "flat_left.jpg":
                    nomeImmagine = "flat_right.jpg";
                    lbOrientamentoPredefinito.IsVisible = false;
                    break;
                case "flat_right.jpg":
                    nomeImmagine = "flat_down.jpg";
                    lbOrientamentoPredefinito.IsVisible = false;
                    break;
                default:
                    nomeImmagine = "";
                    lbOrientamentoPredefinito.IsVisible = false;
                    break;
            }
            imgOrientamento.Source = nomeImmagine;
        }

        /// <summary>
        /// Opens the message page keyed by the recognizer's parameter string, without animation and
        /// without awaiting the push.
        /// </summary>
        void TapInfo_Tapped(object sender, EventArgs e)
        {
            TappedEventArgs tappy = (TappedEventArgs)e;
            App.MyNavigationPage.PushAsync(new pag_Messaggio(tappy.Parameter.ToString()), false);
        }

        /// <summary>
        /// Calibrates orientation by searching for the X and Y settings that give the smallest
        /// absolute readings. It starts from values picked by image, measures a baseline, probes
        /// ±10 on each axis to choose a direction, and steps that way while the minimum keeps
        /// falling. It then writes the best X and Y with the initial Z, and sends a closing packet.
        /// </summary>
        async void TapOrientamento_Tapped(object sender, EventArgs e)
        {
            App.attesaApp = true;
            slMesOrientamento.IsVisible = true;
            aiOrientamento.IsVisible = true;
            grOrientamento.IsVisible = false;
            // A fresh source for each run; ScriviAssi captures its token in the notification
            // handler.
            cts = new CancellationTokenSource();

            try
            {
                // Images with no matching branch leave all three values at 0, the same as
                // flat_down. For example, flat_left starts at (0, 900, 900).
                int inizialeX = 0; int inizialeY = 0; int inizialeZ = 0;

                if (nomeImmagine == "flat_down.jpg")
                {
                    inizialeX = 0; inizialeY = 0; inizialeZ = 0;
                }
                if (nomeImmagine == "flat_front.jpg")
                {
                    inizialeX = 0; inizialeY = 900; inizialeZ = 1800;
                }
                if (nomeImmagine == "flat_rear.jpg")
                {
                    inizialeX = 0; inizialeY = 900; inizialeZ = 0;
                }
                if (nomeImmagine == "flat_left.jpg")
                {
                    inizialeX = 0; inizialeY = 900; inizialeZ = 900;
                }
                if (nomeImmagine == "flat_right.jpg")
                {
                    inizialeX = 0; inizialeY = 900; inizialeZ = -900;
                }

                String versoX = "";
                String versoY = "";

                // pXI and pYI hold the baseline minima, and pP and pN hold the best minimum seen
                // stepping plus or minus. 9000 marks "nothing measured"; a minimum stays 9000 when
                // its list has fewer than two samples.
                int pYI = 9000, pXI = 9000, pP = 9000, pN = 9000;

                // Starting at the initial values means an axis with no improving direction is
                // written back unchanged.
                int finaleX = inizialeX, finaleY = inizialeY;
            
                vX = new List<int>();
                vY = new List<int>();
                // Each measurement follows the same pattern: fresh lists, stop notifications,
                // write the axes (which restarts notifications), then wait so samples collect. The
                // baseline waits 2 s and later probes wait 1 s.
                await App.leggi.StopUpdatesAsync();
                await ScriviAssi(inizialeX, inizialeY, inizialeZ, cts.Token);
                await Task.Delay(2000);
                int valoreX;
                int minimoX = 9000, minimoInizialeY = 9000, minimoInizialeX = 9000;
                // Starting at index 1 skips the first sample; the loop keeps the smallest absolute
                // value per axis. For example, vX = {50, -12, 7, -30} gives 7.
                for (int i = 1; i < vX.Count; i++)
                {
                    if (minimoInizialeX > Math.Abs(vX[i])) { minimoInizialeX = Math.Abs(vX[i]); }
                    if (minimoInizialeY > Math.Abs(vY[i])) { minimoInizialeY = Math.Abs(vY[i]); }
                }

                pXI = minimoInizialeX;
                pYI = minimoInizialeY;

                // Probes one step of +10 on X, then one of -10, keeping only the X minimum of
                // each.
                valoreX = inizialeX + 10;
                vX = new List<int>();
                vY = new List<int>();
                await App.leggi.StopUpdatesAsync();
                await ScriviAssi(valoreX, inizialeY, inizialeZ, cts.Token);
                await Task.Delay(1000);
                minimoX = 9000;
                for (int i = 1; i < vX.Count; i++)
                {
                    if (minimoX > Math.Abs(vX[i]))
                    { minimoX = Math.Abs(vX[i]); }
                }
                if (pP > minimoX) { pP = minimoX; }

                valoreX = inizialeX - 10;
                vX = new List<int>();
                vY = new List<int>();
                await App.leggi.StopUpdatesAsync();
                await ScriviAssi(valoreX, inizialeY, inizialeZ, cts.Token);
                await Task.Delay(1000);
                minimoX = 9000;
                for (int i = 1; i < vX.Count; i++)
                {
                    if (minimoX > Math.Abs(vX[i]))
                    { minimoX = Math.Abs(vX[i]); }
                }
                if (pN > minimoX) { pN = minimoX; }

                // Picks "-" if the minus probe beat the baseline and "+" if the plus probe did.
                // "+" is checked second, so it wins when both beat it: with pXI=40, pN=25, pP=30
                // the result is "+". If neither beat it, the X search is skipped.
                if (pXI > pN)
                {
                    versoX = "-";
                    valoreX = inizialeX - 10;
                }
                if (pXI > pP)
                {
                    versoX = "+";
                    valoreX = inizialeX + 10;
                }
                if (pXI <= (pN) && pXI <= (pP))
                {
                    versoX = "";
                }

                // For i from 2 to 11, finaleX first takes the previous probe value, then inizialeX
                // ± i*10 is probed. The loop stops at the first probe not strictly below the best
                // so far. For example, from 0 going "+": +10 and +20 improve and +30 doesn't, so
                // finaleX is 20. If all ten steps improve, finaleX ends at ±100 although ±110 was
                // probed last.
                if (versoX != "")
                {
                    for (int i = 2; i < 12; i++)
                    {
                        finaleX = valoreX;
                        if (versoX == "+")
                        {
                            valoreX = inizialeX + (i * 10);
                        }
                        else
                        {
                            valoreX = inizialeX - (i * 10);
                        }
                        vX = new List<int>();
                        vY = new List<int>();
                        await App.leggi.StopUpdatesAsync();
                        await ScriviAssi(valoreX, inizialeY, inizialeZ, cts.Token);
                        await Task.Delay(1000);
                        minimoX = 9000;
                        for (int z = 1; z < vX.Count; z++)
                        {
                            if (minimoX > Math.Abs(vX[z]))
                            {
                                minimoX = Math.Abs(vX[z]);
                            }
                        }
                        if (versoX == "+")
                        {
                            if (pP <= minimoX)
                            {
                                break;
                            }
                            else
                            {
                                pP = minimoX;
                            }
                        }
                        else
                        {
                            if (pN <= minimoX)
                            {
                                break;
                            }
                            else
                            {
                                pN = minimoX;
                            }
                        }
                    }
                }

                await Task.Delay(1000);

                // Resets the best-probe minima for Y. The Y probes keep X at inizialeX, not at the
                // finaleX found above.
                pP = 9000; pN = 9000;
                vX = new List<int>();
                vY = new List<int>();
                int valoreY = inizialeY + 10;
                await App.leggi.StopUpdatesAsync();
                await ScriviAssi(inizialeX, valoreY, inizialeZ, cts.Token);
                await Task.Delay(1000);
                int minimoY = 9000;
                for (int i = 1; i < vY.Count; i++)
                {
                    if (minimoY > Math.Abs(vY[i]))
                    {
                        minimoY = Math.Abs(vY[i]);
                    }
                }
                if (pP > minimoY) { pP = minimoY; }

                valoreY = inizialeY - 10;
                vX = new List<int>();
                vY = new List<int>();
                await App.leggi.StopUpdatesAsync();
                await ScriviAssi(inizialeX, valoreY, inizialeZ, cts.Token);
                await Task.Delay(1000);
                minimoY = 9000;
                for (int i = 1; i < vY.Count; i++)
                {
                    if (minimoY > Math.Abs(vY[i]))
                    { minimoY = Math.Abs(vY[i]); }
                }
                if (pN > minimoY) { pN = minimoY; }
                versoY = "";
                // Chooses the Y direction by the same rule as X, using the baseline pYI.
                if (pYI > pN)
                {
                    versoY = "-";
                    valoreY = inizialeY - 10;
                }
                if (pYI > pP)
                {
                    versoY = "+";
                    valoreY = inizialeY + 10;
                }
                if (pYI <= (pN) && pYI <= (pP))
                {
                    versoY = "";
                }

                // Same climb as X, except it breaks only when the new minimum is strictly larger,
                // so an equal reading keeps stepping on Y where it would stop on X.
                if (versoY != "")
                {
                    for (int i = 2; i < 12; i++)
                    {
                        finaleY = valoreY;
                        if (versoY == "+")
                        {
                            valoreY = inizialeY + (i * 10);
                        }
                        else
                        {
                            valoreY = inizialeY - (i * 10);
                        }
                        vX = new List<int>();
                        vY = new List<int>();
                        await App.leggi.StopUpdatesAsync();
                        await ScriviAssi(inizialeX, valoreY, inizialeZ, cts.Token);
                        await Task.Delay(1000);
                        minimoY = 9000;
                        for (int z = 1; z < vY.Count; z++)
                        {
                            if (minimoY > Math.Abs(vY[z]))
                            {
                                minimoY = Math.Abs(vY[z]);
                            }
                        }
                        if (versoY == "+")
                        {
                            if (pP < minimoY)
                            {
                                break;
                            }
                            else
                            {
                                pP = minimoY;
                            }
                        }
                        else
                        {
                            if (pN < minimoY)
                            {
                                break;
                            }
                            else
                            {
                                pN = minimoY;
                            }
                        }
                    }
                }





                // Writes the chosen X and Y together with the unchanged starting Z.
                await App.leggi.StopUpdatesAsync();
                await ScriviAssi(finaleX, finaleY, inizialeZ, cts.Token);
                await Task.Delay(1000);
                // Closing packet with first byte 3 and the same second byte 9 used by the axis
                // packets in ScriviAssi, sent once after the final axes.
                byte[] data = { 3, 9, 0, 0, 0, 0, 0, 0 };
                await App.scrivi.WriteAsync(data);
                await Task.Delay(100);
                App.attesaApp = false;
                // Cancelling first makes any late callbacks do nothing, then the handler is
                // detached. Notifications restarted by the last ScriviAssi are not stopped here.
                if (cts != null)
                {
                    cts.Cancel();
                }
                App.leggi.ValueUpdated -= assiAggiornati;

                // Shows the success text, which names the menu_grafico entry. The message stays up
                // until the user switches to the other tab and back.
                lbMesOrientamento.Text = String.Format(AppResources.mes_ok_orientamento, AppResources.menu_grafico);
                aiOrientamento.IsVisible = false;
            }
            catch (Exception)
            {
                // Any exception from the writes or waits restores the form and hands off to
                // CentralinaOccupata.
                App.attesaApp = false;
                slMesOrientamento.IsVisible = false;
                grOrientamento.IsVisible = true;
                App.myPadre.CentralinaOccupata();
            }
        }


        /// <summary>
        /// Writes three packets {1, 9, id, 0, low, high, 0, 0} with id 1 for X, 2 for Y and 4 for
        /// Z, 100 ms apart, then swaps in a new handler and restarts notifications. It returns once
        /// notifications start, not after samples arrive, so callers wait with Task.Delay.
        /// </summary>
        private async Task ScriviAssi(int asseX, int asseY, int asseZ, CancellationToken ct)
        {
            await App.leggi.StopUpdatesAsync();
            // Only the first two bytes of the int are sent, which are low then high on
            // little-endian hardware. For example, 900 = 0x0384 gives 0x84, 0x03, and -900 gives
            // 0x7C, 0xFC; values outside the Int16 range are cut to their low 16 bits.
            byte[] pvX = BitConverter.GetBytes(asseX);
            byte b1 = pvX[0];
            byte b2 = pvX[1];
            byte[] data2 = { 1, 9, 1, 0, b1, b2, 0, 0 };
            await App.scrivi.WriteAsync(data2);
            await Task.Delay(100);

            byte[] pvY = BitConverter.GetBytes(asseY);
            b1 = pvY[0];
            b2 = pvY[1];
            data2 = new byte[] { 1, 9, 2, 0, b1, b2, 0, 0 };
            await App.scrivi.WriteAsync(data2);
            await Task.Delay(100);

            byte[] pvZ = BitConverter.GetBytes(asseZ);
            b1 = pvZ[0];
            b2 = pvZ[1];
            data2 = new byte[] { 1, 9, 4, 0, b1, b2, 0, 0 };
            await App.scrivi.WriteAsync(data2);
            await Task.Delay(100);
            // Detaching the previous handler keeps a single handler appending samples. Removing a
            // null delegate with -= has no effect, so the first call is fine.
            App.leggi.ValueUpdated -= assiAggiornati;
            // Drops updates once the run's token is cancelled. Otherwise it reads Y from bytes 2–3
            // and X from bytes 4–5 as Int16, so each notification must carry at least six bytes.
            // Appends are posted to the main thread and read the vX/vY fields when they run, so a
            // sample posted just before the lists are replaced can land in the new list.
            assiAggiornati = (o, args) =>
            {
                if (!ct.IsCancellationRequested)
                {
                    byte[] b = args.Characteristic.Value;
                    byte[] c1 = { b[2], b[3] };
                    byte[] c2 = { b[4], b[5] };

                    short asvY = BitConverter.ToInt16(c1, 0);
                    short asvX = BitConverter.ToInt16(c2, 0);

                    Device.BeginInvokeOnMainThread(() => {
                        vY.Add(asvY);
                        vX.Add(asvX);
                    });
                }
            };
            App.leggi.ValueUpdated += assiAggiornati;
            await App.leggi.StartUpdatesAsync();
        }



        /// <summary>
        /// Stops notifications, then asks the parent on the main thread to switch to "Grafico".
        /// </summary>
        private async void Uscita()
        {
            await App.leggi.StopUpdatesAsync();
            Device.BeginInvokeOnMainThread(() => {
                App.myPadre.Commander("Grafico");
            });
        }


        /// <summary>
        /// Validates the three entries, then writes closed duty, open duty and frequency as packets
        /// with second byte 10, followed by a closing packet. Invalid input opens an error message
        /// and writes nothing.
        /// </summary>
        async void TapValvola_Tapped(object sender, EventArgs e)
        {
            Boolean valoriErrati = false;

            try
            {
                // Empty, non-numeric or out-of-Int16 text throws and counts as invalid. For
                // example, "40000" overflows, while "2500" parses but fails the 5–2000 frequency
                // check.
                if (Convert.ToInt16(edChiuso.Text) < 0 || Convert.ToInt16(edChiuso.Text) > 100)
                {
                    valoriErrati = true;
                }
                if (Convert.ToInt16(edAperto.Text) < 0 || Convert.ToInt16(edAperto.Text) > 100)
                {
                    valoriErrati = true;
                }
                if (Convert.ToInt16(edFrequenza.Text) < 5 || Convert.ToInt16(edFrequenza.Text) > 2000)
                {
                    valoriErrati = true;
                }
            }
            catch
            {
                valoriErrati = true;
            }
            if (!valoriErrati)
            {
                App.attesaApp = true;
                slMesValvola.IsVisible = true;
                aiValvola.IsVisible = true;
                grValvola.IsVisible = false;
                try
                {
                    // These conversions repeat the ones validated above and rely on the text not
                    // having changed in between.
                    byte[] sv = BitConverter.GetBytes(Convert.ToInt16(edChiuso.Text));
                    byte b1 = sv[0];
                    byte b2 = sv[1];
                    // Packet ids 1, 2 and 4 carry closed duty, open duty and frequency in low/high
                    // byte order. For example, a frequency of 100 = 0x0064 is sent as 0x64, 0x00.
                    byte[] data = { 1, 10, 1, 0, b1, b2, 0, 0 };
                    await App.scrivi.WriteAsync(data);
                    await Task.Delay(100);

                    byte[] av = BitConverter.GetBytes(Convert.ToInt16(edAperto.Text));
                    b1 = av[0];
                    b2 = av[1];
                    data = new byte[] { 1, 10, 2, 0, b1, b2, 0, 0 };
                    await App.scrivi.WriteAsync(data);
                    await Task.Delay(100);

                    byte[] fv = BitConverter.GetBytes(Convert.ToInt16(edFrequenza.Text));
                    b1 = fv[0];
                    b2 = fv[1];
                    data = new byte[] { 1, 10, 4, 0, b1, b2, 0, 0 };
                    await App.scrivi.WriteAsync(data);
                    await Task.Delay(100);

                    // Closing packet with first byte 3 and second byte 10, sent after the three
                    // values.
                    data = new byte[] { 3, 10, 0, 0, 0, 0, 0, 0 };
                    await App.scrivi.WriteAsync(data);
                    await Task.Delay(100);

                    App.attesaApp = false;
                    // Cancels any token left from an orientation run so its handler stops
                    // appending samples.
                    if (cts != null)
                    {
                        cts.Cancel();
                    }

                    lbMesValvola.Text = String.Format(AppResources.mes_ok_valvola, AppResources.menu_telecomando);
                    aiValvola.IsVisible = false;
                }
                catch (Exception)
                {
                    App.attesaApp = false;
                    slMesValvola.IsVisible = false;
                    grValvola.IsVisible = true;
                    App.myPadre.CentralinaOccupata();
                }
            }
            else
            {
                // Nothing is sent; the "errore_valvola" message page opens without animation.
                App.MyNavigationPage.PushAsync(new pag_Messaggio("errore_valvola"), false);
            }
        }


    }
}
