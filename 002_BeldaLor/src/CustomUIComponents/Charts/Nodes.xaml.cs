/*
 * Shows one employee as a chart node view; its event handler opens that employee's personal info
 * page through App.pushPage, passing the query id given to the constructor.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BeldaLor.CustomUIComponents.Charts
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Nodes : ContentView
    {
        BeldaLor.Pages.Charts.Employee _employee { get; set; }
        int _detailsQueryId { get; set; }

        public BeldaLor.Pages.Charts.Employee Employee
        {
            get { return _employee; }
        }

        public Nodes(BeldaLor.Pages.Charts.Employee pEmployee, int pDetailsQueryId)
        {
            _detailsQueryId = pDetailsQueryId;
            _employee = pEmployee;
            InitializeComponent();
        }

        public void EmployeeDetails(object sender, EventArgs e)
        {
            // The image is cast to byte[], so an image of any other non-null type throws
            // InvalidCastException here before the page is pushed.
            App.pushPage(new Pages.PersonalData.PersonalInfo(_employee.id, _employee.name, _employee.designation, (byte[])_employee.image, _detailsQueryId), null);
        }
    }
}
