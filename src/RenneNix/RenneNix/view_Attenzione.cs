/*
 * Builds a full-width warning panel. A title and a description, both in the given text colour, are
 * centred in the star-sized top row of a two-row grid, with a footer stack in the auto-sized row
 * below, all on the colore_principale background. The panel holds no state after construction;
 * pag_Principale creates a new one each time it shows its mes_bluetooth_spento or
 * mes_nessuna_centralina message.
 */
using PCLStorage;
using Plugin.BLE;
using Plugin.BLE.Abstractions;
using Plugin.BLE.Abstractions.Contracts;
using Plugin.BLE.Abstractions.Exceptions;
using Plugin.BLE.Abstractions.EventArgs;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using System.Collections.Generic;
using System.Net.Http;
using RenneNix.Model;
using RenneNix.Resx;
using Xamarin.Forms;

namespace RenneNix
{
	public class view_Attenzione : ContentView
	{
		/// <summary>
		/// Each style is looked up by key in Application.Current.Resources and cast to Style, and
		/// both labels take their colour from coloreTesto.
		/// </summary>
		public view_Attenzione (string titolo, string descrizione, Color coloreTesto)
		{
            // ------------
            // Stack Barra
            // ------------
            StackLayout slBarra = new StackLayout
            {
                Style = (Style)Application.Current.Resources["slAttenzione"],
                BackgroundColor = (Color)Application.Current.Resources["colore_principale"],
            };

            // -------------
            // Layout
            // -------------
            Grid myGrid = new Grid 
            { 
                VerticalOptions = LayoutOptions.FillAndExpand, 
                HorizontalOptions = LayoutOptions.FillAndExpand, 
                RowSpacing = 0,
                BackgroundColor = Color.Transparent,
            };

            // Righe
            myGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            // The star row takes all spare height, keeping the message above the footer, while the
            // auto row is only as tall as the footer's content.
            myGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            // -------------
            // Stack piede
            // -------------
            StackLayout slPiede = new StackLayout
            {
                Style = (Style)Application.Current.Resources["slBarraTitoloPiede"],
            };

            // -------------
            // Stack centrale
            // -------------
            StackLayout slCentrale = new StackLayout
            {
                Style = (Style)Application.Current.Resources["slCentrale"],
            };

            // -------------
            // Label titolo
            // -------------
            Label lbTitolo = new Label
            {
                Text = titolo,
                TextColor=coloreTesto,
                Style = (Style)Application.Current.Resources["lbAttenzione1"],
            };

            // -------------
            // Label descrizione
            // -------------
            Label lbDescrizione = new Label
            {
                Text = descrizione,
                TextColor = coloreTesto,
                Style = (Style)Application.Current.Resources["lbAttenzione2"],
            };

            // ------------------
            // Costruisce Gerarchia
            // ------------------
            slCentrale.Children.Add(lbTitolo);
            slCentrale.Children.Add(lbDescrizione);

            // Grid.Children.Add(view, column, row) places both stacks in column 0, in rows 0 and
            // 1.
            myGrid.Children.Add(slCentrale, 0, 0);
            myGrid.Children.Add(slPiede, 0, 1);

            slBarra.Children.Add(myGrid);

            // Stack contenitore
            Content = slBarra;
        }
	}
}
