/*
 * Loads security questions and the user's stored answers from a server transaction, exposes them
 * as observable collections for binding, and writes the answers back. CarregaPerguntas opens the
 * transaction by name and keeps its handle in _Handle; SalvarRespostas reuses that handle and
 * Finaliza terminates it, so the calls are meant to run in the order load, save, finish. The reply
 * is one buffer of records tagged by their first integer field: 0 carries the number of answers
 * required, 1 a selectable question, 2 a stored answer. Answer slots are padded with blank entries
 * up to the required count.
 */
using PelneRix.Buffer;
using PelneRix.Client;
using BeldaLor.Helpers;
using BeldaLor.Services;
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Xamarin.Forms;
using Plugin.Multilingual;

namespace BeldaLor.Pages.SecurityQuestions
{
    public class SecurityQuestionsViewModel : BaseViewModel
    {
        /// <summary>
        /// Handle returned when the transaction is opened; SalvarRespostas and Finaliza send it
        /// back, and it is zero until CarregaPerguntas has run.
        /// </summary>
        private uint _Handle;
        /// <summary>
        /// Number of answers the server requires, taken from the tag 0 record; it decides how many
        /// blank slots are added after loading.
        /// </summary>
        public int _QtiRespostaResetSenha = 0;

        public ObservableCollection<ItemPerguntas> _LstPerguntas { get; } = new ObservableCollection<ItemPerguntas>();
        public ObservableCollection<ItemPerguntas> _LstPerguntasFilter { get; } = new ObservableCollection<ItemPerguntas>();

        /// <summary>
        /// One entry per answer slot; SalvarRespostas writes them back in this same order.
        /// </summary>
        public ObservableCollection<ItemPerguntasRespostas> _LstPerguntasRespostas { get; } = new ObservableCollection<ItemPerguntasRespostas>();

        public event ChangeQuestion OnChangeQuestion;

        public async Task CarregaPerguntas()
        {
            RPCBuffer input0 = new RPCBuffer();

            RequestPair[] requests = new RequestPair[] { new RequestPair(1896153604u, input0) };
            (ExecutionResult Result, uint Handle, RequestPair[] Request, string ErrorString) p0 = await App.client.simpleTransactionExecute("PerguntasSeguranca", serverContext, requests, new uint[] { 1896153604u });
            ExecutionResult executionResult = p0.Result;
            uint handle = p0.Handle;
            RequestPair[] array = p0.Request;
            string item = p0.ErrorString;

            // Stored before the result is checked, so it holds whatever handle the server returned
            // even when loading fails.
            _Handle = handle;

            if (executionResult == ExecutionResult.reOK)
            {
                // Both lists are emptied first so a second load replaces the entries instead of
                // appending duplicates.
                _LstPerguntas.Clear();
                _LstPerguntasRespostas.Clear();

                // first() moves to the first record; the loop then reads one record per pass and
                // advances with next() until eof.
                array[0].buffer.first();

                while (!array[0].buffer.eof)
                {
                    // Field 0 is the record tag; the meaning and position of the remaining fields
                    // depend on it.
                    if (array[0].buffer.fieldAsInt[0] == 0)
                    {
                        _QtiRespostaResetSenha = (int)((RPCBuffer)array[0].buffer).fieldAsInt[1];
                    }
                    else if (array[0].buffer.fieldAsInt[0] == 1)
                    {
                        _LstPerguntas.Add(new ItemPerguntas
                        {
                            CdiPerguntaResetSenha = (int)((RPCBuffer)array[0].buffer).fieldAsInt[1],
                            D1sPerguntaResetSenha = (string)((RPCBuffer)array[0].buffer).fieldAsString[2]
                        });
                    }
                    else if (array[0].buffer.fieldAsInt[0] == 2)
                    {
                        // Index and title come from the current count, so the second stored answer
                        // gets index 1 and a title formatted with 2.
                        _LstPerguntasRespostas.Add(new ItemPerguntasRespostas
                        {
                            IdxItemPerguntasRespostas = _LstPerguntasRespostas.Count,
                            TituloPergunta = String.Format(LocalizationExtension.getDisplayString("SecurityQuestionsTitle"), _LstPerguntasRespostas.Count + 1),
                            CdiRespostaResetSenha = (int)((RPCBuffer)array[0].buffer).fieldAsInt[1],
                            CdiPerguntaResetSenha = (int)((RPCBuffer)array[0].buffer).fieldAsInt[2],
                            D1sPerguntaResetSenha = (string)((RPCBuffer)array[0].buffer).fieldAsString[3],
                            D1sRespostaResetSenha = (string)((RPCBuffer)array[0].buffer).fieldAsString[4]
                        });
                    }

                    array[0].buffer.next();
                }

                // Example: 3 answers required and 2 stored adds one blank slot with index 2, title
                // number 3, both codes 0 and the prompt text. If more answers are stored than
                // required, nothing is added or removed.
                if (_LstPerguntasRespostas.Count < _QtiRespostaResetSenha)
                {
                    // The number of missing slots is fixed in i at the start, because Count grows
                    // with each Add.
                    for (int i = _QtiRespostaResetSenha - _LstPerguntasRespostas.Count, j = 0; j < i; j++)
                    {
                        _LstPerguntasRespostas.Add(new ItemPerguntasRespostas
                        {
                            IdxItemPerguntasRespostas = _LstPerguntasRespostas.Count,
                            TituloPergunta = String.Format(LocalizationExtension.getDisplayString("SecurityQuestionsTitle"), _LstPerguntasRespostas.Count + 1),
                            CdiRespostaResetSenha = 0,
                            CdiPerguntaResetSenha = 0,
                            D1sPerguntaResetSenha = LocalizationExtension.getDisplayString("ChooseQuestion"),
                            D1sRespostaResetSenha = "",
                        });
                    }
                }
            }
            else
            {
                ScreenUtils.showException(item);
            }

        }

        public async Task SalvarRespostas()
        {
            RPCBuffer input0 = new RPCBuffer();

            // Each slot becomes one record: the answer code opens a new record, then the question
            // code and the answer text are appended to it.
            foreach (ItemPerguntasRespostas perguntasRespostas in _LstPerguntasRespostas)
            {
                input0.writeIntField(pNewRec: true, perguntasRespostas.CdiRespostaResetSenha);
                input0.writeIntField(pNewRec: false, perguntasRespostas.CdiPerguntaResetSenha);
                input0.writeStringField(pNewRec: false, perguntasRespostas.D1sRespostaResetSenha);
            }

            RequestPair[] requests = new RequestPair[] { new RequestPair(1896153605u, input0) };
            (ExecutionResult Result, RequestPair[] Request, string ErrorString) p0 = await App.client.simpleTransactionExecute(_Handle, requests, new uint[] { 1896153605u });
            ExecutionResult executionResult = p0.Result;
            string item = p0.ErrorString;

            if (executionResult == ExecutionResult.reOK)
            {
                ScreenUtils.showOkToast(LocalizationExtension.getDisplayString("SecurityQuestionOk"), 3000);
            }
            else
            {
                ScreenUtils.showException(item);
            }
        }

        public async void Finaliza()
        {
            // Closes the transaction opened by CarregaPerguntas.
            await App.client.transactionTerminate(_Handle);
        }

        public void DoOnChangeQuestion()
        {
            // Raises OnChangeQuestion for its subscribers.
            OnChangeQuestion.Invoke();
        }
    }

    /// <summary>
    /// A selectable question built from a tag 1 record: its code and display text.
    /// </summary>
    public class ItemPerguntas
    {
        public int CdiPerguntaResetSenha { get; set; }
        public string D1sPerguntaResetSenha { get; set; }
        public string Resposta { get; set; }
    }


    /// <summary>
    /// One answer slot. The question code and text raise property-change notifications, so a bound
    /// view updates when another question is picked; the answer code and text do not notify.
    /// </summary>
    public class ItemPerguntasRespostas : BaseViewModel
    {
        private int _CdiPerguntaResetSenha;
        private string _D1sPerguntaResetSenha;

        public int IdxItemPerguntasRespostas { get; set; }
        public string TituloPergunta { get; set; }
        public int CdiRespostaResetSenha { get; set; }

        public int CdiPerguntaResetSenha { 
            get {
                return _CdiPerguntaResetSenha;
            }
            set {
                _CdiPerguntaResetSenha = value;
                notifyPropertyChanged(nameof(CdiPerguntaResetSenha));
            }
        }
        public string D1sPerguntaResetSenha { 
            get {
                return _D1sPerguntaResetSenha;
            }
            set {
                _D1sPerguntaResetSenha = value;
                notifyPropertyChanged(nameof(D1sPerguntaResetSenha));
            }
        }

        public string D1sRespostaResetSenha { get; set; }
    }
}
