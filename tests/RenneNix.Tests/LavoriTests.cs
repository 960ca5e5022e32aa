/*
 * Drives the app end to end, one test per job. Each test builds a Sessione from Centralina
 * objects: those in range and, optionally, those already saved, a login and a saved reading. It
 * then sends command strings such as "tap X", "type 1 Red", "back" or "wait 1" through Esegui, and
 * checks the text that Esegui and Attendi return. The effects are read from App's static fields,
 * from the files under s.Percorso, and from what each Centralina records as set, saved or pressed.
 * Disconnects are made by calling the BLE adapter directly while a page is open, so the tests can
 * check the busy message and that the page still works after it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Plugin.BLE;
using Plugin.Messaging;
using RenneNix.Model;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;
using Xunit;

namespace RenneNix.Tests
{
    /// <summary>
    /// Un test per ogni lavoro dell'app
    /// </summary>
    public class LavoriTests
    {
        /// <summary>
        /// Rossa is both in range and saved, and the session starts with a login and a reading
        /// whose p1 is 123; the two App asserts show both were loaded at start, and the text must
        /// return to My cars once bluetooth is switched on again.
        /// </summary>
        [Fact]
        public void Start_opens_my_cars_loads_the_files_and_follows_the_bluetooth_switch()
        {
            var rossa = new Centralina("T_Rossa");
            using var s = new Sessione(new[] { rossa }, salvate: new[] { rossa }, login: true, lettura: new ana_Lettura { p1 = 123 });
            Assert.Contains("Rossa", s.Attendi("My cars"));
            Assert.Equal(123, App.lettura.p1);
            Assert.True(App.loginEffettuato);

            s.Esegui("bluetooth off");
            s.Attendi("Bluetooth is off");
            s.Esegui("bluetooth on");
            s.Attendi("My cars");
        }

        [Fact]
        public void Search_lists_each_new_centralina_and_warns_when_none()
        {
            // Three controllers are in range, but the text must reach New car 2 with no New car 3,
            // so one of the three is left out of the list.
            using (var s = new Sessione(new[] { new Centralina("T_A"), new Centralina("X_Altro"), new Centralina("T_B") }))
            {
                string schermo = s.Attendi("New car 2");
                Assert.DoesNotContain("New car 3", schermo);
                Assert.Contains(Resx.AppResources.info_new_car, s.Esegui("tap information_variant_white.png"));
            }
            // With nothing in range the search ends on the message instead of a list.
            using (var s = new Sessione(new Centralina[0]))
            {
                s.Attendi("No controller found.");
            }
        }

        [Fact]
        public void Register_a_car_writes_auto_txt()
        {
            var rossa = new Centralina("T_Rossa");
            // Two T_ controllers and four X_ ones are in range; the JSON check below shows that
            // only the one tapped as New car 1, rossa, is saved.
            using var s = new Sessione(new[] { rossa, new Centralina("T_Blu") }.Concat(Enumerable.Range(1, 4).Select(i => new Centralina("X_" + i))).ToArray());
            s.Attendi("Scan again");
            // Le due centraline trovate a 3 ms l'una dall'altra, prima che la lista le mostri
            ((Radio)CrossBluetoothLE.Current).ScanTimeout = 21;
            s.Esegui("tap Scan again");
            s.Attendi("Scan again");
            s.Esegui("tap New car 1");
            // Saving an empty form is refused, and so is opening field 3 before a brand is chosen
            // in field 2.
            Assert.Contains("Fill in all the fields.", s.Esegui("tap Save"));
            s.Esegui("tap OK");
            Assert.Contains("Choose the brand first.", s.Esegui("tap 3"));
            // Field 1 takes the alias Red, field 2 opens the brands where Fiat is picked, and
            // field 3 the models where Panda is picked; the JSON must hold them as alias, marca
            // and modello.
            s.Esegui("tap OK", "type 1 Red", "tap 2", "tap Fiat", "tap 3", "tap Panda", "tap Save");
            Assert.Contains("Red", s.Attendi("My cars"));

            // Auto.txt holds a JSON list of ana_Auto, and Single requires exactly one car despite
            // the rescan and the second T_ controller; nome and id come from the controller, not
            // from the form.
            ana_Auto auto = JsonConvert.DeserializeObject<List<ana_Auto>>(File.ReadAllText(s.Percorso("Auto.txt"))).Single();
            Assert.Equal(("T_Rossa", rossa.Id.ToString(), "Red", "Fiat", "Panda"), (auto.nome, auto.id, auto.alias, auto.marca, auto.modello));
        }

        [Fact]
        public void Connect_finds_the_characteristics_and_tapping_the_connected_car_shows_the_remote()
        {
            var rossa = new Centralina("T_Rossa");
            using var s = new Sessione(new[] { rossa }, salvate: new[] { rossa });
            s.Connetti("Rossa");
            // Connecting stores the controller's Id, as a string, in App.connesso and sets
            // App.scrivi.
            Assert.Equal(rossa.Id.ToString(), App.connesso);
            Assert.NotNull(App.scrivi);

            s.Esegui("tap menu.png", "tap My cars");
            // Back on My cars the text must show check.png, and tapping the connected car opens
            // the page showing mode0.png.
            s.Attendi("(check.png)");
            s.Esegui("tap Rossa");
            s.Attendi("(mode0.png)");
            Assert.True(rossa.Connessa);
        }

        [Fact]
        public void Remote_writes_the_mode_and_highlights_what_the_centralina_reports()
        {
            var rossa = new Centralina("T_Rossa");
            using var s = new Sessione(new[] { rossa }, salvate: new[] { rossa });
            s.Connetti("Rossa");
            s.Esegui("tap M2");
            string schermo = s.Attendi("(mode2.png)");
            // Tapping M2 must reach the controller as the value 2 under key (8, 1); the text then
            // shows mode2.png, and mode0.png with 0.3 after it.
            Assert.Equal(2, rossa.Impostati[(8, 1)]);
            Assert.Contains("(mode0.png 0.3)", schermo);
            Assert.Contains(Resx.AppResources.desc_mode2, s.Esegui("tap information_variant.png"));

            // Centralina disconnessa: un modo non scritto e le letture non avviate lo dicono
            CrossBluetoothLE.Current.Adapter.DisconnectDeviceAsync(rossa);
            s.Esegui("tap close.png", "tap M1");
            s.Attendi(Resx.AppResources.mes_centralina_occupata);
            s.Esegui("tap close.png", "tap menu.png", "tap Graph");
            s.Attendi(Resx.AppResources.mes_centralina_occupata);
        }

        [Fact]
        public async Task Graph_draws_the_dot_the_envelope_and_highlights_the_mode()
        {
            // The two accelerations give the point drawn, and the saved reading puts 981 in all
            // eight directions, which is the envelope checked below.
            var rossa = new Centralina("T_Rossa") { AccelerazioneX = 300, AccelerazioneY = -200 };
            var massimi = new ana_Lettura { p1 = 981, p2 = 981, p3 = 981, p4 = 981, p5 = 981, p6 = 981, p7 = 981, p8 = 981 };
            using var s = new Sessione(new[] { rossa }, salvate: new[] { rossa }, lettura: massimi);
            s.Connetti("Rossa");
            s.Esegui("tap Graph", "tap M3");
            await Task.Delay(500);
            // The mode buttons are the frames whose label starts with M, in screen order; after
            // tap M3 only the fourth may have the colore_principale background.
            Frame[] modi = Telefono.Visibili().OfType<Frame>().Where(f => f.Content is Label l && l.Text.StartsWith("M")).ToArray();
            Assert.Equal(new[] { false, false, false, true }, modi.Select(f => f.BackgroundColor == (Color)Application.Current.Resources["colore_principale"]));

            // Il punto: 300 e -200 cm/s2 su una tela di 360, a 2 g dal centro al bordo; due disegni senza lettura nuova
            SKColor punto = default;
            // On a 360 canvas the centre is 180 and the 180 px radius is 2 g, about 1962 cm/s2: x
            // 300 gives 180 + 300 × 180 / 1962 ≈ 207.5, and y −200 gives 180 + 200 × 180 / 1962 ≈
            // 198.3, below the centre because canvas y grows downward, hence pixel (208, 198).
            App.grafico_punto.PaintSurface += (o, e) => punto = Pixel(e.Surface, 208, 198);
            // The handler keeps the pixel of the last paint, so the dot must still be black on the
            // second draw, which has no new reading.
            await Device.InvokeOnMainThreadAsync(() => { App.grafico_punto.InvalidateSurface(); App.grafico_punto.InvalidateSurface(); return 0; });
            Assert.Equal(SKColors.Black, punto);

            // L'inviluppo dei massimi salvati: 1 g, a meta' del raggio
            SKCanvasView inviluppo = Telefono.Visibili().OfType<SKCanvasView>().First(c => c != App.grafico_punto);
            SKColor dentro = default, fuori = default;
            // 981 is 1 g, half the radius, so the envelope reaches 90 px from (180, 180): (240,
            // 160) lies about 63 px out and must be yellow, while (300, 160) lies about 122 px out
            // and must be fully transparent.
            inviluppo.PaintSurface += (o, e) => (dentro, fuori) = (Pixel(e.Surface, 240, 160), Pixel(e.Surface, 300, 160));
            await Device.InvokeOnMainThreadAsync(() => { inviluppo.InvalidateSurface(); return 0; });
            Assert.Equal((SKColors.Yellow, (byte)0), (dentro, fuori.Alpha));

            // Il grafico lasciato non ascolta piu' le letture
            s.Esegui("tap menu.png", "tap Remote");
            // Once the graph is left, Gestori must report a single ValueUpdated handler on
            // App.leggi.
            Assert.Equal(1, Sessione.Gestori(App.leggi, "ValueUpdated"));
        }

        /// <summary>
        /// Reads one pixel by taking a snapshot of the surface and copying it into a bitmap; both
        /// are disposed on return.
        /// </summary>
        static SKColor Pixel(SKSurface superficie, int x, int y)
        {
            using SKImage immagine = superficie.Snapshot();
            using SKBitmap bitmap = SKBitmap.FromImage(immagine);
            return bitmap.GetPixel(x, y);
        }

        [Fact]
        public void Back_disconnects_saves_the_maxima_and_then_closes_the_app()
        {
            // AccelerazioneY 500 is the north direction, which the disconnect saves as p1 of
            // Lettura.txt, as RegoleTests traces for all eight directions.
            var rossa = new Centralina("T_Rossa") { AccelerazioneY = 500 };
            using var s = new Sessione(new[] { rossa }, salvate: new[] { rossa });
            s.Connetti("Rossa");
            // Back while connected asks first instead of leaving; Yes disconnects and returns to
            // My cars.
            Assert.Contains("Disconnect from the car?", s.Esegui("back"));
            s.Esegui("tap Yes");
            s.Attendi("My cars");
            Assert.False(rossa.Connessa);
            Assert.Equal(500, JsonConvert.DeserializeObject<ana_Lettura>(File.ReadAllText(s.Percorso("Lettura.txt"))).p1);

            // Back on My cars with no connection closes the app, which the phone records in
            // Chiusa.
            s.Esegui("back");
            Assert.True(s.Telefono.Chiusa);

            // Ripresa e connessa, chiede di nuovo
            s.Connetti("Rossa");
            Assert.Contains("Disconnect from the car?", s.Esegui("back"));
            Assert.False(s.Telefono.Chiusa);
        }

        [Fact]
        public void Radio_remote_learns_a_pulse_and_resets_with_a_waiting_text()
        {
            var rossa = new Centralina("T_Rossa");
            using var s = new Sessione(new[] { rossa }, salvate: new[] { rossa });
            s.Connetti("Rossa");
            s.Esegui("tap menu.png", "tap Radio remote");
            Assert.Contains("Press the button of the new remote now.", s.Esegui("tap Start"));
            // While the new remote is awaited, the menu has no Logout.
            Assert.DoesNotContain("Logout", s.Esegui("tap menu.png"));
            s.Attendi("(mode0.png)");
            // Learning sends one press of about 2 s, rounded to whole seconds; the reset below
            // adds one of 2 s and one of 5 s to the same list.
            Assert.Equal(new[] { 2 }, rossa.Pressioni.Select(p => (int)Math.Round(p.TotalSeconds)));

            s.Esegui("tap menu.png", "tap Radio remote", "tap Reset");
            Assert.Contains("Please wait: the radio remotes are being reset.", s.Esegui("tap Reset all"));
            s.Attendi(Resx.AppResources.mes_reset_tel);
            Assert.Equal(new[] { 2, 2, 5 }, rossa.Pressioni.Select(p => (int)Math.Round(p.TotalSeconds)));

            // La centralina si disconnette durante la sequenza: messaggio, e il radiocomando torna com'era
            s.Esegui("tap menu.png", "tap Radio remote", "tap Start");
            CrossBluetoothLE.Current.Adapter.DisconnectDeviceAsync(rossa);
            s.Attendi(Resx.AppResources.mes_centralina_occupata);
            Assert.Contains("Start", s.Esegui("tap close.png"));
            // attesaApp must be cleared after the failed sequence, as in the valve and calibration
            // tests.
            Assert.False(App.attesaApp);
        }

        [Fact]
        public void New_remote_starts_the_search()
        {
            using var s = new Sessione(new[] { new Centralina("T_Rossa") });
            s.Attendi("New car 1");
            // With nothing saved, New remote shows mes_avvio_nuovo_tel, and Start must lead back
            // to the search listing New car 1.
            Assert.Contains(Resx.AppResources.mes_avvio_nuovo_tel, s.Esegui("tap menu.png", "tap New remote"));
            s.Esegui("tap Start");
            s.Attendi("New car 1");
        }

        [Fact]
        public void Controller_info_shows_the_device_information_and_delete_data_forgets_everything()
        {
            var rossa = new Centralina("T_Rossa");
            using var s = new Sessione(new[] { rossa }, salvate: new[] { rossa }, login: true);
            s.Connetti("Rossa");
            s.Esegui("tap menu.png", "tap Controller info");
            // Waits until the sixth value of Informazioni appears, then requires every value on
            // that same text.
            string schermo = s.Attendi(rossa.Informazioni[5]);
            Assert.All(rossa.Informazioni, valore => Assert.Contains(valore, schermo));

            // Centralina disconnessa: messaggio
            CrossBluetoothLE.Current.Adapter.DisconnectDeviceAsync(rossa);
            s.Esegui("tap menu.png", "tap Controller info");
            s.Attendi(Resx.AppResources.mes_centralina_occupata);
            s.Esegui("tap close.png");

            // Delete data asks first; after Yes and OK the app is back on the search with both
            // files gone, the login cleared and App.connesso empty.
            Assert.Contains(Resx.AppResources.mes_domanda_reset, s.Esegui("tap Delete data"));
            s.Esegui("tap Yes");
            s.Attendi("Data deleted.");
            s.Esegui("tap OK");
            s.Attendi("New car 1");
            Assert.False(File.Exists(s.Percorso("Auto.txt")) || File.Exists(s.Percorso("Login.txt")) || App.loginEffettuato || App.connesso != "");
        }

        [Fact]
        public void Installer_login_asks_the_password_by_mail_or_phone()
        {
            var rossa = new Centralina("T_Rossa");
            using var s = new Sessione(new[] { rossa }, salvate: new[] { rossa });
            s.Connetti("Rossa");
            // Without a login, Installer opens the access page; the mail and the call are checked
            // through the returned text and CrossMessaging's sent list, and close returns to the
            // access page.
            Assert.Contains("Installer access", s.Esegui("tap menu.png", "tap Installer"));
            s.Esegui("tap Request password");
            Assert.Contains("mail to assistenza@example.com: RenneNix installer password", s.Esegui("tap Send e-mail"));
            Assert.Equal(Resx.AppResources.mail_login_corpo, CrossMessaging.Current.EmailMessenger.Sent.Last().Message);
            Assert.Contains("call +39", s.Esegui("tap Call"));
            Assert.Contains("Installer access", s.Esegui("tap close.png"));
        }

        [Fact]
        public void Valve_values_are_set_and_saved_on_the_centralina()
        {
            var rossa = new Centralina("T_Rossa");
            using var s = new Sessione(new[] { rossa }, salvate: new[] { rossa }, login: true);
            s.Connetti("Rossa");
            // With a login, Installer opens the valve page instead, whose title must match exactly
            // once.
            Assert.Single(Regex.Matches(s.Esegui("tap menu.png", "tap Installer"), Resx.AppResources.titolo_valvola));
            s.Esegui("type 1 10", "type 2 90", "type 3 500", "tap Send");
            s.Attendi("Valve saved. Go to Remote to try it.");
            // Fields 1, 2 and 3 end up under keys (10, 1), (10, 2) and (10, 4) as 10, 90 and 500.
            Assert.Equal(new short[] { 10, 90, 500 }, new[] { 1, 2, 4 }.Select(m => rossa.Salvati[(10, m)]));

            // Centralina disconnessa: messaggio, e i valori da inviare di nuovo
            CrossBluetoothLE.Current.Adapter.DisconnectDeviceAsync(rossa);
            s.Esegui("tap menu.png", "tap Installer", "tap Send");
            s.Attendi(Resx.AppResources.mes_centralina_occupata);
            Assert.Contains("Send", s.Esegui("tap close.png"));
            Assert.False(App.attesaApp);
        }

        [Fact]
        public void Orientation_cycles_the_mountings_and_calibrates_the_axes()
        {
            // Montata dietro, il montaggio mostrato all'inizio
            var rossa = new Centralina("T_Rossa", 35, 875, 0);
            using var s = new Sessione(new[] { rossa }, salvate: new[] { rossa }, login: true);
            s.Connetti("Rossa");
            s.Esegui("tap menu.png", "tap Installer", "tap Mounting");
            // The mounting first shown is flat_rear; chevron_up moves to flat_front and
            // chevron_down back again.
            Assert.Contains("(flat_front.jpg)", s.Esegui("tap chevron_up.png"));
            Assert.Contains("(flat_rear.jpg)", s.Esegui("tap chevron_down.png"));
            Assert.Contains(Resx.AppResources.mes_orientamento1, s.Esegui("tap information_variant_white.png"));
            s.Esegui("tap close.png", "tap Calibrate");
            s.Attendi("Mounting saved. Go to Graph to check it.", 60);
            Assert.InRange(rossa.Salvati[(9, 1)], 25, 45);
            Assert.InRange(rossa.Salvati[(9, 2)], 865, 885);
            // After the calibration has saved, no ValueUpdated handler may remain on App.leggi.
            Assert.Equal(0, Sessione.Gestori(App.leggi, "ValueUpdated"));

            // Centralina disconnessa: messaggio, e la calibrazione da rifare
            CrossBluetoothLE.Current.Adapter.DisconnectDeviceAsync(rossa);
            s.Esegui("tap menu.png", "tap Installer", "tap Mounting", "tap Calibrate");
            s.Attendi(Resx.AppResources.mes_centralina_occupata);
            Assert.Contains("Calibrate", s.Esegui("tap close.png"));
            Assert.False(App.attesaApp);
        }

        [Fact]
        public void Menu_lists_the_entries_for_the_connection_and_closes()
        {
            var rossa = new Centralina("T_Rossa");
            using var s = new Sessione(new[] { rossa }, salvate: new[] { rossa });
            s.Attendi("My cars");
            // Without a connection the menu holds only close, My cars and New remote; once
            // connected it adds the eight entries below, each on its own line.
            Assert.Equal("(close.png)\nMy cars\nNew remote", s.Esegui("tap menu.png"));
            Assert.Contains("Rossa", s.Esegui("tap close.png"));

            s.Connetti("Rossa");
            Assert.Equal("(close.png)\nMy cars\nNew remote\nRemote\nGraph\nSettings\nRadio remote\nInstaller\nInformation\nController info\nLogout",
                s.Esegui("tap menu.png"));
            s.Esegui("tap Logout");
            s.Attendi("My cars");
            // Logout disconnects and leaves App.connesso empty.
            Assert.Equal("", App.connesso);
        }

        [Fact]
        public async Task Messages_show_the_title_and_text_of_each_key_and_close()
        {
            using var s = new Sessione(new Centralina[0]);
            s.Attendi("No controller found.");
            // R reads a string by key from the app's resources for the expected texts below.
            var R = new Func<string, string>(Resx.AppResources.ResourceManager.GetString);
            // Each pag_Messaggio key maps to the text it must show: a mode gives its title and
            // description, the two warnings give Attention and their message, and the rest give
            // one resource text; the key info_newcar reads info_new_car.
            var messaggi = new Dictionary<string, string>
            {
                ["mode0"] = R("mode0") + "\n" + R("desc_mode0"),
                ["mode3"] = R("mode3") + "\n" + R("desc_mode3"),
                ["info_newcar"] = R("info_new_car"),
                ["info_installazione"] = R("info_installazione"),
                ["info_grafico"] = R("info_grafico"),
                ["mes_orientamento1"] = R("mes_orientamento1"),
                ["centralina_occupata"] = "Attention\n" + R("mes_centralina_occupata"),
                ["errore_valvola"] = "Attention\n" + R("mes_errore_valvola"),
            };
            foreach (var messaggio in messaggi)
            {
                // The page is pushed on the main thread without animation, so the text can be read
                // right away.
                await Device.InvokeOnMainThreadAsync(() => App.MyNavigationPage.PushAsync(new pag_Messaggio(messaggio.Key), false));
                Assert.Equal(">(close.png)<\n" + messaggio.Value, s.Telefono.Schermo());
                // Closing each message must return to the search page underneath.
                Assert.Contains("No controller found.", s.Esegui("tap close.png"));
            }
        }
    }
}
