/*
 * Builds a page for asking for the installer password. Explanatory labels and tappable frames are
 * appended to slContenuto in constructor order. Tapping the mail frame hands the fixed address and
 * the localized subject and body to the messaging plugin's mail sender. Tapping the call frame
 * hands the fixed number to its dialer. Styles and colors are looked up by key in the application
 * resources while the page is built.
 */
using System;
using Plugin.Messaging;
using RenneNix.Resx;
using Xamarin.Forms;

namespace RenneNix
{
    /// <summary>
    /// Richiesta password installatore: e-mail o telefonata
    /// </summary>
    public class pag_Contatto : pag_Cornice
    {
        /// <summary>
        /// Recapiti (esempi: quelli veri non sono noti qui)
        /// </summary>
        const string indirizzoEmail = "assistenza@example.com";
        const string numeroTelefono = "+39 000 000 0000";

        /// <summary>
        /// Costruttore
        /// </summary>
        public pag_Contatto()
        {
            // These calls set the order on screen: each explanatory text sits directly above its
            // button, and the opening hours come last.
            AggiungiTesto(AppResources.label_contatta_email);
            AggiungiPulsante(AppResources.btn_invia_email, TapEmail_Tapped);
            AggiungiTesto(AppResources.label_contatta_telefono);
            AggiungiPulsante(AppResources.btn_invia_telefonata, TapTelefono_Tapped);
            AggiungiTesto(AppResources.label_orari_apertura);
        }

        /// <summary>
        /// Aggiunge un testo
        /// </summary>
        void AggiungiTesto(string testo)
        {
            slContenuto.Children.Add(new Label
            {
                Text = testo,
                Style = (Style)Application.Current.Resources["lbMesDesc"],
                TextColor = (Color)Application.Current.Resources["colore_bianco"],
            });
        }

        /// <summary>
        /// Aggiunge un pulsante
        /// </summary>
        void AggiungiPulsante(string testo, EventHandler click)
        {
            // The recognizer is attached to the Frame rather than to its inner Label, so a tap
            // anywhere on the colored button area fires the handler.
            TapGestureRecognizer TapPulsante = new TapGestureRecognizer();
            TapPulsante.Tapped += click;

            // The secondary background with main-colored text sets the button apart from the white
            // labels around it.
            slContenuto.Children.Add(new Frame
            {
                Style = (Style)Application.Current.Resources["frPulsante"],
                BackgroundColor = (Color)Application.Current.Resources["colore_secondario"],
                Content = new Label
                {
                    Text = testo,
                    Style = (Style)Application.Current.Resources["lbPulsante"],
                    TextColor = (Color)Application.Current.Resources["colore_principale"]
                },
                GestureRecognizers = { TapPulsante }
            });
        }

        /// <summary>
        /// Click su invia e-mail
        /// </summary>
        void TapEmail_Tapped(object sender, EventArgs e)
        {
            CrossMessaging.Current.EmailMessenger.SendEmail(indirizzoEmail, AppResources.mail_login_oggetto, AppResources.mail_login_corpo);
        }

        /// <summary>
        /// Click su telefona
        /// </summary>
        void TapTelefono_Tapped(object sender, EventArgs e)
        {
            CrossMessaging.Current.PhoneDialer.MakePhoneCall(numeroTelefono);
        }
    }
}
