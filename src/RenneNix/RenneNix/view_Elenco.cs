/*
 * Shows one fixed label inside a StackLayout; it takes no arguments, reads no resources and holds
 * no state.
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
using System.Net.Http;
using RenneNix.Model;
using RenneNix.Resx;
using Xamarin.Forms;



namespace RenneNix
{
	public class view_Elenco : ContentView
	{
		public view_Elenco ()
		{
			this.Content = new StackLayout {
				Children = {
					new Label { Text = "Welcome to Xamarin.Forms!" }
				}
			};
		}
	}
}
