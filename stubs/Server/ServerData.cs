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
        public List<string> PushIds { get; set; } = new List<string>();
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
