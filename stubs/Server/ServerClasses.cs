// Stand-in for the HR server's server classes (not to be had): each class name that a transaction
// opens maps to a small class here answering the messages the app sends it. A name not listed
// is refused.
using System;
using System.Collections.Generic;
using PelneRix.Buffer;
using PelneRix.RPCMessages;

namespace BeldaLor.Server
{
    public class ServerError : Exception
    {
        public ServerError(string pMessage) : base(pMessage) { }
    }

    public abstract class ServerClass
    {
        public static readonly Dictionary<string, Func<ServerClass>> Classes = new Dictionary<string, Func<ServerClass>>(StringComparer.OrdinalIgnoreCase)
        {
            ["ApWebServicesCommunication"] = () => new PushRegistry(),
            ["PushNotification"] = () => new PushRegistry(),
            ["ExecuteSingleReportsMobile"] = () => new ReportExecutorClass(),
            ["RunningObjects"] = () => new RunningObjectsClass(),
            ["PrintManager"] = () => new PrintManagerClass(),
            ["QueryDashboardProvider"] = () => new DashboardProviderClass(),
            ["SolicitacaoFeriasProvider"] = () => new VacationProvider(),
            ["AtestadosMobileProvider"] = () => new MedicalCertificateProvider(),
            ["AtestadosMobileGrid"] = () => new MedicalCertificateGrid(),
            ["TimesheetMobile"] = () => new TimesheetMobile(),
            ["ApontamentoSimplificado"] = () => new ApontamentoSimplificado(),
            ["FocusEmployeeByIDMobileGrid"] = () => new FocusEmployeeGrid(),
            ["EmployeePendingApprovaMobileGrid"] = () => new PendingApproveGrid(),
            ["ApontamentosAnoGrid"] = () => new PunchYearsGrid(),
            ["ApontamentosMesGridMobile"] = () => new PunchMonthsGrid(),
            ["ApontamentosPorEventosUtils"] = () => new PunchYears(),
            ["AprovacaoMarcacoesGridContratadosMobile"] = () => new PunchEmployeesGrid(),
            ["AprovacaoMarcacoesGridDatasMobile"] = () => new PunchDaysGrid(),
            ["AprovacaoMarcacoesGridMarcacoesMobile"] = () => new PunchesGrid(),
            ["AprovacaoMarcacoesManuais"] = () => new AprovacaoMarcacoesManuais(),
            ["MobilePayslip"] = () => new MobilePayslip(),
            ["VirtualClockInClockOutMobile"] = () => new VirtualClock(),
            ["VirtualClockInClockOutMobileKiosk"] = () => new VirtualClockKiosk(),
            ["WorkAreaHierarquiaProvider"] = () => new WorkAreaProvider(),
            ["DocumentosDigitalizadosContratadoGrid"] = () => new DocumentGrid(),
            ["DocumentosDigitalizadosContratadoPendentesGrid"] = () => new PendingDocumentGrid(),
            ["DocumentosDigitalizadosAssinarContratado"] = () => new DocumentSigning(),
            ["DocumentosDigitalizadosContratadoService"] = () => new SignatureImageService(),
            ["AuthenticationFactor"] = () => new AuthenticationFactorClass(),
            ["PerguntasSeguranca"] = () => new SecurityQuestionsClass(),
            ["DefSisTermoPrivacidade"] = () => new PrivacyTermClass(),
            ["ConAgendsServerClass"] = () => new ConAgendsServerClass(),
            ["OnboardingServerClass"] = () => new OnboardingServerClass(),
            ["AutoInscricaoEventosOnBoardingGrid"] = () => new TrainingGrid(),
            ["ListaEleicoesPendentesVotacaoMobile"] = () => new PendingElections(),
            ["MinhasEleicoesPendentesMobileGrid"] = () => new ElectionCandidatesGrid(),
            ["MinhasEntrevistasAppGrid"] = () => new SurveyGrid(),
            ["MinhasAvaliacoesAppGrid"] = () => new AssessmentGrid(),
            ["ConClimaWizard1832"] = () => new SurveyWizard(),
            ["AvaliationWizard3236"] = () => new AssessmentWizard(),
            ["WorkforceEscalaTrabalho"] = () => new WorkforceEscalaTrabalho(),
            ["ExecuteQueriesGrid"] = () => new QueryGrid(),
            ["ContratadosXLocalAlfaMobile"] = () => new EmployeeDirectory(),
            ["NewHierarquiasWebGrid"] = () => new HierarchyGrid(),
            ["AlteraDadosMobile"] = () => new PersonalDataChange(),
            ["OuvidoriaScreenServer"] = () => new Ombudsman(),
            ["Web2Candidato2TiposVagas"] = () => new Web2Candidato2TiposVagas(),
            ["ProcessosSelecoesNewWebCon"] = () => new ProcessosSelecoesNewWebCon(),
            ["PendenciasWFMobileGrid"] = () => new PendingWorkflowGrid(),
            ["WorkFlowInspectorWithoutCheckAccessProvider"] = () => new WorkflowInspector(),
        };

        public string Name { get; set; }
        public string Context { get; set; }
        public Session Session { get; set; }
        public ServerData Data { get; set; }

        // Answers one message (pIn is on its first record): the reply message code and buffer.
        public abstract (uint, RPCBuffer) Exec(uint pMsg, RPCBuffer pIn);

        protected (uint, RPCBuffer) Unknown(uint pMsg)
        {
            throw new ServerError(string.Format("Unknown message 0x{0:X8} for server class {1}", pMsg, Name));
        }
    }

    // The push ids of the user's phones: registered after login (Login.SavePushIdent), removed at
    // logout (MainPage.DeletePushIdent). The app reads nothing from the replies.
    public class PushRegistry : ServerClass
    {
        public override (uint, RPCBuffer) Exec(uint pMsg, RPCBuffer pIn)
        {
            switch (pMsg)
            {
                case ApplicationRPCMessages.AM_REGISTER_USER_PUSH_NOTIFICATION_ID: // [s user, s pushId, s device]
                    if (!Session.User.PushIds.Contains(pIn.fieldAsString[1]))
                        Session.User.PushIds.Add(pIn.fieldAsString[1]);
                    return (pMsg, new RPCBuffer());
                case ApplicationRPCMessages.AM_DELETE_USER_PUSH_NOTIFICATION_ID: // [s pushId]
                    Session.User.PushIds.Remove(pIn.fieldAsString[0]);
                    return (pMsg, new RPCBuffer());
            }
            return Unknown(pMsg);
        }
    }
}
