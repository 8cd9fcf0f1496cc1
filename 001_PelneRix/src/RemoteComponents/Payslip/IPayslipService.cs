/*
 * Declares a payslip component that exposes available and special dates, a process buffer, an
 * employee id, and company and salary-composition lists. Its async calls fetch dates, values,
 * company info, a year interval and a PDF stream.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using PelneRix.Buffer;

namespace PelneRix.RemoteComponents.Payslip
{
    public interface IPayslipService : IRemoteBaseComponentService
    {
        List<PayslipAvailableDate> availableDates { get; }
        List<PayslipAvailableDateSpecial> availableDatesSpecial { get; }
        RPCBuffer availableLpcProcess { get; }
        int employeeId { get; }
        List<string> companyInfo { get; }
        List<double> salaryCompositionInfo { get; }

        /// <summary>
        /// Returns the dates for a process and year together with a separate first date id.
        /// </summary>
        Task<(int firstDateId, List<PayslipAvailableDate> availableDates)> getAvailableDates(int pLpcProcess, int pYear);
        Task<(bool result, string message, PayslipInfo payslipInfo)> getPayslipValues(int pPaymentId);
        /// <summary>
        /// Mirrors getPayslipValues but yields a PayslipInfoSpecial.
        /// </summary>
        Task<(bool result, string message, PayslipInfoSpecial payslipInfo)> getPayslipSpecialValues(int pPaymentId);
        Task<(bool result, string message, List<string> companyInfo)> getCompanyInfo();
        /// <summary>
        /// Returns the first and last year for the process as a tuple of ints.
        /// </summary>
        Task<(int first, int last)> getYearInterval(int pLpcProcess);
        /// <summary>
        /// The PDF arrives as a byte array in the tuple element named Value.
        /// </summary>
        Task<(bool result, string message, byte[] Value)> getPdfStream(int pLpcProcess, int pPaymentId);
    }
}
