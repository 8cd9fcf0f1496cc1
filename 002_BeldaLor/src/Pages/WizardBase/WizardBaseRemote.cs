/*
 * Drives a remote questionnaire wizard over an RPC client. getQuestionaries opens a grid
 * component, walks its records calling the overridable GetQuestionary once per row, and terminates
 * the grid in every case. getQuestions runs one transaction of five requests keyed by the
 * questionary id and keeps the returned handle in _wizardHandle. It builds Question objects from
 * the fourth response buffer and their alternatives from the fifth, nesting conditional questions
 * under the alternatives of their parent. saveQuestionary and cancelQuestionary act on that stored
 * handle, so they depend on an earlier getQuestions; both end by terminating the transaction and
 * turn any exception into a (false, message) result instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using PelneRix.Buffer;
using PelneRix.Client;
using PelneRix.RemoteComponents;
using PelneRix.RemoteComponents.DalriNex;
using PelneRix.RemoteComponents.QuestionsWizard.Model;
using PelneRix.RemoteComponents.QuestionsWizard.Service;

namespace BeldaLor.Pages.WizardBase
{
    public class WizardBaseRemote : RemoteBaseComponent, IWizardQuestionService, IRemoteBaseComponentService
    {
        /// <summary>
        /// Server class name for the wizard transaction opened in getQuestions, kept apart from the
        /// component class name given to the base constructor.
        /// </summary>
        private string _wizardClass;

        /// <summary>
        /// Grid component over the same client, class name and context as this component;
        /// getQuestionaries initializes it and terminates it on every call.
        /// </summary>
        protected IDalriNexService _grid;

        /// <summary>
        /// Handle returned by the transaction in getQuestions; the save, cancel, finalize and
        /// destroy calls all send their requests to it.
        /// </summary>
        protected uint _wizardHandle;

        public WizardBaseRemote(IRPCClientService pClient, string pClassname, string pContext, string pWizardClass) : base(pClient, pClassname, pContext)
        {
            _wizardClass = pWizardClass;
            _grid = new DalriNexRemote(client, pClassname, pContext) { maxPage = 0 };
        }

        /// <summary>
        /// Status codes 1 and 3 and unknown codes map to seInProgress. Only 2 maps to seOpen.
        /// </summary>
        protected statusEval getStatusEvaluation(int pCdiStatus)
        {
            switch (pCdiStatus)
            {
                case 1: return statusEval.seInProgress;
                case 2: return statusEval.seOpen;
                case 3: return statusEval.seInProgress;
                default:
                    return statusEval.seInProgress;
            }
        }

        /// <summary>
        /// Maps the server evaluation mode to the UI mode. Modes 3 and 4 both become Dissertative, and
        /// any other code throws.
        /// </summary>
        protected mdEvaluation getMdEvaluation(int pCdiMode, bool pIsMultipleSelection)
        {
            switch (pCdiMode)
            {
                // Mode 1 is the only case where the multiple-selection flag matters: true gives
                // check boxes, false gives radio buttons.
                case 1:
                    return pIsMultipleSelection ? mdEvaluation.Qualitative_Check : mdEvaluation.Qualitative_Radio;
                case 2:
                    return mdEvaluation.Quantitative;
                case 3:
                case 4:
                    return mdEvaluation.Dissertative;
                case 5:
                    return mdEvaluation.Qualitative_Tabulated;
                case 6:
                    return mdEvaluation.Rule;
                case 7:
                    return mdEvaluation.Combo;
                default:
                    throw new NotSupportedException("Evaluation mode not defined");
            }
        }

        /// <summary>
        /// Adds one alternative per integer in the inclusive range, all with the same id and group
        /// name, then marks the first alternative in the whole list whose text equals the selected
        /// value. Example: from 1 until 5 with selected 3 adds "1" to "5" and marks "3" selected
        /// with quantitativeValue 3. When from is greater than until, nothing is added, and a
        /// selected value of 0 or less marks nothing.
        /// </summary>
        protected void setAlternativesforRule(List<Alternative> pAlternatives, int pFromInterval,
            int pUntilInterval, int pSelectedValue, string pGroupName, int pIdAlternative)
        {
            for (int i = pFromInterval; i <= pUntilInterval; i++)
            {
                pAlternatives.Add(new Alternative()
                {
                    alternativeGroupName = pGroupName,
                    text = i.ToString(),
                    id = pIdAlternative
                });
            }
            // The search runs over every item in pAlternatives, including items added before this
            // call, not only the ones just added.
            foreach (Alternative vAlternative in pAlternatives)
            {
                if (pSelectedValue > 0 && vAlternative.text.Equals(pSelectedValue.ToString()))
                {
                    vAlternative.isSelected = true;
                    vAlternative.quantitativeValue = pSelectedValue;
                    break;
                }
            }
        }

        /// <summary>
        /// Reads every questionary listed by the grid: it loads the grid, moves to the first
        /// record, and calls GetQuestionary once per record, which reads the record the grid is on
        /// before moving to the next.
        /// </summary>
        public virtual async Task<List<Questionary>> getQuestionaries()
        {
            List<Questionary> questionaries = new List<Questionary>();
            try
            {
                await _grid.initialize(true).ConfigureAwait(true);
                _grid.recordsData.first();
                while (!_grid.recordsData.eof)
                {
                    Questionary pQuestionary = await GetQuestionary();
                    questionaries.Add(pQuestionary);
                    _grid.recordsData.next();
                }
                return questionaries;
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                // Runs on success and on failure, so the grid component is terminated after every
                // call, including when GetQuestionary throws.
                await destroyGrid();
            }
        }

        /// <summary>
        /// The buffer holds the alternative rows of all questions, with the question id in field 6.
        /// The first loop rewinds and seeks to the first row of this question. The second loop
        /// reads consecutive rows until the id changes. If no row matches, the seek reaches eof and
        /// the question gets no alternatives. Rows of the same question that come after a different
        /// question are not read, and each call scans again from the top.
        /// </summary>
        protected void getAlternatives(RPCBuffer pBuffer, Question pQuestion, Question pConditionaQuestion = null)
        {
            int vQuestionId;
            pBuffer.first();
            while (!pBuffer.eof)
            {
                vQuestionId = (int)pBuffer.fieldAsInt[6];
                if (vQuestionId == pQuestion.id)
                    break;
                pBuffer.next();
            }

            bool vFirstTime = true;
            while (pBuffer.eof != true)
            {
                vQuestionId = (int)pBuffer.fieldAsInt[6];
                if (vQuestionId != pQuestion.id)
                    break;
                // The comment is taken from field 4 of every row whose field 3 is true, so a later
                // row overwrites an earlier one. Newlines become <br> and carriage returns are
                // dropped.
                if (pBuffer.fieldAsBool[3])
                {
                    pQuestion.userComment = pBuffer.fieldAsString[4].Replace("\n", "<br>").Replace("\r", "");
                }

                switch (pQuestion.mdEvaluation)
                {
                    case mdEvaluation.Rule:
                        // Each row adds a whole numeric range: start from field 10, end from field
                        // 9, selected value from field 7, group from field 2 and id from field 0.
                        // The list is then re-sorted so it stays in numeric order.
                        setAlternativesforRule(pQuestion.alternatives, 
                                               pBuffer.fieldAsInt[10], 
                                               pBuffer.fieldAsInt[9],
                                               pBuffer.fieldAsInt[7], 
                                               pBuffer.fieldAsString[2],
                                               pBuffer.fieldAsInt[0]);
                        orderRuleAlternatives(pQuestion.alternatives);
                        break;
                    // Combo, check and radio rows build identical alternatives; a comment is
                    // required only when the row's field 5 is set and the question allows
                    // comments.
                    case mdEvaluation.Combo:
                        pQuestion.alternatives.Add(new Alternative()
                        {
                            text = pBuffer.fieldAsString[2],
                            id = (int)pBuffer.fieldAsInt[0],
                            isSelected = pBuffer.fieldAsBool[3],
                            isCommentsObrigatory = pBuffer.fieldAsBool[5] && pQuestion.isUseComments
                        });
                        break;
                    case mdEvaluation.Qualitative_Check:
                        pQuestion.alternatives.Add(new Alternative()
                        {
                            text = pBuffer.fieldAsString[2],
                            id = (int)pBuffer.fieldAsInt[0],
                            isSelected = pBuffer.fieldAsBool[3],
                            isCommentsObrigatory = pBuffer.fieldAsBool[5] && pQuestion.isUseComments
                        });
                        break;
                    case mdEvaluation.Qualitative_Radio:
                        pQuestion.alternatives.Add(new Alternative()
                            {
                                text = pBuffer.fieldAsString[2],
                                id = (int)pBuffer.fieldAsInt[0],
                                isSelected = pBuffer.fieldAsBool[3],
                                isCommentsObrigatory = pBuffer.fieldAsBool[5] && pQuestion.isUseComments
                            }
                        );
                        break;
                    // Same as the other qualitative modes, plus the value taken from field 8.
                    case mdEvaluation.Qualitative_Tabulated:
                        pQuestion.alternatives.Add(new Alternative()
                        {
                            text = pBuffer.fieldAsString[2],
                            id = (int)pBuffer.fieldAsInt[0],
                            isSelected = pBuffer.fieldAsBool[3],
                            isCommentsObrigatory = pBuffer.fieldAsBool[5] && pQuestion.isUseComments,
                            quantitativeValue = (decimal)pBuffer.fieldAsFloat[8]
                        });
                        break;
                    case mdEvaluation.Quantitative:
                        // Quantitative and Dissertative keep only the first row of the question. Later rows
                        // are read past and ignored.
                        if (vFirstTime)
                        {
                            // The value comes from field 7, and the alternative counts as selected
                            // only when the value is positive, so 0 reads as unanswered.
                            decimal value = (decimal)pBuffer.fieldAsFloat[7];
                            pQuestion.alternatives.Add(new Alternative()
                            {
                                text = pBuffer.fieldAsString[2],
                                id = (int)pBuffer.fieldAsInt[0],
                                quantitativeValue = value,
                                isSelected = value > 0
                            });
                        }
                        break;
                    case mdEvaluation.Dissertative:
                        if (vFirstTime)
                        {
                            pQuestion.alternatives.Add(new Alternative()
                            {
                                text = pBuffer.fieldAsString[2],
                                id = (int)pBuffer.fieldAsInt[0],
                                userAnswer = pBuffer.fieldAsString[4]
                            });
                        }
                        break;
                    default:
                        // Any mode not handled above stops the read; getQuestions lets this
                        // exception propagate to its caller.
                        throw new Exception(string.Format("Modo de avaliação não definido, pergunta: {0}", pQuestion.id));
                }

                // Cleared after every row, so the first-row checks of Quantitative and
                // Dissertative hold only for the question's first row.
                vFirstTime = false;
                pBuffer.next();
            }
        }

        protected void orderRuleAlternatives(List<Alternative> alternatives)
        {
            // Texts are compared as integers, so "10" sorts after "9"; a text that is not an
            // integer makes int.Parse throw.
            alternatives.Sort((Alternative x, Alternative y) => int.Parse(x.text).CompareTo(int.Parse(y.text)));
        }

        /// <summary>
        /// Attaches pQuestion to the alternatives of every question whose relativePk equals the
        /// parent id, at the zero-based positions from pFromInterval to pUntilInterval inclusive.
        /// Example: a parent with 4 alternatives and interval 1..2 gets the child on its second and
        /// third alternatives. Questions that do not match are searched recursively through the
        /// conditional questions of their alternatives, so children can be parents too. If no
        /// parent is found, the question is attached nowhere.
        /// </summary>
        protected void setConditionalQuestion(List<Question> pQuestions, 
                                              Question pQuestion,
                                              int pFatherQuestionId,
                                              int pFromInterval,
                                              int pUntilInterval)
        {
            foreach (Question vQuestion in pQuestions)
            {
                if (vQuestion.relativePk == pFatherQuestionId)
                {
                    for (int i = 0; i < vQuestion.alternatives.Count; i++)
                    {
                        if (i >= pFromInterval && i <= pUntilInterval)
                        {
                            vQuestion.alternatives[i].conditionalQuestion.Add(pQuestion);
                        }
                    }
                }
                else
                {
                    if (vQuestion.alternatives.Count > 0)
                    {
                        foreach (Alternative pAlternative in vQuestion.alternatives)
                        {
                            if (pAlternative.conditionalQuestion != null && pAlternative.conditionalQuestion.Count > 0)
                            {
                                setConditionalQuestion(pAlternative.conditionalQuestion, pQuestion, pFatherQuestionId, pFromInterval, pUntilInterval);
                            }
                        }
                    }
                }
            }
        }

        public async Task<List<Question>> getQuestions(Questionary questionary)
        {
            List<Question> questions = new List<Question>();
            RPCBuffer vParameter = new RPCBuffer();
            // A single int field holding the questionary id, shared by all five requests.
            vParameter.writeIntField(true, questionary.id);

            RequestPair[] vRequestPair = new RequestPair[]
            {
                new RequestPair(1895854149, vParameter),
                new RequestPair(1895854147, vParameter),
                new RequestPair(1895854175, vParameter),
                new RequestPair(1895854178, vParameter),
                new RequestPair(1895854159, vParameter),
            };

            // Expected response codes, one per request; the loop below reads the results by
            // position, using outBuffers[2], [3] and [4].
            uint[] vResponse = new uint[]
            {
                1895854150,
                1895854148,
                1895854176,
                1895854178,
                1895854160
            };


            try
            {
                var result = await client.simpleTransactionExecute(_wizardClass, serverContext, vRequestPair, vResponse);
                ExecutionResult pTransactionResult = result.Item1;
                uint pWizardhandle = result.Item2;
                RequestPair[] outBuffers = result.Item3;
                string pErrorMessage = result.Item4;
                // Saved before the error check; saveQuestionary, cancelQuestionary and
                // finalizeQuestionary use it afterwards.
                _wizardHandle = pWizardhandle;

                if (pTransactionResult == ExecutionResult.reError)
                {
                    throw new Exception(pErrorMessage);
                }

                uint vResultQuestWTotal = (uint)outBuffers[2].buffer.fieldAsInt[0];

                RPCBuffer vQuestionsBuffer = outBuffers[3].buffer;
                vQuestionsBuffer.first();
                // Walks the question records by recordCount while moving the buffer cursor with
                // first and next.
                for (int i = 0; i < vQuestionsBuffer.recordCount; i++)
                {
                    string vQuestionHead = "";
                    // The remaining fields sit at a variable offset. If field 21 is a blob whose
                    // int value is 1, the scan moves vFieldIndex from 22 to the next blob field;
                    // otherwise it stays at 22.
                    int vFieldIndex = 22;
                    if (vQuestionsBuffer.fieldType[21] == RPCFieldType.dtBlob && vQuestionsBuffer.fieldAsInt[21] == 1)
                    {
                        vQuestionHead = vQuestionsBuffer.fieldAsString[14];
                        int vWhileIndex = 0;
                        while (vFieldIndex < vQuestionsBuffer.fieldCount)
                        {
                            if (vQuestionsBuffer.fieldType[vFieldIndex] == RPCFieldType.dtBlob)
                                break;
                            vFieldIndex++;
                            vWhileIndex++;
                        }
                        vQuestionHead.Replace("\r\n", "<br>");
                    }

                    string vQuestionHelp = "";
                    // Example with no header: vFieldIndex goes from 22 to 23. If field 23 is not a
                    // blob with value 22, it then becomes 24, so the ids are read from fields 25
                    // to 28 and the obligatory flag from field 30.
                    vFieldIndex = vFieldIndex + 1; //Pula de onde está o numero 22 para pegar o conteudo que está no next blob
                    // With help present, the scan moves on from the next field to the following
                    // blob, and that blob's position is what gets the final +1 below.
                    if (vFieldIndex < vQuestionsBuffer.fieldCount &&
                        vQuestionsBuffer.fieldType[vFieldIndex] == RPCFieldType.dtBlob &&
                        vQuestionsBuffer.fieldAsInt[vFieldIndex] == 22)
                    {
                        vQuestionHelp = vQuestionsBuffer.fieldAsString[6];
                        vFieldIndex = vFieldIndex + 1;
                        var vBlankSpace = 0;
                        while (vFieldIndex < vQuestionsBuffer.fieldCount)
                        {
                            if (vQuestionsBuffer.fieldType[vFieldIndex] == RPCFieldType.dtBlob)
                                break;
                            vFieldIndex++;
                            vBlankSpace++;
                        }
                        vQuestionHelp = vQuestionHelp.Replace("\r\n", "<br>");
                    }

                    vFieldIndex = vFieldIndex + 1;
                    // Group name and text come from fixed fields 3 and 5, whatever the offset;
                    // newlines become <br>.
                    string vQuestionGroupName = (vQuestionsBuffer.fieldAsString[3].Replace("\n", "<br>").Replace("\r", ""));
                    string vQuestionText = (vQuestionsBuffer.fieldAsString[5].Replace("\n", "<br>").Replace("\r", ""));

                    int vQuestionId = (int)vQuestionsBuffer.fieldAsInt[vFieldIndex + 1];
                    int vConditionalFatherQuestionId = (int)vQuestionsBuffer.fieldAsInt[vFieldIndex + 2];
                    int vFromInterval = (int)vQuestionsBuffer.fieldAsInt[vFieldIndex + 3];
                    int vUntilInterval = (int)vQuestionsBuffer.fieldAsInt[vFieldIndex + 4];
                    // The id comes from field 0 and relativePk from the offset field. The group
                    // name is kept only when field 18 is false, and isObrigatory falls back to
                    // false when the record is too short. The mode comes from field 17 with the
                    // multi-selection flag in field 16, and comments are allowed when field 20 is
                    // false.
                    Question vQuestion = new Question()
                    {
                        id = (int)vQuestionsBuffer.fieldAsInt[0],
                        relativePk = vQuestionId,
                        groupName = vQuestionsBuffer.fieldAsBool[18] == false ? vQuestionGroupName : "", //USAR ISSO PARA DEFINIR SE COLOCAÇÃO DE LABEL, Se for falso entao nao ira aparecer o lalbel
                        text = vQuestionText,
                        isObrigatory = vQuestionsBuffer.fieldCount > vFieldIndex + 6 ? vQuestionsBuffer.fieldAsBool[vFieldIndex + 6] : false,
                        mdEvaluation = getMdEvaluation((int)vQuestionsBuffer.fieldAsInt[17], vQuestionsBuffer.fieldAsBool[16]),
                        alternatives = new List<Alternative>(),
                        isUseComments = vQuestionsBuffer.fieldAsBool[20] == false ? true : false,
                        help = vQuestionHelp
                    };

                    // Alternatives are filled before placement, so a child question already has
                    // its alternatives when it is attached to its parent.
                    getAlternatives(outBuffers[4].buffer, vQuestion);

                    // A parent id of 0 means a top-level question. Any other value is looked up
                    // among the questions built so far, so a parent has to appear earlier in the
                    // buffer than its children.
                    if (vConditionalFatherQuestionId == 0)
                    {
                        questions.Add(vQuestion);
                    }
                    else
                    {
                        this.setConditionalQuestion(questions, vQuestion, vConditionalFatherQuestionId, vFromInterval, vUntilInterval);
                    }
                    vQuestionsBuffer.next();
                }
            }
            catch (Exception)
            {
                throw;
            }

            return questions;
        }

        /// <summary>
        /// Returns the first alternative marked selected, or null when there is none.
        /// </summary>
        protected Alternative getAlternativeSelected(List<Alternative> pAlternatives)
        {
            foreach (Alternative pAlternative in pAlternatives)
            {
                if (pAlternative.isSelected == true)
                    return pAlternative;
            }
            return null;
        }

        /// <summary>
        /// Writes one answer record only when the question has a selected alternative. Unanswered
        /// questions write nothing, and neither do their conditional children. The fields are
        /// written in this order: selected id, multi-selection flag, comment or answer, question
        /// index, question id, then fields that depend on the mode.
        /// </summary>
        protected void addToBuffer(ref RPCBuffer pBuffer, Question pQuestion, int pQuestionIndex)
        {
            List<mdEvaluation> vMultipleEvalMode = new List<mdEvaluation>
            {
                mdEvaluation.Quantitative,
                mdEvaluation.Rule
            };

            List<mdEvaluation> vMultiSelectionMode = new List<mdEvaluation>
            {
                mdEvaluation.Qualitative_Check,
                mdEvaluation.Qualitative_Tabulated
            };

            Alternative selecteddAlternative = getAlternativeSelected(pQuestion.alternatives);

            if (selecteddAlternative != null)
            {
                pBuffer.writeIntField(true, selecteddAlternative.id);
                // The flag is true for Qualitative_Check and Qualitative_Tabulated, which add one extra
                // record per selected alternative below.
                pBuffer.writeBoolField(false, vMultiSelectionMode.Contains(pQuestion.mdEvaluation));

                // Dissertative sends the typed answer. Every other mode sends the question comment.
                if (pQuestion.mdEvaluation != mdEvaluation.Dissertative)
                {
                    pBuffer.writeStringField(false, pQuestion.userComment);
                }
                else
                {
                    pBuffer.writeStringField(false, selecteddAlternative.userAnswer);
                }
                pBuffer.writeIntField(false, pQuestionIndex);
                pBuffer.writeIntField(false, pQuestion.id);

                // Para o multiplo intervalo de acordo com a seleção do usuario
                if (vMultipleEvalMode.Contains(pQuestion.mdEvaluation))
                {
                    // Quantitative and Rule send the selected value and the selected id, both as
                    // floats.
                    pBuffer.writeFloatField(false, (double)selecteddAlternative.quantitativeValue);
                    pBuffer.writeFloatField(false, selecteddAlternative.id);
                }
                else if (vMultiSelectionMode.Contains(pQuestion.mdEvaluation)) //Qualitative_Check and Qualitative_Tabulated
                {
                    foreach (Alternative pAlternative in pQuestion.alternatives)
                    {
                        if (pAlternative.isSelected == true)
                        {
                            pBuffer.writeIntField(false, pAlternative.id);

                            if (pQuestion.mdEvaluation == mdEvaluation.Qualitative_Tabulated)
                            {
                                pBuffer.writeFloatField(false, (double)pAlternative.quantitativeValue);
                            }
                        }
                    }
                }
                else
                {
                    // The remaining modes repeat the selected id and the question id.
                    pBuffer.writeIntField(false, selecteddAlternative.id);
                    pBuffer.writeIntField(false, pQuestion.id);
                }
                // Only the children of the first selected alternative are written, recursively,
                // and each one reuses the parent's question index.
                if (selecteddAlternative.conditionalQuestion != null && selecteddAlternative.conditionalQuestion.Count > 0)
                {
                    foreach (Question pConditionalQuestion in selecteddAlternative.conditionalQuestion)
                    {
                        addToBuffer(ref pBuffer, pConditionalQuestion, pQuestionIndex);
                    }
                }
            }
        }

        /// <summary>
        /// Builds the answers buffer from the top-level questions in list order, with 1-based
        /// indexes: the first question is sent as index 1.
        /// </summary>
        protected RPCBuffer getOnlyAnsersBuffer(List<Question> pQuestions)
        {
            RPCBuffer vQuestionBuffer = new RPCBuffer();
            int vQuestionCount = pQuestions.Count;
            for (int i = 0; i < vQuestionCount; i++)
            {
                Question pQuestion = pQuestions[i];
                addToBuffer(ref vQuestionBuffer, pQuestion, i + 1);
            }

            return vQuestionBuffer;
        }

        protected async Task finalizeQuestionary()
        {
            // Failures while finalizing are passed on to saveQuestionary, which reports them.
            await client.transactionExecute(_wizardHandle, 1895854165, new RPCBuffer(), new uint[] { 1895854168, 1895854166 });
            // Terminates the wizard transaction once the finalize request returns.
            await destroyQuestionary();
        }

        /// <summary>
        /// Sends the answers buffer to the open transaction, then runs the finalize request only
        /// for quaFinalize, then terminates the transaction. Any exception along the way becomes
        /// (false, message).
        /// </summary>
        public async Task<(bool success, string message)> saveQuestionary(Questionary pQuestionary, 
            QuestionaryUserActions pQuestionaryUserActions)
        {
            try
            {
                RPCBuffer vAnswersBuffer = this.getOnlyAnsersBuffer(pQuestionary.questions);

                await client.transactionExecute(_wizardHandle, 1895854161, vAnswersBuffer, new uint[] { 1895854162 });

                if (pQuestionaryUserActions.Equals(QuestionaryUserActions.quaFinalize))
                {
                    await finalizeQuestionary();
                }

                await destroyQuestionary();
                return (true, "");
            }
            catch (Exception e)
            {
                return  (false, e.Message);
            }
        }

        public async Task<(bool success, string message)> cancelQuestionary(Questionary pQuestionary)
        {
            try
            {
                // Sends the cancel request with an empty buffer, then terminates the transaction;
                // a failure in either step is returned as (false, message).
                await client.transactionExecute(_wizardHandle, 1895854163, new RPCBuffer(), new uint[] { 1895854164 });
                await destroyQuestionary();
                return (true, "");
            }
            catch (Exception e)
            {
                return (false, e.Message);
            }
        }

        /// <summary>
        /// This component is driven through getQuestionaries and getQuestions, so the base
        /// initialize entry point throws.
        /// </summary>
        public override Task<(bool, string)> initialize()
        {
            throw new NotSupportedException();
        }

        public async Task destroyQuestionary()
        {
            await client.transactionTerminate(_wizardHandle);
        }

        public async Task destroyGrid()
        {
            await _grid.terminate();
        }

        /// <summary>
        /// Meant to be overridden to build a Questionary from the grid's current record; this base
        /// version throws, which makes getQuestionaries fail on the first record.
        /// </summary>
        public virtual Task<Questionary> GetQuestionary()
        {
            throw new NotSupportedException();
        }
    }
}
