namespace RenneNix.Resx {
    using System.Reflection;
    
    
    /// <summary>
    ///   Classe di risorse fortemente tipizzata per la ricerca di stringhe localizzate e così via.
    /// </summary>
    // Questa classe è stata generata automaticamente dalla classe StronglyTypedResourceBuilder
    // tramite uno strumento quale ResGen o Visual Studio.
    // Per aggiungere o rimuovere un membro, modificare il file con estensione ResX ed eseguire nuovamente ResGen
    // con l'opzione /str oppure ricompilare il progetto VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class AppResources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal AppResources() {
        }
        
        /// <summary>
        ///   Restituisce l'istanza di ResourceManager memorizzata nella cache utilizzata da questa classe.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("RenneNix.Resx.AppResources", typeof(AppResources).GetTypeInfo().Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Esegue l'override della proprietà CurrentUICulture del thread corrente per tutte le
        ///   ricerche di risorse eseguite utilizzando questa classe di risorse fortemente tipizzata.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static string btn_avvia {
            get {
                return ResourceManager.GetString("btn_avvia", resourceCulture);
            }
        }
        
        internal static string btn_cancella_dati {
            get {
                return ResourceManager.GetString("btn_cancella_dati", resourceCulture);
            }
        }
        
        internal static string btn_installa {
            get {
                return ResourceManager.GetString("btn_installa", resourceCulture);
            }
        }
        
        internal static string btn_invia_email {
            get {
                return ResourceManager.GetString("btn_invia_email", resourceCulture);
            }
        }
        
        internal static string btn_invia_telefonata {
            get {
                return ResourceManager.GetString("btn_invia_telefonata", resourceCulture);
            }
        }
        
        internal static string btn_login {
            get {
                return ResourceManager.GetString("btn_login", resourceCulture);
            }
        }
        
        internal static string btn_no {
            get {
                return ResourceManager.GetString("btn_no", resourceCulture);
            }
        }
        
        internal static string btn_orientamento {
            get {
                return ResourceManager.GetString("btn_orientamento", resourceCulture);
            }
        }
        
        internal static string btn_reset {
            get {
                return ResourceManager.GetString("btn_reset", resourceCulture);
            }
        }
        
        internal static string btn_salva {
            get {
                return ResourceManager.GetString("btn_salva", resourceCulture);
            }
        }
        
        internal static string btn_scan {
            get {
                return ResourceManager.GetString("btn_scan", resourceCulture);
            }
        }
        
        internal static string btn_si {
            get {
                return ResourceManager.GetString("btn_si", resourceCulture);
            }
        }
        
        internal static string btn_valvola {
            get {
                return ResourceManager.GetString("btn_valvola", resourceCulture);
            }
        }
        
        internal static string desc_mode0 {
            get {
                return ResourceManager.GetString("desc_mode0", resourceCulture);
            }
        }
        
        internal static string desc_mode1 {
            get {
                return ResourceManager.GetString("desc_mode1", resourceCulture);
            }
        }
        
        internal static string desc_mode2 {
            get {
                return ResourceManager.GetString("desc_mode2", resourceCulture);
            }
        }
        
        internal static string desc_mode3 {
            get {
                return ResourceManager.GetString("desc_mode3", resourceCulture);
            }
        }
        
        internal static string info_grafico {
            get {
                return ResourceManager.GetString("info_grafico", resourceCulture);
            }
        }
        
        internal static string info_installazione {
            get {
                return ResourceManager.GetString("info_installazione", resourceCulture);
            }
        }
        
        internal static string info_new_car {
            get {
                return ResourceManager.GetString("info_new_car", resourceCulture);
            }
        }
        
        internal static string label_alias {
            get {
                return ResourceManager.GetString("label_alias", resourceCulture);
            }
        }
        
        internal static string label_contatta_email {
            get {
                return ResourceManager.GetString("label_contatta_email", resourceCulture);
            }
        }
        
        internal static string label_contatta_telefono {
            get {
                return ResourceManager.GetString("label_contatta_telefono", resourceCulture);
            }
        }
        
        internal static string label_duty_aperta {
            get {
                return ResourceManager.GetString("label_duty_aperta", resourceCulture);
            }
        }
        
        internal static string label_duty_chiusa {
            get {
                return ResourceManager.GetString("label_duty_chiusa", resourceCulture);
            }
        }
        
        internal static string label_duty_frequenza {
            get {
                return ResourceManager.GetString("label_duty_frequenza", resourceCulture);
            }
        }
        
        internal static string label_firmware_revision {
            get {
                return ResourceManager.GetString("label_firmware_revision", resourceCulture);
            }
        }
        
        internal static string label_hardware_revision {
            get {
                return ResourceManager.GetString("label_hardware_revision", resourceCulture);
            }
        }
        
        internal static string label_installatore_login {
            get {
                return ResourceManager.GetString("label_installatore_login", resourceCulture);
            }
        }
        
        internal static string label_manufacturer_name {
            get {
                return ResourceManager.GetString("label_manufacturer_name", resourceCulture);
            }
        }
        
        internal static string label_marca {
            get {
                return ResourceManager.GetString("label_marca", resourceCulture);
            }
        }
        
        internal static string label_model_number {
            get {
                return ResourceManager.GetString("label_model_number", resourceCulture);
            }
        }
        
        internal static string label_modello {
            get {
                return ResourceManager.GetString("label_modello", resourceCulture);
            }
        }
        
        internal static string label_orari_apertura {
            get {
                return ResourceManager.GetString("label_orari_apertura", resourceCulture);
            }
        }
        
        internal static string label_orientamento_predefinito {
            get {
                return ResourceManager.GetString("label_orientamento_predefinito", resourceCulture);
            }
        }
        
        internal static string label_password {
            get {
                return ResourceManager.GetString("label_password", resourceCulture);
            }
        }
        
        internal static string label_serial_number {
            get {
                return ResourceManager.GetString("label_serial_number", resourceCulture);
            }
        }
        
        internal static string label_software_revision {
            get {
                return ResourceManager.GetString("label_software_revision", resourceCulture);
            }
        }
        
        internal static string label_user {
            get {
                return ResourceManager.GetString("label_user", resourceCulture);
            }
        }
        
        internal static string label_valvola_predefinita {
            get {
                return ResourceManager.GetString("label_valvola_predefinita", resourceCulture);
            }
        }
        
        internal static string link_richiedi_password {
            get {
                return ResourceManager.GetString("link_richiedi_password", resourceCulture);
            }
        }
        
        internal static string m0 {
            get {
                return ResourceManager.GetString("m0", resourceCulture);
            }
        }
        
        internal static string m1 {
            get {
                return ResourceManager.GetString("m1", resourceCulture);
            }
        }
        
        internal static string m2 {
            get {
                return ResourceManager.GetString("m2", resourceCulture);
            }
        }
        
        internal static string m3 {
            get {
                return ResourceManager.GetString("m3", resourceCulture);
            }
        }
        
        internal static string mail_login_corpo {
            get {
                return ResourceManager.GetString("mail_login_corpo", resourceCulture);
            }
        }
        
        internal static string mail_login_oggetto {
            get {
                return ResourceManager.GetString("mail_login_oggetto", resourceCulture);
            }
        }
        
        internal static string menu_grafico {
            get {
                return ResourceManager.GetString("menu_grafico", resourceCulture);
            }
        }
        
        internal static string menu_impostazioni {
            get {
                return ResourceManager.GetString("menu_impostazioni", resourceCulture);
            }
        }
        
        internal static string menu_info_centralina {
            get {
                return ResourceManager.GetString("menu_info_centralina", resourceCulture);
            }
        }
        
        internal static string menu_informazioni {
            get {
                return ResourceManager.GetString("menu_informazioni", resourceCulture);
            }
        }
        
        internal static string menu_installatore {
            get {
                return ResourceManager.GetString("menu_installatore", resourceCulture);
            }
        }
        
        internal static string menu_logout {
            get {
                return ResourceManager.GetString("menu_logout", resourceCulture);
            }
        }
        
        internal static string menu_nuovo_telecomando {
            get {
                return ResourceManager.GetString("menu_nuovo_telecomando", resourceCulture);
            }
        }
        
        internal static string menu_radiocomando {
            get {
                return ResourceManager.GetString("menu_radiocomando", resourceCulture);
            }
        }
        
        internal static string menu_seleziona {
            get {
                return ResourceManager.GetString("menu_seleziona", resourceCulture);
            }
        }
        
        internal static string menu_telecomando {
            get {
                return ResourceManager.GetString("menu_telecomando", resourceCulture);
            }
        }
        
        internal static string mes_attendere_installazione {
            get {
                return ResourceManager.GetString("mes_attendere_installazione", resourceCulture);
            }
        }
        
        internal static string mes_attendere_reset {
            get {
                return ResourceManager.GetString("mes_attendere_reset", resourceCulture);
            }
        }
        
        internal static string mes_attenzione {
            get {
                return ResourceManager.GetString("mes_attenzione", resourceCulture);
            }
        }
        
        internal static string mes_avvio_nuovo_tel {
            get {
                return ResourceManager.GetString("mes_avvio_nuovo_tel", resourceCulture);
            }
        }
        
        internal static string mes_bluetooth_spento {
            get {
                return ResourceManager.GetString("mes_bluetooth_spento", resourceCulture);
            }
        }
        
        internal static string mes_cancellazione_effettuata {
            get {
                return ResourceManager.GetString("mes_cancellazione_effettuata", resourceCulture);
            }
        }
        
        internal static string mes_centralina_occupata {
            get {
                return ResourceManager.GetString("mes_centralina_occupata", resourceCulture);
            }
        }
        
        internal static string mes_disconnessione {
            get {
                return ResourceManager.GetString("mes_disconnessione", resourceCulture);
            }
        }
        
        internal static string mes_domanda_collegati {
            get {
                return ResourceManager.GetString("mes_domanda_collegati", resourceCulture);
            }
        }
        
        internal static string mes_domanda_reset {
            get {
                return ResourceManager.GetString("mes_domanda_reset", resourceCulture);
            }
        }
        
        internal static string mes_email_non_valida {
            get {
                return ResourceManager.GetString("mes_email_non_valida", resourceCulture);
            }
        }
        
        internal static string mes_errore_valvola {
            get {
                return ResourceManager.GetString("mes_errore_valvola", resourceCulture);
            }
        }
        
        internal static string mes_informazione {
            get {
                return ResourceManager.GetString("mes_informazione", resourceCulture);
            }
        }
        
        internal static string mes_modello {
            get {
                return ResourceManager.GetString("mes_modello", resourceCulture);
            }
        }
        
        internal static string mes_nessuna_centralina {
            get {
                return ResourceManager.GetString("mes_nessuna_centralina", resourceCulture);
            }
        }
        
        internal static string mes_ok_orientamento {
            get {
                return ResourceManager.GetString("mes_ok_orientamento", resourceCulture);
            }
        }
        
        internal static string mes_ok_valvola {
            get {
                return ResourceManager.GetString("mes_ok_valvola", resourceCulture);
            }
        }
        
        internal static string mes_orientamento1 {
            get {
                return ResourceManager.GetString("mes_orientamento1", resourceCulture);
            }
        }
        
        internal static string mes_orientamento2 {
            get {
                return ResourceManager.GetString("mes_orientamento2", resourceCulture);
            }
        }
        
        internal static string mes_password_non_valida {
            get {
                return ResourceManager.GetString("mes_password_non_valida", resourceCulture);
            }
        }
        
        internal static string mes_premere_pulsante {
            get {
                return ResourceManager.GetString("mes_premere_pulsante", resourceCulture);
            }
        }
        
        internal static string mes_reset_tel {
            get {
                return ResourceManager.GetString("mes_reset_tel", resourceCulture);
            }
        }
        
        internal static string mes_tutti_campi {
            get {
                return ResourceManager.GetString("mes_tutti_campi", resourceCulture);
            }
        }
        
        internal static string mes_uscita {
            get {
                return ResourceManager.GetString("mes_uscita", resourceCulture);
            }
        }
        
        internal static string mode0 {
            get {
                return ResourceManager.GetString("mode0", resourceCulture);
            }
        }
        
        internal static string mode1 {
            get {
                return ResourceManager.GetString("mode1", resourceCulture);
            }
        }
        
        internal static string mode2 {
            get {
                return ResourceManager.GetString("mode2", resourceCulture);
            }
        }
        
        internal static string mode3 {
            get {
                return ResourceManager.GetString("mode3", resourceCulture);
            }
        }
        
        internal static string titolo_cambia_orientamento {
            get {
                return ResourceManager.GetString("titolo_cambia_orientamento", resourceCulture);
            }
        }
        
        internal static string titolo_cambia_valvola {
            get {
                return ResourceManager.GetString("titolo_cambia_valvola", resourceCulture);
            }
        }
        
        internal static string titolo_info_excu {
            get {
                return ResourceManager.GetString("titolo_info_excu", resourceCulture);
            }
        }
        
        internal static string titolo_installatore {
            get {
                return ResourceManager.GetString("titolo_installatore", resourceCulture);
            }
        }
        
        internal static string titolo_installazione {
            get {
                return ResourceManager.GetString("titolo_installazione", resourceCulture);
            }
        }
        
        internal static string titolo_my_car {
            get {
                return ResourceManager.GetString("titolo_my_car", resourceCulture);
            }
        }
        
        internal static string titolo_new_car {
            get {
                return ResourceManager.GetString("titolo_new_car", resourceCulture);
            }
        }
        
        internal static string titolo_nuovo_radiocomando {
            get {
                return ResourceManager.GetString("titolo_nuovo_radiocomando", resourceCulture);
            }
        }
        
        internal static string titolo_nuovo_telecomando {
            get {
                return ResourceManager.GetString("titolo_nuovo_telecomando", resourceCulture);
            }
        }
        
        internal static string titolo_resetta_radiocomando {
            get {
                return ResourceManager.GetString("titolo_resetta_radiocomando", resourceCulture);
            }
        }
        
        internal static string titolo_scegli_orientamento {
            get {
                return ResourceManager.GetString("titolo_scegli_orientamento", resourceCulture);
            }
        }
        
        internal static string titolo_stato {
            get {
                return ResourceManager.GetString("titolo_stato", resourceCulture);
            }
        }
        
        internal static string titolo_valvola {
            get {
                return ResourceManager.GetString("titolo_valvola", resourceCulture);
            }
        }
        
        internal static string titolo_your_new_car {
            get {
                return ResourceManager.GetString("titolo_your_new_car", resourceCulture);
            }
        }
    }
}
