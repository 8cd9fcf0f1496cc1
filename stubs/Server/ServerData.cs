// Stand-in for the HR server's database (not to be had): what data.json holds, kept in memory.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace BeldaLor.Server
{
    public class ServerUser
    {
        public string User { get; set; }
        public string Password { get; set; }
        public int IdUser { get; set; }
        public string FullName { get; set; }
        public string Alias { get; set; }
        public int Gender { get; set; }
        public string Email { get; set; }
        public int IdCountry { get; set; }
        public string JobTitle { get; set; }
        public int EmployeeId { get; set; }
        public bool IsManager { get; set; }
        public int PersonalDataQuery { get; set; }
        public int UserProfileId { get; set; }
        public int WebWorkareaId { get; set; }
        public int ManagerProfileId { get; set; }
        public int ManagerWorkareaId { get; set; }
        public bool CanPunch { get; set; }
        public bool PrivacyTermAccepted { get; set; }
        public bool DeviceAccess { get; set; }
        public bool Perimeter { get; set; }
        public bool GpsTimezone { get; set; }
        public int PunchMessageSeconds { get; set; }
        // The server asks for a new password before it lets this user in.
        public bool MustChangePassword { get; set; }
        // This user may switch a phone to kiosk mode (login field 18, CanActiveKioskMode).
        public bool KioskMode { get; set; }
        public List<string> PushIds { get; set; } = new List<string>();
        // The ways a second factor's code is sent (1 e-mail, 2 SMS, 3 push); none: no second factor.
        public List<int> AuthFactors { get; set; } = new List<int>();
        public string FactorCode { get; set; }
        public int FactorCodesSent { get; set; }
        // 3: a forgotten password is reset with the security questions; else by e-mail.
        public int ModelPasswordReset { get; set; }
        public List<ServerSecurityAnswer> SecurityAnswers { get; set; } = new List<ServerSecurityAnswer>();
        // The security questions were just answered right: the password may be changed without the old one.
        public bool SecurityQuestionsAnswered { get; set; }
    }

    public class ServerData
    {
        public string ServerVersion { get; set; }
        public string DispatcherVersion { get; set; }
        public List<byte> Languages { get; set; } = new List<byte>();
        // Several companies share this server: the phone asks for the company (tenant) name.
        public bool MultiTenancy { get; set; }
        // A new phone gives it before it is set up (ServerConfigBase.SenhaAtivacao); none: not asked.
        public string ActivationPassword { get; set; }
        // AuthenticationMode of the login: 0 native, 1 SAML, 2 ADFS (single sign-on in a web view), 3 AD.
        public int AuthMode { get; set; }
        public List<ServerSecurityQuestion> SecurityQuestions { get; set; } = new List<ServerSecurityQuestion>();
        public int SecurityAnswersRequired { get; set; }
        public string PrivacyTermTitle { get; set; }
        public string PrivacyTermText { get; set; }
        public List<ServerUser> Users { get; set; } = new List<ServerUser>();
        public List<ServerReport> Reports { get; set; } = new List<ServerReport>();
        // How long a report run takes before its file is in the spool.
        public int ReportRunSeconds { get; set; } = 2;
        public List<ServerReportRun> ReportRuns { get; set; } = new List<ServerReportRun>();
        public List<ServerSpoolFile> Spool { get; set; } = new List<ServerSpoolFile>();
        public List<ServerDashboard> Dashboards { get; set; } = new List<ServerDashboard>();
        // Generic form providers (ProviderClass) by server class name.
        public Dictionary<string, ProviderDefinition> Providers { get; set; } = new Dictionary<string, ProviderDefinition>();
        // The employees' time sheets (TimesheetClasses.cs).
        public TimesheetData Timesheet { get; set; } = new TimesheetData();
        // The payroll processes, the company lines printed on a payslip and the employees' payslips.
        public List<ServerLpcProcess> LpcProcesses { get; set; } = new List<ServerLpcProcess>();
        public List<string> CompanyInfo { get; set; } = new List<string>();
        public List<ServerPayslip> Payslips { get; set; } = new List<ServerPayslip>();
        public ServerVirtualClock VirtualClock { get; set; }
        public List<ServerWorkArea> WorkAreas { get; set; } = new List<ServerWorkArea>();
        public ServerCustomization Customization { get; set; }
        public ServerMessageBoard MessageBoard { get; set; }
        // The documents the employees read and sign, and their stored signature images (DocumentClasses.cs).
        public DigitalDocumentData DigitalDocuments { get; set; } = new DigitalDocumentData();
        public ServerKiosks Kiosks { get; set; } = new ServerKiosks();
        // The appointment book (ScheduleClasses.cs).
        public ServerSchedule Schedule { get; set; } = new ServerSchedule();
        // Onboarding groups, items and trainings, and what each employee read and signed up for (OnboardingClasses.cs).
        public ServerOnboarding Onboarding { get; set; } = new ServerOnboarding();
        // Elections open to a vote, with their candidates and votes; surveys and assessments with their questions and answers.
        public List<ServerElection> Elections { get; set; } = new List<ServerElection>();
        public List<ServerQuestionary> Surveys { get; set; } = new List<ServerQuestionary>();
        public List<ServerQuestionary> Assessments { get; set; } = new List<ServerQuestionary>();
        // The work-schedule teams, their rosters and the day-off requests (WorkforceClasses.cs).
        public WorkforceData Workforce { get; set; } = new WorkforceData();
        // The employees, the queries that show them, and the messages to the ombudsman (PeopleClasses.cs).
        public PeopleData People { get; set; } = new PeopleData();
        // The internal job openings and the employees' applications (SelectionProcessClasses.cs).
        public ServerSelectionProcess SelectionProcess { get; set; } = new ServerSelectionProcess();
        // The workflow forms, their requests and who approves them (WorkflowClasses.cs).
        public WorkflowData Workflow { get; set; } = new WorkflowData();

        public static ServerData Load(string pPath)
        {
            ServerData data = JsonSerializer.Deserialize<ServerData>(File.ReadAllText(pPath), new JsonSerializerOptions { PropertyNameCaseInsensitive = true });
            foreach (ProviderDefinition provider in data.Providers.Values)
                provider.Normalize();
            foreach (WorkflowForm form in data.Workflow.Forms)
                form.Provider.Normalize();
            return data;
        }
    }
}
