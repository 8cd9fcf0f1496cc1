/*
 * Holds one calculation-base amount and its label; the constructor stores the label in upper case.
 */
using System;

namespace BeldaLor.Pages.Payslip {
    public class PayslipTaxBaseInfo {
        public double value { get; private set; }
        public string label { get; private set; }

        public PayslipTaxBaseInfo(double pValue, string pLabel) {
            value = pValue;
            label = pLabel.ToUpper();
        }
    }
}
