/*
 * Holds two lists of Dashboard models, one named for employees and one for managers, together in
 * one struct value.
 */
using PelneRix.Models;
using System.Collections.Generic;

namespace BeldaLor.Pages.Dashboard
{
    public struct DashboardListParameter
    {
        public List<PelneRix.Models.Dashboard> employeeDashs { get; set; }
        public List<PelneRix.Models.Dashboard> managerDashs { get; set; }
    }
}
