/*
 * A menu page built on pag_Cornice that lists entries by resource key. Two entries are always
 * shown; the rest appear only when App.connesso is non-empty. Each entry carries its key as the
 * tap's parameter. A tap pops the menu without animation, then hands the key to a method on
 * App.myPadre, which must be set before any entry is tapped.
 */
using System;
using RenneNix.Resx;
using Xamarin.Forms;

namespace RenneNix
{
    /// <summary>
    /// Menu dell applicazione
    /// </summary>
    public class pag_Menu : pag_Cornice
    {
        /// <summary>
        /// Costruttore
        /// </summary>
        public pag_Menu(string chiamante)
        {
            // Voci sempre presenti
            AggiungiVoce("menu_seleziona");
            AggiungiVoce("menu_nuovo_telecomando");

            // Voci con centralina connessa
            if (App.connesso != "")
            {
                AggiungiVoce("menu_telecomando");
                AggiungiVoce("menu_grafico");
                AggiungiTitolo("menu_impostazioni");
                AggiungiVoce("menu_radiocomando");
                AggiungiVoce("menu_installatore");
                AggiungiTitolo("menu_informazioni");
                AggiungiVoce("menu_info_centralina");
                AggiungiVoce("menu_logout");
            }
        }

        /// <summary>
        /// Aggiunge un titolo di gruppo
        /// </summary>
        void AggiungiTitolo(string titolo)
        {
            // ResourceManager.GetString returns null for a key it lacks, which leaves the label
            // without text.
            slContenuto.Children.Add(new Label { Text = AppResources.ResourceManager.GetString(titolo), Style = (Style)Application.Current.Resources["lbMesTitolo"] });
        }

        /// <summary>
        /// Aggiunge una voce cliccabile
        /// </summary>
        void AggiungiVoce(string voce)
        {
            TapGestureRecognizer TapVoce = new TapGestureRecognizer();
            TapVoce.Tapped += TapVoce_Tapped;
            // A binding with a Source and no Path yields the source itself, so CommandParameter
            // becomes the key string. It comes back as TappedEventArgs.Parameter.
            TapVoce.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding { Source = voce });

            Label lbVoce = new Label
            {
                Text = AppResources.ResourceManager.GetString(voce),
                Style = (Style)Application.Current.Resources["lbMesDesc"],
                TextColor = (Color)Application.Current.Resources["colore_bianco"],
            };
            lbVoce.GestureRecognizers.Add(TapVoce);
            slContenuto.Children.Add(lbVoce);
        }

        /// <summary>
        /// Click su una voce: chiude il menu ed esegue la voce
        /// </summary>
        void TapVoce_Tapped(object sender, EventArgs e)
        {
            // The menu leaves the stack before the chosen action runs.
            App.MyNavigationPage.PopAsync(false);

            // The cases must match the keys passed to AggiungiVoce. A key with no case does
            // nothing beyond closing the menu.
            switch (((TappedEventArgs)e).Parameter.ToString())
            {
                case "menu_seleziona": App.myPadre.Seleziona(); break;
                case "menu_nuovo_telecomando": App.myPadre.Nuovo_Telecomando(); break;
                case "menu_telecomando": App.myPadre.Commander("Telecomando"); break;
                case "menu_grafico": App.myPadre.Trake_Mode(); break;
                case "menu_radiocomando": App.myPadre.Radiocomando(); break;
                case "menu_installatore":
                    // Once logged in, the installer entry goes straight to the status page instead
                    // of asking for a login again.
                    if (App.loginEffettuato)
                    {
                        App.myPadre.Installatore_Stato();
                    }
                    else
                    {
                        App.myPadre.Installatore_Login();
                    }
                    break;
                case "menu_info_centralina": App.myPadre.Info_Centralina(); break;
                case "menu_logout": App.myPadre.Disconnetti(); break;
            }
        }
    }
}
