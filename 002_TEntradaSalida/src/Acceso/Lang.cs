/*
 * Maps dotted text keys such as "pin.title" to display strings in Spanish, English, Portuguese,
 * Italian, French or German, and keeps one selected language for the whole process. SetLanguage
 * reduces any incoming code to a two-letter key of the nested table, falling back to "es", and
 * stores it in the shared field. T then resolves each key against that language, falls back to the
 * Spanish table, and finally returns the key itself. Until SetLanguage is first called, every
 * lookup uses Spanish. A string returned by T is a plain value, so text fetched before a later
 * language change keeps the old language until the caller asks again.
 */
using System;
using System.Collections.Generic;

namespace Acceso
{
    /// <summary>
    /// Internationalisation helper for ES/EN/PT/IT/FR/DE.
    /// Call Lang.SetLanguage(code) to select language.
    /// </summary>
    public static class Lang
    {
        /// <summary>
        /// Shared selected language for every caller in the process; it starts as "es" so T works
        /// before any SetLanguage call. It is only assigned in SetLanguage, and only with "es" or a
        /// code already confirmed as a key of _strings. As a result it always names one of the six
        /// tables, which is what lets T's first TryGetValue succeed in practice.
        /// </summary>
        private static string _current = "es";

        /// <summary>
        /// Read-only view of the normalized code, never the raw argument last passed to
        /// SetLanguage. After SetLanguage("EN-gb") this returns "en", and after SetLanguage("ja")
        /// it returns "es". Callers can compare it against the two-letter keys of _strings without
        /// doing any normalizing of their own.
        /// </summary>
        public static string Current { get { return _current; } }

        /// <summary>
        /// Accepts loose language input and always leaves _current on a supported key, so it never
        /// throws for an unknown or malformed code. The steps run as lowercase, then cut to two
        /// characters, then check membership. Traced examples: "FR" becomes "fr"; "pt-BR" becomes
        /// "pt"; "Deutsch" becomes "de"; "spanish" becomes "sp", which is not a key, so "es" is
        /// used. A single character, or a code with leading whitespace such as " en" becoming " e",
        /// also falls through to "es".
        /// </summary>
        public static void SetLanguage(string code)
        {
            // Null and "" are handled before any string method is called, because ToLowerInvariant
            // on null would throw. Both reset the selection to Spanish rather than keeping the
            // previous language. The early return skips the membership check, since "es" is known
            // to be present.
            if (string.IsNullOrEmpty(code)) { _current = "es"; return; }
            // The outer dictionary uses the default string comparer, which is ordinal and
            // case-sensitive, so "ES" would not match "es" without this step. Invariant casing
            // keeps the result independent of the machine's current culture.
            code = code.ToLowerInvariant();
            // Keeps only the leading two characters, so culture names with a region ("en-US",
            // "it_IT") and whole language names that begin with their code ("english", "italiano",
            // "francais") reach the right table. Codes of one or two characters pass through
            // unchanged and are judged only by the membership test that follows.
            if (code.Length > 2) code = code.Substring(0, 2);
            // This is the only place a non-default code is stored, and only after confirming the
            // table exists. Any two-letter result that is not one of es, en, pt, it, fr or de
            // selects Spanish. Calling it again with the same code leaves the state unchanged.
            _current = _strings.ContainsKey(code) ? code : "es";
        }

        /// <summary>
        /// Resolves a text key in three steps: the selected language, then the Spanish table, then
        /// the key unchanged. It never returns null for a non-null key and never throws for a
        /// missing entry, so callers can assign the result directly to labels, buttons and message
        /// boxes. Keys compare ordinally, so "PIN.TITLE" does not match "pin.title" and comes back
        /// as written. A null key makes Dictionary.ContainsKey throw ArgumentNullException.
        /// </summary>
        public static string T(string key)
        {
            // Holds the selected language's table once TryGetValue succeeds, so the key can be
            // checked against it without indexing the outer dictionary a second time.
            Dictionary<string, string> d;
            // First choice is the selected language. Example: with _current "it", T("btn.cerrar")
            // returns "Chiudi". The ContainsKey test comes before the indexer because the indexer
            // would throw KeyNotFoundException for a key missing from this table.
            if (_strings.TryGetValue(_current, out d) && d.ContainsKey(key)) return d[key];
            // Second choice is Spanish, which covers any key present in the Spanish table but
            // absent from the selected one. When _current is already "es", this repeats the same
            // lookup and reaches the same answer, so the result does not change. The double lookup
            // mirrors the check above and avoids the indexer throwing.
            if (_strings["es"].ContainsKey(key)) return _strings["es"][key];
            // Reached only when neither the selected nor the Spanish table has the key. The raw
            // key, for example "fichada.nueva", then appears on screen as is, which makes an
            // unregistered key easy to spot in the UI instead of showing blank text.
            return key; // fallback: return the key itself
        }

        /// <summary>
        /// Outer keys are the two-letter codes that SetLanguage normalizes input to; adding a
        /// language only needs a new lowercase two-letter entry here. Inner keys are dotted names
        /// grouped by prefix (pin, btn, legajo, estado, qr, offline, main, fichada, correccion).
        /// The entries use index-initializer syntax, which assigns through the indexer, so a
        /// repeated key silently keeps the last value instead of throwing at type initialization.
        /// Some values carry "\n" for two-line messages or end in ": " or ". " so text appended by
        /// a caller is separated. All static initializers finish before either method first reads
        /// this field.
        /// </summary>
        private static readonly Dictionary<string, Dictionary<string, string>> _strings =
            new Dictionary<string, Dictionary<string, string>>
        {
            // ── ESPAÑOL ────────────────────────────────────────────────────
            ["es"] = new Dictionary<string, string>
            {
                // FrmPIN
                ["pin.title"]            = "Cambiar PIN",
                ["pin.vol_title"]        = "Cambio de PIN",
                ["pin.nro_legajo"]       = "Nro. Legajo:",
                ["pin.actual"]           = "PIN actual:",
                ["pin.nuevo"]            = "Nuevo PIN:",
                ["pin.confirmar"]        = "Confirmar PIN:",
                ["pin.confirmar_short"]  = "Confirmar:",
                ["pin.guardar"]          = "Guardar PIN",
                ["pin.cambiar"]          = "Cambiar PIN",
                ["btn.cancelar"]         = "Cancelar",
                ["btn.cerrar"]           = "Cerrar",
                ["pin.min_length"]       = "El PIN debe tener al menos 4 digitos.",
                ["pin.nuevo_min_length"] = "El nuevo PIN debe tener al menos 4 digitos.",
                ["pin.no_match"]         = "Los PINs no coinciden.",
                ["pin.nuevos_no_match"]  = "Los PINs nuevos no coinciden.",
                ["pin.save_error"]       = "Error al guardar el PIN. Intente nuevamente.",
                ["pin.debe_diferente"]   = "El nuevo PIN debe ser diferente al actual.",
                ["pin.ingrese_actual"]   = "Ingrese su PIN actual.",
                ["pin.ingrese_legajo"]   = "Ingrese el numero de legajo.",
                ["pin.ingrese_pin"]      = "Ingrese el PIN.",
                ["pin.actual_incorrecto"]= "El PIN actual es incorrecto.",
                ["pin.cambiado_ok"]      = "PIN cambiado exitosamente.",
                ["pin.msg_cambio_pin_title"] = "Debe crear un PIN para fichar.\nIngrese un PIN de 4 a 6 digitos.",
                ["pin.msg_pin_expirado"] = "Su PIN ha expirado.\nIngrese un nuevo PIN de 4 a 6 digitos.",

                // Legajo diálogo nativo
                ["legajo.no_encontrado"]             = "Legajo no encontrado.",
                ["legajo.sin_pin"]                   = "Este legajo no tiene PIN asignado.",
                ["legajo.sin_pin_offline"]           = "Este legajo no tiene PIN. No disponible en modo emergencia.",
                ["legajo.cambio_pin_offline"]        = "Cambio de PIN requerido. No disponible en modo emergencia.",
                ["legajo.pin_incorrecto"]            = "PIN incorrecto.",
                ["legajo.pin_expirado_offline"]      = "PIN expirado. Cambio no disponible en modo emergencia.",
                ["legajo.admin_requiere_cambio"]     = "El administrador requiere que cambie su PIN.",
                ["legajo.sin_pin_crear"]             = "Este legajo no tiene PIN asignado.\n¿Desea crear uno ahora?",
                ["legajo.pin_creado"]                = "PIN creado. Ingrese su PIN para fichar.",
                ["legajo.pin_cambiado_re_ingrese"]   = "PIN cambiado. Ingrese su nuevo PIN para fichar.",
                ["legajo.pin_expirado_cambiar"]      = "Su PIN ha expirado. Debe cambiarlo para continuar.",
                ["legajo.seleccione"]                = "Seleccione un legajo.",
                ["legajo.error_cargando"]            = "Error cargando legajos: ",

                // Main.cs estados
                ["estado.buscando_lector"]  = "Buscando lector de huellas...",
                ["estado.sin_lector"]       = "No se detecto lector de huellas.",
                ["estado.coloque_dedo"]     = "Coloque su dedo · aguardando",
                ["estado.presente_qr"]      = "Presente su QR frente a la camara",
                ["estado.lector_conectado"] = "Lector conectado · coloque su dedo",
                ["estado.verificando"]      = "Leyendo huella · mantenga presionado",
                ["estado.registro_exitoso"] = "Huella reconocida",
                ["estado.hint_approach"]    = "Detectando dedo · no mueva",
                ["qr.no_empresa"]           = "QR leido pero no corresponde a esta empresa",
                ["qr.no_reconocido"]        = "QR no reconocido",

                // Offline panel
                ["offline.modo_emergencia"]     = "MODO EMERGENCIA — SIN CONEXION",
                ["offline.sin_conexion_titulo"] = "⚠  Se ha perdido la conexión con el servidor",
                ["offline.sin_conexion_msg"]    = "Las fichadas no pueden registrarse sin conexión. ",
                ["offline.migrar_plan"]         = "Consulte a su administrador para migrar de plan y activar esta funcionalidad.",
                ["offline.health_checking"]     = "health checking...",
                ["offline.pendientes"]          = "pendientes: ",

                // Main form main panel
                ["main.pin_title"]    = "🔒  Fichada por PIN",
                ["main.nro_legajo"]   = "Nro. Legajo:",
                ["main.btn_fichar"]   = "Fichar",
                ["main.cambiar_pin"]  = "Cambiar mi PIN",
                ["main.btn_simular"]  = "Simular Fichada",

                // Overlay fichada
                ["fichada.entrada"]              = "ENTRADA",
                ["fichada.salida"]               = "SALIDA",
                ["fichada.bienvenido"]           = "Bienvenido",
                ["fichada.hasta_luego"]          = "Hasta Luego",
                ["fichada.denegado_sucursal"]    = "Fichada no permitida en esta sucursal.",
                ["fichada.denegado_detalle"]     = "Fichada no permitida, puede que no tenga permisos para fichar aqui o que el Administrador haya redireccionado esta Terminal a otra sucursal. Cierre y vuelva a cargar el Fichador.",
                ["fichada.huella_no_reconocida"] = "Huella no reconocida",
                ["fichada.error"]                = "Error en fichada",
                ["fichada.unidad"]               = "fichada(s)",
                ["correccion.cambiar_a"]         = "Cambiar a",
            },

            // ── ENGLISH ────────────────────────────────────────────────────
            ["en"] = new Dictionary<string, string>
            {
                // FrmPIN
                ["pin.title"]            = "Change PIN",
                ["pin.vol_title"]        = "PIN Change",
                ["pin.nro_legajo"]       = "Employee #:",
                ["pin.actual"]           = "Current PIN:",
                ["pin.nuevo"]            = "New PIN:",
                ["pin.confirmar"]        = "Confirm PIN:",
                ["pin.confirmar_short"]  = "Confirm:",
                ["pin.guardar"]          = "Save PIN",
                ["pin.cambiar"]          = "Change PIN",
                ["btn.cancelar"]         = "Cancel",
                ["btn.cerrar"]           = "Close",
                ["pin.min_length"]       = "PIN must be at least 4 digits.",
                ["pin.nuevo_min_length"] = "New PIN must be at least 4 digits.",
                ["pin.no_match"]         = "PINs do not match.",
                ["pin.nuevos_no_match"]  = "New PINs do not match.",
                ["pin.save_error"]       = "Error saving PIN. Please try again.",
                ["pin.debe_diferente"]   = "New PIN must be different from the current one.",
                ["pin.ingrese_actual"]   = "Enter your current PIN.",
                ["pin.ingrese_legajo"]   = "Enter the employee number.",
                ["pin.ingrese_pin"]      = "Enter the PIN.",
                ["pin.actual_incorrecto"]= "Current PIN is incorrect.",
                ["pin.cambiado_ok"]      = "PIN changed successfully.",
                ["pin.msg_cambio_pin_title"] = "You must create a PIN to clock in.\nEnter a 4 to 6 digit PIN.",
                ["pin.msg_pin_expirado"] = "Your PIN has expired.\nEnter a new 4 to 6 digit PIN.",

                // Legajo diálogo nativo
                ["legajo.no_encontrado"]             = "Employee not found.",
                ["legajo.sin_pin"]                   = "This employee has no PIN assigned.",
                ["legajo.sin_pin_offline"]           = "This employee has no PIN. Not available in emergency mode.",
                ["legajo.cambio_pin_offline"]        = "PIN change required. Not available in emergency mode.",
                ["legajo.pin_incorrecto"]            = "Incorrect PIN.",
                ["legajo.pin_expirado_offline"]      = "PIN expired. Change not available in emergency mode.",
                ["legajo.admin_requiere_cambio"]     = "The administrator requires you to change your PIN.",
                ["legajo.sin_pin_crear"]             = "This employee has no PIN assigned.\nWould you like to create one now?",
                ["legajo.pin_creado"]                = "PIN created. Enter your PIN to clock in.",
                ["legajo.pin_cambiado_re_ingrese"]   = "PIN changed. Enter your new PIN to clock in.",
                ["legajo.pin_expirado_cambiar"]      = "Your PIN has expired. You must change it to continue.",
                ["legajo.seleccione"]                = "Select an employee.",
                ["legajo.error_cargando"]            = "Error loading employees: ",

                ["estado.buscando_lector"]  = "Searching for fingerprint reader...",
                ["estado.sin_lector"]       = "No fingerprint reader detected.",
                ["estado.coloque_dedo"]     = "Place your finger · standing by",
                ["estado.presente_qr"]      = "Show your QR code to the camera",
                ["estado.lector_conectado"] = "Reader connected · place your finger",
                ["estado.verificando"]      = "Reading fingerprint · keep pressing",
                ["estado.registro_exitoso"] = "Fingerprint recognized",
                ["estado.hint_approach"]    = "Detecting finger · hold still",
                ["qr.no_empresa"]           = "QR read but does not belong to this company",
                ["qr.no_reconocido"]        = "QR not recognized",

                ["offline.modo_emergencia"]     = "EMERGENCY MODE — NO CONNECTION",
                ["offline.sin_conexion_titulo"] = "⚠  Connection to server lost",
                ["offline.sin_conexion_msg"]    = "Clock-ins cannot be registered without a connection. ",
                ["offline.migrar_plan"]         = "Contact your administrator to upgrade your plan and enable this feature.",
                ["offline.health_checking"]     = "health checking...",
                ["offline.pendientes"]          = "pending: ",

                ["main.pin_title"]    = "🔒  Clock-in by PIN",
                ["main.nro_legajo"]   = "Employee #:",
                ["main.btn_fichar"]   = "Clock In",
                ["main.cambiar_pin"]  = "Change my PIN",
                ["main.btn_simular"]  = "Simulate Clock-in",

                ["fichada.entrada"]              = "CLOCK IN",
                ["fichada.salida"]               = "CLOCK OUT",
                ["fichada.bienvenido"]           = "Welcome",
                ["fichada.hasta_luego"]          = "Goodbye",
                ["fichada.denegado_sucursal"]    = "Clock-in not allowed at this branch.",
                ["fichada.denegado_detalle"]     = "Clock-in not allowed. You may not have permission to clock in here or the Administrator may have redirected this Terminal to another branch. Close and reload the app.",
                ["fichada.huella_no_reconocida"] = "Fingerprint not recognized",
                ["fichada.error"]                = "Clock-in error",
                ["fichada.unidad"]               = "clock-in(s)",
                ["correccion.cambiar_a"]         = "Change to",
            },

            // ── PORTUGUÊS ──────────────────────────────────────────────────
            ["pt"] = new Dictionary<string, string>
            {
                // FrmPIN
                ["pin.title"]            = "Alterar PIN",
                ["pin.vol_title"]        = "Alteracao de PIN",
                ["pin.nro_legajo"]       = "Funcionario:",
                ["pin.actual"]           = "PIN atual:",
                ["pin.nuevo"]            = "Novo PIN:",
                ["pin.confirmar"]        = "Confirmar PIN:",
                ["pin.confirmar_short"]  = "Confirmar:",
                ["pin.guardar"]          = "Salvar PIN",
                ["pin.cambiar"]          = "Alterar PIN",
                ["btn.cancelar"]         = "Cancelar",
                ["btn.cerrar"]           = "Fechar",
                ["pin.min_length"]       = "O PIN deve ter pelo menos 4 digitos.",
                ["pin.nuevo_min_length"] = "O novo PIN deve ter pelo menos 4 digitos.",
                ["pin.no_match"]         = "Os PINs nao coincidem.",
                ["pin.nuevos_no_match"]  = "Os novos PINs nao coincidem.",
                ["pin.save_error"]       = "Erro ao salvar o PIN. Tente novamente.",
                ["pin.debe_diferente"]   = "O novo PIN deve ser diferente do atual.",
                ["pin.ingrese_actual"]   = "Digite seu PIN atual.",
                ["pin.ingrese_legajo"]   = "Digite o numero do funcionario.",
                ["pin.ingrese_pin"]      = "Digite o PIN.",
                ["pin.actual_incorrecto"]= "O PIN atual esta incorreto.",
                ["pin.cambiado_ok"]      = "PIN alterado com sucesso.",
                ["pin.msg_cambio_pin_title"] = "Voce deve criar um PIN para registrar ponto.\nDigite um PIN de 4 a 6 digitos.",
                ["pin.msg_pin_expirado"] = "Seu PIN expirou.\nDigite um novo PIN de 4 a 6 digitos.",

                ["legajo.no_encontrado"]             = "Funcionario nao encontrado.",
                ["legajo.sin_pin"]                   = "Este funcionario nao tem PIN cadastrado.",
                ["legajo.sin_pin_offline"]           = "Este funcionario nao tem PIN. Indisponivel no modo emergencia.",
                ["legajo.cambio_pin_offline"]        = "Alteracao de PIN necessaria. Indisponivel no modo emergencia.",
                ["legajo.pin_incorrecto"]            = "PIN incorreto.",
                ["legajo.pin_expirado_offline"]      = "PIN expirado. Alteracao indisponivel no modo emergencia.",
                ["legajo.admin_requiere_cambio"]     = "O administrador exige que voce altere seu PIN.",
                ["legajo.sin_pin_crear"]             = "Este funcionario nao tem PIN cadastrado.\nDeseja criar um agora?",
                ["legajo.pin_creado"]                = "PIN criado. Digite seu PIN para registrar ponto.",
                ["legajo.pin_cambiado_re_ingrese"]   = "PIN alterado. Digite seu novo PIN para registrar ponto.",
                ["legajo.pin_expirado_cambiar"]      = "Seu PIN expirou. Voce deve altera-lo para continuar.",
                ["legajo.seleccione"]                = "Selecione um funcionario.",
                ["legajo.error_cargando"]            = "Erro ao carregar funcionarios: ",

                ["estado.buscando_lector"]  = "Procurando leitor biometrico...",
                ["estado.sin_lector"]       = "Leitor biometrico nao detectado.",
                ["estado.coloque_dedo"]     = "Coloque seu dedo · aguardando",
                ["estado.presente_qr"]      = "Apresente seu QR em frente a camera",
                ["estado.lector_conectado"] = "Leitor conectado · coloque seu dedo",
                ["estado.verificando"]      = "Lendo digital · mantenha pressionado",
                ["estado.registro_exitoso"] = "Digital reconhecida",
                ["estado.hint_approach"]    = "Detectando dedo · nao mova",
                ["qr.no_empresa"]           = "QR lido mas nao corresponde a esta empresa",
                ["qr.no_reconocido"]        = "QR nao reconhecido",

                ["offline.modo_emergencia"]     = "MODO EMERGENCIA — SEM CONEXAO",
                ["offline.sin_conexion_titulo"] = "⚠  Conexao com o servidor perdida",
                ["offline.sin_conexion_msg"]    = "Os registros de ponto nao podem ser registrados sem conexao. ",
                ["offline.migrar_plan"]         = "Consulte seu administrador para migrar de plano e ativar este recurso.",
                ["offline.health_checking"]     = "verificando conexao...",
                ["offline.pendientes"]          = "pendentes: ",

                ["main.pin_title"]    = "🔒  Registro por PIN",
                ["main.nro_legajo"]   = "Funcionário:",
                ["main.btn_fichar"]   = "Registrar",
                ["main.cambiar_pin"]  = "Alterar meu PIN",
                ["main.btn_simular"]  = "Simular Registro",

                ["fichada.entrada"]              = "ENTRADA",
                ["fichada.salida"]               = "SAÍDA",
                ["fichada.bienvenido"]           = "Bem-vindo",
                ["fichada.hasta_luego"]          = "Até logo",
                ["fichada.denegado_sucursal"]    = "Registro não permitido nesta filial.",
                ["fichada.denegado_detalle"]     = "Registro não permitido. Você pode não ter permissão para registrar aqui ou o Administrador redirecionou este Terminal. Feche e reabra o aplicativo.",
                ["fichada.huella_no_reconocida"] = "Impressão digital não reconhecida",
                ["fichada.error"]                = "Erro no registro",
                ["fichada.unidad"]               = "registro(s)",
                ["correccion.cambiar_a"]         = "Mudar para",
            },

            // ── ITALIANO ───────────────────────────────────────────────────
            ["it"] = new Dictionary<string, string>
            {
                // FrmPIN
                ["pin.title"]            = "Cambia PIN",
                ["pin.vol_title"]        = "Cambio PIN",
                ["pin.nro_legajo"]       = "N. Dipendente:",
                ["pin.actual"]           = "PIN attuale:",
                ["pin.nuevo"]            = "Nuovo PIN:",
                ["pin.confirmar"]        = "Conferma PIN:",
                ["pin.confirmar_short"]  = "Conferma:",
                ["pin.guardar"]          = "Salva PIN",
                ["pin.cambiar"]          = "Cambia PIN",
                ["btn.cancelar"]         = "Annulla",
                ["btn.cerrar"]           = "Chiudi",
                ["pin.min_length"]       = "Il PIN deve avere almeno 4 cifre.",
                ["pin.nuevo_min_length"] = "Il nuovo PIN deve avere almeno 4 cifre.",
                ["pin.no_match"]         = "I PIN non corrispondono.",
                ["pin.nuevos_no_match"]  = "I nuovi PIN non corrispondono.",
                ["pin.save_error"]       = "Errore nel salvare il PIN. Riprova.",
                ["pin.debe_diferente"]   = "Il nuovo PIN deve essere diverso da quello attuale.",
                ["pin.ingrese_actual"]   = "Inserisci il tuo PIN attuale.",
                ["pin.ingrese_legajo"]   = "Inserisci il numero di dipendente.",
                ["pin.ingrese_pin"]      = "Inserisci il PIN.",
                ["pin.actual_incorrecto"]= "Il PIN attuale non e corretto.",
                ["pin.cambiado_ok"]      = "PIN cambiato con successo.",
                ["pin.msg_cambio_pin_title"] = "Devi creare un PIN per timbrare.\nInserisci un PIN da 4 a 6 cifre.",
                ["pin.msg_pin_expirado"] = "Il tuo PIN e scaduto.\nInserisci un nuovo PIN da 4 a 6 cifre.",

                ["legajo.no_encontrado"]             = "Dipendente non trovato.",
                ["legajo.sin_pin"]                   = "Questo dipendente non ha un PIN assegnato.",
                ["legajo.sin_pin_offline"]           = "Questo dipendente non ha un PIN. Non disponibile in modalita emergenza.",
                ["legajo.cambio_pin_offline"]        = "Cambio PIN richiesto. Non disponibile in modalita emergenza.",
                ["legajo.pin_incorrecto"]            = "PIN non corretto.",
                ["legajo.pin_expirado_offline"]      = "PIN scaduto. Il cambio non e disponibile in modalita emergenza.",
                ["legajo.admin_requiere_cambio"]     = "L'amministratore richiede il cambio del PIN.",
                ["legajo.sin_pin_crear"]             = "Questo dipendente non ha un PIN assegnato.\nVuoi crearne uno ora?",
                ["legajo.pin_creado"]                = "PIN creato. Inserisci il tuo PIN per timbrare.",
                ["legajo.pin_cambiado_re_ingrese"]   = "PIN cambiato. Inserisci il nuovo PIN per timbrare.",
                ["legajo.pin_expirado_cambiar"]      = "Il tuo PIN e scaduto. Devi cambiarlo per continuare.",
                ["legajo.seleccione"]                = "Seleziona un dipendente.",
                ["legajo.error_cargando"]            = "Errore nel caricamento dei dipendenti: ",

                ["estado.buscando_lector"]  = "Ricerca lettore di impronte...",
                ["estado.sin_lector"]       = "Nessun lettore di impronte rilevato.",
                ["estado.coloque_dedo"]     = "Appoggia il dito · in attesa",
                ["estado.presente_qr"]      = "Mostra il QR davanti alla fotocamera",
                ["estado.lector_conectado"] = "Lettore connesso · appoggia il dito",
                ["estado.verificando"]      = "Lettura impronta · tieni premuto",
                ["estado.registro_exitoso"] = "Impronta riconosciuta",
                ["estado.hint_approach"]    = "Rilevamento dito · non muovere",
                ["qr.no_empresa"]           = "QR letto ma non corrisponde a questa azienda",
                ["qr.no_reconocido"]        = "QR non riconosciuto",

                ["offline.modo_emergencia"]     = "MODALITA EMERGENZA — NESSUNA CONNESSIONE",
                ["offline.sin_conexion_titulo"] = "⚠  Connessione al server persa",
                ["offline.sin_conexion_msg"]    = "Le timbrature non possono essere registrate senza connessione. ",
                ["offline.migrar_plan"]         = "Contatta il tuo amministratore per cambiare piano e attivare questa funzione.",
                ["offline.health_checking"]     = "verifica connessione...",
                ["offline.pendientes"]          = "in sospeso: ",

                ["main.pin_title"]    = "🔒  Timbratura con PIN",
                ["main.nro_legajo"]   = "N. Dipendente:",
                ["main.btn_fichar"]   = "Timbra",
                ["main.cambiar_pin"]  = "Cambia il mio PIN",
                ["main.btn_simular"]  = "Simula Timbratura",

                ["fichada.entrada"]              = "ENTRATA",
                ["fichada.salida"]               = "USCITA",
                ["fichada.bienvenido"]           = "Benvenuto",
                ["fichada.hasta_luego"]          = "Arrivederci",
                ["fichada.denegado_sucursal"]    = "Timbratura non consentita in questa filiale.",
                ["fichada.denegado_detalle"]     = "Timbratura non consentita. Potresti non avere i permessi per timbrare qui o l'Amministratore ha reindirizzato questo Terminale. Chiudi e riapri l'app.",
                ["fichada.huella_no_reconocida"] = "Impronta digitale non riconosciuta",
                ["fichada.error"]                = "Errore nella timbratura",
                ["fichada.unidad"]               = "timbratura/e",
                ["correccion.cambiar_a"]         = "Cambia a",
            },

            // ── FRANÇAIS ───────────────────────────────────────────────────
            ["fr"] = new Dictionary<string, string>
            {
                // FrmPIN
                ["pin.title"]            = "Changer le PIN",
                ["pin.vol_title"]        = "Changement de PIN",
                ["pin.nro_legajo"]       = "N° Employe :",
                ["pin.actual"]           = "PIN actuel :",
                ["pin.nuevo"]            = "Nouveau PIN :",
                ["pin.confirmar"]        = "Confirmer PIN :",
                ["pin.confirmar_short"]  = "Confirmer :",
                ["pin.guardar"]          = "Enregistrer PIN",
                ["pin.cambiar"]          = "Changer PIN",
                ["btn.cancelar"]         = "Annuler",
                ["btn.cerrar"]           = "Fermer",
                ["pin.min_length"]       = "Le PIN doit comporter au moins 4 chiffres.",
                ["pin.nuevo_min_length"] = "Le nouveau PIN doit comporter au moins 4 chiffres.",
                ["pin.no_match"]         = "Les PINs ne correspondent pas.",
                ["pin.nuevos_no_match"]  = "Les nouveaux PINs ne correspondent pas.",
                ["pin.save_error"]       = "Erreur lors de l'enregistrement du PIN. Reessayez.",
                ["pin.debe_diferente"]   = "Le nouveau PIN doit etre different de l'actuel.",
                ["pin.ingrese_actual"]   = "Saisissez votre PIN actuel.",
                ["pin.ingrese_legajo"]   = "Saisissez le numero d'employe.",
                ["pin.ingrese_pin"]      = "Saisissez le PIN.",
                ["pin.actual_incorrecto"]= "Le PIN actuel est incorrect.",
                ["pin.cambiado_ok"]      = "PIN change avec succes.",
                ["pin.msg_cambio_pin_title"] = "Vous devez creer un PIN pour pointer.\nSaisissez un PIN de 4 a 6 chiffres.",
                ["pin.msg_pin_expirado"] = "Votre PIN a expire.\nSaisissez un nouveau PIN de 4 a 6 chiffres.",

                ["legajo.no_encontrado"]             = "Employe introuvable.",
                ["legajo.sin_pin"]                   = "Cet employe n'a pas de PIN attribue.",
                ["legajo.sin_pin_offline"]           = "Cet employe n'a pas de PIN. Indisponible en mode urgence.",
                ["legajo.cambio_pin_offline"]        = "Changement de PIN requis. Indisponible en mode urgence.",
                ["legajo.pin_incorrecto"]            = "PIN incorrect.",
                ["legajo.pin_expirado_offline"]      = "PIN expire. Changement indisponible en mode urgence.",
                ["legajo.admin_requiere_cambio"]     = "L'administrateur exige que vous changiez votre PIN.",
                ["legajo.sin_pin_crear"]             = "Cet employe n'a pas de PIN attribue.\nVoulez-vous en creer un maintenant ?",
                ["legajo.pin_creado"]                = "PIN cree. Saisissez votre PIN pour pointer.",
                ["legajo.pin_cambiado_re_ingrese"]   = "PIN change. Saisissez votre nouveau PIN pour pointer.",
                ["legajo.pin_expirado_cambiar"]      = "Votre PIN a expire. Vous devez le changer pour continuer.",
                ["legajo.seleccione"]                = "Selectionnez un employe.",
                ["legajo.error_cargando"]            = "Erreur lors du chargement des employes : ",

                ["estado.buscando_lector"]  = "Recherche du lecteur d'empreintes...",
                ["estado.sin_lector"]       = "Aucun lecteur d'empreintes detecte.",
                ["estado.coloque_dedo"]     = "Posez votre doigt · en attente",
                ["estado.presente_qr"]      = "Presentez votre QR devant la camera",
                ["estado.lector_conectado"] = "Lecteur connecte · posez votre doigt",
                ["estado.verificando"]      = "Lecture empreinte · maintenez appuye",
                ["estado.registro_exitoso"] = "Empreinte reconnue",
                ["estado.hint_approach"]    = "Detection du doigt · ne bougez pas",
                ["qr.no_empresa"]           = "QR lu mais ne correspond pas a cette entreprise",
                ["qr.no_reconocido"]        = "QR non reconnu",

                ["offline.modo_emergencia"]     = "MODE URGENCE — SANS CONNEXION",
                ["offline.sin_conexion_titulo"] = "⚠  Connexion au serveur perdue",
                ["offline.sin_conexion_msg"]    = "Les pointages ne peuvent pas etre enregistres sans connexion. ",
                ["offline.migrar_plan"]         = "Contactez votre administrateur pour changer de forfait et activer cette fonctionnalite.",
                ["offline.health_checking"]     = "verification de la connexion...",
                ["offline.pendientes"]          = "en attente : ",

                ["main.pin_title"]    = "🔒  Pointage par PIN",
                ["main.nro_legajo"]   = "N° Employé :",
                ["main.btn_fichar"]   = "Pointer",
                ["main.cambiar_pin"]  = "Changer mon PIN",
                ["main.btn_simular"]  = "Simuler Pointage",

                ["fichada.entrada"]              = "ENTRÉE",
                ["fichada.salida"]               = "SORTIE",
                ["fichada.bienvenido"]           = "Bienvenue",
                ["fichada.hasta_luego"]          = "Au revoir",
                ["fichada.denegado_sucursal"]    = "Pointage non autorisé dans cette succursale.",
                ["fichada.denegado_detalle"]     = "Pointage non autorisé. Vous n'avez peut-être pas les permissions ou l'Administrateur a redirigé ce Terminal. Fermez et rouvrez l'application.",
                ["fichada.huella_no_reconocida"] = "Empreinte digitale non reconnue",
                ["fichada.error"]                = "Erreur de pointage",
                ["fichada.unidad"]               = "pointage(s)",
                ["correccion.cambiar_a"]         = "Changer en",
            },

            // ── DEUTSCH ────────────────────────────────────────────────────
            ["de"] = new Dictionary<string, string>
            {
                // FrmPIN
                ["pin.title"]            = "PIN ändern",
                ["pin.vol_title"]        = "PIN-Änderung",
                ["pin.nro_legajo"]       = "Mitarbeiter-Nr.:",
                ["pin.actual"]           = "Aktuelle PIN:",
                ["pin.nuevo"]            = "Neue PIN:",
                ["pin.confirmar"]        = "PIN bestätigen:",
                ["pin.confirmar_short"]  = "Bestätigen:",
                ["pin.guardar"]          = "PIN speichern",
                ["pin.cambiar"]          = "PIN ändern",
                ["btn.cancelar"]         = "Abbrechen",
                ["btn.cerrar"]           = "Schließen",
                ["pin.min_length"]       = "Die PIN muss mindestens 4 Ziffern haben.",
                ["pin.nuevo_min_length"] = "Die neue PIN muss mindestens 4 Ziffern haben.",
                ["pin.no_match"]         = "Die PINs stimmen nicht überein.",
                ["pin.nuevos_no_match"]  = "Die neuen PINs stimmen nicht überein.",
                ["pin.save_error"]       = "Fehler beim Speichern der PIN. Versuchen Sie es erneut.",
                ["pin.debe_diferente"]   = "Die neue PIN muss sich von der aktuellen unterscheiden.",
                ["pin.ingrese_actual"]   = "Geben Sie Ihre aktuelle PIN ein.",
                ["pin.ingrese_legajo"]   = "Geben Sie die Mitarbeiternummer ein.",
                ["pin.ingrese_pin"]      = "Geben Sie die PIN ein.",
                ["pin.actual_incorrecto"]= "Die aktuelle PIN ist falsch.",
                ["pin.cambiado_ok"]      = "PIN erfolgreich geändert.",
                ["pin.msg_cambio_pin_title"] = "Sie müssen eine PIN zum Erfassen erstellen.\nGeben Sie eine PIN mit 4 bis 6 Ziffern ein.",
                ["pin.msg_pin_expirado"] = "Ihre PIN ist abgelaufen.\nGeben Sie eine neue PIN mit 4 bis 6 Ziffern ein.",

                ["legajo.no_encontrado"]             = "Mitarbeiter nicht gefunden.",
                ["legajo.sin_pin"]                   = "Dieser Mitarbeiter hat keine PIN zugewiesen.",
                ["legajo.sin_pin_offline"]           = "Dieser Mitarbeiter hat keine PIN. Im Notfallmodus nicht verfügbar.",
                ["legajo.cambio_pin_offline"]        = "PIN-Änderung erforderlich. Im Notfallmodus nicht verfügbar.",
                ["legajo.pin_incorrecto"]            = "Falsche PIN.",
                ["legajo.pin_expirado_offline"]      = "PIN abgelaufen. Änderung im Notfallmodus nicht verfügbar.",
                ["legajo.admin_requiere_cambio"]     = "Der Administrator verlangt die Änderung Ihrer PIN.",
                ["legajo.sin_pin_crear"]             = "Dieser Mitarbeiter hat keine PIN zugewiesen.\nMöchten Sie jetzt eine erstellen?",
                ["legajo.pin_creado"]                = "PIN erstellt. Geben Sie Ihre PIN zum Erfassen ein.",
                ["legajo.pin_cambiado_re_ingrese"]   = "PIN geändert. Geben Sie Ihre neue PIN zum Erfassen ein.",
                ["legajo.pin_expirado_cambiar"]      = "Ihre PIN ist abgelaufen. Sie müssen sie ändern, um fortzufahren.",
                ["legajo.seleccione"]                = "Wählen Sie einen Mitarbeiter.",
                ["legajo.error_cargando"]            = "Fehler beim Laden der Mitarbeiter: ",

                ["estado.buscando_lector"]  = "Suche Fingerabdruckleser...",
                ["estado.sin_lector"]       = "Kein Fingerabdruckleser erkannt.",
                ["estado.coloque_dedo"]     = "Finger auflegen · bereit",
                ["estado.presente_qr"]      = "Halten Sie Ihren QR-Code vor die Kamera",
                ["estado.lector_conectado"] = "Leser verbunden · Finger auflegen",
                ["estado.verificando"]      = "Lese Fingerabdruck · halten Sie gedrückt",
                ["estado.registro_exitoso"] = "Fingerabdruck erkannt",
                ["estado.hint_approach"]    = "Finger erkannt · nicht bewegen",
                ["qr.no_empresa"]           = "QR gelesen, gehört aber nicht zu diesem Unternehmen",
                ["qr.no_reconocido"]        = "QR nicht erkannt",

                ["offline.modo_emergencia"]     = "NOTFALLMODUS — KEINE VERBINDUNG",
                ["offline.sin_conexion_titulo"] = "⚠  Verbindung zum Server verloren",
                ["offline.sin_conexion_msg"]    = "Erfassungen können ohne Verbindung nicht registriert werden. ",
                ["offline.migrar_plan"]         = "Wenden Sie sich an Ihren Administrator, um den Tarif zu wechseln und diese Funktion zu aktivieren.",
                ["offline.health_checking"]     = "Verbindungsprüfung...",
                ["offline.pendientes"]          = "ausstehend: ",

                ["main.pin_title"]    = "🔒  Erfassung per PIN",
                ["main.nro_legajo"]   = "Mitarbeiter-Nr.:",
                ["main.btn_fichar"]   = "Erfassen",
                ["main.cambiar_pin"]  = "Meine PIN ändern",
                ["main.btn_simular"]  = "Erfassung simulieren",

                ["fichada.entrada"]              = "EINGANG",
                ["fichada.salida"]               = "AUSGANG",
                ["fichada.bienvenido"]           = "Willkommen",
                ["fichada.hasta_luego"]          = "Auf Wiedersehen",
                ["fichada.denegado_sucursal"]    = "Erfassung in dieser Niederlassung nicht erlaubt.",
                ["fichada.denegado_detalle"]     = "Erfassung nicht erlaubt. Möglicherweise haben Sie keine Berechtigung oder der Administrator hat dieses Terminal umgeleitet. Schließen Sie die App und starten Sie sie neu.",
                ["fichada.huella_no_reconocida"] = "Fingerabdruck nicht erkannt",
                ["fichada.error"]                = "Erfassungsfehler",
                ["fichada.unidad"]               = "Erfassung(en)",
                ["correccion.cambiar_a"]         = "Ändern zu",
            },
        };
    }
}
