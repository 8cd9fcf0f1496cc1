/*
 * Shows a timesheet attachment inside a popup. The constructor binds a view model, keeps the
 * owning popup and the selected event text, then splits the attachment bytes into a file name,
 * shown as the title, and an image. Tapping close asks the stored popup to close.
 */
using BeldaLor.CustomUIComponents.Inputs;
using BeldaLor.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BeldaLor.Pages.Timesheet
{
    [XamlCompilation(XamlCompilationOptions.Compile)]

    public partial class ApproveTimesheetAttachment : ContentView
    {
        readonly PopUp.Popup Me;

        readonly ApproveTimesheetViewModel ViewModel = new ApproveTimesheetViewModel();

        public ApproveTimesheetAttachment(byte[] pAnexo, PopUp.Popup pMe, string pDssEventoPonto)
        {
            InitializeComponent();

            BindingContext = ViewModel;
            Me = pMe;
            ViewModel.EventoSelecionado = pDssEventoPonto;
            CarregaAnexo(pAnexo);
        }

        #region Methods

        /// <summary>
        /// Reads a 4-byte Int32 length in the machine's byte order, then that many UTF-8 name
        /// bytes, then image bytes to the end; e.g. prefix 8 gives name bytes 4–11 and image from
        /// byte 12.
        /// </summary>
        void CarregaAnexo(byte[] pAnexo)
        {
            byte[] arrayTitulo = new byte[4];

            System.Array.Copy(pAnexo, 0, arrayTitulo, 0, arrayTitulo.Length);

            int TamanhoString = System.BitConverter.ToInt32(arrayTitulo, 0);

            byte[] nomeArquivoBytes = new byte[TamanhoString];

            System.Array.Copy(pAnexo, 4, nomeArquivoBytes, 0, nomeArquivoBytes.Length);

            byte[] Anexo = new byte[pAnexo.Length - TamanhoString - 4];

            System.Array.Copy(pAnexo, TamanhoString+4, Anexo, 0, Anexo.Length);

            ViewModel.TituloAnexo = System.Text.Encoding.UTF8.GetString(nomeArquivoBytes);

            // Each read of the source gets a fresh stream over the same image array.
            ImgAnexo.Source = ImageSource.FromStream(() => new System.IO.MemoryStream(Anexo));
           
        }


        public VisualElement getTitleElement()
        {
            return lblTitulo;
        }

        private void ClosePopup_Tapped(object sender, System.EventArgs e)
        {
            Me.closePopup();
        }

        #endregion
    }
}
