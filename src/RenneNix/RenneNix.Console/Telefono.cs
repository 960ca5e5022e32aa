using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;
using Plugin.BLE;
using Plugin.Messaging;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;

namespace RenneNix
{
    /// <summary>
    /// Il telefono su questa macchina (stand-in del telefono): servizi della piattaforma, app sul thread UI,
    /// schermo come testo e tocchi dalle righe digitate
    /// </summary>
    public class Telefono
    {
        /// <summary>
        /// Mail e chiamate gia' mostrate
        /// </summary>
        int mailMostrate, chiamateMostrate;

        /// <summary>
        /// Il segno di ogni colore dipinto sulle tele, nell'ordine in cui compaiono
        /// </summary>
        readonly Dictionary<SKColor, char> segni = new Dictionary<SKColor, char>();

        /// <summary>
        /// L'app e' stata chiusa
        /// </summary>
        public bool Chiusa { get; private set; }

        /// <summary>
        /// Registra i servizi, avvia la radio sulla piattaforma del telefono e l'app sul thread UI
        /// </summary>
        public Telefono()
        {
            // Registered before the App is created, so DependencyService lookups made while App
            // builds resolve to these two implementations.
            DependencyService.Register<IAccessoFile, AccessoFile>();
            DependencyService.Register<IKeyboardHelper, KeyboardHelper>();
            // Started before the first SulThreadUI call, which blocks until work posted to the
            // main thread has run.
            Device.StartMainThread();
            SulThreadUI(() =>
            {
                ((Radio)CrossBluetoothLE.Current).Avvia(Device.RuntimePlatform);
                // The App is built on the UI thread. It is returned only to fit Func<T>, and the
                // result is discarded.
                return new App();
            });
        }

        /// <summary>
        /// Blocks the caller until the action has run on the UI thread. An exception thrown there
        /// surfaces here, which is how Esegui's catch sees failures from UI work.
        /// </summary>
        static T SulThreadUI<T>(Func<T> azione)
        {
            return Device.InvokeOnMainThreadAsync(azione).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Esegue una riga: tap TESTO, type N TESTO, back, wait S, bluetooth on|off; torna lo schermo
        /// </summary>
        public string Esegui(string riga)
        {
            // Only the first space splits, so "type 2 hello world" gives "type" and "2 hello
            // world".
            string[] parti = riga.Trim().Split(' ', 2);
            string resto = parti.Length > 1 ? parti[1] : "";
            try
            {
                switch (parti[0])
                {
                    // A blank line changes nothing and just returns the current screen.
                    case "": break;
                    case "tap": SulThreadUI(() => Tocca(resto)); break;
                    case "type":
                        string[] testo = resto.Split(' ', 2);
                        SulThreadUI(() =>
                        {
                            // N is 1-based and counts Entry fields in Visibili order, the same
                            // numbering Schermo prints as [N]. A bad or out-of-range N throws and
                            // is reported by the catch as "? message".
                            Entry campo = Visibili().OfType<Entry>().ElementAt(int.Parse(testo[0]) - 1);
                            campo.Focus();
                            // A missing text clears the field. The assignment's value is returned
                            // only to fit Func<T>.
                            return campo.Text = testo.Length > 1 ? testo[1] : "";
                        });
                        break;
                    // Chiusa becomes true when the top page does not handle back, meaning back
                    // would leave the app.
                    case "back": SulThreadUI(() => Chiusa = !Application.Current.MainPage.SendBackButtonPressed()); break;
                    // Uses the invariant culture, so "0.5" parses the same on any locale.
                    case "wait": Thread.Sleep(TimeSpan.FromSeconds(double.Parse(resto, CultureInfo.InvariantCulture))); break;
                    // Any argument other than exactly "on" switches the radio off.
                    case "bluetooth": SulThreadUI(() => ((Radio)CrossBluetoothLE.Current).IsOn = resto == "on"); break;
                    default: return "? tap TEXT | type N TEXT | back | wait S | bluetooth on|off";
                }
            }
            catch (Exception e)
            {
                // On error only the message is returned, with no screen.
                return "? " + e.Message;
            }
            // Gives asynchronous work started by the command 300 ms before the screen is captured.
            Thread.Sleep(300);
            return Schermo();
        }

        /// <summary>
        /// Tocca il pulsante o la voce del dialogo aperto, o l'elemento che mostra il testo
        /// </summary>
        bool Tocca(string testo)
        {
            // While a dialog is open, only its choices can be tapped. Text that does not match a
            // choice exactly returns false and touches nothing behind the dialog.
            if (Dialog.Open != null)
            {
                int scelta = Dialog.Open.Choices.IndexOf(testo);
                if (scelta >= 0)
                {
                    Dialog.Open.Choose(scelta);
                }
                return scelta >= 0;
            }

            List<VisualElement> visibili = Visibili().ToList();
            List<Entry> campi = visibili.OfType<Entry>().ToList();
            // The match order is: exact label text, then image file name, then a 1-based field
            // number, then the first label containing the text. So "2" picks the second field only
            // if no label or image reads exactly "2".
            VisualElement toccato = visibili.FirstOrDefault(v => v is Label l && l.Text == testo)
                ?? visibili.FirstOrDefault(v => v is Image i && i.Source?.File == testo)
                ?? (int.TryParse(testo, out int numero) && numero > 0 && numero <= campi.Count ? campi[numero - 1] : null)
                ?? visibili.FirstOrDefault(v => v is Label l && l.Text != null && l.Text.Contains(testo));
            // A field receives focus rather than a tap.
            if (toccato is Entry)
            {
                return toccato.Focus();
            }

            // Il riconoscitore di tocco piu' vicino risalendo l'albero
            for (Element elemento = toccato; elemento != null; elemento = elemento.Parent)
            {
                // The first element going upward that has any tap recognizer fires all of them. A
                // label inside a Frame button therefore fires the Frame's handler. When nothing
                // matched, the loop is skipped and false is returned.
                if (elemento is View vista && vista.GestureRecognizers.OfType<TapGestureRecognizer>().Any())
                {
                    // Iterates over a copy, so a handler that changes the recognizers does not
                    // break the enumeration.
                    foreach (TapGestureRecognizer tocco in vista.GestureRecognizers.OfType<TapGestureRecognizer>().ToList())
                    {
                        tocco.SendTapped(vista);
                    }
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Gli elementi visibili della pagina in cima, in ordine
        /// </summary>
        public static IEnumerable<VisualElement> Visibili(Element elemento = null)
        {
            // Expects MainPage to be a NavigationPage; any other page makes the cast throw.
            elemento = elemento ?? ((NavigationPage)Application.Current.MainPage).CurrentPage;
            // Depth-first, parent before children. An invisible element hides its whole subtree.
            if (elemento is VisualElement vista && vista.IsVisible)
            {
                yield return vista;
                foreach (VisualElement figlio in elemento.LogicalChildren.SelectMany(Visibili))
                {
                    yield return figlio;
                }
            }
        }

        /// <summary>
        /// Lo schermo come testo: etichette, campi numerati, immagini, attesa, tele, dialogo, mail e chiamate;
        /// quel che sta in una vista di sfondo diverso da quello dei suoi fratelli tra > e <
        /// </summary>
        public string Schermo()
        {
            return SulThreadUI(() =>
            {
                ((NavigationPage)Application.Current.MainPage).CurrentPage.Layout(360, 640);
                List<string> righe = new List<string>();
                // Counts fields in the same order as the "type N" and "tap N" commands.
                int campo = 0;
                foreach (VisualElement vista in Visibili())
                {
                    IEnumerable<string> stampa = vista switch
                    {
                        Label etichetta when !string.IsNullOrEmpty(etichetta.Text) => new[] { etichetta.Text },
                        Entry voce when voce.IsPassword => new[] { $"[{++campo}] {new string('*', voce.Text?.Length ?? 0)}" },
                        Entry voce => new[] { $"[{++campo}] {voce.Text}" },
                        Image immagine when immagine.Opacity == 1 => new[] { $"({immagine.Source?.File})" },
                        Image immagine => new[] { FormattableString.Invariant($"({immagine.Source?.File} {immagine.Opacity})") },
                        ActivityIndicator attesa when attesa.IsRunning => new[] { "(...)" },
                        SKCanvasView tela when tela.LastPainted != null => Blocco(tela.LastPainted),
                        _ => Enumerable.Empty<string>(),
                    };
                    // Each line of a marked view is wrapped, for example ">OK<".
                    righe.AddRange(Segnata(vista) ? stampa.Select(riga => $">{riga}<") : stampa);
                }
                if (Dialog.Open != null)
                {
                    righe.Add($"== {Dialog.Open.Title} {Dialog.Open.Message} [{string.Join("] [", Dialog.Open.Choices)}]");
                }
                EmailTask posta = CrossMessaging.Current.EmailMessenger;
                // Lists only mails sent since the previous screen, then moves the counter to the
                // total. This relies on Sent only growing.
                righe.AddRange(posta.Sent.Skip(mailMostrate).Select(m => $"mail to {m.To}: {m.Subject} / {m.Message}"));
                mailMostrate = posta.Sent.Count;
                PhoneCallTask telefono = CrossMessaging.Current.PhoneDialer;
                righe.AddRange(telefono.Calls.Skip(chiamateMostrate).Select(numero => $"call {numero}"));
                chiamateMostrate = telefono.Calls.Count;
                return string.Join("\n", righe);
            });
        }

        /// <summary>
        /// La vista, o una che la contiene, ha uno sfondo diverso da quello che hanno tutti gli altri fratelli (almeno due)
        /// </summary>
        static bool Segnata(Element elemento)
        {
            // Checks the view and each of its ancestors. The walk stops at the root or at the
            // first element that is not a View.
            for (; elemento is View vista && vista.Parent != null; elemento = elemento.Parent)
            {
                VisualElement[] altri = vista.Parent.LogicalChildren.OfType<VisualElement>().Where(f => f != vista).ToArray();
                // Requires at least two other siblings sharing one color. With three white
                // siblings and one green sibling, the green one is marked.
                if (altri.Length >= 2 && altri.All(f => f.BackgroundColor == altri[0].BackgroundColor) && vista.BackgroundColor != altri[0].BackgroundColor)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Quel che la tela ha dipinto per ultimo, un carattere ogni 10 x 20 px tra | e |: spazio dove non c'e' nulla,
        /// altrimenti il segno del colore piu' scuro della cella
        /// </summary>
        IEnumerable<string> Blocco(SKBitmap dipinto)
        {
            // Pixels are row-major: the pixel at (px, py) sits at py * Width + px.
            SKColor[] pixel = dipinto.Pixels;
            for (int y = 0; y < dipinto.Height; y += 20)
            {
                StringBuilder riga = new StringBuilder("|");
                for (int x = 0; x < dipinto.Width; x += 10)
                {
                    // Cells on the right and bottom edges are clipped. A width of 25 gives cells
                    // of 10, 10 and 5 px.
                    SKColor[] cella = (from py in Enumerable.Range(y, Math.Min(20, dipinto.Height - y))
                                       from px in Enumerable.Range(x, Math.Min(10, dipinto.Width - x))
                                       select pixel[py * dipinto.Width + px]).Where(c => c.Alpha > 0).ToArray();
                    if (cella.Length == 0)
                    {
                        riga.Append(' ');
                        continue;
                    }
                    // Picks the darkest colour by the smallest weighted sum. White gives 255000
                    // and black gives 0.
                    SKColor colore = cella.MinBy(c => c.Red * 299 + c.Green * 587 + c.Blue * 114);
                    if (!segni.ContainsKey(colore))
                    {
                        // The first eight distinct colours get # : o + * x = % in order of first
                        // appearance, and later ones get '?'. The map lives for the whole
                        // Telefono, so a colour keeps its sign across screens.
                        segni[colore] = segni.Count < 8 ? "#:o+*x=%"[segni.Count] : '?';
                    }
                    riga.Append(segni[colore]);
                }
                yield return riga.Append('|').ToString();
            }
        }
    }
}
