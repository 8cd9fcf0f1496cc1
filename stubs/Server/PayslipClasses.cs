// Stand-in for the HR server's payslip class MobilePayslip (not to be had): the payroll processes,
// the employee's payslips by process and year, their lines, tax bases and special amounts, and the
// payslip as a PDF made from those values with PdfSharpCore.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PdfSharpCore.Drawing;
using PdfSharpCore.Pdf;
using PelneRix.Buffer;
using PelneRix.RemoteComponents;

namespace BeldaLor.Server
{
    public class ServerLpcProcess
    {
        public int Id { get; set; }
        public string Description { get; set; }
    }

    // One payslip line; Type is PelneRix's ValueType (1 salary, 2 extras, 3 discount).
    public class ServerPayslipLine
    {
        public int Id { get; set; }
        public string Description { get; set; }
        public double Qty { get; set; }
        public double Value { get; set; }
        public bool Discount { get; set; }
        public int Type { get; set; }
    }

    public class ServerPayslipBasis
    {
        public string Description { get; set; }
        public double Value { get; set; }
    }

    public class ServerPayslip
    {
        public int EmployeeId { get; set; }
        public int Lpc { get; set; }
        public int PaymentId { get; set; }
        public DateTime Date { get; set; }
        public List<ServerPayslipLine> Lines { get; set; } = new List<ServerPayslipLine>();
        public List<ServerPayslipBasis> Bases { get; set; } = new List<ServerPayslipBasis>();
        public List<ServerPayslipLine> Special { get; set; } = new List<ServerPayslipLine>();

        public double Earnings => Lines.Where(l => !l.Discount).Sum(l => l.Value);
        public double Discounts => Lines.Where(l => l.Discount).Sum(l => l.Value);
        public double Net => Earnings - Discounts;
    }

    public class MobilePayslip : ServerClass
    {
        private const uint QUERY_LPC_PROCESS = 0x7105005B;
        private const uint QUERY_SPECIAL_DETAIL = 0x7105025F;

        private int employee(RPCBuffer pIn)
        {
            if (pIn.fieldAsInt[0] != Session.User.EmployeeId)
                throw new ServerError("No access to the payslips of employee " + pIn.fieldAsInt[0]);
            return pIn.fieldAsInt[0];
        }

        private ServerPayslip payslip(RPCBuffer pIn)
        {
            int employeeId = employee(pIn);
            return Data.Payslips.Find(p => p.EmployeeId == employeeId && p.PaymentId == pIn.fieldAsInt[1])
                ?? throw new ServerError("No payslip " + pIn.fieldAsInt[1]);
        }

        private static void writeLines(RPCBuffer pOut, List<ServerPayslipLine> pLines)
        {
            foreach (ServerPayslipLine line in pLines)
            {
                pOut.writeIntField(true, line.Id);
                pOut.writeStringField(false, line.Description);
                pOut.writeFloatField(false, line.Qty);
                pOut.writeFloatField(false, line.Value);
                pOut.writeBoolField(false, line.Discount);
                pOut.writeIntField(false, line.Type);
            }
        }

        public override (uint, RPCBuffer) Exec(uint pMsg, RPCBuffer pIn)
        {
            RPCBuffer answer = new RPCBuffer();
            switch (pMsg)
            {
                case (uint)ValidOperation.opInsert:
                    return (pMsg, answer);
                case QUERY_LPC_PROCESS: // -> R*[i id, s description]
                    foreach (ServerLpcProcess process in Data.LpcProcesses)
                    {
                        answer.writeIntField(true, process.Id);
                        answer.writeStringField(false, process.Description);
                    }
                    return (pMsg, answer);
                case (uint)ValidOperation.opQueryFiscalValue: // [i emp, i lpc] -> [i first year, i last year]
                {
                    int employeeId = employee(pIn);
                    List<int> years = Data.Payslips.Where(p => p.EmployeeId == employeeId && p.Lpc == pIn.fieldAsInt[1]).Select(p => p.Date.Year).ToList();
                    answer.writeIntField(true, years.Count > 0 ? years.Min() : DateTime.Today.Year);
                    answer.writeIntField(false, years.Count > 0 ? years.Max() : DateTime.Today.Year);
                    return (pMsg, answer);
                }
                case (uint)ValidOperation.opQueryBlankFields: // [i emp, i lpc, i year] -> R*[i payId, d date, f earnings, f discounts, f net]
                {
                    int employeeId = employee(pIn);
                    foreach (ServerPayslip p in Data.Payslips.Where(p => p.EmployeeId == employeeId && p.Lpc == pIn.fieldAsInt[1] && p.Date.Year == pIn.fieldAsInt[2]).OrderBy(p => p.Date))
                    {
                        answer.writeIntField(true, p.PaymentId);
                        answer.writeDateField(false, p.Date);
                        answer.writeFloatField(false, p.Earnings);
                        answer.writeFloatField(false, p.Discounts);
                        answer.writeFloatField(false, p.Net);
                    }
                    return (pMsg, answer);
                }
                case (uint)ValidOperation.opQueryEvents: // [i emp, i payId] -> the lines, then [f salary, f extras, f discounts]
                {
                    ServerPayslip p = payslip(pIn);
                    writeLines(answer, p.Lines);
                    answer.writeFloatField(true, p.Lines.Where(l => l.Type == 1).Sum(l => l.Value));
                    answer.writeFloatField(false, p.Lines.Where(l => l.Type == 2).Sum(l => l.Value));
                    answer.writeFloatField(false, p.Discounts);
                    return (pMsg, answer);
                }
                case (uint)ValidOperation.opQueryDetail: // [i emp, i payId] -> R*[s description, f value]
                    foreach (ServerPayslipBasis basis in payslip(pIn).Bases)
                    {
                        answer.writeStringField(true, basis.Description);
                        answer.writeFloatField(false, basis.Value);
                    }
                    return (pMsg, answer);
                case QUERY_SPECIAL_DETAIL: // [i emp, i payId] -> the special lines
                    writeLines(answer, payslip(pIn).Special);
                    return (pMsg, answer);
                case (uint)ValidOperation.opQueryImportant: // [i emp] -> R*[s]
                    employee(pIn);
                    foreach (string line in Data.CompanyInfo)
                        answer.writeStringField(true, line);
                    return (pMsg, answer);
                case (uint)ValidOperation.opQueryExport: // [i emp, i lpc, i payId] -> [B pdf]
                {
                    int employeeId = employee(pIn);
                    ServerPayslip p = Data.Payslips.Find(s => s.EmployeeId == employeeId && s.Lpc == pIn.fieldAsInt[1] && s.PaymentId == pIn.fieldAsInt[2])
                        ?? throw new ServerError("No payslip " + pIn.fieldAsInt[2]);
                    answer.writeByteArrayField(true, pdf(p));
                    return (pMsg, answer);
                }
            }
            return Unknown(pMsg);
        }

        // The payslip on one A4 page: company, employee, month, the lines, the totals and the bases.
        private byte[] pdf(ServerPayslip pPayslip)
        {
            PdfDocument document = new PdfDocument();
            document.Info.Title = "Payslip " + pPayslip.Date.ToString("yyyy-MM-dd");
            PdfPage page = document.AddPage();
            XGraphics gfx = XGraphics.FromPdfPage(page);
            XFont font = new XFont("DejaVu Sans", 10);
            XFont bold = new XFont("DejaVu Sans", 12, XFontStyle.Bold);
            double y = 50;
            void line(string pLeft, string pRight, XFont pFont)
            {
                gfx.DrawString(pLeft, pFont, XBrushes.Black, new XPoint(50, y));
                if (pRight != null)
                    gfx.DrawString(pRight, pFont, XBrushes.Black, new XRect(300, y - 10, 245, 14), XStringFormats.TopRight);
                y += 16;
            }
            foreach (string info in Data.CompanyInfo)
                line(info, null, font);
            y += 8;
            line(Session.User.FullName + " (" + pPayslip.EmployeeId + ")", pPayslip.Date.ToString("yyyy-MM-dd"), bold);
            y += 8;
            foreach (ServerPayslipLine l in pPayslip.Lines)
                line(l.Id + "  " + l.Description + "  " + l.Qty.ToString("0.00"), (l.Discount ? "-" : "") + l.Value.ToString("0.00"), font);
            y += 8;
            line("Total earnings", pPayslip.Earnings.ToString("0.00"), font);
            line("Total discounts", pPayslip.Discounts.ToString("0.00"), font);
            line("Net pay", pPayslip.Net.ToString("0.00"), bold);
            y += 8;
            foreach (ServerPayslipBasis basis in pPayslip.Bases)
                line(basis.Description, basis.Value.ToString("0.00"), font);
            MemoryStream stream = new MemoryStream();
            document.Save(stream, false);
            return stream.ToArray();
        }
    }
}
