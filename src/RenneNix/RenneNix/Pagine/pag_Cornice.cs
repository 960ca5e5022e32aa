/*
 * A base page with its own black top bar holding a close icon, above a scrolling stack. Subclasses
 * add their content to slContenuto from their own constructors; this constructor runs first, so
 * the stack already exists. Tapping the close icon pops the top of App.MyNavigationPage, which
 * only closes this page when it is on top.
 */
using System;
using Xamarin.Forms;

namespace RenneNix
{
    /// <summary>
    /// Pagina con la cornice di pag_Messaggio: barra con chiusura e contenuto a scorrimento
    /// </summary>
    public class pag_Cornice : ContentPage
    {
        /// <summary>
        /// Contenuto della pagina
        /// </summary>
        protected StackLayout slContenuto;

        /// <summary>
        /// Costruttore
        /// </summary>
        public pag_Cornice()
        {
            // The page draws its own bar, so the platform's navigation bar is hidden.
            NavigationPage.SetHasNavigationBar(this, false);

            // Click chiusura
            TapGestureRecognizer TapChiudi = new TapGestureRecognizer();
            TapChiudi.Tapped += TapChiudi_Tapped;

            // Barra con pulsante di chiusura
            StackLayout slIntestazione = new StackLayout
            {
                Style = (Style)Application.Current.Resources["slBarra"],
                BackgroundColor = (Color)Application.Current.Resources["colore_nero"]
            };
            StackLayout slIntestazionePulsanti = new StackLayout { Style = (Style)Application.Current.Resources["slPulsanti"] };
            StackLayout slButtonChiudi = new StackLayout { Style = (Style)Application.Current.Resources["slMenu"] };
            slButtonChiudi.GestureRecognizers.Add(TapChiudi);
            slButtonChiudi.Children.Add(new Image { Source = "close.png", Style = (Style)Application.Current.Resources["imgMenu"] });
            slIntestazionePulsanti.Children.Add(slButtonChiudi);
            slIntestazione.Children.Add(slIntestazionePulsanti);

            // Contenuto
            slContenuto = new StackLayout { Style = (Style)Application.Current.Resources["slCentrale"] };

            // Costruzione Gerarchica del Layout
            StackLayout slSfondo = new StackLayout { BackgroundColor = (Color)Application.Current.Resources["colore_principale"] };
            slSfondo.Children.Add(slIntestazione);
            // The ScrollView fills the height left under the bar, so long content scrolls while
            // the bar stays fixed.
            slSfondo.Children.Add(new ScrollView { VerticalOptions = LayoutOptions.FillAndExpand, Content = slContenuto });
            Content = slSfondo;
        }

        /// <summary>
        /// Click su chiusura
        /// </summary>
        void TapChiudi_Tapped(object sender, EventArgs e)
        {
            // The pop is not awaited, and it removes whatever page is on top of the shared stack.
            App.MyNavigationPage.PopAsync(true);
        }
    }
}
