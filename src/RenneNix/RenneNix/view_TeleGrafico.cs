/*
 * A two-tab control panel view for a Bluetooth LE device. The first tab shows four mode buttons
 * and the second draws two overlaid SkiaSharp canvases with a mode menu underneath. The
 * constructor builds both tabs, shows the requested one, and subscribes to characteristic
 * notifications through the shared App.leggi. Each notification highlights the reported mode and
 * stores a two-axis point, redrawing the point canvas while the chart tab is visible. Tapping a
 * mode writes an 8-byte command to App.scrivi. ChiusuraDati must be called to cancel the token and
 * detach the notification handler.
 */
using System;
using Xamarin.Forms;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using System.Collections.Generic;
using System.Linq;
using Plugin.BLE.Abstractions.Exceptions;
using System.Threading;
using Plugin.Messaging;
using Plugin.BLE.Abstractions.EventArgs;
using RenneNix.Resx;
using System.Threading.Tasks;

namespace RenneNix
{
	public class view_TeleGrafico :ContentView
	{
		/// <summary>
		/// Cancelled by ChiusuraDati; the notification handler checks its token and ignores every
		/// update after cancellation.
		/// </summary>
		CancellationTokenSource cts;
		/// <summary>
		/// Kept in a field so ChiusuraDati can unsubscribe the same delegate instance that
		/// LetturaDati attached.
		/// </summary>
		EventHandler<CharacteristicUpdatedEventArgs> datiAggiornati;

		StackLayout slGlobale;

		StackLayout slTelecomando;
		StackLayout slGrafico;
		StackLayout slMenuGrafico;

		/// <summary>
		/// imgPre, lbModPre, lbDesPre and frPre hold the controls highlighted last time, so
		/// BottoneSelezionato can dim them before highlighting the new mode.
		/// </summary>
		Image imgMode0, imgMode1, imgMode2, imgMode3, imgPre;
		Label lbModPre, lbDesPre;
		Frame frPre;
		Label lbTab1;
		Label lbTab2;
		BoxView boxTab1;
		BoxView boxTab2;

		SKCanvasView grafico;
		/// <summary>
		/// Overwritten with the parent width each time the chart canvases are laid out.
		/// </summary>
		double larghezza;
	
		/// <summary>
		/// Name of the tab currently shown, either "Telecomando" or "Grafico". It picks which UI
		/// BottoneSelezionato updates and whether LetturaPunti redraws.
		/// </summary>
		string slNome;
		List<RenneNix.Model.ana_Lettura> punti = new List<RenneNix.Model.ana_Lettura>();
		c_Funzioni funzioni = new c_Funzioni();

		/// <summary>
		/// The bytes of the last written command packet. TapBottone_Tapped sets them and sends them
		/// in this order.
		/// </summary>
		byte command;
		byte oggetto;
		byte maskl;
		byte maskh;
		byte valuel;
		byte valueh;

		SKPaint pennaLinee = new SKPaint
		{
			Style = SKPaintStyle.Stroke,
			StrokeWidth = 1.5f,
			Color = SKColors.LightGray
		};
		SKPaint pennaBordo = new SKPaint
		{
			Style = SKPaintStyle.Stroke,
			StrokeWidth = 2,
			Color = SKColors.Red
		};
		SKPaint riempimentoGiallo = new SKPaint
		{
			Style = SKPaintStyle.Fill,
			Color = SKColors.Yellow,
			StrokeWidth=1.5f
		};
		SKPaint riempimentoNero = new SKPaint
		{
			Style = SKPaintStyle.Fill,
			Color = SKColors.Black,
			StrokeWidth = 2,
		};



		/// <summary>
		/// Radius in pixels of the live point dot. It is 5 on tablets and 10 on other devices.
		/// </summary>
		short dimensionePunto;

		/// <summary>
		/// Builds the tab header and both tab bodies. It then shows the tab named by nomeTab (any
		/// value other than "Telecomando" shows the chart) and starts listening for device data.
		/// </summary>
		public view_TeleGrafico(string nomeTab)
		{
			slNome = "";

			App.nomeView = "Grafico";

			cts = new CancellationTokenSource();

			TapGestureRecognizer tapTab = new TapGestureRecognizer();
			tapTab.Tapped += TapTab_Tapped;

            //Contenuto
            slGlobale = new StackLayout
			{
				Orientation = StackOrientation.Vertical,
				VerticalOptions = LayoutOptions.FillAndExpand,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Spacing=0
			};
			StackLayout slTitolo = new StackLayout { Style = (Style)Application.Current.Resources["slTitolo"] };
            StackLayout sqTele = new StackLayout { Style = (Style)Application.Current.Resources["slTab"] };
			// The string bound as CommandParameter comes back in TappedEventArgs.Parameter, which
			// TapTab_Tapped compares against the tab names.
			tapTab.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding { Source = "Telecomando" });
			sqTele.GestureRecognizers.Add(tapTab);

			StackLayout sqGraf = new StackLayout { Style = (Style)Application.Current.Resources["slTab"] };
			tapTab = new TapGestureRecognizer();
			tapTab.Tapped += TapTab_Tapped;
			tapTab.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding { Source = "Grafico" });
			sqGraf.GestureRecognizers.Add(tapTab);

			lbTab1 = new Label { Text = AppResources.menu_telecomando, Style = (Style)Application.Current.Resources["lbTab"] };
			lbTab2 = new Label { Text = AppResources.menu_grafico, Style = (Style)Application.Current.Resources["lbTab"] };
			boxTab1 = new BoxView { Style = (Style)Application.Current.Resources["boxTab"] };
			boxTab2 = new BoxView { Style = (Style)Application.Current.Resources["boxTab"] };

			sqTele.Children.Add(lbTab1);
			sqTele.Children.Add(boxTab1);

			sqGraf.Children.Add(lbTab2);
			sqGraf.Children.Add(boxTab2);

			slTitolo.Children.Add(sqTele);
			slTitolo.Children.Add(sqGraf);


			slGlobale.Children.Add(slTitolo);
			
            Content = slGlobale;

			// Both bodies must exist before Telecomando() or Grafico() toggles their visibility.
			// They are appended to slGlobale after the title bar, so the children are title,
			// remote, chart.
			CreaTelecomando();
			CreaGrafico();

			

			slNome = nomeTab;
			if (App.dispositivo == "TABLET")
			{
				dimensionePunto = 5;
			}
			else
			{
				dimensionePunto = 10;
			}

			if (nomeTab == "Telecomando")
			{
				Telecomando();
			}
			else
			{
				Grafico();
			}
			// Not awaited, so the constructor returns while the subscription is still being set
			// up. Failures are handled inside LetturaDati.
			LetturaDati(cts.Token);

            
        }

		/// <summary>
		/// Cancelling first makes any further handler call a no-op. Removing the delegate then
		/// stops App.leggi from calling into this view.
		/// </summary>
		public void ChiusuraDati()
		{
			if (cts != null)
			{
				cts.Cancel();
			}
			App.leggi.ValueUpdated -= datiAggiornati;
		}

		/// <summary>
		/// Attaches the handler before StartUpdatesAsync so that no early notification is missed.
		/// In each packet, byte 1 carries the mode number and bytes 2–5 carry the point. Every
		/// exception, BLE-specific or not, ends in the same App.myPadre.CentralinaOccupata() call.
		/// </summary>
		private async Task LetturaDati(CancellationToken ct)
		{
			try
			{
				funzioni.Ritarda_Secondi(1);
				datiAggiornati = (o, args) =>
				{
					if (!ct.IsCancellationRequested)
					{
						var b = args.Characteristic.Value;

						// Concatenating the byte gives the mode key. For example, b[1] = 2 yields
						// "mode2", the same key format the buttons use.
						BottoneSelezionato("mode"+b[1]);
						
						LetturaPunti(b);
					}
				};
				App.leggi.ValueUpdated += datiAggiornati;

				await App.leggi.StartUpdatesAsync();
			}
			catch (Plugin.BLE.Abstractions.Exceptions.DeviceConnectionException) {
				App.myPadre.CentralinaOccupata();
			}
			catch (Plugin.BLE.Abstractions.Exceptions.DeviceDiscoverException)
			{
				App.myPadre.CentralinaOccupata();
			}
			catch (Plugin.BLE.Abstractions.Exceptions.CharacteristicReadException)
			{
				App.myPadre.CentralinaOccupata();
			}
			catch (Exception) { App.myPadre.CentralinaOccupata(); }
			
		}

		
		#region Menu
		/// <summary>
		/// Switches tabs only when the tapped one differs from slNome, so tapping the active tab
		/// does nothing.
		/// </summary>
		void TapTab_Tapped(object sender, EventArgs e)
		{
			var parameterArg = e as TappedEventArgs;
			if (parameterArg.Parameter.ToString()== "Telecomando")
			{
				if (slNome != "Telecomando")
				{
					slNome = "Telecomando";
					Telecomando();
				}
			}
			if (parameterArg.Parameter.ToString() == "Grafico")
			{
				if (slNome != "Grafico")
				{
					slNome = "Grafico";
					Grafico();
				}
			}
		}


		/// <summary>
		/// Shows the remote body and hides the chart. It colours the first tab's label and
		/// underline with colore_secondario and resets the second tab to white text on
		/// colore_principale. Grafico() is the mirror image.
		/// </summary>
		void Telecomando()
		{
			slGrafico.IsVisible = false;
			slTelecomando.IsVisible = true;
			lbTab1.TextColor = (Color)Application.Current.Resources["colore_secondario"];
			boxTab1.BackgroundColor = (Color)Application.Current.Resources["colore_secondario"];
			lbTab2.TextColor = (Color)Application.Current.Resources["colore_bianco"];
			boxTab2.BackgroundColor = (Color)Application.Current.Resources["colore_principale"];
		}
		void Grafico()
		{
			slTelecomando.IsVisible = false;
			slGrafico.IsVisible = true;
			lbTab1.TextColor = (Color)Application.Current.Resources["colore_bianco"];
			boxTab1.BackgroundColor = (Color)Application.Current.Resources["colore_principale"];
			lbTab2.TextColor = (Color)Application.Current.Resources["colore_secondario"];
			boxTab2.BackgroundColor = (Color)Application.Current.Resources["colore_secondario"];
		}
		#endregion



		#region telecomando
		/// <summary>
		/// Builds four equal-height grid rows, one per mode, in order mode0 to mode3.
		/// BottoneSelezionato finds a mode's controls by this row index, so the order must be kept.
		/// </summary>
		void CreaTelecomando()
		{
			slTelecomando = new StackLayout
			{
				Orientation = StackOrientation.Vertical,
				VerticalOptions = LayoutOptions.FillAndExpand,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Spacing = 0
			};



			#region images

			// All four mode images start dimmed at 0.3 opacity. Only the selected mode is raised
			// to full opacity.
			imgMode0 = new Image {
				Source = "mode0.png",
				Aspect = Aspect.AspectFill,
				Opacity=0.3
			};

			imgMode1 = new Image
			{
				Source = "mode1.png",
				Aspect = Aspect.AspectFill,
				Opacity = 0.3
			};

			imgMode2 = new Image
			{
				Source = "mode2.png",
				Aspect = Aspect.AspectFill,
				Opacity = 0.3
			};

			imgMode3 = new Image
			{
				Source = "mode3.png",
				Aspect = Aspect.AspectFill,
				Opacity = 0.3
			};
			#endregion

			Grid griglia = new Grid
			{
				BackgroundColor = Color.Transparent,
				RowSpacing = 0,
				VerticalOptions = LayoutOptions.FillAndExpand,
				HorizontalOptions = LayoutOptions.FillAndExpand,
			};
			griglia.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(2.5, GridUnitType.Star) });
			griglia.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(2.5, GridUnitType.Star) });
			griglia.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(2.5, GridUnitType.Star) });
			griglia.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(2.5, GridUnitType.Star) });

			RelativeLayout bottone0 = AggiungiBottone("mode0");
			RelativeLayout bottone1 = AggiungiBottone("mode1");
			RelativeLayout bottone2 = AggiungiBottone("mode2");
			RelativeLayout bottone3 = AggiungiBottone("mode3");


			griglia.Children.Add(bottone0, 0, 0);
			griglia.Children.Add(bottone1, 0, 1);
			griglia.Children.Add(bottone2, 0, 2);
			griglia.Children.Add(bottone3, 0, 3);


			slTelecomando.Children.Add(griglia);

			slGlobale.Children.Add(slTelecomando);
		}
		/// <summary>
		/// Builds one mode button as a RelativeLayout. Child 0 is the full-size image and child 1
		/// is the overlay with the title and the info/description column. BottoneSelezionato
		/// navigates those child indexes directly. For an unknown mode, title and description stay
		/// empty and no image is set.
		/// </summary>
		RelativeLayout AggiungiBottone(string mode)
		{
			Color coloreScrittaInfo = Color.White;
			
			String title;
			String description;
			Image mioimage = null;

			title = "";
			description = "";

			// Two recognizers carry the same mode key. The info frame opens the description page,
			// while the whole overlay sends the mode command.
			var tapInfo = new TapGestureRecognizer();
			tapInfo.Tapped += TapInfo_Tapped;
			tapInfo.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding { Source = mode });

			var tap = new TapGestureRecognizer();
			tap.Tapped += TapBottone_Tapped;
			tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding { Source = mode });

			if (mode == "mode0")
			{
				title = AppResources.m0;
				description = AppResources.mode0;
				coloreScrittaInfo = Color.Red;
				mioimage = imgMode0;
			} if (mode == "mode1")
			{
				title = AppResources.m1;
				description = AppResources.mode1;
				coloreScrittaInfo = Color.Black;
				mioimage = imgMode1;
			} if (mode == "mode2")
			{
				title = AppResources.m2;
				description = AppResources.mode2;
				coloreScrittaInfo = Color.Yellow;
				mioimage = imgMode2;
			} if (mode == "mode3")
			{
				title = AppResources.m3;
				description = AppResources.mode3;
				coloreScrittaInfo = Color.Green;
				mioimage = imgMode3;
			}
			

			RelativeLayout rl = new RelativeLayout();

			StackLayout slBottone = new StackLayout
			{
				VerticalOptions = LayoutOptions.FillAndExpand,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				BackgroundColor = Color.Transparent,
				Orientation = StackOrientation.Horizontal,

			};
			StackLayout slBottone1 = new StackLayout
			{
				VerticalOptions = LayoutOptions.FillAndExpand,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				BackgroundColor = Color.Transparent,
				Orientation = StackOrientation.Vertical,

			};

			Label lbTitolo = new Label { Text= title, Style = (Style)Application.Current.Resources["lbModeTele"] };

			slBottone.Children.Add(lbTitolo);

			Frame frInfo = new Frame();
			frInfo.Style = (Style)Application.Current.Resources["frModeInfo"];
						
			Image imgInfo = new Image
			{
				Source = "information_variant.png",
				Aspect = Aspect.AspectFit,
				HorizontalOptions = LayoutOptions.Center,
				VerticalOptions = LayoutOptions.Center

			};
			frInfo.Content = imgInfo;
			// Hidden until BottoneSelezionato makes this mode's info icon visible on selection.
			frInfo.IsVisible = false;			
			frInfo.GestureRecognizers.Add(tapInfo);
			

			slBottone1.Children.Add(frInfo);

			Label lbMessaggio = new Label { Text = description, Style = (Style)Application.Current.Resources["lbModeDesc"] };			
			slBottone1.Children.Add(lbMessaggio);
			slBottone.Children.Add(slBottone1);
			slBottone.GestureRecognizers.Add(tap);
			

			// Image and overlay share identical full-parent bounds, so the overlay text sits on
			// top of the picture.
			rl.Children.Add(mioimage,
							  Constraint.RelativeToParent((parent) => { return 0; }),
							  Constraint.RelativeToParent((parent) => { return 0; }),
							  Constraint.RelativeToParent((parent) => { return parent.Width; }),
							  Constraint.RelativeToParent((parent) => { return parent.Height; }));

			rl.Children.Add(slBottone,
							  Constraint.RelativeToParent((parent) => { return 0; }),
							  Constraint.RelativeToParent((parent) => { return 0; }),
							  Constraint.RelativeToParent((parent) => { return parent.Width; }),
							  Constraint.RelativeToParent((parent) => { return parent.Height; }));

			return rl;
		}

		/// <summary>
		/// Opens pag_Messaggio with the bound key, which is a mode key or "info_grafico", without
		/// animation.
		/// </summary>
		void TapInfo_Tapped(object sender, EventArgs e)
		{
			var parameterArg = e as TappedEventArgs;
			App.MyNavigationPage.PushAsync(new pag_Messaggio(parameterArg.Parameter.ToString()), false);
		}
		
        /// <summary>
        /// Sends the "set mode" packet {command=1, oggetto=8, maskl=1, maskh=0, valuel, valueh=0,
        /// 0, 0}. For "mode2", Substring(4) gives "2", so the bytes are {1,8,1,0,2,0,0,0}. The UI
        /// is not updated here; the highlight changes when the device's next notification reports
        /// the mode.
        /// </summary>
        async void TapBottone_Tapped(object sender, EventArgs e)
		{
			
			var parameterArg = e as TappedEventArgs;

			try {
				command = 1;
				oggetto = 8;
				maskl = 1;
				maskh = 0;
				valueh = 0;
				
				valuel = Convert.ToByte(parameterArg.Parameter.ToString().Substring(4));

				var b = new byte[] { command, oggetto, maskl, maskh, valuel, valueh, 0, 0 };
				await App.scrivi.WriteAsync(b);


			}
			catch (DeviceConnectionException) {
                App.myPadre.CentralinaOccupata();
            } 
			catch (Exception) {
                App.myPadre.CentralinaOccupata();
            }
            
		}

		
		#endregion

		#region grafico

		/// <summary>
		/// Stacks four layers in one RelativeLayout, in this order: the polygon canvas, the point
		/// canvas, a half-transparent background image, and the legend. Each layer is sized
		/// Width×Width, so the chart area is square. The point canvas is stored in
		/// App.grafico_punto so LetturaPunti can invalidate it.
		/// </summary>
		void CreaGrafico()
		{
			grafico = new SKCanvasView();
			App.grafico_punto = new SKCanvasView();

			slGrafico = new StackLayout
			{
				VerticalOptions = LayoutOptions.FillAndExpand,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Orientation = StackOrientation.Vertical,
				Spacing = 0
			};

			var griglia = new Grid
			{
				VerticalOptions = LayoutOptions.FillAndExpand,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				RowSpacing = 0,
				
			};
			// The chart takes 8/10 of the height and the scrollable mode menu the remaining 2/10.
			griglia.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(8, GridUnitType.Star) });
			griglia.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(2, GridUnitType.Star) });

			StackLayout slGrafico1 = new StackLayout
			{
				VerticalOptions = LayoutOptions.Center,
				HorizontalOptions = LayoutOptions.Center
			};
			RelativeLayout rlGrafico = new RelativeLayout
			{
				Style = (Style)Application.Current.Resources["rlGrafico"]
			};

			Image imgGrafico = new Image
			{
				Source = "macchina_sfondo.png",
				Aspect = Aspect.AspectFit,
				HorizontalOptions = LayoutOptions.Center,
				VerticalOptions = LayoutOptions.Center,
				Opacity=0.5
			};

			rlGrafico.Children.Add(grafico,
							   Constraint.RelativeToParent((parent) => { return 0; }),
							   Constraint.RelativeToParent((parent) => { return 0; }),
							   Constraint.RelativeToParent((parent) => {
								   larghezza = parent.Width;
								   return parent.Width;
							   }),
							   Constraint.RelativeToParent((parent) => { return parent.Width; }));

			
			rlGrafico.Children.Add(App.grafico_punto,
							   Constraint.RelativeToParent((parent) => { return 0; }),
							   Constraint.RelativeToParent((parent) => { return 0; }),
							   Constraint.RelativeToParent((parent) => {
								   larghezza = parent.Width;
								   return parent.Width;
							   }),
							   Constraint.RelativeToParent((parent) => { return parent.Width; }));

			rlGrafico.Children.Add(imgGrafico,
						 Constraint.RelativeToParent((parent) => { return 0; }),
						 Constraint.RelativeToParent((parent) => { return 0; }),
						 Constraint.RelativeToParent((parent) => { return parent.Width; }),
						 Constraint.RelativeToParent((parent) => { return parent.Width; }));


			var tapInfo = new TapGestureRecognizer();
			tapInfo.Tapped += TapInfo_Tapped;
			tapInfo.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding { Source = "info_grafico" });
			

			StackLayout slLegenda = new StackLayout
			{
				Orientation = StackOrientation.Vertical,
				BackgroundColor = Color.Transparent,
				VerticalOptions = LayoutOptions.FillAndExpand,
				HorizontalOptions = LayoutOptions.FillAndExpand
			};

			Frame frInfo = new Frame();
			frInfo.Style = (Style)Application.Current.Resources["frGraficoInfo"];
			frInfo.VerticalOptions = LayoutOptions.EndAndExpand;
			frInfo.HorizontalOptions = LayoutOptions.EndAndExpand;

			Image imgInfo = new Image
			{
				Source = "information_variant.png",
				Aspect = Aspect.AspectFit,
				HorizontalOptions = LayoutOptions.Center,
				VerticalOptions = LayoutOptions.Center

			};
			frInfo.Content = imgInfo;
			frInfo.GestureRecognizers.Add(tapInfo);

			Label lbY = new Label { Text = "2g", Style = (Style)Application.Current.Resources["lbX"] };
			Label lbX = new Label { Text = "2g",Style= (Style)Application.Current.Resources["lbY"] };
			slLegenda.Children.Add(lbX);
			slLegenda.Children.Add(lbY);
			slLegenda.Children.Add(frInfo);
			rlGrafico.Children.Add(slLegenda,
							   Constraint.RelativeToParent((parent) => { return 0; }),
							   Constraint.RelativeToParent((parent) => { return 0; }),
							   Constraint.RelativeToParent((parent) => { return parent.Width; }),
							   Constraint.RelativeToParent((parent) => { return parent.Width; }));
			slGrafico1.Children.Add(rlGrafico);
			

			griglia.Children.Add(slGrafico1, 0, 0);

			ScrollView sv = new ScrollView
			{ Orientation = ScrollOrientation.Horizontal
			};
			slMenuGrafico = new StackLayout
			{
				Orientation = StackOrientation.Horizontal
				
			};

			// The four frames are added in mode order 0–3. BottoneSelezionato colours
			// slMenuGrafico.Children[i] using that index as the mode number.
			var tap0 = new TapGestureRecognizer();
			tap0.Tapped += TapBottone_Tapped;
			tap0.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding { Source = "mode0" });
			Frame fr0 = new Frame();
			fr0.Style = (Style)Application.Current.Resources["frModeGra"];
			Label lb0 = new Label { Text = AppResources.m0, Style = (Style)Application.Current.Resources["lbModeGra"] };
			fr0.Content = lb0;
			fr0.GestureRecognizers.Add(tap0);
			slMenuGrafico.Children.Add(fr0);

			TapGestureRecognizer tap1 = new TapGestureRecognizer();
			tap1.Tapped += TapBottone_Tapped;
			tap1.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding { Source = "mode1" });
			Frame fr1 = new Frame();
			fr1.Style = (Style)Application.Current.Resources["frModeGra"];
			Label lb1 = new Label { Text = AppResources.m1, Style = (Style)Application.Current.Resources["lbModeGra"] };
			fr1.Content = lb1;
			fr1.GestureRecognizers.Add(tap1);
			slMenuGrafico.Children.Add(fr1);

			var tap3 = new TapGestureRecognizer();
			tap3.Tapped += TapBottone_Tapped;
			tap3.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding { Source = "mode2" });
			Frame fr3 = new Frame();
			fr3.Style = (Style)Application.Current.Resources["frModeGra"];
			Label lb3 = new Label { Text = AppResources.m2, Style = (Style)Application.Current.Resources["lbModeGra"] };
			fr3.Content = lb3;
			fr3.GestureRecognizers.Add(tap3);
			slMenuGrafico.Children.Add(fr3);

			var tap4 = new TapGestureRecognizer();
			tap4.Tapped += TapBottone_Tapped;
			tap4.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding { Source = "mode3" });
			Frame fr4 = new Frame();
			fr4.Style = (Style)Application.Current.Resources["frModeGra"];
			Label lb4 = new Label { Text = AppResources.m3, Style = (Style)Application.Current.Resources["lbModeGra"] };
			fr4.Content = lb4;
			fr4.GestureRecognizers.Add(tap4);
			slMenuGrafico.Children.Add(fr4);
		
			sv.Content = slMenuGrafico;


			griglia.Children.Add(sv, 0, 1);
			slGrafico.Children.Add(griglia);
			slGlobale.Children.Add(slGrafico);

			grafico.PaintSurface += Grafico_PaintSurface;
			App.grafico_punto.PaintSurface += Grafico_Punto_PaintSurface;


		}

		#region gestione lettura
		/// <summary>
		/// Hops through Task.Run onto the main thread, because it is invoked from the BLE
		/// notification handler and touches views. It first restores the previously highlighted
		/// controls, then highlights the mode on whichever tab slNome names. Any key other than
		/// mode0–mode3 leaves num at 0.
		/// </summary>
		void BottoneSelezionato(string selezionato)
		{
			Task.Run(async () =>
			{
				await Task.Delay(1);
				Device.BeginInvokeOnMainThread(() =>
				{

					if (imgPre != null)
					{
						imgPre.Opacity = 0.3;
						lbModPre.TextColor = Color.Black;
						lbDesPre.TextColor = Color.Black;
						frPre.IsVisible = false;
					}

					StackLayout sl;
					int num = 0;
					if (selezionato == "mode0") { num = 0; }
					if (selezionato == "mode1") { num = 1; }
					if (selezionato == "mode2") { num = 2; }
					if (selezionato == "mode3") { num = 3; }

					//Telecomando
					if (slNome == "Telecomando")
					{
						// Index path built by CreaTelecomando and AggiungiBottone: grid (child 0),
						// then the row's RelativeLayout, then the overlay (child 1). Inside the
						// overlay, child 0 is the title and child 1 is the column holding the info
						// frame (0) and the description (1).
						sl = (StackLayout)((RelativeLayout)((Grid)slTelecomando.Children[0]).Children[num]).Children[1];
						lbModPre = (Label)sl.Children[0];
						lbDesPre = (Label)((StackLayout)sl.Children[1]).Children[1];
						frPre = (Frame)((StackLayout)sl.Children[1]).Children[0];

						lbModPre.TextColor = Color.White;
						lbDesPre.TextColor = Color.White;
						frPre.IsVisible = true;
						

						if (selezionato == "mode0") { imgMode0.Opacity = 1; imgPre = imgMode0; }
						if (selezionato == "mode1") { imgMode1.Opacity = 1; imgPre = imgMode1; }
						if (selezionato == "mode2") { imgMode2.Opacity = 1; imgPre = imgMode2; }
						if (selezionato == "mode3") { imgMode3.Opacity = 1; imgPre = imgMode3; }

					}
					//Grafico
					else
					{
						// On the chart tab, the selected frame gets colore_principale and all
						// others get colore_secondario. The remote-tab highlight fields are left
						// as they were.
						for (int i = 0; i < slMenuGrafico.Children.Count(); i++)
						{
							if (i == num)
							{
								slMenuGrafico.Children[i].BackgroundColor = (Color)Application.Current.Resources["colore_principale"];
							}
							else
							{
								slMenuGrafico.Children[i].BackgroundColor = (Color)Application.Current.Resources["colore_secondario"];
							}
	                    }

					}

				});
			});
		}



		/// <summary>
		/// Draws, centred on the canvas, an octagon whose eight vertices are the magnitudes of
		/// App.lettura.p1–p8. The vertices go clockwise from up: up, up-right, right, down-right,
		/// down, down-left, left, up-left. A value of 981 maps to half the radius because of
		/// scaleMax = 2. For example, with a width of 400, raggioEsterno is 200, and p3 = 981
		/// places punto3 at (100, 0). Axis and inset guide lines are drawn over the fill.
		/// </summary>
		void Grafico_PaintSurface(object sender, SKPaintSurfaceEventArgs e)
		{

			SKCanvas canvas = e.Surface.Canvas;
			canvas.Clear(SKColors.Transparent);


			int raggioEsterno = e.Info.Width / 2;

			float scaleMax = 2;
			int HeightCanvas = e.Info.Height;
			int WidthCanvas = e.Info.Width;

			canvas.Translate(WidthCanvas / 2, HeightCanvas / 2);
			canvas.Scale(1);


			float x1=-WidthCanvas / 2;
			float x2 = WidthCanvas / 2;
			float y1=-HeightCanvas / 2;
			float y2 = HeightCanvas / 2;

			if (App.lettura != null)
			{
				short varX;
				short varY;

				// Math.Abs means the sign of each reading is discarded; the vertex's direction
				// comes only from its slot.
				varY = Convert.ToInt16((Convert.ToDouble(Math.Abs(App.lettura.p1)) / 981 * raggioEsterno) / scaleMax);
				SKPoint punto1 = new SKPoint(0, -varY);

				varY = Convert.ToInt16((Convert.ToDouble(Math.Abs(App.lettura.p2)) / 981 * raggioEsterno) / scaleMax);
				varX = Convert.ToInt16((Convert.ToDouble(Math.Abs(App.lettura.p2)) / 981 * raggioEsterno) / scaleMax);
				SKPoint punto2 = new SKPoint(varX, -varY);

				varX = Convert.ToInt16((Convert.ToDouble(Math.Abs(App.lettura.p3)) / 981 * raggioEsterno) / scaleMax);
				SKPoint punto3 = new SKPoint(varX, 0);

				varY = Convert.ToInt16((Convert.ToDouble(Math.Abs(App.lettura.p4)) / 981 * raggioEsterno) / scaleMax);
				varX = Convert.ToInt16((Convert.ToDouble(Math.Abs(App.lettura.p4)) / 981 * raggioEsterno) / scaleMax);
				SKPoint punto4 = new SKPoint(varX, varY);

				varY = Convert.ToInt16((Convert.ToDouble(Math.Abs(App.lettura.p5)) / 981 * raggioEsterno) / scaleMax);
				SKPoint punto5 = new SKPoint(0, varY);

				varX = Convert.ToInt16((Convert.ToDouble(Math.Abs(App.lettura.p6)) / 981 * raggioEsterno) / scaleMax);
				varY = Convert.ToInt16((Convert.ToDouble(Math.Abs(App.lettura.p6)) / 981 * raggioEsterno) / scaleMax);
				SKPoint punto6 = new SKPoint(-varX, varY);

				varX = Convert.ToInt16((Convert.ToDouble(Math.Abs(App.lettura.p7)) / 981 * raggioEsterno) / scaleMax);
				SKPoint punto7 = new SKPoint(-varX, 0);

				varY = Convert.ToInt16((Convert.ToDouble(Math.Abs(App.lettura.p8)) / 981 * raggioEsterno) / scaleMax);
				varX = Convert.ToInt16((Convert.ToDouble(Math.Abs(App.lettura.p8)) / 981 * raggioEsterno) / scaleMax);
				SKPoint punto8 = new SKPoint(-varX, -varY);

				SKPoint[] puntoDisegno = new[] { punto1, punto2, punto3, punto4, punto5, punto6, punto7, punto8 };

				using SKPath path = new SKPath();
				path.FillType = SKPathFillType.Winding;

				path.AddPoly(puntoDisegno, true);

				canvas.DrawPath(path, riempimentoGiallo);
			}
			canvas.DrawLine(0, y1, 0, y2, pennaLinee);
			canvas.DrawLine(x1,0, x2, 0, pennaLinee);
			// The extra guide lines are pulled in by a fifth of the radius at each end.
			x1 += raggioEsterno * 0.2f;
			x2 -= raggioEsterno * 0.2f;
			y1 += raggioEsterno * 0.2f;
			y2 -= raggioEsterno * 0.2f;
			canvas.DrawLine(x1, y1, x2, x2, pennaLinee);
			canvas.DrawLine(x2, y1, x1, y2, pennaLinee);
						
		}

		/// <summary>
		/// Draws the live dot from App.pdX/App.pdY, with the origin at the canvas centre. The scale
		/// is 981 units to a quarter of the canvas height. For example, with height 800,
		/// HeightCanvas is 400, and pdY = 981 gives 200. Positive pdY is negated so it plots
		/// upward, since Skia's y axis grows downward.
		/// </summary>
		void Grafico_Punto_PaintSurface(object sender, SKPaintSurfaceEventArgs e)
		{
			// The surface and canvas are also published on App for use outside this handler.
			App.surface_punto = e.Surface;
			App.disegno_punto = App.surface_punto.Canvas;
			App.disegno_punto.Clear(SKColors.Transparent);

			App.disegno_punto.Scale(1);
			float scaleMax = 2;

			App.disegno_punto.Translate(e.Info.Width/2, e.Info.Height / 2);
			int HeightCanvas = e.Info.Height/2;
			double posizioneY = Convert.ToDouble(App.pdY) / 981 * HeightCanvas/ scaleMax;
			double posizioneX = Convert.ToDouble(App.pdX) / 981 * HeightCanvas / scaleMax;

			short puntoY;
			if (App.pdY > 0)
			{ 
				puntoY = Convert.ToInt16(-(posizioneY));
			}
			else
			{
				puntoY = Convert.ToInt16(Math.Abs(posizioneY));
			}
			short puntoX = Convert.ToInt16(posizioneX);

			App.disegno_punto.DrawCircle(puntoX, puntoY, dimensionePunto, riempimentoNero);
			App.disegno_punto.Restore();
		}

		/// <summary>
		/// Decodes two signed 16-bit values with BitConverter, which uses the platform byte order.
		/// On little-endian devices, bytes 0xD5,0x03 give 981. Bytes 2–3 become pdY and bytes 4–5
		/// become pdX. Every sample is appended to App.listaPunti whichever tab is shown. The
		/// canvas is redrawn only on the chart tab, via the main thread.
		/// </summary>
		void LetturaPunti(byte[] b)
		{
			var mioPunto = new byte[] { b[2], b[3] };
			var mioPunto1 = new byte[] { b[4], b[5] };

			
			App.pdY = BitConverter.ToInt16(mioPunto, 0);
			App.pdX = BitConverter.ToInt16(mioPunto1, 0);

            RenneNix.Model.ana_Punti punti = new RenneNix.Model.ana_Punti();

            punti.y = App.pdY;
            punti.x = App.pdX;
            App.listaPunti.Add(punti);

			if (slNome == "Grafico")
			{
				Device.BeginInvokeOnMainThread(() =>
				{
					App.grafico_punto.InvalidateSurface();

				});
			}
        }
        #endregion
        #endregion
    }
}
