/*
 * Builds a screen with scrolling description text above a tappable start button, and hands the tap
 * on to Ricerca on App.myPadre. Every style and colour is read from Application.Current.Resources
 * by key, so each key must exist there when the view is constructed.
 */
using System;

using Xamarin.Forms;

namespace RenneNix {
	public class view_Nuovo_Telecomando:ContentView {
		public view_Nuovo_Telecomando () {
      // The outer vertical stack fills the whole view and holds the scroll area and the button.
      StackLayout gen = new StackLayout () {
        Orientation = StackOrientation.Vertical,
        HorizontalOptions = LayoutOptions.FillAndExpand ,
        VerticalOptions = LayoutOptions.FillAndExpand,
        BackgroundColor = (Color)Application.Current.Resources["colore_bianco"]
      } ;

      ScrollView myScroll = new ScrollView() ;

      StackLayout layPrincipale = new StackLayout () {
        Style = (Style)Application.Current.Resources ["slCentrale"] 
      } ;
      // A Frame with a tap recognizer stands in for a button, so a tap anywhere on the frame
      // counts, not just on its label.
      Frame pulsante = new Frame () ;
      pulsante.Style = (Style)Application.Current.Resources["frPulsante"] ;
      pulsante.BackgroundColor = (Color)Application.Current.Resources["colore_secondario"] ;
      Label lbPulsante = new Label() {
        Text = Resx.AppResources.btn_avvia,
        Style = (Style)Application.Current.Resources["lbPulsante"],
        TextColor = (Color)Application.Current.Resources ["colore_principale"] } ;
      TapGestureRecognizer tapPulsante = new TapGestureRecognizer () ;
      tapPulsante.Tapped += TapPulsante_Tapped ;
      pulsante.Content = lbPulsante ;
      pulsante.GestureRecognizers.Add (tapPulsante) ;
      Label lbDescrizione = new Label() {
        Text = Resx.AppResources.mes_avvio_nuovo_tel,
        TextColor = (Color)Application.Current.Resources["colore_principale"],
        Style = (Style)Application.Current.Resources["lbDescrizione"] } ;
      layPrincipale.Children.Add (lbDescrizione) ;

      myScroll.Content = layPrincipale ;
      // The scroll is added before the button, so the button stays below the scrolling text.
      gen.Children.Add (myScroll) ;
      gen.Children.Add (pulsante) ;

      this.Content = gen ;
    }

    /// <summary>
    /// The view keeps no state and only passes the tap on.
    /// </summary>
    void TapPulsante_Tapped (object sender, EventArgs e) {
      App.myPadre.Ricerca() ; 
    }
	}
}
