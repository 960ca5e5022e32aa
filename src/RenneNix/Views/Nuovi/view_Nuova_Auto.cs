/*
 * Shows a form for adding a car. The constructor string is split at its first semicolon into a
 * name and an id. A vehicle list read as JSON from local storage fills a brand picker. Focusing
 * the brand or model entry hides the keyboard and opens the matching hidden picker, and choosing a
 * brand rebuilds the model picker from that brand's vehicles. The shared flag silences both picker
 * handlers while their items are being filled. Saving appends the car to App.listaAuto, rewrites
 * Auto.txt with the whole list, then calls App.myPadre.Seleziona.
 */
using System;
using Xamarin.Forms;
using System.Collections.Generic;
using Newtonsoft.Json;
using System.Threading.Tasks;
using PCLStorage;
using System.Linq;

namespace RenneNix
{
	public class view_Nuova_Auto : ContentView
	{
		Entry edModello, edMarca, edAlias ;
		string ID, Nome ;

		Picker picMarca, picModello ;
		/// <summary>
		/// While false, both SelectedIndexChanged handlers do nothing. It starts false and becomes
		/// true only once the brand picker has been filled.
		/// </summary>
		bool flag = false ;
		Label lbAlias ;

		/// <summary>
		/// elencoVeicoli holds every vehicle read from elenco_veicoli.txt. elencoComodo holds only
		/// the vehicles of the currently chosen brand.
		/// </summary>
		List<Model.ana_Veicoli> elencoVeicoli = new List<Model.ana_Veicoli> (), elencoComodo = new List<Model.ana_Veicoli> ();
		IEnumerable<string> listaModello=new List<String>();

		public view_Nuova_Auto (String id) {
			// Imposto dati
			Nome = id.Substring (0, id.IndexOf (";")) ;
			// For "Rossi;42", Nome is "Rossi" and ID is "42". Any later semicolons stay in ID.
			// With no semicolon, IndexOf returns -1 and the Substring on the line above throws
			// ArgumentOutOfRangeException.
			ID = id.Substring (id.IndexOf (";") + 1) ; 
			StackLayout gen = new StackLayout () {
				Spacing = 0,
				HorizontalOptions = LayoutOptions.FillAndExpand ,
				VerticalOptions = LayoutOptions.FillAndExpand ,
				Orientation = StackOrientation.Vertical,
				BackgroundColor = (Color)Application.Current.Resources ["colore_bianco"] 
			} ;

			StackLayout layTitolo = new StackLayout() { Style = (Style)Application.Current.Resources["slTitolo"] } ;
			Label lblTitolo = new Label () { 
				Text = Resx.AppResources.titolo_your_new_car,
				Style = (Style)Application.Current.Resources["lbTitolo"]} ;
			layTitolo.Children.Add (lblTitolo) ;

			ScrollView mioScroll = new ScrollView () ;

			StackLayout central = new StackLayout () {
				Spacing = 0,
				Orientation = StackOrientation.Vertical,
				BackgroundColor = Color.White
			} ;

			StackLayout datiAuto = new StackLayout () { Spacing = 0, Orientation = StackOrientation.Vertical } ;
			lbAlias = new Label () { 
				Text = Resx.AppResources.label_alias ,
				Style = (Style)Application.Current.Resources ["lbEdit"]} ;
			edAlias = new Entry () { Style = (Style)Application.Current.Resources ["edEdit"] } ;
			datiAuto.Children.Add (lbAlias) ;
			datiAuto.Children.Add (edAlias) ;

			StackLayout datiMarca = new StackLayout () { Spacing = 0, Orientation = StackOrientation.Vertical } ;
			Label lbMarca = new Label () { 
				Text = Resx.AppResources.label_marca ,
				Style = (Style)Application.Current.Resources ["lbEdit"]} ;
			edMarca = new Entry () 
			{ 	Style = (Style)Application.Current.Resources ["edEdit"],
				Keyboard=null
			} ;
			// The entry is only a display for the picker's choice. Focusing it redirects input to
			// picMarca.
			edMarca.Focused += EdMarca_Focused;
			picMarca = new Picker() {
				Title="Marca",
				VerticalOptions=LayoutOptions.CenterAndExpand,
				IsVisible=false
			} ;
			picMarca.SelectedIndexChanged+= PicMarca_SelectedIndexChanged;
			datiMarca.Children.Add (lbMarca) ;
			datiMarca.Children.Add (edMarca) ;
			datiMarca.Children.Add (picMarca) ;

			StackLayout datiModello = new StackLayout () { Spacing = 0, Orientation = StackOrientation.Vertical } ;
			Label lbModello = new Label () { 
				Text = Resx.AppResources.label_modello ,
				Style = (Style)Application.Current.Resources ["lbEdit"]} ;
			edModello = new Entry () 
			{ 	Style = (Style)Application.Current.Resources ["edEdit"],
				Keyboard=null
			} ;
			edModello.Focused += EdModello_Focused;
			picModello = new Picker() {
				Title="Modello",
				VerticalOptions=LayoutOptions.CenterAndExpand,
				IsVisible=false
			} ;
			picModello.SelectedIndexChanged+= PicModello_SelectedIndexChanged;

			datiModello.Children.Add (lbModello) ;
			datiModello.Children.Add (edModello) ;
			datiModello.Children.Add (picModello) ;

			central.Children.Add (datiAuto) ;
			central.Children.Add (datiMarca) ;
			central.Children.Add (datiModello) ;
			mioScroll.Content = central ;

			// Pulsante inserimento
			Frame pulsanteSalva = new Frame () ;
			pulsanteSalva.Style = (Style)Application.Current.Resources ["frPulsante"] ;
			pulsanteSalva.BackgroundColor = (Color)Application.Current.Resources ["colore_principale"] ;
			Label lbSalva = new Label () {
				Text = Resx.AppResources.btn_salva,
				Style = (Style)Application.Current.Resources ["lbPulsante"],
				TextColor = (Color)Application.Current.Resources ["colore_secondario"] } ;
			TapGestureRecognizer tapSalva = new TapGestureRecognizer () ;
			tapSalva.Tapped += TapPulsante_Tapped ;
			pulsanteSalva.Content = lbSalva ;
			pulsanteSalva.GestureRecognizers.Add (tapSalva) ;

			gen.Children.Add (layTitolo) ;
			gen.Children.Add (mioScroll) ;
			gen.Children.Add (pulsanteSalva) ;

			this.Content = gen ;
			// CaricaElencoAuto is async void and not awaited, so the constructor finishes before
			// the brand picker has any items.
			CaricaElencoAuto () ;
			edMarca.Text = "" ;
			edModello.Text = "" ;
		}

		void PicModello_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (flag)
			{
				edModello.Text=picModello.Items[picModello.SelectedIndex] ;
				lbAlias.Focus () ;
			}
		}

		void EdModello_Focused(object sender, FocusEventArgs e)
		{
			// The model picker's items come from the chosen brand, so it is opened only once a
			// brand is set. Otherwise an alert is shown.
			if (edMarca.Text == "")
			{
				App.MyNavigationPage.DisplayAlert (Resx.AppResources.mes_attenzione, Resx.AppResources.mes_modello, "OK");
				lbAlias.Focus () ;
			}
			else {
				DependencyService.Get<IKeyboardHelper> ().HideKeyboard ();
				// The picker focus is queued on the main thread after the keyboard hide call.
				Device.BeginInvokeOnMainThread (() => {
					picModello.Focus () ;
				});
			}
		}

		void PicMarca_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (flag) {
				// The flag is cleared while picModello is cleared and refilled, so that changes
				// raised during the rebuild don't copy an item into edModello. It is restored
				// afterwards.
				flag=false ;
				edMarca.Text=picMarca.Items [picMarca.SelectedIndex] ;
				picModello.Items.Clear() ;
				edModello.Text="" ;
				// If the list has brand A twice with model X and once with model Y, picModello
				// receives X and Y, each once.
				elencoComodo=elencoVeicoli.Where (x => x.Marca == edMarca.Text).ToList () ;
				listaModello=elencoComodo.Select (x => x.Modello).Distinct () ;
				foreach (string elemento in listaModello) {
					picModello.Items.Add (elemento) ;
				}
				lbAlias.Focus () ;
				flag=true ;
			}
		}

		void EdMarca_Focused(object sender, FocusEventArgs e)
		{
			DependencyService.Get<IKeyboardHelper> ().HideKeyboard ();
			Device.BeginInvokeOnMainThread (() => {
				picMarca.Focus () ;
			});
		}

		private async void CaricaElencoAuto() {
			DependencyService.Get<IAccessoFile> ().GetLocalFilePath ("elenco_veicoli.txt");
			var file = await FileSystem.Current.LocalStorage.GetFileAsync ("elenco_veicoli.txt");
			var content = await file.ReadAllTextAsync ();
			elencoVeicoli = JsonConvert.DeserializeObject<List<Model.ana_Veicoli>> (content);
			IEnumerable<string> listaMarca = elencoVeicoli.Select (x => x.Marca).Distinct () ;
			// Items are added on the main thread with flag false, so selection changes raised
			// while filling picMarca are ignored by its handler.
			await Task.Run(async () => {
				await Task.Delay(1);
				Device.BeginInvokeOnMainThread(() => {
					flag=false;
					foreach (string elemento in listaMarca) {
						picMarca.Items.Add(elemento);
					}
					flag=true;
				});
			});
		}

		private async void TapPulsante_Tapped(object sender, EventArgs e) {
			// Each of the three fields must be neither null nor empty. Whitespace-only text is
			// accepted.
			if (edAlias.Text == "" ||
				edMarca.Text == "" ||
				edModello.Text == "" || 
				edAlias.Text == null ||
				edMarca.Text == null ||
				edModello.Text == null ) {
				await App.MyNavigationPage.DisplayAlert (Resx.AppResources.mes_attenzione, Resx.AppResources.mes_tutti_campi, "OK");
			} else {
				Model.ana_Auto myAuto = new Model.ana_Auto() ;
				myAuto.id=ID ;
				myAuto.nome=Nome ;
				myAuto.marca=edMarca.Text ;
				myAuto.modello=edModello.Text ;
				myAuto.alias=edAlias.Text ;
				// The shared list is created on the first save if it doesn't exist yet.
				if (App.listaAuto == null) {
					App.listaAuto=new List<Model.ana_Auto>() ;
				}
				App.listaAuto.Add (myAuto) ;
				// The whole list is serialized and ReplaceExisting overwrites Auto.txt, so the
				// file holds every car in App.listaAuto, not only the new one.
				string risposta = JsonConvert.SerializeObject (App.listaAuto);
				var file = await FileSystem.Current.LocalStorage.CreateFileAsync ("Auto.txt",
					           PCLStorage.CreationCollisionOption.ReplaceExisting);
				await file.WriteAllTextAsync (risposta);
				// This runs only after the write has completed.
				App.myPadre.Seleziona () ;
			}
		}
	}
}
