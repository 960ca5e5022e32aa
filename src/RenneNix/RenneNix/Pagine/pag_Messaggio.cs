/*
 * Builds a full-screen message page whose title and text are chosen by a string key passed to the
 * constructor and looked up in the localized AppResources. The constructor assembles a header with
 * a close icon, a scrollable body and an empty footer inside a three-row grid. For the
 * "disconnessione" key it also starts a once-per-second timer that rewrites the text with the
 * seconds left until App.dataDisconnessione and pops the page when that moment passes. The tempo
 * flag is shared by the timer, the close tap and the hardware back button, and clearing it is what
 * stops the timer.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Resources;
using Plugin.BLE.Abstractions.Contracts;
using Plugin.BLE.Abstractions.EventArgs;
using Plugin.BLE.Abstractions.Extensions;
using Plugin.BLE.Abstractions.Exceptions;
using Plugin.Messaging;

namespace RenneNix
{
    public class pag_Messaggio : ContentPage
    {
        /// <summary>
        /// True while the disconnection countdown timer should keep running; the timer callback
        /// stops itself on its next tick once this is false.
        /// </summary>
        bool tempo;
        /// <summary>
        /// Kept so the close handler can tell whether this page owns a running countdown.
        /// </summary>
        string msg;

        public pag_Messaggio(string messaggio)
        {

            msg = messaggio;

            NavigationPage.SetHasNavigationBar(this, false);

            TapGestureRecognizer gestureRecognizer = new TapGestureRecognizer();
            // The same recognizer is attached only to the close icon's container, so tapping
            // anywhere in that container dismisses the page.
            gestureRecognizer.Tapped += TapMenu_Tapped;

            // Every style and color below is read from the application resource dictionary by key,
            // so each of these keys must be defined there.
            StackLayout slSfondo = new StackLayout{ BackgroundColor = (Color)Application.Current.Resources["colore_principale"] };
           
            // RIGA - INTESTAZIONE
            StackLayout slIntestazione = new StackLayout
            {
                Style = (Style)Application.Current.Resources["slBarra"],
                BackgroundColor = (Color)Application.Current.Resources["colore_nero"]
            };

            StackLayout slIntestazionePulsanti = new StackLayout
            {
                Style = (Style)Application.Current.Resources["slPulsanti"]
            };

         

            // BOTTONE MENU
            StackLayout slButtonMenu = new StackLayout
            {
                Style = (Style)Application.Current.Resources["slMenu"]
            };
            Image imgMnu = new Image
            {
                Source = "close.png",
                Style = (Style)Application.Current.Resources["imgMenu"]
            };
            slButtonMenu.GestureRecognizers.Add(gestureRecognizer);
            slButtonMenu.Children.Add(imgMnu);
            slIntestazionePulsanti.Children.Add(slButtonMenu);
            slIntestazione.Children.Add(slIntestazionePulsanti);
           

            ScrollView CONTENUTO = new ScrollView();
            CONTENUTO.VerticalOptions = LayoutOptions.FillAndExpand;

            StackLayout slContenuto = new StackLayout
            {
                Style = (Style)Application.Current.Resources["slCentrale"]
            };

            string tit="";
            string descrizione="";

            // Created before the key checks because the countdown timer closure captures it and
            // updates its Text later.
            Label lbDesc = new Label
            {
                Style = (Style)Application.Current.Resources["lbMesDesc"]
            };


            // Keys are compared with independent ifs and exact, case-sensitive matches; an unknown
            // key leaves both strings empty, so the page shows no title and an empty description.
            if (messaggio == "mode0")
            {
                tit = RenneNix.Resx.AppResources.mode0;
                descrizione = RenneNix.Resx.AppResources.desc_mode0;
            }
            if (messaggio == "mode1")
            {
                tit = RenneNix.Resx.AppResources.mode1;
                descrizione = RenneNix.Resx.AppResources.desc_mode1;
            }
            if (messaggio == "mode2")
            {
                tit = RenneNix.Resx.AppResources.mode2;
                descrizione = RenneNix.Resx.AppResources.desc_mode2;
            }
            if (messaggio == "mode3")
            {
                tit = RenneNix.Resx.AppResources.mode3;
                descrizione = RenneNix.Resx.AppResources.desc_mode3;
            }

            if (messaggio == "info_newcar")
            {
                // An empty title makes the page skip the title panel below, so these info messages
                // show only their description.
                tit = "";
                descrizione = RenneNix.Resx.AppResources.info_new_car;
            }

            if (messaggio == "info_installazione")
            {
                tit = "";
                descrizione = RenneNix.Resx.AppResources.info_installazione;
            }

            if (messaggio == "info_grafico")
            {
                tit = "";
                descrizione = RenneNix.Resx.AppResources.info_grafico;
            }

            if (messaggio == "mes_orientamento1")
            {
                tit = "";
                descrizione = RenneNix.Resx.AppResources.mes_orientamento1;
            }

            if (messaggio == "centralina_occupata")
            {
                tit = RenneNix.Resx.AppResources.mes_attenzione;
                descrizione = RenneNix.Resx.AppResources.mes_centralina_occupata;
            }
            if (messaggio == "errore_valvola")
            {
                tit = RenneNix.Resx.AppResources.mes_attenzione;
                descrizione = RenneNix.Resx.AppResources.mes_errore_valvola;
            }

            if (messaggio == "disconnessione")
            {
                tempo = true;
                tit = RenneNix.Resx.AppResources.mes_attenzione;
                // Convert.ToInt16 rounds the remaining seconds to the nearest whole number, so
                // 12.6 seconds left shows as 13 before the first timer tick.
                descrizione = string.Format(RenneNix.Resx.AppResources.mes_disconnessione, 
                    Convert.ToInt16((App.dataDisconnessione - DateTime.Now).TotalSeconds).ToString());
                // The callback runs on the UI thread every second; returning true schedules the
                // next tick and returning false ends the timer.
                Device.StartTimer(TimeSpan.FromSeconds(1), () =>
                {
                    // Set to false by the close tap, the back button or the expiry branch below,
                    // so the timer ends one tick after any of them.
                    if(!tempo)
                    {
                        return false;
                    }
                    Int16 secondi = Convert.ToInt16((App.dataDisconnessione - DateTime.Now).TotalSeconds);
                    // Zero still shows a value; only a negative count closes the page.
                    if (secondi >= 0)
                    {
                        descrizione = string.Format(RenneNix.Resx.AppResources.mes_disconnessione, secondi.ToString());
                        lbDesc.Text = descrizione;
                    }
                    else
                    {
                        // Clearing the flag here means the tick that follows returns false, so the
                        // page is popped only once even though this tick returns true.
                        tempo = false;
                        // Pops whatever page is on top of the shared navigation stack.
                        App.MyNavigationPage.PopAsync(true);
                        return true;
                    }
                    return true; // True = Repeat again, False = Stop the timer
                });
            }
             // PANNELLO MODO MESSAGGIO
            if (tit != "")
            {
                // Only built when a title was resolved, so messages without a title get no empty
                // title band.
                StackLayout slMesTitolo = new StackLayout
                {
                    Style = (Style)Application.Current.Resources["slMesTitolo"]
                };

                Label lblTit = new Label
                {
                    Text = tit,
                    Style = (Style)Application.Current.Resources["lbMesTitolo"]
                };

                slMesTitolo.Children.Add(lblTit);
                slContenuto.Children.Add(slMesTitolo);
            }

            // PANNELLO MODO DESCRIZIONE
            StackLayout slMesDesc = new StackLayout
            {
                Style = (Style)Application.Current.Resources["slMesDesc"]
            };

            // Assigned after the key checks so the label shows the resolved text, or the first
            // countdown value for a disconnection.
            lbDesc.Text = descrizione;
            slMesDesc.Children.Add(lbDesc);
            slContenuto.Children.Add(slMesDesc);

            CONTENUTO.Content = slContenuto;

            // BARRA INFERIORE
            StackLayout slBarraPiede = new StackLayout
            {
                Style = (Style)Application.Current.Resources["slBarraPiede"]
            };

            // Three rows: the header and footer take their natural height and the star row gives
            // the scrollable body all remaining space.
            Grid table = new Grid
            {
                BackgroundColor = Color.Transparent,
                RowSpacing = 0,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            // add rows
            table.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            table.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            table.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
  
            // Add some views
            table.Children.Add(slIntestazione, 0, 0);
            table.Children.Add(CONTENUTO, 0, 1);
            table.Children.Add(slBarraPiede, 0, 2);
 
            slSfondo.Children.Add(table);

            Content = slSfondo;
        }

         
        // MENU
        void TapMenu_Tapped(System.Object sender, System.EventArgs e)
        {
            // Only the disconnection message has a timer to stop before leaving the page.
            if(msg=="disconnessione")
            {
                tempo = false;
            }

            // Closes the page by popping the shared navigation stack rather than this page's own
            // Navigation.
            App.MyNavigationPage.PopAsync(true);
        }

        // BACK DEL TELEFONO
        protected override bool OnBackButtonPressed()
        {
            // Cleared whatever the message was, so a running countdown cannot fire after the user
            // has gone back.
            tempo = false;
            return base.OnBackButtonPressed();
        }
    }

}
