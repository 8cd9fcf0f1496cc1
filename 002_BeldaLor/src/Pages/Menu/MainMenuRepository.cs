/*
 * Builds the app's main menu from an employee work area, which is always used, and an optional
 * manager work area. initialize drives it in order: fillCategories starts the dashboard fetches,
 * then assembles every category and its entries into _menuCategories. Each entry builder calls
 * validateObjectsAccess, which sets enabled from the work area and queues asynchronous
 * server-class probes in _accessChecks. Once those probes finish and set visible,
 * feedMenuCollection copies the enabled top-level items into mainMenuCollection. When any
 * dashboard exists, a dashboard entry is inserted second in the list after all the other items.
 */
using PelneRix;
using PelneRix.Buffer;
using PelneRix.Client;
using PelneRix.Models;
using PelneRix.RemoteComponents;
using PelneRix.RemoteComponents.Dashboard;
using PelneRix.RemoteComponents.WorkArea;
using BeldaLor.Helpers;
using BeldaLor.Pages.Charts;
using BeldaLor.Pages.DigitalDocuments;
using BeldaLor.Pages.Employees;
using BeldaLor.Pages.EmployeeSchedule;
using BeldaLor.Pages.MedicalCertificate;
using BeldaLor.Pages.MyPendingElections;
using BeldaLor.Pages.MyScheduledAssessments;
using BeldaLor.Pages.PendingRequests;
using BeldaLor.Pages.SelectionProcess;
using BeldaLor.Pages.Timesheet;
using BeldaLor.Pages.VirtualPunchInPunchOut;
using BeldaLor.Pages.Vacations;
using BeldaLor.Pages.Workforce;
using BeldaLor.Pages.WorkflowWizard;
using Plugin.Multilingual;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using BeldaLor.Pages.Dashboard;
using BeldaLor.Pages.OnBoarding;
using BeldaLor.Pages.OnBoarding.Training;
using BeldaLor.Pages.Payslip;
using BeldaLor.Pages.Report;
using BeldaLor.Pages.Survey;
using BeldaLor.Pages.WizardBase;
using BeldaLor.Pages.Configuration;

namespace BeldaLor.Pages.Menu
{
    /// <summary>
    /// Holds the state of one menu build: the ordered list of all candidate items, the pending
    /// probes, and the public observable collection that receives the enabled items.
    /// </summary>
    public class MainMenuRepository
    {
        /// <summary>
        /// Filled only by feedMenuCollection at the end of initialize, so it stays empty until the
        /// whole build and every probe have finished.
        /// </summary>
        public ObservableCollection<MainMenuItemBase> mainMenuCollection { get; }
            = new ObservableCollection<MainMenuItemBase>();

        /// <summary>
        /// Menu order is the order of the adds in fillCategories, except for the dashboard entry,
        /// which is inserted at index 1. Categories and standalone objects such as Settings sit
        /// side by side here.
        /// </summary>
        private List<MainMenuItemBase> _menuCategories = new List<MainMenuItemBase>();

        /// <summary>
        /// Visibility probes queued by validateObjectsAccess while fillCategories builds the lists.
        /// initialize awaits them all before publishing the menu.
        /// </summary>
        private List<Task> _accessChecks = new List<Task>();

        public MainMenuRepository()
        {
        }

        /// <summary>
        /// Expects one call per instance, because neither _menuCategories nor _accessChecks is ever
        /// cleared and a repeat call would append a second set of entries. pManagerWorkArea may be
        /// null: the manager wizard and report lists are then empty, and the manager
        /// time-and-attendance entries skip validation.
        /// </summary>
        public async Task initialize(WorkArea pEmployeeWorkArea, WorkArea pManagerWorkArea)
        {
            // ConfigureAwait(true) resumes on the captured context, so feedMenuCollection later
            // changes the observable collection on the context that called initialize.
            await fillCategories(pEmployeeWorkArea, pManagerWorkArea).ConfigureAwait(true);
            // Visibility of entries with a server class is known only once these checks complete.
            await Task.WhenAll(_accessChecks).ConfigureAwait(true);
            // Runs last, so that only items whose enabled state is final are copied.
            feedMenuCollection();
        }

        /// <summary>
        /// Creates a dashboard remote for one server context and initializes it to load the list.
        /// terminate runs in the finally even if initialize throws; the exception still propagates
        /// and makes the Task.WhenAll in fillCategories throw. The list is read from the remote
        /// after terminate.
        /// </summary>
        private async Task<List<PelneRix.Models.Dashboard>> retreaveDashboardList(string pContext)
        {
            IDashboardService dashboard = new DashboardRemote(App.client, pContext);

            try
            {
                await dashboard.initialize();
            }
            finally
            {
                await dashboard.terminate();
            }

            return dashboard.dashboards;
        }

        private async Task fillCategories(WorkArea pEmployeeWorkArea, WorkArea pManagerWorkArea)
        {
            // The dashboard fetches start here, before the categories are built, so they run while
            // the synchronous menu building below proceeds. They are awaited only at the end.
            List<Task<List<PelneRix.Models.Dashboard>>> dashTasksList = new List<Task<List<PelneRix.Models.Dashboard>>>();

            dashTasksList.Add(retreaveDashboardList(pEmployeeWorkArea.serverContext));

            // A manager fetch is added only for managers who have a manager work area, so the task
            // list holds one or two entries, and the call to addDashboardMenu relies on that
            // count.
            if ((App.client.isManager) && (pManagerWorkArea != null))
            {
                dashTasksList.Add(retreaveDashboardList(pManagerWorkArea.serverContext));
            }

            // The Workflow title is a literal rather than a display-string key. With a null
            // manager area, getAvailableWizardObjects returns an empty manager list.
            var workFlowCategory = new MainMenuCategory
            {
                title = "Workflow",
                icon = "\uF013",
                employeeObjects = getAvailableWizardObjects(pEmployeeWorkArea),
                managerObjects = getAvailableWizardObjects(pManagerWorkArea)
            };
            _menuCategories.Add(workFlowCategory);

            var pendingRequestassCategory = new MainMenuCategory
            {
                title = "PendingRequests".getDisplayString(),
                icon = "\uF0E0",
                employeeObjects = getPendingsEmployeeObjects(pEmployeeWorkArea)
            };
            _menuCategories.Add(pendingRequestassCategory);

            var employeeListCategory = new MainMenuCategory
            {
                title = "EmployeeListMenuTitle".getDisplayString(),
                icon = "\uF0E0",
                employeeObjects = getContactsEmployeeObjects(pEmployeeWorkArea),
            };
            _menuCategories.Add(employeeListCategory);

            var onboardingCategory = new MainMenuCategory
            {
                title = "OnboardingMenuTitle".getDisplayString(),
                icon = "\uF234",
                employeeObjects = getOnBoardingObjects(pEmployeeWorkArea)
            };
            _menuCategories.Add(onboardingCategory);

            var paymentsCategory = new MainMenuCategory
            {
                title = "PaymentsMenuCategoryTitle".getDisplayString(),
                icon = "\uF155",
                employeeObjects = getPaymentsEmployeeObjects(pEmployeeWorkArea)
            };
            _menuCategories.Add(paymentsCategory);

            // The manager entries are built even when pManagerWorkArea is null. In that case they
            // keep their initial enabled state, because validateObjectsAccess returns at once.
            var timeAndAttendanceCategory = new MainMenuCategory
            {
                title = "TimeAndAttendanceCategoryMenuTitle".getDisplayString(),
                icon = "\uF017",
                employeeObjects = getTimeAndAttendanceEmployeeObjects(pEmployeeWorkArea),
                managerObjects = getTimeAndAttendanceManagerObjects(pManagerWorkArea)
            };
            _menuCategories.Add(timeAndAttendanceCategory);

            var vacationsCategory = new MainMenuCategory
            {
                title = "VacationsCategoryMenuTitle".getDisplayString(),
                icon = "\uF185",
                employeeObjects = getVacationsEmployeeObjects(pEmployeeWorkArea)
            };
            _menuCategories.Add(vacationsCategory);

            var medicalCertificateCategory = new MainMenuCategory
            {
                title = "MedicalCertificate".getDisplayString(),
                icon = "\uF477",
                employeeObjects = getMedicalCertificateObjects(pEmployeeWorkArea)
            };
            _menuCategories.Add(medicalCertificateCategory);

            // Each report entry receives its own work area as a constructor parameter, so the
            // employee entry and the manager entry open ReportList on different areas.
            var reportsCategory = new MainMenuCategory
            {
                title = "ReportsMenuTitle".getDisplayString(),
                icon = "\uF328",
                employeeObjects = getReportsObjects(pEmployeeWorkArea),
                managerObjects = getReportsObjects(pManagerWorkArea)

            };
            _menuCategories.Add(reportsCategory);

            var digitalDocumentList = new MainMenuCategory
            {
                title = "DigitalDocumentListTitle".getDisplayString(),
                icon = "\uF573",
                employeeObjects = getDigitalDocumentsEmployeeObjects(pEmployeeWorkArea)
            };
            _menuCategories.Add(digitalDocumentList);

            var orgChart = new MainMenuCategory
            {
                title = "OrgChart".getDisplayString(),
                icon = "\uF0E8",
                employeeObjects = getOrgChartObjects(pEmployeeWorkArea)
            };
            _menuCategories.Add(orgChart);

            var schedules = new MainMenuCategory
            {
                title = "Schedules".getDisplayString(),
                icon = "\uF073",
                employeeObjects = getEmployeeSchedule(pEmployeeWorkArea)
            };
            _menuCategories.Add(schedules);

            var researchAndVotes = new MainMenuCategory
            {
                title = "ResearchAndVotes".getDisplayString(),
                icon = "\uF772",
                employeeObjects = getResearchAndVotes(pEmployeeWorkArea),
            };
            _menuCategories.Add(researchAndVotes);

            // Settings is added as a single object, not as a category. It never passes through
            // validateObjectsAccess, so its explicit enabled value alone keeps it in the menu.
            var settings = new MainMenuObject()
            {
                objectId = 0,
                title = "Settings".getDisplayString(),
                enabled = true,
                icon = "\uF013",
                targetType = typeof(AppSettings),
            };
            _menuCategories.Add(settings);

            var training = new MainMenuCategory
            {
                title = "Training".getDisplayString(),
                icon = "\uF5DA",
                employeeObjects = getEmployeeTraining(pEmployeeWorkArea)
            };
            _menuCategories.Add(training);

            // This title is a literal string and is not passed through getDisplayString.
            var selectionProcess = new MainMenuCategory
            {
                title = "Processos Seletivos",
                icon = "\uF5DA",
                employeeObjects = getEmployeeSelectionProcess(pEmployeeWorkArea)
            };
            _menuCategories.Add(selectionProcess);


            // wait for dashboard list thats outside of the mainMenu
            await Task.WhenAll(dashTasksList);

            // Index 0 always holds the employee fetch. The manager list is taken from index 1 only
            // when a second task was added; otherwise null is passed. This runs after every
            // category has been added, so the dashboard insert at index 1 places the entry right
            // after the Workflow category.
            addDashboardMenu(dashTasksList[0].Result,
                (App.client.isManager) && (dashTasksList.Count > 1) ? dashTasksList[1].Result : null);
        }

        /// <summary>
        /// Copies items in _menuCategories order and skips any whose enabled is false. A category's
        /// enabled comes from MainMenuCategory itself. The visible flag set by the probes is not
        /// checked here; it stays on the item.
        /// </summary>
        private void feedMenuCollection()
        {
            foreach (var category in _menuCategories)
            {
                if (category.enabled)
                {
                    mainMenuCollection.Add(category);
                }
            }
        }

        /// <summary>
        /// The first four entries depend on App.GetMarcaPonto(). The UserPanelWFM entry is added in
        /// every case, so the list is never empty before validation.
        /// </summary>
        private List<MainMenuItemBase> getTimeAndAttendanceEmployeeObjects(WorkArea pEmployeeWorkArea)
        {
            List<MainMenuItemBase> retValue = new List<MainMenuItemBase>();

            if (App.GetMarcaPonto())
            {
                retValue.Add(new MainMenuObject
                {
                    objectId = 3131,
                    title = "TimesheetMenuTitle".getDisplayString(),
                    icon = "\uF274",
                    targetType = typeof(TimesheetEventsValues)
                });

                retValue.Add(new MainMenuObject
                {
                    objectId = 3321,
                    title = "VirtualClockInClockOutMenuTitle".getDisplayString(),
                    icon = "\uF017",
                    targetType = typeof(VirtualPunchInPunchOutPage),
                });

                retValue.Add(new MainMenuObject
                {
                    objectId = 7023,
                    title = "RegularizeTimeSheet".getDisplayString(),
                    icon = "\uF017",
                    targetType = typeof(RegularizeTimeSheet),
                });

                retValue.Add(new MainMenuObject
                {
                    objectId = 266,
                    title = "RequestDayOff".getDisplayString(),
                    icon = "\uF017",
                    targetType = typeof(RequestDayOff),
                });
            }

            retValue.Add(new MainMenuObject
            {
                objectId = 6899,
                title = "UserPanelWFM".getDisplayString(),
                icon = "\uF017",
                targetType = typeof(UserPanelWFM),
            });

            // Validation sets enabled on each item. Disabled items stay in the returned list
            // rather than being removed.
            validateObjectsAccess(pEmployeeWorkArea, retValue);
            return retValue;
        }

        /// <summary>
        /// Manager counterpart of the time-and-attendance list, with no GetMarcaPonto gate. Entry
        /// 7023 also appears in the employee list and is validated separately against the manager
        /// area.
        /// </summary>
        private List<MainMenuItemBase> getTimeAndAttendanceManagerObjects(WorkArea pManagerWorkArea)
        {
            List<MainMenuItemBase> retValue = new List<MainMenuItemBase>();

            retValue.Add(new MainMenuObject
            {
                objectId = 3131,
                title = "TimesheetMenuTitle".getDisplayString(),
                icon = "\uF274",
                targetType = typeof(TimesheetEventsValues)
            }); ;

            retValue.Add(new MainMenuObject
            {
                objectId = 856,
                title = "ApproveTimesheet".getDisplayString(),
                icon = "\uF017",
                targetType = typeof(ApproveTimesheet),
            });

            retValue.Add(new MainMenuObject
            {
                objectId = 7023,
                title = "RegularizeTimeSheet".getDisplayString(),
                icon = "\uF017",
                targetType = typeof(RegularizeTimeSheet),
            });

          
            retValue.Add(new MainMenuObject
            {
                objectId = 6930,
                title = "ManualMarkingApproval".getDisplayString(),
                icon = "\uF017",
                targetType = typeof(ApproveTimesheetManual)
            });

            validateObjectsAccess(pManagerWorkArea, retValue);
            return retValue;
        }

        private List<MainMenuItemBase> getPaymentsEmployeeObjects(WorkArea pEmployeeWorkArea)
        {
            List<MainMenuItemBase> retValue = new List<MainMenuItemBase>();

            retValue.Add(new MainMenuObject
            {
                objectId = 1400,
                title = "PayslipMenuTitle".getDisplayString(),
                icon = "\uF155",
                targetType = typeof(PayslipValues),
            });
            validateObjectsAccess(pEmployeeWorkArea, retValue);
            return retValue;
        }
        /// <summary>
        /// The vacation entry uses objectId 633 together with transactionId 37892, which sends
        /// validateObjectsAccess down its workflow branch. The entry is enabled only if
        /// locateWorkflowObject finds transaction 37892, and that object's parameter is then copied
        /// onto the entry.
        /// </summary>
        private List<MainMenuItemBase> getVacationsEmployeeObjects(WorkArea pEmployeeWorkArea)
        {
            List<MainMenuItemBase> retValue = new List<MainMenuItemBase>();
            retValue.Add(new MainMenuObject
            {
                objectId = 633,
                title = "VacationMenuTitle".getDisplayString(),
                icon = "\uF185",
                targetType = typeof(VacationRequest),
                transactionId = 37892
            });

            validateObjectsAccess(pEmployeeWorkArea, retValue);
            return retValue;
        }

        private List<MainMenuItemBase> getContactsEmployeeObjects(WorkArea pEmployeeWorkArea)
        {
            List<MainMenuItemBase> retValue = new List<MainMenuItemBase>();

            retValue.Add(new MainMenuObject
            {
                objectId = 6995,
                title = "EmployeeListMenuTitle".getDisplayString(),
                icon = "\uF0C0",
                targetType = typeof(EmployeeList),
            });

            validateObjectsAccess(pEmployeeWorkArea, retValue);
            return retValue;
        }
        private List<MainMenuItemBase> getPendingsEmployeeObjects(WorkArea pEmployeeWorkArea)
        {
            List<MainMenuItemBase> retValue = new List<MainMenuItemBase>();

            retValue.Add(new MainMenuObject
            {
                objectId = 3179,
                title = "PendingRequests".getDisplayString(),
                icon = "\uF044",
                targetType = typeof(PendingRequests.PendingRequests),
            });

            validateObjectsAccess(pEmployeeWorkArea, retValue);
            return retValue;
        }

        private List<MainMenuItemBase> getOrgChartObjects(WorkArea pEmployeeWorkArea)
        {
            List<MainMenuItemBase> retValue = new List<MainMenuItemBase>();

            retValue.Add(new MainMenuObject
            {
                objectId = 4358,
                title = "OrgChart".getDisplayString(),
                icon = "\uF0E8",
                targetType = typeof(OrgChart),
            });

            validateObjectsAccess(pEmployeeWorkArea, retValue);
            return retValue;
        }

        /// <summary>
        /// This entry carries a serverClass, so once validation enables it, an existsServerClass
        /// probe is also queued, and that probe later sets visible.
        /// </summary>
        private List<MainMenuItemBase> getOnBoardingObjects(WorkArea pEmployeeWorkArea)
        {
            List<MainMenuItemBase> retValue = new List<MainMenuItemBase>();

            retValue.Add(new MainMenuObject
            {
                objectId = 7066,
                title = "OnboardingObjTitle".getDisplayString(),
                icon = "\uF234",
                targetType = typeof(InformationsGroups),
                serverClass = "OnboardingServerClass",
            });

            validateObjectsAccess(pEmployeeWorkArea, retValue);
            return retValue;
        }
        private List<MainMenuItemBase> getMedicalCertificateObjects(WorkArea pEmployeeWorkArea)
        {
            List<MainMenuItemBase> retValue = new List<MainMenuItemBase>();

            retValue.Add(new MainMenuObject
            {
                objectId = 7159,
                title = "MedicalCertificates".getDisplayString(),
                icon = "\uF477",
                targetType = typeof(MedicalCertificateList),
                serverClass = "AtestadosMobileProvider",
            });

            validateObjectsAccess(pEmployeeWorkArea, retValue);
            return retValue;
        }
        /// <summary>
        /// Unlike the other builders, this method skips validateObjectsAccess. The entry is enabled
        /// directly when the area holds any report object, and its serverContext is not assigned. A
        /// null area yields an empty list.
        /// </summary>
        private List<MainMenuItemBase> getReportsObjects(WorkArea pWorkArea)
        {
            List<MainMenuItemBase> retValue = new List<MainMenuItemBase>();

            if (pWorkArea != null && hasReportsAccess(pWorkArea))
            {
                retValue.Add(new MainMenuObject
                {
                    objectId = 90,
                    title = "ReportsMenuTitle".getDisplayString(),
                    icon = "\uF200",
                    targetType = typeof(ReportList),
                    targetTypeConstructorParams = new object[] { pWorkArea },
                    enabled = true
                });
            }
            
            return retValue;
        }
        /// <summary>
        /// The entry uses objectId 633 without setting transactionId. Because enabled is already
        /// true, the 633 branch of validateObjectsAccess can only copy a workflow parameter onto it
        /// and never disables it. A null area returns an empty list before any validation.
        /// </summary>
        private List<MainMenuItemBase> getAvailableWizardObjects(WorkArea pWorkArea)
        {
            List<MainMenuItemBase> retValue = new List<MainMenuItemBase>();

            if (pWorkArea != null && hasAvailableWizards(pWorkArea))
            {
                retValue.Add(new MainMenuObject
                {
                    objectId = 633,
                    title = "Workflow",
                    icon = "\uF200",
                    targetType = typeof(AvailableWizards),
                    targetTypeConstructorParams = new object[] { pWorkArea },
                    enabled = true
                });
            }

            validateObjectsAccess(pWorkArea, retValue);

            return retValue;
        }

        private List<MainMenuItemBase> getDigitalDocumentsEmployeeObjects(WorkArea pEmployeeWorkArea)
        {
            List<MainMenuItemBase> retValue = new List<MainMenuItemBase>();

            retValue.Add(new MainMenuObject
            {
                objectId = 7043,
                title = "DigitalDocumentListTitle".getDisplayString(),
                icon = "\uF573",
                targetType = typeof(DigitalDocumentList),
            });

            validateObjectsAccess(pEmployeeWorkArea, retValue);
            return retValue;
        }

        private List<MainMenuItemBase> getEmployeeSchedule(WorkArea pEmployeeWorkArea)
        {
            List<MainMenuItemBase> retValue = new List<MainMenuItemBase>();
            retValue.Add(new MainMenuObject
            {
                objectId = 2360,
                title = "YourSchedules".getDisplayString(),
                icon = "\uF073",
                targetType = typeof(EmployeeSchedule.EmployeeSchedule),
                serverClass = "ConAgendsServerClass",
            });

            validateObjectsAccess(pEmployeeWorkArea, retValue);

            return retValue;
        }

        /// <summary>
        /// Both survey entries build their remote objects here, while the list is built, from
        /// pEmployeeWorkArea.serverContext, so each remote exists even if its entry ends up
        /// disabled. The class name passed to each remote matches the entry's serverClass, which is
        /// the class probed for visibility.
        /// </summary>
        private List<MainMenuItemBase> getResearchAndVotes(WorkArea pEmployeeWorkArea)
        {
            List<MainMenuItemBase> retValue = new List<MainMenuItemBase>();
            retValue.Add(new MainMenuObject
            {
                objectId = 1615,
                title = "ListElectionsVotingTitle".getDisplayString(),
                icon = "\uF772",
                targetType = typeof(ListElectionsVotingView),
                serverClass = "ListaEleicoesPendentesVotacaoMobile",
            });

            retValue.Add(new MainMenuObject
            {
                objectId = 1832,
                title = "AvailableQuestionairies".getDisplayString(),
                icon = "\uF682",
                targetType = typeof(SurveyControl),
                serverClass = "MinhasEntrevistasAppGrid",
                targetTypeConstructorParams = new object[]
                {
                    "",
                    new WizardBaseControlParameter
                    {
                        RemoteParam = new SurveyRemote(
                            App.client,
                            "MinhasEntrevistasAppGrid",
                            pEmployeeWorkArea.serverContext,
                            "ConClimaWizard1832"),
                        GridTitleParam = "AvailableQuestionairies".getDisplayString(),
                        ScreenTitleParam = "Questionair".getDisplayString()
                    },
                }
            });

            retValue.Add(new MainMenuObject
            {
                objectId = 3236,
                title = "MyScheduledAssessments".getDisplayString(),
                icon = "\uF682",
                targetType = typeof(MyScheduledAssessmentsControl),
                serverClass = "MinhasAvaliacoesAppGrid",
                targetTypeConstructorParams = new object[]
                {
                    "",
                    new WizardBaseControlParameter
                    {
                        RemoteParam = new MyScheduledAssessmentsRemote(
                            App.client,
                            "MinhasAvaliacoesAppGrid",
                            pEmployeeWorkArea.serverContext,
                            "AvaliationWizard3236"),
                        GridTitleParam = "MyScheduledAssessments".getDisplayString(),
                        ScreenTitleParam = "Evaluation".getDisplayString()
                    },
                }
            });

            validateObjectsAccess(pEmployeeWorkArea, retValue);

            return retValue;
        }



        private List<MainMenuItemBase> getEmployeeTraining(WorkArea pEmployeeWorkArea)
        {
            List<MainMenuItemBase> retValue = new List<MainMenuItemBase>();

            retValue.Add(new MainMenuObject
            {
                objectId = 7141,
                title = "Training".getDisplayString(),
                icon = "\uF5DA",
                targetType = typeof(TrainingList),
                serverClass = "AutoInscricaoEventosOnBoardingGrid",
            });

            validateObjectsAccess(pEmployeeWorkArea, retValue);

            return retValue;
        }

        /// <summary>
        /// serverClass is empty, so validateObjectsAccess never queues a probe for this entry, and
        /// visible is left untouched.
        /// </summary>
        private List<MainMenuItemBase> getEmployeeSelectionProcess(WorkArea pEmployeeWorkArea)
        {
            List<MainMenuItemBase> retValue = new List<MainMenuItemBase>();

            retValue.Add(new MainMenuObject
            {
                objectId = 3899,
                title = "EnrollmentSelectionProcess".getDisplayString(),
                icon = "\uF477",
                targetType = typeof(SelectionProcessMain),
                serverClass = ""
            });

            validateObjectsAccess(pEmployeeWorkArea, retValue);

            return retValue;
        }

        /// <summary>
        /// Probes a server class by opening a transaction on it with the request pairs and filter
        /// below. A nonzero handle means the class answered, and any exception counts as absent.
        /// ConfigureAwait(false) lets the continuation, and the caller's assignment to visible, run
        /// off the captured context.
        /// </summary>
        private async Task<bool> existsServerClass(
            string pServerClass, string pServerContext)
        {
            uint handleRemote = 0;
            try
            {
                // The filter repeats the same two ids as the request pairs.
                var vParams = new[] {
                    new RequestPair(0x70000000, new RPCBuffer()),    // Ref
                    new RequestPair(0x70001001, new RPCBuffer())     // TransMode
                };

                var fParamFilter = new uint[] { 0x70000000, 0x70001001 };

                // Only the handle and the server error text are used; the result and the returned
                // parameters are ignored.
                var (fResult
                    , fHandle
                    , fParams
                    , fErrorServer) = await App.client.simpleTransactionExecute(
                            pServerClass,
                            pServerContext,
                            vParams,
                            fParamFilter, -1).ConfigureAwait(false);


                // A server error text that contains this marker forces the handle to zero. The
                // probe then reports false, and the finally block does not terminate even if a
                // handle came back.
                if ((fErrorServer?.Length > 0) && fErrorServer.Contains("ApA-001746"))
                {
                    fHandle = 0;
                }
                // handleRemote is set only after the call returns. If simpleTransactionExecute
                // throws, it stays 0 and the finally block does nothing.
                handleRemote = fHandle;
                return handleRemote != 0;
            }
            catch (Exception)
            {
                return false;
            }
            finally
            {
                // Closes the probe transaction, because only its existence was needed.
                if (handleRemote > 0)
                {
                    await App.client.transactionTerminate(handleRemote);
                }
            }
        }

        /// <summary>
        /// enabled and serverContext are set synchronously. visible is only set later, as each
        /// server-class check recorded in _accessChecks completes.
        /// </summary>
        private void validateObjectsAccess(WorkArea pWorkArea, List<MainMenuItemBase> pMenuItems)
        {
            // Without a work area, items keep their initial enabled, serverContext and visible
            // values, and no probe is queued.
            if (pWorkArea == null)
            {
                return;
            }

            // The loop casts every item to MainMenuObject, so only lists of objects, not of nested
            // categories, are passed in.
            foreach (MainMenuObject menuItem in pMenuItems)
            {
                menuItem.serverContext = pWorkArea.serverContext;

                // Example: objectId 6995 is enabled only if locateObject(6995) returns non-null.
                // objectId 633 with transactionId 37892 is enabled only if
                // locateWorkflowObject(37892) finds it. A negative objectId fails the
                // greater-than-zero test and is always disabled.
                if (menuItem.objectId == 0)
                {
                    menuItem.enabled = true;
                }
                else if (menuItem.objectId != 633)
                {
                    menuItem.enabled = (menuItem.objectId > 0)
                        && pWorkArea.locateObject(menuItem.objectId) != null;
                }
                else
                {
                    // If no workflow object is found, enabled keeps its previous value and is
                    // neither set nor cleared.
                    var workflowObject = pWorkArea.locateWorkflowObject(menuItem.transactionId);
                    if (workflowObject != null)
                    {
                        menuItem.enabled = true;
                        menuItem.parameter = workflowObject.parameter;
                    }
                }

                // Entry 3321 needs a located object plus both App flags. The outcome, true or
                // false, is written under hasAccess3321 in Application.Current.Properties, where
                // it can be read elsewhere.
                if (menuItem.objectId == 3321)
                {
                    if (menuItem.enabled)
                    {
                        menuItem.enabled = (App.GetMarcaPonto() && App.GetTemAcessoDispositivo());
                    }

                    Application.Current.Properties["hasAccess3321"] = menuItem.enabled;
                }

                // Probes are queued only for enabled entries with a nonempty serverClass, so
                // disabled entries never get a visible value from here. The task is stored so that
                // initialize can await it before filling the collection.
                if (!menuItem.serverClass.Equals("") && menuItem.enabled == true)
                {
                    _accessChecks.Add(setVisibility(menuItem, pWorkArea.serverContext));
                }
            }
        }

        /// <summary>
        /// Assigns visible once the probe completes. Because existsServerClass catches every
        /// exception, these tasks do not fault because of the probe itself.
        /// </summary>
        private async Task setVisibility(MainMenuObject pMenuItem, string pServerContext)
        {
            pMenuItem.visible = await existsServerClass(pMenuItem.serverClass, pServerContext);
        }

        /// <summary>
        /// Scans every object of every child area and returns at the first report. An area with no
        /// children, or with no objects, yields false.
        /// </summary>
        private bool hasReportsAccess(WorkArea pWorkArea)
        {
            foreach (var child in pWorkArea.children)
            {
                foreach (var obj in child.objects)
                {
                    if (obj.isReport)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Looks for an object with id 633, parameter "208" and a form transaction other than
        /// 37892, which is the transaction the vacation entry uses. The vacation workflow alone
        /// therefore does not make the Workflow entry appear.
        /// </summary>
        private bool hasAvailableWizards(WorkArea pWorkArea)
        {
            foreach (var child in pWorkArea.children)
            {
                foreach (var obj in child.objects)
                {
                    if (obj.id.Equals(633) &&
                        !obj.formWfTransactionId.Equals(37892) &&
                        obj.parameter == "208")
                    {
                        return true;
                    }
                }
            }

            return false;
       }

        /// <summary>
        /// Adds a dashboard entry only if either list holds at least one dashboard; for example, an
        /// empty employee list with a null manager list adds nothing. The entry is enabled outright
        /// and passes both lists, one of which may be null, to DashboardList through a
        /// DashboardListParameter.
        /// </summary>
        public void addDashboardMenu(List<PelneRix.Models.Dashboard> pEmployeeDashs, List<PelneRix.Models.Dashboard> pManagerDashs)
        {
            if ((pEmployeeDashs != null && pEmployeeDashs.Count > 0) || (pManagerDashs != null && pManagerDashs.Count > 0))
            {
                MainMenuObject dashMenuItem = new MainMenuObject
                {
                    objectId = 9999999,
                    title = "DashboardMenuTitle".getDisplayString(),
                    icon = "\uF200",
                    enabled = true,
                    targetType = typeof(DashboardList),
                    targetTypeConstructorParams = new object[] { "",
                        new DashboardListParameter
                        {
                            employeeDashs = pEmployeeDashs,
                            managerDashs = pManagerDashs
                        }},
                };
                // Inserting at index 1 needs at least one item already in the list. Called from
                // fillCategories after every item has been added, the entry lands second, after
                // Workflow.
                _menuCategories.Insert(1,dashMenuItem);
            }
        }
    }
}
