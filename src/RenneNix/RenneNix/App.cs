/*
 * Sets up the state that every page shares through static fields: the pages, the data, the
 * Bluetooth link and the chart. Each new App resets all of them. It registers the colours and the
 * named styles in Resources, then wraps pag_Principale in a NavigationPage. That page is both
 * MainPage and MyNavigationPage, the stack the other pages push onto and pop from.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Plugin.BLE;
using Plugin.BLE.Abstractions.Contracts;
using RenneNix.Model;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;

namespace RenneNix
{
    /// <summary>
    /// Applicazione: valori comuni alle pagine, colori e stili
    /// </summary>
    public class App : Application
    {
        // Pagine
        public static pag_Principale myPadre;
        /// <summary>
        /// The navigation stack shared by all pages. pag_Cornice and pag_Menu pop from it directly,
        /// so whatever is on top is the page that gets removed.
        /// </summary>
        public static NavigationPage MyNavigationPage;
        public static string nomeView;
        public static string sistema_operativo;
        public static string dispositivo;

        // Dati
        public static List<ana_Auto> listaAuto;
        public static ana_Lettura lettura;
        public static bool loginEffettuato;
        public static List<ana_Punti> listaPunti;

        // Bluetooth
        public static string connesso;
        public static List<IDevice> deviceList;
        public static IAdapter adapter;
        public static IDevice Dispositivo;
        public static ICharacteristic scrivi;
        public static ICharacteristic leggi;
        public static IList<ICharacteristic> info;
        public static string dispoDisconnessione;
        public static DateTime dataDisconnessione;
        public static bool attesaApp;

        // Grafico
        public static SKCanvasView grafico_punto;
        public static SKSurface surface_punto;
        public static SKCanvas disegno_punto;
        public static short pdX;
        public static short pdY;

        /// <summary>
        /// Costruttore
        /// </summary>
        public App()
        {
            // Piattaforma
            sistema_operativo = Device.RuntimePlatform.ToUpper();
            // The idiom's enum name in upper case, for example TargetIdiom.Phone becomes "PHONE".
            dispositivo = Device.Idiom.ToString().ToUpper();

            // Valori iniziali
            nomeView = "";
            listaAuto = null;
            lettura = null;
            loginEffettuato = false;
            listaPunti = new List<ana_Punti>();
            connesso = "";
            deviceList = new List<IDevice>();
            // The adapter is read once, here, so a radio swapped in after App is built is not seen
            // through this field.
            adapter = CrossBluetoothLE.Current.Adapter;
            Dispositivo = null;
            scrivi = null;
            leggi = null;
            info = null;
            dispoDisconnessione = "";
            dataDisconnessione = DateTime.MinValue;
            attesaApp = false;
            pdX = 0;
            pdY = 0;

            // Colori
            Resources.Add("colore_principale", Color.FromHex("#202020"));
            Resources.Add("colore_secondario", Color.FromHex("#F5B800"));
            Resources.Add("colore_bianco", Color.White);
            Resources.Add("colore_grigio", Color.FromHex("#808080"));
            Resources.Add("colore_nero", Color.Black);

            // Stili: il prefisso dice il tipo di vista
            Dictionary<string, Type> tipi = new Dictionary<string, Type>
            {
                { "sl", typeof(StackLayout) }, { "lb", typeof(Label) }, { "fr", typeof(Frame) }, { "ed", typeof(Entry) },
                { "img", typeof(Image) }, { "box", typeof(BoxView) }, { "rl", typeof(RelativeLayout) },
            };
            // Names are split on single spaces, so a double space yields an empty name. An empty
            // name has no prefix in tipi and the lookup throws.
            string stili = "slBarra slCorpo slPulsanti slMenu slTitolo slElenco slMenuTitolo slTab slCentrale slAttenzione " +
                "slBarraTitoloPiede slBarraPiede slMesTitolo slMesDesc slInfo slTitoloGrande slTitoloGrandeValvola " +
                "lbTitolo lbAuto lbPulsante lbAttenzione1 lbAttenzione2 lbEdit lbDescrizione lbTab lbModeTele lbModeDesc " +
                "lbModeGra lbX lbY lbMesTitolo lbMesDesc lbInformazione lbVersione lbLink lbEditPredefinito lbEditValvola " +
                "frAuto frPulsante frModeInfo frGraficoInfo frModeGra edEdit edEditValvola " +
                "imgLogo imgMenu imgMenuTitolo imgDirezione boxTab boxLink rlGrafico";
            foreach (string stile in stili.Split(' '))
            {
                // The target type comes from the leading lowercase letters: "lbTitolo" gives "lb"
                // and so Label, and "imgLogo" gives "img" and so Image. A prefix missing from tipi
                // throws KeyNotFoundException, and a repeated name makes Resources.Add fail. Each
                // Style has only a target type and no setters.
                Resources.Add(stile, new Style(tipi[new string(stile.TakeWhile(char.IsLower).ToArray())]));
            }

            // Pagina principale
            MainPage = MyNavigationPage = new NavigationPage(new pag_Principale());
        }
    }
}
