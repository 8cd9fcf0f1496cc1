/*
 * Named integer identifiers for screens and features such as payslips, timesheets, workflow forms
 * and surveys, so callers use a constant name instead of a literal number.
 */
namespace PelneRix.Utils
{
  public static class ObjectsConstants
  {
    public const int EMPLOYEE_LIST = 6995;
    public const int PAYSLIP = 1400;
    public const int TIMESHEET = 3131;
    public const int SIMPLE_TIMESHEET = 7023;
    public const int APPROVE_TIMESHEET = 856;
    public const int APPROVE_TIMESHEET_MANUAL = 6930;
    public const int VIRTUAL_CLOCK_IN_OUT = 3321;
    public const int WORKFLOW_FORM_EXECUTOR = 633;
    public const int REPORT_EXECUTOR = 90;
    public const int PENDINGS_REQUESTS = 3179;
    public const int DASHBOARDS = 9999999;
    public const int ONBOARDING = 7066;
    public const int DIGITAL_SIGNATURE = 7043;
    public const int MY_PENDING_ELECTIONS = 1615;
    public const int ORGCHART = 4358;
    public const int EMPLOYEE_SCHEDULE = 2360;
    public const int MEDICAL_CERTIFICATE = 7159;
    public const int PROCESSOS_SELTIVOS = 3899;
    public const int TRAINING = 7141;
    public const int SURVEY = 1832;
    public const int USER_PANEL_WFM = 6899;
    public const int MY_SCHEDULED_ASSESSMENTS = 3236;
    public const int REQUEST_DAY_OFF = 266;

    /// <summary>
    /// Inside ObjectsConstants, an unqualified TransactionConstants resolves to this nested class,
    /// not the namespace-level one. VACATION_INSERT has the same value in both, but only the outer
    /// class also defines VACATION_MULTI_TRANS.
    /// </summary>
    public static class TransactionConstants
    {
      public const int VACATION_INSERT = 37892;
    }
  }
}
