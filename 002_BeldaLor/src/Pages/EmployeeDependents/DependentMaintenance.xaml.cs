/*
 * Page that hands its server context to ContentPageBase and loads its compiled XAML; its
 * initialize and finalize hooks do no work of their own.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BeldaLor.Pages.EmployeeDependents
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DependentMaintenance : ContentPageBase
    {
        public DependentMaintenance(string pServerContext) : base(pServerContext)
        {
            InitializeComponent();
        }

        protected override bool internalInitialize()
        {
            // Returns true without doing any setup.
            return true;
        }

        /// <summary>
        /// Adds no tasks to pEndTasks.
        /// </summary>
        protected override void internalFinalize(List<Task> pEndTasks)
        {
        }
    }
}
