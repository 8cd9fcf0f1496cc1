/*
 * Collects string constants used as names. One names an application context. The rest are keys for
 * stored values such as login data, tenant and dispatcher settings, time synchronization, kiosk
 * mode, message-board portlet visibility and portlet access. Keeping them as shared const strings
 * gives callers one spelling of each key. Because C# copies const values into the calling
 * assemblies at compile time, a changed value only takes effect in callers that are rebuilt.
 */
using ZXing;

namespace BeldaLor.Helpers
{
    public static class AppConstants
    {
        public const string APP_MANAGER_CONTEXT_NAME = "BeldaLorContext";
        /// <summary>
        /// Constant names and their values often differ in wording and language. For example,
        /// APP_AUTHENTICATION_MODE holds "appShowCredentialFields". Code works with the value, so
        /// copy values exactly rather than deriving them from the names.
        /// </summary>
        public const string LAST_PASSWORD_PROP = "lastPassword";
        public const string LAST_LOGIN_PROP = "lastLogin";
        public const string DEVICE_NAME_PROP = "devicename";
        public const string LAST_LOGIN_USER_ID_PROP = "lastLoginUserId";
        public const string DISPATCHER_URL_PROP = "dispatcherBaseUrl";
        public const string TENANT_NAME_PROP = "tenantName";
        public const string LAST_SERVER_IS_MULTI_TENANCY_PROP = "lastServerIsMultiTenancy";
        public const string NEXT_DATE_REQUEST_APP_REVIEW = "nextDateRequestAppReview";
        public const string APP_INTRO_VISUALIZED = "appIntroductionVisualized";
        public const string APP_AUTHENTICATION_MODE = "appShowCredentialFields";
        /// <summary>
        /// These three time-synchronization keys fix only the names; nothing here fixes the type of
        /// what is stored under them.
        /// </summary>
        public const string DATE_TIME_SYNC = "dateTimeSync";
        public const string DATE_TIME_SYNC_DIF = "dateTimeSyncDif";
        public const string INITIAL_ELAPSED_REAL_TIME = "initialElapsedRealtime";
        public const string ACCESS_IDENTIFICATION_TYPE = "accessIdentificationType";
        public const string LAST_MANUAL_JUSTIFICATION = "lastManualJustification";
        public const string LAST_LATITUDE = "LastLatitude";
        public const string LAST_LONGITUDE = "LastLongitude";
        public const string MARCA_PONTO = "MarcaPonto";
        public const string TEXT_PRIVACY_TERM_LGPD = "TextPrivacyTermLGPD";
        public const string TITLE_PRIVACY_TERM_LGPD = "TitlePrivacyTermLGPD";
        public const string TEM_ACESSO_DISPOSITIVO = "TemAcessoDispositivo";
        public const string TEM_PERIMETRO_CONFIGURADO = "TemPerimetroConfigurado";
        public const string UTILIZA_GPS_TMZ = "UtilizaGpsTmz";
        public const string LABEL_DATE_SELECTED = "dateSelected";
        public const string LABEL_HOUR_SELECTED = "hourSelected";
        /// <summary>
        /// There are four kiosk-mode keys: an activation flag, a device id, a login and a password.
        /// </summary>
        public const string KIOSK_MODE_ACTIVED = "KioskModeActivate";
        public const string KIOSK_MODE_DEVICE_ID = "KioskModeDeviceId";
        public const string KIOSK_MODE_LOGIN = "KioskModeLogin";
        public const string KIOSK_MODE_PASSWORD = "KioskModePassword";
        public const string ALREADY_SCHEDULE_SEND_OFFLINE_ENTRYS = "AlreadyScheduleSendOfflineEntrys";

        //BOARD
        public const string TEAM_MENUS_BY_DEFAULT = "teamMenusByDefault";

        /// <summary>
        /// There are seven show-portlet settings, one for each portlet that also has a HAS_ACCESS_
        /// key below. Each value is spelled individually, so match it character for character.
        /// </summary>
        public const string MESSAGEBOARD_SETTINGS_SHOW_ASLIST = "messageBoardSettingsShowAsList";
        public const string MESSAGEBOARD_SETTINGS_SHOW_COMPTIMEPORTLET = "messsageBoardSettingsShowCompTimePortlet";
        public const string MESSAGEBOARD_SETTINGS_SHOW_VIRTUALCLOCKPORTLET = "messageBoardSettingsShowVirtualClockPortlet";
        public const string MESSAGEBOARD_SETTINGS_SHOW_WORKFLOWPORTLET = "messageBoardSettingsShowWorkflowPortlet";
        public const string MESSAGEBOARD_SETTINGS_SHOW_REPORTPORTLET = "messageBoardSettingsShowReportPortlet";
        public const string MESSAGEBOARD_SETTINGS_SHOW_DASHBOARDPORTLET = "messageBoardSettingsShowDashBoardPortlet";
        public const string MESSAGEBOARD_SETTINGS_SHOW_SIGNATURESPORTLET = "messageBoardSettingsShowSignaturesPortlet";
        public const string MESSAGEBOARD_SETTINGS_SHOW_ONBOARDPORTLET = "messageBoardSettingsShowOnboardPortlet";


        public const string HAS_ACCESS_COMPTIMEPORTLET = "hasAccessCompTimePortlet";
        public const string HAS_ACCESS_VIRTUALCLOCKPORTLET = "hasAccessVirtualClockPortlet";
        public const string HAS_ACCESS_WORKFLOWPORTLET = "hasAccessWorkflowPortlet";
        public const string HAS_ACCESS_REPORTPORTLET = "hasAccessReportPortlet";
        public const string HAS_ACCESS_DASHBOARDPORTLET = "hasAccessDashboardPortlet";
        public const string HAS_ACCESS_SIGNATURESPORTLET = "hasAccessSignaturePortlet";
        public const string HAS_ACCESS_ONBOARDPORTLET = "hasAccessOnBoardPortlet";
        /// <summary>
        /// The keys that follow mix camelCase and PascalCase as well as languages. Reuse the
        /// constant rather than retyping its value.
        /// </summary>
        public const string TEMPO_MSG_MARCACAO = "tempoMsgMarcacao";
        public const string HAS_UPDATE_MOBILE = "temAtualizacaoMobile";
        public const string UPDATE_MOBILE_OBRIGATORY = "atualizacaoObrigatorioMobile";
        public const string SAVE_LOGIN_SSO = "SalvaLoginSSO";
        public const string HAS_ACCESS_3321 = "hasAccess3321";
    }
}
