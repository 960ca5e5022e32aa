/*
 * Shows an installer login form with user and password fields, a link to a contact page, and a
 * login button. The login handler checks the input in this order: the fields are non-null, then
 * non-empty, then the user matches an email-like pattern, then the password equals a fixed
 * literal. Only when all of these pass does it serialize the credentials to JSON and write them to
 * Login.txt in local storage. It then sets App.loginEffettuato and calls
 * App.myPadre.Installatore_Stato. Every failed check shows an alert and changes nothing.
 */
using Plugin.Messaging;
using PCLStorage;
using Newtonsoft.Json;
using System.Text.RegularExpressions;
using RenneNix.Model;
using Xamarin.Forms;

namespace RenneNix
{
    public class view_Installatore_Login : ContentView
    {
        /// <summary>
        /// These entries are read only when the login button is tapped.
        /// </summary>
        private Entry edUser;
        private Entry edPassword;

        public view_Installatore_Login()
        {
            // Main container
            StackLayout slTutto = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                BackgroundColor = (Color)Application.Current.Resources["colore_bianco"],
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            // Title box
            StackLayout slTitolo = new StackLayout
            {
                Style = (Style)Application.Current.Resources["slTitolo"],

                Children =
                {
                    new Label
                    {
                        Text = Resx.AppResources.titolo_installatore,
                        Style = (Style)Application.Current.Resources["lbTitolo"]
                    },
                }
            };

            // Taps: request password, login
            TapGestureRecognizer TapLink = new TapGestureRecognizer();
            // Two recognizers: TapLink goes on the password-request link block, and TapPulsante
            // goes on the bottom login frame.
            TapLink.Tapped += TapLink_Tapped;
            TapGestureRecognizer TapPulsante = new TapGestureRecognizer();
            TapPulsante.Tapped += TapPulsante_Tapped;

            // Center box
            ScrollView scrollView = new ScrollView();
            StackLayout slCentrale = new StackLayout
            {
                Style = (Style)Application.Current.Resources["slCentrale"],

                Children =
                {
                    new StackLayout
                    {
                        Spacing = 0,
                        Orientation = StackOrientation.Vertical,
                        VerticalOptions = LayoutOptions.CenterAndExpand,
                        HorizontalOptions = LayoutOptions.CenterAndExpand,

                        Children =
                        {
                            new Label
                            {
                                Text = Resx.AppResources.label_installatore_login,
                                TextColor = (Color)Application.Current.Resources["colore_grigio"],
                                Style = (Style)Application.Current.Resources["lbDescrizione"]
                            },
                        }
                    },

                    new StackLayout
                    {
                        Spacing = 0,
                        Orientation = StackOrientation.Vertical,

                        Children =
                        {
                            new Label
                            {
                                Text = Resx.AppResources.label_user,
                                Style = (Style)Application.Current.Resources["lbEdit"]
                            },
                            (edUser=new Entry
                            {
                                Style = (Style)Application.Current.Resources["edEdit"]
                            }),
                        }
                    },

                    new StackLayout
                    {
                        Spacing = 0,
                        Orientation = StackOrientation.Vertical,

                        Children =
                        {
                            new Label
                            {
                                Text = Resx.AppResources.label_password,
                                Style = (Style)Application.Current.Resources["lbEdit"]
                            },
                            (edPassword=new Entry
                            {
                                IsPassword = true,
                                Style = (Style)Application.Current.Resources["edEdit"]
                            }),
                        }
                    },
                     new StackLayout
                    {
                        Spacing = 0,
                        Orientation = StackOrientation.Vertical,
                        VerticalOptions=LayoutOptions.Center,
                        HorizontalOptions=LayoutOptions.Center,
                        Children =
                        {
                            new Label
                            {
                                // The tap recognizer is on the whole stack holding this label and
                                // its BoxView, so a tap anywhere in that block opens the contact
                                // page.
                                Text = Resx.AppResources.link_richiedi_password,
                                Style = (Style)Application.Current.Resources["lbLink"]
                            },
                            new BoxView
                            {
                                Style = (Style)Application.Current.Resources["boxLink"]
                            },
                        },
                        GestureRecognizers = { TapLink }
                    },
                }
            };
            scrollView.Content = slCentrale;
            slTutto.Children.Add(slTitolo);
            slTutto.Children.Add(scrollView);
            // The button colours are the swapped form of the reset button in view_Info: principale
            // background with secondario text.
            slTutto.Children.Add(new Frame
                {
                    Style = (Style)Application.Current.Resources["frPulsante"],
                    BackgroundColor = (Color)Application.Current.Resources["colore_principale"],
                    Content = new Label
                    {
                        Text = Resx.AppResources.btn_login,
                        Style = (Style)Application.Current.Resources["lbPulsante"],
                        TextColor = (Color)Application.Current.Resources["colore_secondario"]
                    },
                    GestureRecognizers = { TapPulsante }
                });
            Content = slTutto;
        }

        /// <summary>
        /// The checks run in order and the first failure shows its alert and ends the handler. Text
        /// made only of spaces passes the null and empty checks and is then judged by the pattern.
        /// </summary>
        private async void TapPulsante_Tapped(object sender, System.EventArgs e)
        {
            // Entry.Text can be null when nothing has been typed, so null is checked before
            // comparing with "".
            if (edUser.Text == null || edPassword.Text == null)
            {
                await App.MyNavigationPage.DisplayAlert(Resx.AppResources.mes_attenzione, Resx.AppResources.mes_tutti_campi, "OK");
            }
            else if (edUser.Text=="" || edPassword.Text== "")
            {
                // This catches a field that was typed into and then cleared, which leaves ""
                // rather than null.
                await App.MyNavigationPage.DisplayAlert(Resx.AppResources.mes_attenzione, Resx.AppResources.mes_tutti_campi, "OK");
            }
            else  if (Regex.Match(edUser.Text, @"^([\w\.\-]+)@([\w\-]+)((\.(\w){2,})+)$").Success)
            {
                // The password is compared with a fixed literal, case-sensitively, with no
                // trimming.
                if (edPassword.Text == "INSTALLER_PASSWORD_PLACEHOLDER")
                {
                    //EFFETTUO IL LOGIN
                    ana_Installatore persona = new ana_Installatore();
                    // The stored object holds the credentials exactly as typed.
                    persona.utente = edUser.Text;
                    persona.password = edPassword.Text;

                    // The JSON replaces any existing Login.txt, so only the most recent successful
                    // login is kept.
                    string risposta = JsonConvert.SerializeObject(persona);

                    //CREO/APRO IL FILE PER L'USER
                    IFile FileDaScrivere = await FileSystem.Current.LocalStorage.CreateFileAsync("Login.txt", CreationCollisionOption.ReplaceExisting);

                    //SCRIVO SUL FILE
                    await FileDaScrivere.WriteAllTextAsync(risposta);

                    // The flag is set only after the file write has been awaited, so a failed
                    // write leaves it unchanged.
                    App.loginEffettuato = true;

                    // Installatore_Stato is called last, after both the file and the flag are in
                    // place.
                    App.myPadre.Installatore_Stato();

                }
                else
                {
                    await App.MyNavigationPage.DisplayAlert(Resx.AppResources.mes_attenzione, Resx.AppResources.mes_password_non_valida, "OK");
                }
            }
            else
            {
                await App.MyNavigationPage.DisplayAlert(Resx.AppResources.mes_attenzione, Resx.AppResources.mes_email_non_valida, "OK");
            }
        }

        private void TapLink_Tapped(object sender, System.EventArgs e)
        {
            // The push is not awaited and has no animation; the login form stays underneath on the
            // navigation stack.
            App.MyNavigationPage.PushAsync(new pag_Contatto(), false);
        }
    }
}
