/*
 * Shows six read-only text values from the connected unit, each read as raw bytes, and offers a
 * button that resets the unit's data after the user confirms. The constructor builds the layout,
 * keeps a reference to each value label, and then starts LetturaDati without awaiting it.
 * LetturaDati reads the six App.info entries in a fixed order, decodes each one as UTF-8 and
 * writes the text into the matching label on the main thread. If any read throws, it hands control
 * to App.myPadre.CentralinaOccupata, and no label is filled in.
 */
using System;
using System.Text;
using System.Threading.Tasks;
using RenneNix.Resx;
using Xamarin.Forms;

namespace RenneNix
{
    /// <summary>
    /// A view made entirely in code: a title, a scrollable list of caption/value pairs, and a reset
    /// button at the bottom.
    /// </summary>
    public class view_Info : ContentView
    {
        //DICHIARAZIONI
        private Label lbSerial;
        /// <summary>
        /// Each value label is kept in a field because LetturaDati sets its text later, after the
        /// constructor has returned.
        /// </summary>
        private Label lbHardware;
        private Label lbFirmware;
        private Label lbSoftware;
        private Label lbManu;
        private Label lbModel;

        /// <summary>
        /// Raw bytes from App.info[0..5], in the same order as the labels above. They stay null
        /// until the matching read completes, and the main-thread lambda decodes them from these
        /// fields.
        /// </summary>
        private byte[] dataSerial;
        private byte[] dataHardware;
        private byte[] dataFirmware;
        private byte[] dataSoftware;
        private byte[] dataManu;
        private byte[] dataModel;

        /// <summary>
        /// Children are added to slTutto in this order: title, scroll area, button frame. That
        /// order is their top-to-bottom order on screen.
        /// </summary>
        public view_Info()
        {
            // Main container
            StackLayout slTutto = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                BackgroundColor=(Color)Application.Current.Resources["colore_bianco"],
                HorizontalOptions=LayoutOptions.FillAndExpand,
                VerticalOptions=LayoutOptions.FillAndExpand
            }; 

            // Title box
            StackLayout slTitolo = new StackLayout
            {
                Style = (Style)Application.Current.Resources["slTitolo"],

                Children =
                {
                    new Label
                    {
                        Text = Resx.AppResources.titolo_info_excu,
                        Style = (Style)Application.Current.Resources["lbTitolo"]
                    },
                }
            };

            // Tap: delete data
            TapGestureRecognizer TapPulsante = new TapGestureRecognizer();
            // This recognizer is attached to the bottom button frame, not to a label.
            TapPulsante.Tapped += TapPulsante_Tapped;

            // Center box
            ScrollView scrollView = new ScrollView
            {
            };
            // Six rows that all follow one pattern: a grey caption from AppResources, then an
            // empty value label whose reference goes into the matching field.
            StackLayout slCentrale = new StackLayout
            {
                Style = (Style)Application.Current.Resources["slCentrale"],
                Spacing = 0,

                Children =
                {
                    new StackLayout
                    {
                        Style = (Style)Application.Current.Resources["slInfo"],
                        HorizontalOptions=LayoutOptions.FillAndExpand,
                        Children =
                        {
                            new Label
                            {
                                Text = Resx.AppResources.label_serial_number,
                                TextColor = (Color)Application.Current.Resources["colore_grigio"],
                                Style = (Style)Application.Current.Resources["lbInformazione"]
                            },
                            (lbSerial= new Label
                            {
                                TextColor = (Color)Application.Current.Resources["colore_principale"],
                                Style = (Style)Application.Current.Resources["lbVersione"]
                            }),
                        }
                    },

                    new StackLayout
                    {
                        Style = (Style)Application.Current.Resources["slInfo"],
                        HorizontalOptions=LayoutOptions.FillAndExpand,
                        Children =
                        {
                            new Label
                            {
                                Text = Resx.AppResources.label_hardware_revision,
                                TextColor = (Color)Application.Current.Resources["colore_grigio"],
                                Style = (Style)Application.Current.Resources["lbInformazione"]
                            },
                            (lbHardware= new Label
                            {
                                TextColor = (Color)Application.Current.Resources["colore_principale"],
                                Style = (Style)Application.Current.Resources["lbVersione"]
                            }),
                        }
                    },

                    new StackLayout
                    {
                        Style = (Style)Application.Current.Resources["slInfo"],
                        HorizontalOptions=LayoutOptions.FillAndExpand,
                        Children =
                        {
                            new Label
                            {
                                Text = Resx.AppResources.label_firmware_revision,
                                TextColor = (Color)Application.Current.Resources["colore_grigio"],
                                Style = (Style)Application.Current.Resources["lbInformazione"]
                            },
                            (lbFirmware= new Label
                            {
                                TextColor = (Color)Application.Current.Resources["colore_principale"],
                                Style = (Style)Application.Current.Resources["lbVersione"]
                            }),
                        }
                    },

                    new StackLayout
                    {
                        Style = (Style)Application.Current.Resources["slInfo"],
                        HorizontalOptions=LayoutOptions.FillAndExpand,
                        Children =
                        {
                            new Label
                            {
                                Text = Resx.AppResources.label_software_revision,
                                TextColor = (Color)Application.Current.Resources["colore_grigio"],
                                Style = (Style)Application.Current.Resources["lbInformazione"]
                            },
                            (lbSoftware= new Label
                            {
                                TextColor = (Color)Application.Current.Resources["colore_principale"],
                                Style = (Style)Application.Current.Resources["lbVersione"]
                            }),
                        }
                    },

                    new StackLayout
                    {
                        Style = (Style)Application.Current.Resources["slInfo"],
                        HorizontalOptions=LayoutOptions.FillAndExpand,
                        Children =
                        {
                            new Label
                            {
                                Text = Resx.AppResources.label_manufacturer_name,
                                TextColor = (Color)Application.Current.Resources["colore_grigio"],
                                Style = (Style)Application.Current.Resources["lbInformazione"]
                            },
                            (lbManu= new Label
                            {
                                TextColor = (Color)Application.Current.Resources["colore_principale"],
                                Style = (Style)Application.Current.Resources["lbVersione"]
                            }),
                        }
                    },

                    new StackLayout
                    {
                        Style = (Style)Application.Current.Resources["slInfo"],
                        HorizontalOptions=LayoutOptions.FillAndExpand,
                        Children =
                        {
                            new Label
                            {
                                Text = Resx.AppResources.label_model_number,
                                TextColor = (Color)Application.Current.Resources["colore_grigio"],
                                Style = (Style)Application.Current.Resources["lbInformazione"]
                            },
                            (lbModel= new Label
                            {
                                TextColor = (Color)Application.Current.Resources["colore_principale"],
                                Style = (Style)Application.Current.Resources["lbVersione"]
                            }),
                        }
                    },
                }
            };
            // Only the central list scrolls; the title and the reset button stay fixed above and
            // below it.
            scrollView.Content = slCentrale;


            slTutto.Children.Add(slTitolo);
            slTutto.Children.Add(scrollView);
            slTutto.Children.Add(new Frame
            {
                Style = (Style)Application.Current.Resources["frPulsante"],
                BackgroundColor = (Color)Application.Current.Resources["colore_secondario"],
                Content = new Label
                {
                    Text = Resx.AppResources.btn_cancella_dati,
                    Style = (Style)Application.Current.Resources["lbPulsante"],
                    TextColor = (Color)Application.Current.Resources["colore_principale"]
                },
                GestureRecognizers = { TapPulsante }
            });
            

            //UNISCO IL TUTTO NELLA VIEW
            Content = slTutto;

            // This is an async void call that is not awaited, so the constructor returns at once
            // and the labels show no text until the reads finish. It runs after the lb* fields are
            // assigned, which the lambda in LetturaDati needs.
            LetturaDati();
        }

        /// <summary>
        /// The six reads run one after another, and each awaits the one before. Errors from the
        /// reads are handled inside the method, so they never reach the constructor.
        /// </summary>
        private async void LetturaDati()
        {
            // The first read starts at least 100 ms after the view is constructed.
            await Task.Delay(100);
            try
            {
                // Index-to-label mapping: 0 serial, 1 hardware, 2 firmware, 3 software, 4
                // manufacturer, 5 model. If a later read fails, the earlier arrays are already
                // stored, but no label is updated.
                dataSerial = await App.info[0].ReadAsync();
                dataHardware = await App.info[1].ReadAsync();
                dataFirmware = await App.info[2].ReadAsync();
                dataSoftware = await App.info[3].ReadAsync();
                dataManu = await App.info[4].ReadAsync();
                dataModel = await App.info[5].ReadAsync();
            }
            catch (Exception)
            {
                // Any exception from any of the six reads leads here. Returning skips the label
                // update, so no label is filled in.
                App.myPadre.CentralinaOccupata();
                return;
            }

            // The code after the awaits may not be on the UI thread, so the label texts are set
            // through the main thread. For example, bytes {0x41, 0x42} become the text "AB".
            Device.BeginInvokeOnMainThread(
              () =>
              {
                  // SERIAL NUMBER
                  lbSerial.Text = Encoding.UTF8.GetString(dataSerial, 0, dataSerial.Length);

                  // HARDWARE REVISION
                  lbHardware.Text = Encoding.UTF8.GetString(dataHardware, 0, dataHardware.Length);

                  // FIRMWARE REVISION
                  lbFirmware.Text = Encoding.UTF8.GetString(dataFirmware, 0, dataFirmware.Length);

                  // SOFTWARE REVISION
                  lbSoftware.Text = Encoding.UTF8.GetString(dataSoftware, 0, dataSoftware.Length);

                  // MANUFACTURE NAME
                  lbManu.Text = Encoding.UTF8.GetString(dataManu, 0, dataManu.Length);

                  // MODEL NUMBER
                  lbModel.Text = Encoding.UTF8.GetString(dataModel, 0, dataModel.Length);
              });
        }

        /// <summary>
        /// Handler for the bottom button: it asks for confirmation before resetting.
        /// </summary>
        private async void TapPulsante_Tapped(object sender, EventArgs e)
        {
            // DisplayAlert with two buttons returns true only when the first (btn_si) button is
            // chosen; any other answer does nothing.
            if (await App.MyNavigationPage.DisplayAlert(Resx.AppResources.mes_attenzione, Resx.AppResources.mes_domanda_reset, Resx.AppResources.btn_si, Resx.AppResources.btn_no))
            {
                // App.nomeView is set before Resetta is called, so the value is already in place
                // while Resetta runs.
                App.nomeView = "Resetta";
                App.myPadre.Resetta();
            }
        }

    }

}
