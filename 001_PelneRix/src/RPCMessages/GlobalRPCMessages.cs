/*
 * Gives names to a fixed set of unsigned 32-bit codes, all declared as public constants of one
 * static class with no state and no methods. The codes fall into ranges. Most ranges start at
 * 1879048192 plus a whole multiple of 4096, and two later runs start at 1879375872 and 1962934272.
 * Read top to bottom, every value is larger than the one before it. So no two names share a code,
 * and any of them can sit together as case labels in one switch.
 */
namespace PelneRix.RPCMessages
{
    /// <summary>
    /// Being static, the class cannot be instantiated and is reached only through its type name, as
    /// in GlobalRPCMessages.UM_LOGIN_REQUEST. Each member is const, so the C# compiler copies its
    /// number into every place that uses it at build time. Code in another assembly keeps the old
    /// number until it is rebuilt. The largest value, 1962934300, is below int.MaxValue of
    /// 2147483647, so casting any of these to int keeps the same positive number.
    /// </summary>
    public static class GlobalRPCMessages
    {
        /// <summary>
        /// First range. 1879048192 is 0x70000000, and each later range start up to 1879126016 adds
        /// 0x1000, that is 4096, to the one before it. This range holds three values at offsets 0,
        /// 1 and 2, which leaves 4093 numbers free before 1879052288 opens the next range.
        /// </summary>
        public const uint UM_RPC_INITIALIZE = 1879048192;
        public const uint UM_RPC_FINALIZE = 1879048193;
        public const uint UM_RPC_EXECUTE = 1879048194;
        /// <summary>
        /// Second range starts at 1879048192 + 4096 = 1879052288, with offsets 0 to 73 running
        /// without a break. It is the largest range in the file, with 89 names. Each value is its
        /// offset added to 1879052288; for example, UM_TABLE_REGISTER at offset 4 gives 1879052292.
        /// </summary>
        public const uint UM_TABLE_HEADER_LITERALS = 1879052288;
        public const uint UM_TABLE_HEADER_LITERALS_ERROR = 1879052289;
        public const uint UM_TABLE_HEADER_DATATYPES = 1879052290;
        public const uint UM_TABLE_HEADER_DATATYPES_ERROR = 1879052291;
        public const uint UM_TABLE_REGISTER = 1879052292;
        public const uint UM_TABLE_REGISTER_ERROR = 1879052293;
        public const uint UM_TABLE_GET_HEADER_LITERALS = 1879052294;
        public const uint UM_TABLE_GET_HEADER_DATATYPES = 1879052295;
        public const uint UM_TABLE_GET_REGISTER = 1879052296;
        public const uint UM_TABLE_DELETE_RECORD_SUCCESS = 1879052297;
        public const uint UM_TABLE_INSERT_RECORD_SUCCESS = 1879052298;
        public const uint UM_TABLE_UPDATE_RECORD_SUCCESS = 1879052299;
        public const uint UM_TABLE_DELETE_RECORD_ERROR = 1879052300;
        public const uint UM_TABLE_INSERT_RECORD_ERROR = 1879052301;
        public const uint UM_TABLE_UPDATE_RECORD_ERROR = 1879052302;
        public const uint UM_TABLE_REGISTER_NOT_EXISTS = 1879052303;
        public const uint UM_TABLE_GET_BLOB_FIELD = 1879052304;
        public const uint UM_TABLE_BLOB_FIELD = 1879052305;
        public const uint UM_TABLE_GET_BLOB_FIELD_ERROR = 1879052306;
        public const uint UM_TABLE_RECORD_NOT_SELECTED = 1879052307;
        public const uint UM_TABLE_ACCESS_DENIED = 1879052308;
        public const uint UM_TABLE_EMPTY_DEFAULTS = 1879052309;
        public const uint UM_TABLE_GET_DEFAULTS = 1879052310;
        public const uint UM_TABLE_DEFAULTS = 1879052311;
        public const uint UM_TABLE_DEFAULTS_ERROR = 1879052312;
        public const uint UM_TABLE_NOT_INITIATED = 1879052313;
        public const uint UM_TABLE_PRINT_INITIATED = 1879052314;
        public const uint UM_TABLE_SET_PARAMS = 1879052315;
        public const uint UM_TABLE_SET_PARAMS_OK = 1879052316;
        public const uint UM_TABLE_GET_RELATIONED_FIELD = 1879052317;
        public const uint UM_TABLE_RELATIONED_FIELD = 1879052318;
        public const uint UM_TABLE_FIELD_FOR_DESC_PANEL = 1879052319;
        public const uint UM_TABLE_GET_WORKFLOW_CANDO = 1879052320;
        public const uint UM_TABLE_GET_WORKFLOW_CANDO_OK = 1879052321;
        public const uint UM_TABLE_GET_WORKFLOW_VIEW_FD = 1879052322;
        public const uint UM_TABLE_GET_WORKFLOW_VIEW_FD_OK = 1879052323;
        public const uint UM_TABLE_GET_WORKFLOW_FD_BASE = 1879052324;
        public const uint UM_TABLE_GET_WORKFLOW_ORIGINAL_VL = 1879052325;
        public const uint UM_TABLE_GET_WORKFLOW_MULTI_COL_OPT = 1879052326;
        public const uint UM_TABLE_GET_WORKFLOW_DATABASE_VL = 1879052327;
        public const uint UM_TABLE_DIFFERENCES = 1879052328;
        public const uint UM_TABLE_REMAKE_QUERY_BY_KEY = 1879052329;
        public const uint UM_TABLE_REMAKE_QUERY_BY_KEY_OK = 1879052330;
        public const uint UM_TABLE_UPPER_CASE_ONLY = 1879052331;
        public const uint UM_TABLE_INSERT_RECORD_SUCCESS_NOREFRESH = 1879052332;
        public const uint UM_TABLE_IS_NATURALIZED = 1879052333;
        public const uint UM_TABLE_NOT_IS_NATURALIZED = 1879052334;
        public const uint UM_TABLE_GET_CONDITIONAL_DEFAULT_FIELDS = 1879052335;
        public const uint UM_TABLE_GET_MONITOR_CALCS = 1879052336;
        public const uint UM_TABLE_MONITOR_CALCS = 1879052337;
        public const uint UM_TABLE_GET_MONITOR_INSTRUCTIONS = 1879052338;
        public const uint UM_TABLE_MONITOR_INSTRUCTIONS = 1879052339;
        public const uint UM_TABLE_GET_MONITOR_CONDITIONS = 1879052340;
        public const uint UM_TABLE_MONITOR_CONDITIONS = 1879052341;
        public const uint UM_TABLE_GET_QUERIESREPORTS = 1879052342;
        public const uint UM_TABLE_GET_QUERIESREPORTS_OK = 1879052343;
        public const uint UM_TABLE_GET_FIELDS_INFORMATION = 1879052344;
        public const uint UM_TABLE_GET_OCORRENCIAS = 1879052345;
        public const uint UM_TABLE_SET_MONITOR_REMUN = 1879052346;
        public const uint UM_TABLE_GET_MONITOR_REMUN_CALCS = 1879052347;
        public const uint UM_TABLE_GET_MONITOR_REMUN_INSTRUCTIONS = 1879052348;
        public const uint UM_TABLE_GET_MONITOR_REMUN_CONDITIONS = 1879052349;
        public const uint UM_TABLE_GET_FIELDS_REMUN_INFORMATION = 1879052350;
        public const uint UM_TABLE_GET_OCORRENCIAS_REMUN = 1879052351;
        public const uint UM_TABLE_GET_CONDITIONAL_LOOKUP = 1879052352;
        public const uint UM_LOOKUP_PARAMS = 1879052353;
        public const uint UM_DISABLE_MULTILANGUAGE_CONTROL = 1879052354;
        public const uint UM_PROCESS_PRE_CONSISTENCY = 1879052355;
        public const uint UM_GET_LANGUAGELIST = 1879052356;
        public const uint UM_HAS_SUBPASTAS = 1879052357;
        public const uint UM_HAS_SUBPASTAS_OK = 1879052358;
        public const uint UM_AUTOBLOB_SET = 1879052359;
        public const uint UM_AUTOBLOB_SET_OK = 1879052360;
        public const uint UM_TABLE_SET_WORKFLOW_CHILD_WIZARD_MODE = 1879052361;
        /// <summary>
        /// Numbering jumps here from 1879052361 to 1879052368, so no constant in this class holds
        /// 1879052362 through 1879052367. From this name the range runs without a break to offset
        /// 94 at 1879052382. That is why its 89 names cover a span of 95 numbers.
        /// </summary>
        public const uint UM_TABLE_WORKFLOW_FINISH_WIZARD = 1879052368;
        public const uint UM_TABLE_GET_SERVER_WARNINGS = 1879052369;
        public const uint UM_TABLE_SET_CT_PARAMETERS = 1879052370;
        public const uint UM_TABLE_SET_WORKFLOW_WIZARD_MODE = 1879052371;
        public const uint UM_GET_PERMISSION_ALL_NULLS = 1879052372;
        public const uint UM_TABLE_REFRESH_SINGLE_RECORD = 1879052373;
        public const uint UM_LOOKUP_GET_DESCRIPTIONS = 1879052374;
        public const uint UM_LOOKUP_GET_DESCRIPTIONS_ERROR = 1879052375;
        public const uint UM_TABLE_GET_ETAPA_HELP = 1879052376;
        public const uint UM_TABLE_GET_CHECKLIST_HELP = 1879052377;
        public const uint UM_ESPECIFIC_DISABLE_FIELDS = 1879052378;
        public const uint UM_GET_WARNING_MESSAGES = 1879052379;
        public const uint UM_GET_TREAT_SOBREPS = 1879052380;
        public const uint UM_TABLE_GET_ORIGINAL_VL = 1879052381;
        public const uint UM_NO_SOBREPS = 1879052382;
        /// <summary>
        /// Third range starts at 1879048192 + 2 × 4096 = 1879056384 and runs to 1879056460, offset
        /// 76. It spans 77 numbers but holds 76 names, because one number in the middle is skipped.
        /// </summary>
        public const uint UM_GRID_PRINT_REQUEST = 1879056384;
        public const uint UM_GRID_INITIALIZE = 1879056385;
        public const uint UM_GRID_INITIALIZED = 1879056386;
        public const uint UM_GRID_INITIALIZE_ERROR = 1879056387;
        public const uint UM_GRID_GET_LITERALS = 1879056388;
        public const uint UM_GRID_GET_LITERALS_ERROR = 1879056389;
        public const uint UM_GRID_LITERALS = 1879056390;
        public const uint UM_GRID_GET_RECORDS = 1879056391;
        public const uint UM_GRID_SET_PARAMS = 1879056392;
        public const uint UM_GRID_SET_PARAMS_OK = 1879056393;
        public const uint UM_GRID_GET_CUSTOMFIELDS = 1879056394;
        public const uint UM_GRID_SET_CUSTOMFIELDS = 1879056395;
        public const uint UM_GRID_TRANS_PROCESSOSSELECOES = 1879056396;
        public const uint UM_GRID_UNDO_CUSTOMFIELDS = 1879056397;
        public const uint UM_GRID_REFRESH = 1879056398;
        public const uint UM_GRID_REFRESH_OK = 1879056399;
        public const uint UM_GRID_REFRESH_CURRENTPAGE = 1879056400;
        public const uint UM_GRID_GET_RECORDS_ERROR = 1879056401;
        public const uint UM_GRID_RECORDS = 1879056402;
        public const uint UM_GRID_SET_FILTER = 1879056403;
        public const uint UM_GRID_SET_FILTER_ERROR = 1879056404;
        public const uint UM_GRID_SET_FILTER_OK = 1879056405;
        public const uint UM_GRID_FILTER_CLEAR = 1879056406;
        public const uint UM_GRID_FILTER_CLEARED = 1879056407;
        public const uint UM_GRID_NOT_INITIATED = 1879056408;
        public const uint UM_GRID_DELETE_RECORD = 1879056409;
        public const uint UM_GRID_SET_MAX_PAGE = 1879056410;
        public const uint UM_GRID_DELETE_OK = 1879056411;
        public const uint UM_GRID_DELETE_ERROR = 1879056412;
        public const uint UM_GRID_RECORDS_EOF = 1879056413;
        public const uint UM_GRID_FIND_KEY = 1879056414;
        public const uint UM_GRID_FIND_KEY_OK = 1879056415;
        public const uint UM_GRID_FIND_KEY_FAIL = 1879056416;
        public const uint UM_GRID_REBUILD_ORDER = 1879056417;
        public const uint UM_GRID_REBUILD_ORDER_OK = 1879056418;
        public const uint UM_GRID_INSERT_RECORD = 1879056419;
        public const uint UM_GRID_INSERT_OK = 1879056420;
        public const uint UM_GRID_INSERT_ERROR = 1879056421;
        public const uint UM_GRID_UPDATE_DATA = 1879056422;
        public const uint UM_GRID_UPDATE_DATA_OK = 1879056423;
        public const uint UM_GRID_GET_CURSOR_COUNT = 1879056424;
        public const uint UM_GRID_GET_CURSOR_COUNT_OK = 1879056425;
        public const uint UM_GRID_GET_BLOB_FIELD = 1879056426;
        public const uint UM_GRID_BLOB_FIELD_OK = 1879056427;
        public const uint UM_GRID_EXPORT_RESULT_SET = 1879056428;
        public const uint UM_GRID_RESULT_SET_EXPORTED = 1879056429;
        public const uint UM_GRID_ONEFORMANY_SELECT_ALL = 1879056430;
        public const uint UM_GRID_ONEFORMANY_DESELECT_ALL = 1879056431;
        public const uint UM_GRID_ONEFORMANY_SELECT_ALL_OK = 1879056432;
        public const uint UM_GRID_ONEFORMANY_FAZ_VIZUALIZACAO = 1879056433;
        public const uint UM_GRID_ONEFORMANY_DESFAZ_VIZUALIZACAO = 1879056434;
        public const uint UM_GRID_ONEFORMANY_FAZDESFAZ_VIZUALIZACAO_OK = 1879056435;
        public const uint UM_GRID_CALENDAR_GET_DESCRIPTION_FIELDS = 1879056436;
        public const uint UM_INITIALIZE_GRID_FOCUSED = 1879056437;
        public const uint UM_GET_FIELD_DESC_GRID_FOCUSED = 1879056438;
        public const uint UM_GET_DATA_GRID_FOCUSED = 1879056439;
        public const uint UM_GET_GRID_FOR_CUSTOMIZATION = 1879056440;
        public const uint UM_GET_READ_FLEX_GRID = 1879056441;
        public const uint UM_CAN_EXECUTE_DML_COMMANDS = 1879056442;
        public const uint UM_GRID_GET_SQL_COMMAND = 1879056443;
        public const uint UM_GRID_EXPORT_XLS = 1879056444;
        public const uint UM_GRID_GET_DESC_FOR_CODE = 1879056445;
        /// <summary>
        /// The value before this one is 1879056445, so 1879056446 belongs to no name in this class.
        /// This constant resumes the sequence at 1879056447, offset 63 from the range start.
        /// </summary>
        public const uint UM_GRID_SET_OR_CLEAR_FILTER = 1879056447;
        public const uint UM_GRID_ONEFORMANY_BTNCHECK = 1879056448;
        public const uint UM_GRID_ONEFORMANY_BTNUNCHECK = 1879056449;
        public const uint UM_GRID_ONEFORMANY_CHECK_UNCHECK_OK = 1879056450;
        public const uint UM_GRID_ONEFORMANY_OTHER_INFORMATIONS = 1879056451;
        public const uint UM_GET_TOTAL_SAVE_ITEMS = 1879056452;
        public const uint UM_GRID_PROCESSOSSELECOES_RPTID = 1879056453;
        public const uint UM_GRID_IMPORT_XLS = 1879056454;
        public const uint UM_GRID_EXPORT_RESULT_SET_ASSINCRONO = 1879056455;
        public const uint UM_GRID_EMPTY = 1879056456;
        public const uint UM_GRID_EXECUTE_SEND_KEY = 1879056457;
        public const uint UM_GRID_EXECUTE_SEND_KEY_OK = 1879056458;
        public const uint UM_GRID_GET_XML_DATAPACKET = 1879056459;
        public const uint UM_GRID_EXPORT_BLOCK_XLS = 1879056460;
        /// <summary>
        /// Fourth range starts at 1879056384 + 4096 = 1879060480. Its 24 names take offsets 0 to 23
        /// with no skipped number and end at 1879060503, so 1879060504 is the first number after it
        /// that no name here holds.
        /// </summary>
        public const uint UM_PRINTERS_GET_USERS_REPORTS = 1879060480;
        public const uint UM_PRINTERS_REPORTLIST_REQUEST = 1879060481;
        public const uint UM_PRINTERS_GET_PRINTER_SETUP = 1879060482;
        public const uint UM_PRINTERS_GET_PRINTER_SETUP_RESULT = 1879060483;
        public const uint UM_PRINTERS_PRINT_USER_REPORT = 1879060484;
        public const uint UM_PRINTERS_PRINTING_PROGRESS = 1879060485;
        public const uint UM_PRINTERS_DELETE_USER_REPORT = 1879060486;
        public const uint UM_PRINTERS_OPEN_REPORTFILE = 1879060487;
        public const uint UM_PRINTERS_OPEN_REQUEST = 1879060488;
        public const uint UM_PRINTERS_CLOSE_REPORTFILE = 1879060489;
        public const uint UM_PRINTERS_CLOSE_REQUEST = 1879060490;
        public const uint UM_PRINTERS_GET_REPORT_PAGE = 1879060491;
        public const uint UM_PRINTERS_GET_PAGE_REQUEST = 1879060492;
        public const uint UM_PRINTERS_GET_REPORT_NOPAGE_ERROR = 1879060493;
        public const uint UM_PRINTERS_GET_USERS_DIRECTORIES = 1879060494;
        public const uint UM_PRINTERS_DIRLIST_REQUEST = 1879060495;
        public const uint UM_PRINTERS_GET_SOURCE_DIRECTORY = 1879060496;
        public const uint UM_PRINTERS_GET_SOURCE_DIRECTORY_RESULT = 1879060497;
        public const uint UM_PRINTERS_CONVERTING_FILE = 1879060498;
        public const uint UM_PRINTERS_REPORT_ERROR = 1879060499;
        public const uint UM_PRINTERS_GET_FILE_DIRECTORY = 1879060500;
        public const uint UM_PRINTERS_GET_FILE_DIRECTORY_RESULT = 1879060501;
        public const uint UM_PRINTERS_COPY_REPORT = 1879060502;
        public const uint UM_PRINTERS_GET_COMPLETE_REPORT = 1879060503;
        /// <summary>
        /// Fifth range starts at 1879060480 + 4096 = 1879064576. Offsets 0 through 25 run without a
        /// break, up to 1879064601 for UM_TREEVIEW_GET_FOUNDEDITEM_MAP_REFRESH.
        /// </summary>
        public const uint UM_GET_TREEVIEW_FIRST_LIST = 1879064576;
        public const uint UM_GET_TREEVIEW_NEXT_LIST = 1879064577;
        public const uint UM_GET_TREEVIEW_PRIOR_LIST = 1879064578;
        public const uint UM_GET_TREEVIEW_ROOT_LIST = 1879064579;
        public const uint UM_SET_TREEVIEW_LINE_PER_BLOCK = 1879064580;
        public const uint UM_GET_TREEVIEW_MAX_LEVEL = 1879064581;
        public const uint UM_TREEVIEW_INITIALIZE = 1879064582;
        public const uint UM_TREEVIEW_FINALIZE = 1879064583;
        public const uint UM_TREEVIEW_CURSOR_END = 1879064584;
        public const uint UM_TREEVIEW_SET_LEVEL_FILTER = 1879064585;
        public const uint UM_TREEVIEW_STARTLEVEL_ERROR = 1879064586;
        public const uint UM_TREEVIEW_SET_SEARCH_STATE = 1879064587;
        public const uint UM_GET_TREEVIEW_LAST_LIST = 1879064588;
        public const uint UM_TREEVIEW_PRINTCHART = 1879064589;
        public const uint UM_TREEVIEW_CHARTOPTIONS = 1879064590;
        public const uint UM_TREEVIEW_ITEM_NOT_FOUND = 1879064591;
        public const uint UM_TREEVIEW_ITEM_FOUND = 1879064592;
        public const uint UM_TREEVIEW_FINDITEM = 1879064593;
        public const uint UM_TREEVIEW_FINDNEXTITEM = 1879064594;
        public const uint UM_TREEVIEW_GET_FIND_GRID = 1879064595;
        public const uint UM_TREEVIEW_FIND_GRID = 1879064596;
        public const uint UM_TREEVIEW_GET_FOUNDEDITEM_MAP = 1879064597;
        public const uint UM_TREEVIEW_FOUNDEDITEM_MAP = 1879064598;
        public const uint UM_TREEVIEW_GET_HEADER = 1879064599;
        public const uint UM_TREEVIEW_HEADER = 1879064600;
        public const uint UM_TREEVIEW_GET_FOUNDEDITEM_MAP_REFRESH = 1879064601;
        /// <summary>
        /// The sequence jumps from 1879064601 to 1879064608 here, so no name in this class holds
        /// 1879064602 through 1879064607. This last name of the range sits at offset 32, so 27
        /// names cover a span of 33 numbers.
        /// </summary>
        public const uint UM_TREEVIEW_GET_TREEDESCRIPTIONS_FROM_CODE = 1879064608;
        /// <summary>
        /// Sixth range starts at 1879064576 + 4096 = 1879068672. Offsets 0 to 57 run without a
        /// break, ending at 1879068729 for UM_SET_GENERATE_REPORT_TO_COMPARE. In all, 67 names fall
        /// in this range, and the last one is at 1879068745.
        /// </summary>
        public const uint UM_LOGIN_REQUEST = 1879068672;
        public const uint UM_LOGIN_CHANGE_DEFAULT_PWD = 1879068673;
        public const uint UM_LOGIN_CHANGE_EXPIRED_PWD = 1879068674;
        public const uint UM_LOGIN_LOGGED = 1879068675;
        public const uint UM_LOGIN_INCORRECT_PWD = 1879068676;
        public const uint UM_LOGIN_USER_NOT_EXIST = 1879068677;
        public const uint UM_LOGIN_USER_NOT_ACTIVE = 1879068678;
        public const uint UM_LOGIN_AREA_NOT_EXIST = 1879068679;
        public const uint UM_LOGIN_CHANGE_ERROR_MASK = 1879068680;
        public const uint UM_LOGIN_CHANGE_ERROR_REPEATED = 1879068681;
        public const uint UM_LOGIN_JUST_LOGGED = 1879068682;
        public const uint UM_LOGIN_IN_LOCKED_STATE = 1879068683;
        public const uint UM_LOGIN_LOGOFF = 1879068684;
        public const uint UM_LOGIN_INVALID_AREA = 1879068685;
        public const uint UM_LOGIN_RETYPED_PASSWORD_ERROR = 1879068686;
        public const uint UM_LOGIN_MAX_TRIES_REACHED = 1879068687;
        public const uint UM_LOGIN_CHANGE_ERROR_MIN_PASSWORD = 1879068688;
        public const uint UM_LOGIN_AREA_NOT_UPDATE = 1879068689;
        public const uint UM_LOGIN_AREA_NOT_INITIALIZED_OR_EXISTS = 1879068690;
        public const uint UM_LOGIN_AREA_OK = 1879068691;
        public const uint UM_LOGIN_GROUP_DEACTIVATED = 1879068692;
        public const uint UM_LOGIN_PERSDATA_TRANSFER = 1879068693;
        public const uint UM_LOGIN_PERSDATA_OK = 1879068694;
        public const uint UM_LOGIN_PERSDATA_ERROR_CPF = 1879068695;
        public const uint UM_LOGIN_PERSDATA_ERROR_NAS = 1879068696;
        public const uint UM_LOGIN_PERSDATA_ERROR_ADM = 1879068697;
        public const uint UM_LOGIN_PERSDATA_ERROR_USR = 1879068698;
        public const uint UM_LOGIN_PERSDATA_ERROR_GRPUSR = 1879068699;
        public const uint UM_NTLM_LOGIN_REQUEST = 1879068700;
        public const uint UM_NTLM_LOGIN_CONTINUE = 1879068701;
        public const uint UM_LOGIN_REGISTER_DATA = 1879068702;
        public const uint UM_LOGIN_REGISTER_DATA_OK = 1879068703;
        public const uint UM_TALLARIO_GET_IDENTIFIER = 1879068704;
        public const uint UM_TALLARIO_IDENTIFIER = 1879068705;
        public const uint UM_TALLARIO_GET_RIGHTS = 1879068706;
        public const uint UM_TALLARIO_RIGHTS_ENABLED = 1879068707;
        public const uint UM_TALLARIO_VALIDE_CONTRATO = 1879068708;
        public const uint UM_TALLARIO_VALIDE_CONTRATO_OK = 1879068709;
        public const uint UM_GET_USER_INFORMATIONS = 1879068710;
        public const uint UM_SAVE_USER_INFORMATIONS = 1879068711;
        public const uint UM_GET_SERVER_INFORMATIONS = 1879068712;
        public const uint UM_BIOMETRIC_ENROLL_USER = 1879068713;
        public const uint UM_BIOMETRIC_VERIFY_USER = 1879068714;
        public const uint UM_GET_ADDITIONAL_AUTHENTICATION_TYPE = 1879068715;
        public const uint UM_GET_ADDITIONAL_SECURITY_CARD_CODE = 1879068716;
        public const uint UM_VALIDATE_ADDITIONAL_AUTHENTICATION = 1879068717;
        public const uint UM_REQUEST_ADDITIONAL_AUTHENTICATION = 1879068718;
        public const uint UM_CHECK_ADDITIONAL_AUTHENTICATION_NEEDED = 1879068719;
        public const uint UM_ADDITIONAL_AUTHENTICATION_NOT_NEEDED = 1879068720;
        public const uint UM_GET_ADDITIONAL_AUTHENTICATION_REQUEST_TYPE = 1879068721;
        public const uint UM_TALLARIO_GET_USER_ID = 1879068722;
        public const uint UM_TALLARIO_GET_USER_ID_RESULT = 1879068723;
        public const uint UM_TRUSTED_LOGIN = 1879068724;
        public const uint UM_NTLM_AUTHENTICATION_SUPPORTED = 1879068725;
        public const uint UM_TALLARIO_HAS_RIGHTS = 1879068726;
        public const uint UM_TALLARIO_SET_SUPERUSER_RIGHTS = 1879068727;
        public const uint UM_TALLARIO_HAS_SUPERUSER_RIGHTS = 1879068728;
        public const uint UM_SET_GENERATE_REPORT_TO_COMPARE = 1879068729;
        /// <summary>
        /// Numbering jumps from 1879068729 to 1879068736, offset 64, so 1879068730 through
        /// 1879068735 match no name here.
        /// </summary>
        public const uint UM_LOGIN_BY_TICKET = 1879068736;
        public const uint UM_LOGIN_OPLUSUARIOCONTRATADO = 1879068737;
        public const uint UM_LOGIN_RESET_SENHA = 1879068738;
        /// <summary>
        /// The value before this one is 1879068738, so 1879068739 matches no name here. From
        /// 1879068740 the range runs without a break to 1879068745, offset 73.
        /// </summary>
        public const uint UM_LOGIN_SET_WEB_APPLICATION = 1879068740;
        public const uint UM_LOGIN_CHECK_SYSTEM_STATE = 1879068741;
        public const uint UM_TALLARIO_ENABLE_DISABLE_TRANSICAO_LPC = 1879068742;
        public const uint UM_GET_TERM = 1879068743;
        public const uint UM_ACCEPT_TERM = 1879068744;
        public const uint UM_LOGIN_NOT_CHANGE_PASSSWORD = 1879068745;
        /// <summary>
        /// Seventh range starts at 1879068672 + 4096 = 1879072768, with 12 names at offsets 0 to
        /// 11. The first six names are followed by six that repeat them with a _RESULT suffix. Each
        /// of these is exactly 6 above its partner; for example, 1879072768 pairs with 1879072774.
        /// </summary>
        public const uint UM_SHARED_AREA_GET_DIR_STRUCTURE = 1879072768;
        public const uint UM_SHARED_AREA_GET_FILE_LIST = 1879072769;
        public const uint UM_SHARED_AREA_MKDIR = 1879072770;
        public const uint UM_SHARED_AREA_DELFILE = 1879072771;
        public const uint UM_SHARED_AREA_RENARCHIEVE = 1879072772;
        public const uint UM_SHARED_AREA_DELDIRECTORY = 1879072773;
        public const uint UM_SHARED_AREA_GET_DIR_STRUCTURE_RESULT = 1879072774;
        public const uint UM_SHARED_AREA_GET_FILE_LIST_RESULT = 1879072775;
        public const uint UM_SHARED_AREA_MKDIR_RESULT = 1879072776;
        public const uint UM_SHARED_AREA_DELFILE_RESULT = 1879072777;
        public const uint UM_SHARED_AREA_RENARCHIEVE_RESULT = 1879072778;
        public const uint UM_SHARED_AREA_DELDIRECTORY_RESULT = 1879072779;
        /// <summary>
        /// Eighth range starts at 1879072768 + 4096 = 1879076864. Its 11 names take offsets 0 to 10
        /// without a break, ending at 1879076874.
        /// </summary>
        public const uint UM_WORKFLOW_GET_FIELDS = 1879076864;
        public const uint UM_WORKFLOW_GET_RECORD = 1879076865;
        public const uint UM_WORKFLOW_DELETE_RECORD = 1879076866;
        public const uint UM_WORKFLOW_INSERT_RECORD = 1879076867;
        public const uint UM_WORKFLOW_GET_QUERY_ITEMS = 1879076868;
        public const uint UM_WORKFLOW_QUERY_ITEMS = 1879076869;
        public const uint UM_WORKFLOW_PREPARE_GRID = 1879076870;
        public const uint UM_WORKFLOW_GRID_OK = 1879076871;
        public const uint UM_WORKFLOW_GET_LINKED_FORMS = 1879076872;
        public const uint UM_GET_WORKFLOW_FORMS = 1879076873;
        public const uint UM_PROCESS_GET_SCOPE_NAME = 1879076874;
        /// <summary>
        /// Ninth range starts at 1879076864 + 4096 = 1879080960. After the first range it is the
        /// smallest, with five names at offsets 0 to 4.
        /// </summary>
        public const uint UM_WORKFILES_GET_DIRECTORIES = 1879080960;
        public const uint UM_WORKFILES_COPY_FILE = 1879080961;
        public const uint UM_WORKFILES_GET_USER_FILES = 1879080962;
        public const uint UM_WORKFILES_DELETE_FILE = 1879080963;
        public const uint UM_WORKFILES_GET_FULL_PATHNAME = 1879080964;
        /// <summary>
        /// Tenth range starts at 1879080960 + 4096 = 1879085056. Its 13 names fill offsets 0 to 12
        /// without a break, ending at 1879085068.
        /// </summary>
        public const uint UM_TRANSACTION_EXECUTE_OK = 1879085056;
        public const uint UM_TRANSACTION_EXECUTE_ERROR = 1879085057;
        public const uint UM_TRANSACTION_NOT_EXISTS = 1879085058;
        public const uint UM_TRANSACTION_PERMISSION_DENIED = 1879085059;
        public const uint UM_TRANSACTION_WORKFLOW_CONTROLLED = 1879085060;
        public const uint UM_TRANSACTION_EXECUTE_OK_CLEAR = 1879085061;
        public const uint UM_TRANSACTION_EXECUTE_MESSAGE = 1879085062;
        public const uint UM_GET_TRANSACTIONS = 1879085063;
        public const uint UM_ENABLE_CHECK_TRANSACTIONS = 1879085064;
        public const uint UM_DISABLE_CHECK_TRANSACTIONS = 1879085065;
        public const uint UM_CHECK_TRANSACTION_ACCESS = 1879085066;
        public const uint UM_CHECK_TRANSACTION_ACCESS_OK = 1879085067;
        public const uint UM_CHECK_TRANSACTION_ACCESS_DENIED = 1879085068;
        /// <summary>
        /// Eleventh range starts at 1879085056 + 4096 = 1879089152, and offsets 0 to 18 run without
        /// a break. The six names at offsets 1 to 6 match the six at 7 to 12 except for GET_. So
        /// UM_EDITGRID_GET_NEXT_PAGE at 1879089154 sits exactly 6 below UM_EDITGRID_NEXT_PAGE at
        /// 1879089160.
        /// </summary>
        public const uint UM_EDITGRID_SET_PAGE_SIZE = 1879089152;
        public const uint UM_EDITGRID_GET_FIRST_PAGE = 1879089153;
        public const uint UM_EDITGRID_GET_NEXT_PAGE = 1879089154;
        public const uint UM_EDITGRID_GET_PRIOR_PAGE = 1879089155;
        public const uint UM_EDITGRID_GET_LAST_PAGE = 1879089156;
        public const uint UM_EDITGRID_GET_REFRESH_PAGE = 1879089157;
        public const uint UM_EDITGRID_GET_REFRESH_SINGLE_REC = 1879089158;
        public const uint UM_EDITGRID_FIRST_PAGE = 1879089159;
        public const uint UM_EDITGRID_NEXT_PAGE = 1879089160;
        public const uint UM_EDITGRID_PRIOR_PAGE = 1879089161;
        public const uint UM_EDITGRID_LAST_PAGE = 1879089162;
        public const uint UM_EDITGRID_REFRESH_PAGE = 1879089163;
        public const uint UM_EDITGRID_REFRESH_SINGLE_REC = 1879089164;
        public const uint UM_EDITGRID_FIELD_NOTIFICATION_LIST = 1879089165;
        public const uint UM_EDITGRID_FIELD_CHANGED = 1879089166;
        public const uint UM_EDITGRID_EMPTY_TABLE = 1879089167;
        public const uint UM_EDITGRID_GETFIXEDCOLS = 1879089168;
        public const uint UM_EDITGRID_FIELD_DESCRICAO_CUSTOMIZADA_LIST = 1879089169;
        public const uint UM_EDITGRID_WEB_PREPARE_QUERYDATA = 1879089170;
        /// <summary>
        /// Twelfth range starts at 1879089152 + 4096 = 1879093248. Its 17 names take offsets 0 to
        /// 16 without a break, ending at 1879093264.
        /// </summary>
        public const uint UM_PIVOTGRIDPROVIDER_OK = 1879093248;
        public const uint UM_PIVOTGRIDPROVIDER_INITIALIZE = 1879093249;
        public const uint UM_PIVOTGRIDPROVIDER_FINALIZE = 1879093250;
        public const uint UM_PIVOTGRIDPROVIDER_LOADPIVOT = 1879093251;
        public const uint UM_PIVOTGRIDPROVIDER_LOADPIVOT_PARAMS = 1879093252;
        public const uint UM_PIVOTGRIDPROVIDER_LOADPIVOT_NOPARAMS = 1879093253;
        public const uint UM_PIVOTGRIDPROVIDER_EXECUTE_QUERY = 1879093254;
        public const uint UM_PIVOTGRIDPROVIDER_EXECUTE_QUERY_OK = 1879093255;
        public const uint UM_PIVOTGRIDPROVIDER_LOADSETTINGS = 1879093256;
        public const uint UM_PIVOTGRIDPROVIDER_LOADSETTINGS_OK = 1879093257;
        public const uint UM_PIVOTGRIDPROVIDER_RECORDCOUNT = 1879093258;
        public const uint UM_PIVOTGRIDPROVIDER_RECORDCOUNT_OK = 1879093259;
        public const uint UM_PIVOTGRIDPROVIDER_RECORDS = 1879093260;
        public const uint UM_PIVOTGRIDPROVIDER_RECORDS_OK = 1879093261;
        public const uint UM_PIVOTGRIDPROVIDER_SAVEPIVOT = 1879093262;
        public const uint UM_PIVOTGRIDPROVIDER_SAVEPIVOT_OK = 1879093263;
        public const uint UM_PIVOTGRIDPROVIDER_EXECUTE_QUERY_ERROR = 1879093264;
        /// <summary>
        /// Thirteenth range starts at 1879093248 + 4096 = 1879097344. Its 17 names take offsets 0
        /// to 16 without a break, ending at 1879097360.
        /// </summary>
        public const uint UM_REMOTE_REGISTRY_FIRSTLOGIN = 1879097344;
        public const uint UM_REMOTE_DOCREATEDATABASE = 1879097345;
        public const uint UM_REMOTE_DOSTARTTRANSACTION = 1879097346;
        public const uint UM_REMOTE_DOCOMMIT = 1879097347;
        public const uint UM_REMOTE_DOROLLBACK = 1879097348;
        public const uint UM_REMOTE_DOCLOSEDATABASE = 1879097349;
        public const uint UM_REMOTE_DOCREATENEWQUERY = 1879097350;
        public const uint UM_REMOTE_DOEXECUTESQLCOMMAND = 1879097351;
        public const uint UM_REMOTE_DOFETCHROWS = 1879097352;
        public const uint UM_REMOTE_DOGETDESCFIELDS = 1879097353;
        public const uint UM_REMOTE_DOCLOSERESULTSET = 1879097354;
        public const uint UM_REMOTE_OK = 1879097355;
        /// <summary>
        /// Names with a _RESULT suffix start here, each 6 above the same name without it. For
        /// example, 1879097350 pairs with 1879097356, and so on through 1879097353 and 1879097359.
        /// </summary>
        public const uint UM_REMOTE_DOCREATENEWQUERY_RESULT = 1879097356;
        public const uint UM_REMOTE_DOEXECUTESQLCOMMAND_RESULT = 1879097357;
        public const uint UM_REMOTE_DOFETCHROWS_RESULT = 1879097358;
        public const uint UM_REMOTE_DOGETDESCFIELDS_RESULT = 1879097359;
        public const uint UM_REMOTE_DELETEQUERY = 1879097360;
        /// <summary>
        /// Fourteenth range starts at 1879097344 + 4096 = 1879101440, with 13 names at offsets 0 to
        /// 12. From offset 3 on, each name is followed directly by the same name with _RESULT, one
        /// above it; for example, 1879101443 is followed by 1879101444.
        /// </summary>
        public const uint UM_QUERYPROVIDER_OK = 1879101440;
        public const uint UM_QUERYPROVIDER_INITIALIZE = 1879101441;
        public const uint UM_QUERYPROVIDER_FINALIZE = 1879101442;
        public const uint UM_QUERYPROVIDER_GETMETAOBJECTS = 1879101443;
        public const uint UM_QUERYPROVIDER_GETMETAOBJECTS_RESULT = 1879101444;
        public const uint UM_QUERYPROVIDER_GETFIELDS = 1879101445;
        public const uint UM_QUERYPROVIDER_GETFIELDS_RESULT = 1879101446;
        public const uint UM_QUERYPROVIDER_GETRELATIONS = 1879101447;
        public const uint UM_QUERYPROVIDER_GETRELATIONS_RESULT = 1879101448;
        public const uint UM_QUERYPROVIDER_GETQUERY = 1879101449;
        public const uint UM_QUERYPROVIDER_GETQUERY_RESULT = 1879101450;
        public const uint UM_QUERYPROVIDER_SAVEQUERY = 1879101451;
        public const uint UM_QUERYPROVIDER_SAVEQUERY_RESULT = 1879101452;
        /// <summary>
        /// Fifteenth range starts at 1879101440 + 4096 = 1879105536. Offsets 0 to 13 run without a
        /// break, up to 1879105549.
        /// </summary>
        public const uint UM_LOAD_MENU_OPTIONS = 1879105536;
        public const uint UM_LOAD_MENU_OPTIONS_DEVEL = 1879105537;
        public const uint UM_LOAD_MENU_OPTIONS_ALL = 1879105538;
        public const uint UM_LOAD_MENU_NEW_NODE = 1879105539;
        public const uint UM_LOAD_MENU_NEW_OBJECT_NODE = 1879105540;
        public const uint UM_LOAD_MENU_EDIT_NODE = 1879105541;
        public const uint UM_LOAD_MENU_COPY_NODE = 1879105542;
        public const uint UM_LOAD_MENU_DELETE_NODE = 1879105543;
        public const uint UM_LOAD_MENU_GET_IDIOMS_NODE = 1879105544;
        public const uint UM_LOAD_MENU_SET_IDIOMS_NODE = 1879105545;
        public const uint UM_LOAD_MENU_GET_ORDERS_NODE = 1879105546;
        public const uint UM_LOAD_MENU_SET_ICON_NODE = 1879105547;
        public const uint UM_LOAD_MENU_HAS_EXPS_TABLES = 1879105548;
        public const uint UM_RELOAD_MENU = 1879105549;
        /// <summary>
        /// The value before this one is 1879105549, so 1879105550 matches no name here. This last
        /// name of the range sits at offset 15.
        /// </summary>
        public const uint UM_LOAD_MENU_OPTIONS_WEB = 1879105551;
        /// <summary>
        /// Sixteenth range starts at 1879105536 + 4096 = 1879109632. Offsets 0 to 9 run without a
        /// break, up to 1879109641.
        /// </summary>
        public const uint UM_SEND_EMAIL_SENHA = 1879109632;
        public const uint UM_SENHA_EMAIL_OK = 1879109633;
        public const uint UM_SENHA_EMAIL_ERRO = 1879109634;
        public const uint UM_SEND_SENHA_USER = 1879109635;
        public const uint UM_SEND_SENHA_USER_OK = 1879109636;
        public const uint UM_SEND_SENHA_USER_ERRO = 1879109637;
        public const uint UM_GET_FIELDSINDEX_EMAILSENHA = 1879109638;
        public const uint UM_SAVE_EMAILSENHA = 1879109639;
        public const uint UM_GET_OBJECTS_SERVER_TPEDICAO = 1879109640;
        public const uint UM_CHANGEPASSWORD_CANDIDATO = 1879109641;
        /// <summary>
        /// Numbering jumps from 1879109641 to 1879109648, offset 16, so 1879109642 through
        /// 1879109647 match no name here. This is the last name of the range.
        /// </summary>
        public const uint UM_GET_REQUISITOS_PUBLICACAO_CANDIDATO = 1879109648;
        /// <summary>
        /// Seventeenth range starts at 1879109632 + 4096 = 1879113728. Its 22 names take offsets 0
        /// to 21 without a break, ending at 1879113749.
        /// </summary>
        public const uint UM_ONE_BLOCK_SENDING_FILE = 1879113728;
        public const uint UM_MULTI_BLOCKS_SENDING_FILE = 1879113729;
        public const uint UM_BEGIN_SENDING_FILE = 1879113730;
        public const uint UM_NEXT_FILE_BLOCK = 1879113731;
        public const uint UM_END_SENDING_FILE = 1879113732;
        public const uint UM_CONVERT_REPORT_FILE = 1879113733;
        public const uint UM_REPORT_FILE_CONVERTED = 1879113734;
        public const uint UM_FIND_REPORT_BY_DESCRIPTION = 1879113735;
        public const uint UM_REPORT_PATH_FROM_DESCRIPTION = 1879113736;
        public const uint UM_REPORT_DELETE_FILE = 1879113737;
        public const uint UM_BEGIN_RECEIVING_FILE = 1879113738;
        public const uint UM_END_RECEIVING_FILE = 1879113739;
        public const uint UM_FILE_TO_RECEIVE_INFO = 1879113740;
        public const uint UM_ONE_BLOCK_RECEIVING_FILE = 1879113741;
        public const uint UM_MULTI_BLOCKS_RECEIVING_FILE = 1879113742;
        public const uint UM_FILE_ALREADY_EXISTS = 1879113743;
        public const uint UM_TRANSFER_FILE_INFO = 1879113744;
        public const uint UM_FILE_NOT_FOUND = 1879113745;
        public const uint UM_FILE_NOT_AVAILABLE = 1879113746;
        public const uint UM_MULTI_BLOCKS_SENDING_FILE_COMPRESS = 1879113747;
        public const uint UM_VERIFY_IS_DOWNLOAD_FILE = 1879113748;
        public const uint UM_LIST_SENDING_FILE = 1879113749;
        /// <summary>
        /// Eighteenth range starts at 1879113728 + 4096 = 1879117824. Its 12 names take offsets 0
        /// to 11 without a break, ending at 1879117835.
        /// </summary>
        public const uint UM_GET_FIELD_ID = 1879117824;
        public const uint UM_FIELD_ID = 1879117825;
        public const uint UM_FIELD_NOT_EXISTS = 1879117826;
        public const uint UM_GET_FIELD_NAMES = 1879117827;
        public const uint UM_FIELDS_DIFFERENCES = 1879117828;
        public const uint UM_SET_FILTER_FIELDS = 1879117829;
        public const uint UM_GET_ADD_DEFINED_FIELDS = 1879117830;
        public const uint UM_SET_VISIBLE_FIELDS = 1879117831;
        public const uint UM_SET_INVISIBLE_FIELDS = 1879117832;
        public const uint UM_SET_ORDERBY_FIELDS = 1879117833;
        public const uint UM_DELETE_ORDERBY_FIELDS = 1879117834;
        public const uint UM_MODIFY_ORDERBY_FIELDS = 1879117835;
        /// <summary>
        /// Nineteenth range starts at 1879117824 + 4096 = 1879121920, and offsets 0 to 20 run
        /// without a break. After that the numbering skips 1879121941, 1879121943, 1879121944 and
        /// 1879121950. So its 32 names span 36 numbers, up to 1879121955.
        /// </summary>
        public const uint UM_GET_AVAILABLE_GROUPS = 1879121920;
        public const uint UM_REQUEST_AVAILABLE_GROUPS = 1879121921;
        public const uint UM_SET_SELECTED_ITEMS = 1879121922;
        public const uint UM_SET_ITEM_FOCUS = 1879121923;
        public const uint UM_CHECK_UPDATES_CLIENTS = 1879121924;
        public const uint UM_WIZARD_REPORT_GET_PARAMS = 1879121925;
        public const uint UM_GET_RUNNING_OBJECTS = 1879121926;
        public const uint UM_GET_RUNNING_OBJECTS_RESULT = 1879121927;
        public const uint UM_GET_RUNNING_OBJECTS_RESULT_ERROR = 1879121928;
        public const uint UM_REGEDIT_SERVER_NOT_CONFIGURED = 1879121929;
        public const uint UM_GET_USER_WEBTRANS_RIGHTS = 1879121930;
        public const uint UM_GET_LOOKUP_ID = 1879121931;
        public const uint UM_GET_LOOKUP_ID_OK = 1879121932;
        public const uint UM_SET_TABLENAME = 1879121933;
        public const uint UM_REMOUNT_ALL = 1879121934;
        public const uint UM_REMOUNT_ALL_OK = 1879121935;
        public const uint UM_REMOUNT_ALL_APPEND_INACTIVE = 1879121936;
        public const uint UM_WEIGHTBASED_INDEX = 1879121937;
        public const uint UM_INSERIRDADOS_ANTES_ORDENAR = 1879121938;
        public const uint UM_INSERIRDADOS_ANTES_ORDENAR_OK = 1879121939;
        public const uint UM_GET_BLOB_ENCERRAMENTO = 1879121940;
        /// <summary>
        /// The value before this one is 1879121940, so this name lands at offset 22, and 1879121941
        /// matches no name here.
        /// </summary>
        public const uint UM_GET_ID_TO_LOCATE = 1879121942;
        /// <summary>
        /// The sequence skips 1879121943 and 1879121944 before this name, which takes offset 25.
        /// </summary>
        public const uint UM_SCHEDULER_INITIALIZE = 1879121945;
        public const uint UM_SCHEDULER_FINALIZE = 1879121946;
        public const uint UM_GRID_GET_FIELDS_LOOKUP = 1879121947;
        public const uint UM_GET_ESPECIAL_DESCRIPTION_PAINEL = 1879121948;
        public const uint UM_LOAD_ESPECIAL_DESCRIPTION_PAINEL = 1879121949;
        /// <summary>
        /// The sequence skips 1879121950 before this name, at offset 31. From here it runs without
        /// a break to offset 35.
        /// </summary>
        public const uint UM_GET_KEYS_FROM_TABLE = 1879121951;
        public const uint UM_GET_OPL_APRESENTA_EXPL_ENTREVISTA = 1879121952;
        public const uint UM_GET_OPL_ABERTURA_DIRETA_WIZARD = 1879121953;
        public const uint UM_GET_FOCUSED_EMPLOYEE = 1879121954;
        public const uint UM_GET_PROGRAMACOMPETENCIA_GRUPO = 1879121955;
        /// <summary>
        /// Twentieth range starts at 1879121920 + 4096 = 1879126016, the last start that follows
        /// the 4096 step. Offsets 0 to 3 run without a break, and then 1879126020 is skipped.
        /// </summary>
        public const uint UM_CHECK_CANDIDATO_EXISTE = 1879126016;
        public const uint UM_LOAD_THREE_FIELD_FORGOT_PASSWORD = 1879126017;
        public const uint UM_LOAD_THREE_FIELD_FORGOT_PASSWORD_OK = 1879126018;
        public const uint UM_PRINTERS_GET_DOWNLOAD_REPORTS = 1879126019;
        /// <summary>
        /// This name takes offset 5, and offsets 5 to 9 run without a break up to 1879126025.
        /// </summary>
        public const uint UM_GET_CEP_FIELD_LIST = 1879126021;
        public const uint UM_SCREEN_FLEXIBLEFIELDS = 1879126022;
        public const uint UM_VALIDATE_SESSION = 1879126023;
        public const uint UM_TREEVIEW_GET_COUNTRY_FLAG = 1879126024;
        public const uint UM_TREEVIEW_GET_MENU_SELECTED_COUNTRY = 1879126025;
        /// <summary>
        /// Numbering jumps from 1879126025 to 1879126032, offset 16, so 1879126026 through
        /// 1879126031 match no name here.
        /// </summary>
        public const uint UM_CHECK_INSERT_ZERO = 1879126032;
        /// <summary>
        /// This range breaks the 4096 step. 1879375872 is 1879126016 + 61 × 4096, or 1879048192 +
        /// 80 × 4096 (0x70050000). So the 60 blocks of 4096 between the twentieth range and this
        /// one hold no name in this class. Its 24 names span 31 numbers, up to 1879375902.
        /// </summary>
        public const uint UM_GET_REBUILD_ORDER_GRID = 1879375872;
        public const uint UM_GRID_IMPORT_XLSX = 1879375873;
        /// <summary>
        /// The value before this one is 1879375873, so 1879375874 matches no name here.
        /// </summary>
        public const uint UM_GRID_EXPORT_BLOCK_XLSX = 1879375875;
        public const uint UM_GET_HAVE_HISTORIC_TABLE = 1879375876;
        public const uint UM_GET_HISTORIC_TABLE_LIST = 1879375877;
        public const uint UM_GET_HISTORIC_DATA = 1879375878;
        public const uint UM_GET_HISTORIC_DATA_EXTENSION = 1879375879;
        public const uint UM_TABLE_GET_CONDITIONAL_TO_ERASE_FIELDS = 1879375880;
        /// <summary>
        /// The sequence skips 1879375881 before this name, which sits at offset 10.
        /// </summary>
        public const uint UM_TABLE_DELETE_RECORD_SUCCESS_WITH_MESSAGE = 1879375882;
        public const uint UM_GET_MENSAGEM_ACEITE = 1879375883;
        public const uint UM_ACEITA_MENSAGEM = 1879375884;
        public const uint UM_REJEITA_MENSAGEM = 1879375885;
        /// <summary>
        /// The sequence skips 1879375886 through 1879375888 before this name, which sits at offset
        /// 17.
        /// </summary>
        public const uint UM_TABLE_MONITOR_BASE = 1879375889;
        /// <summary>
        /// The sequence skips 1879375890 before this name, at offset 19.
        /// </summary>
        public const uint UM_GET_GRID_COLUMNS_TO_HIDE = 1879375891;
        /// <summary>
        /// The sequence skips 1879375892 before this name. From here numbering runs without a break
        /// to 1879375902, offset 30.
        /// </summary>
        public const uint UM_MOBILE_SIMPLE_SERVER_INFO = 1879375893;
        public const uint UM_MOBILE_SIMPLE_USER_INFO = 1879375894;
        public const uint UM_CLASS_REVISION = 1879375895;
        public const uint UM_ATUALIZAR_ATEND_AGENDASAUDE_NAOUTILIZAR = 1879375896;
        public const uint UM_ONBOARDING_SET_DADO_LIDO = 1879375897;
        /// <summary>
        /// This name's value, 1879375898, is one above the name before it. Values run on through
        /// this range without regard to a name's prefix.
        /// </summary>
        public const uint AM_TROCA_TIPO_DIA_WFM = 1879375898;
        public const uint UM_CHECK_OCR_IMAGE = 1879375899;
        public const uint UM_GET_CONFIGS = 1879375900;
        public const uint UM_PROCESS_OCR = 1879375901;
        public const uint UM_WORKFLOW_REPORT_ITEMS = 1879375902;
        /// <summary>
        /// Last range. 1962934272 is 1879048192 + 20480 × 4096, that is 0x75000000, far above every
        /// other range. Its 29 names take offsets 0 to 28 without a break, so each value is
        /// 1962934272 plus the name's position in the run, counting from 0.
        /// </summary>
        public const uint UM_GET_CONFIRMATION_MESSAGES = 1962934272;
        public const uint UM_GET_CONFIRMATION_VALUE_MESSAGES = 1962934273; 
        public const uint UM_PROCESS_PRE_CONSISTENCY_CONFIRMATION_PENDENT = 1962934274;
        public const uint UM_SET_CONFIRMATION_MESSAGES_RESP = 1962934275;
        public const uint UM_GET_HABILITA_CUSTOM_GRID = 1962934276;
        public const uint AM_GET_INFO_CONFIG = 1962934277;
        public const uint UM_GET_TIMESHEET_CUSTOM_EVENTS = 1962934278;
        public const uint AM_GET_GESTOR_HORAEXTRA = 1962934279;
        public const uint AM_GET_GESTOR_ABSENTEISMO = 1962934280;
        public const uint AM_GET_GESTOR_ATESTADOS = 1962934281;
        public const uint UM_PRINTERS_GET_LIST_FILE_DIRECTORY = 1962934282;
        public const uint UM_SET_MULTISELECTLOOKUPWF  = 1962934283;
        public const uint UM_DOWNLOAD_ASSINATURA_DIGITAL = 1962934284;
        public const uint AM_GET_TRANSACTION_ACCESS_266 = 1962934285;
        public const uint UM_LOGEVENT = 1962934286;
        /// <summary>
        /// This name holds 1962934287, offset 15 of the last run, one above its neighbour before
        /// it.
        /// </summary>
        public const uint AM______ = 1962934287;
        public const uint UM_GET_PROFILE_INFO = 1962934288;
        public const uint AM_ENVIA_MENSAGEM_CHAT = 1962934289;
        public const uint AM_GET_PARS_RECSEL = 1962934290;
        public const uint AM_CONTA_ASSUNTOS_ABERTOS = 1962934291;
        public const uint AM_CARREGA_DASHBOARD_PLANOACAO = 1962934292;
        public const uint AM_SAVE_RESPONSAVEL_PLANO = 1962934293;
        public const uint AM_GET_PROCESSO_LPC_LIST_NOVOMURAL = 1962934294;
        public const uint UM_LOGIN_SIMULTANEOUS = 1962934295;
        public const uint UM_LOGIN_SIMULTANEOUS_FORCE_DISCONNECT = 1962934296;
        public const uint AM_GET_DISPOSITIVO_INFO = 1962934297;
        /// <summary>
        /// This name holds 1962934298, offset 26 of the last run, one above its neighbour before
        /// it.
        /// </summary>
        public const uint UM________ = 1962934298;
        public const uint UM_LOAD_MORE_SENDKEY_PARAMETERS = 1962934299;
        /// <summary>
        /// Last name in the file, at offset 28. The next number after it, 1962934301, matches no
        /// name in this class. That number and everything above it up to int.MaxValue still fit
        /// both uint and int without change of sign.
        /// </summary>
        public const uint AM_CARREGA_COMBO_GRUPOS_MERITOCRACIA = 1962934300;
    }
}
