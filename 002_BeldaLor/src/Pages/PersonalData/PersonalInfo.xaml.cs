/*
 * Shows one employee's personal data page. The grid query named by the query id is run on the
 * server, and every parameter it asks for gets the employee id. Each header row of the result
 * becomes one display row in a bindable buffer: name, caption, formatted value, font size and font
 * family. That buffer feeds the list view. The result record is also scanned for an e-mail address
 * and a phone number, which drive the contact buttons through change notifications. A separate
 * transaction fetches a form id that controls the edit button; internalInitialize starts both
 * loads without awaiting them, and internalFinalize detaches the list and rewrites the buffer.
 */
using PelneRix.Buffer;
using PelneRix.BufferRecord;
using PelneRix.Client;
using PelneRix.RemoteComponents;
using PelneRix.RemoteComponents.DalriNex;
using BeldaLor.Helpers;
using BeldaLor.PlatformServices;
using Syncfusion.ListView.XForms;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BeldaLor.Pages.PersonalData {
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class PersonalInfo: ContentPageBase {
		private int _employeeId;
		/// <summary>
		/// Id of the personal data query; below 1, getPersonalData skips loading entirely.
		/// </summary>
		private int _queryId;
		/// <summary>
		/// Set only by callGetFormId; 0 keeps the edit button hidden.
		/// </summary>
		private int _formId;
		private bool _sendRequestEnabled;

		public string employeeName { get; private set; }

		public string employeeJobTitle { get; private set; }

		/// <summary>
		/// Computed from _formId, so callGetFormId raises its change notification by hand after
		/// storing the id.
		/// </summary>
		public bool ButtonEditVisible {
			get => _formId > 0;
		}

		public byte[] employeeImg { get; private set; }

		/// <summary>
		/// The setter also notifies sendRequestStyle, because that style is derived from this flag.
		/// </summary>
		public bool sendRequestEnabled {
			get => _sendRequestEnabled;
			set {
				_sendRequestEnabled = value;
				OnPropertyChanged("sendRequestEnabled");
				OnPropertyChanged("sendRequestStyle");
			}
		}
		/// <summary>
		/// Builds the page for the logged-in user from the values held by App.client.
		/// </summary>
		public PersonalInfo() : this(App.client.employeeId, App.client.userFullName, App.client.jobTitle, 
				App.client.userImage, App.client.personalDataQuery) {

		}

		public PersonalInfo(int pEmplyeeId, string pEmployeeName, string pEmployeeJobTitle, byte[] pEmployePicture, int pQuetyId) : base("") {
			_employeeId = pEmplyeeId;
			employeeJobTitle = pEmployeeJobTitle;
			employeeName = pEmployeeName;
			employeeImg = pEmployePicture;
			_queryId = pQuetyId;

			InitializeComponent();
			// Five columns that getPersonalData fills by these exact names, one buffer record per
			// displayed row.
			_buff.setFieldNameAndType(0, "fieldName", RPCFieldType.dtString, null);
			_buff.setFieldNameAndType(1, "fieldDescription", RPCFieldType.dtString, null);
			_buff.setFieldNameAndType(2, "fieldValue", RPCFieldType.dtString, null);
			_buff.setFieldNameAndType(3, "fontSize", RPCFieldType.dtInteger, null);
			_buff.setFieldNameAndType(4, "fontFamily", RPCFieldType.dtVariant, null);
		}

		#region Overriden Methods

		/// <summary>
		/// Both calls are async void, so this returns true before any data arrives; BindingContext
		/// is set first so their later notifications reach the bindings.
		/// </summary>
		protected override bool internalInitialize() {
			//Binding Context
			BindingContext = this;

			//Personal Data Fields
			callGetPersonalData();

			//Employee Request Form
			callGetFormId();

			return true;
		}

		protected override void internalFinalize(List<Task> pEndTasks) {
			//Personal Data Fields
			lstPersonalInfos.ItemsSource = null;
			_buff.rewrite(true);
		}

		#endregion

		#region Data Fields

		private BindableBuffer _buff = new BindableBuffer();

		/// <summary>
		/// Returns false when the query id is below 1, initialization fails or an exception occurs;
		/// otherwise true, even when no rows were built.
		/// </summary>
		private async Task<bool> getPersonalData() {
			if (_queryId < 1)
				return false;

			try {
				IDalriNexService grid = new DalriNexRemote(App.client, "ExecuteQueriesGrid", "") {
					queryId = _queryId, useShortCaption = true
				};
				grid.onParamsRequested += gridParamsRequested;
				try {
					(bool success, string message) = await grid.initialize(true);
					if (!success) {
						ScreenUtils.showException(message);
						return false;
					}

					var record = grid.recordsData;
					var header = grid.headersData;
					// Rows are built only when both result sets hold data; each header row
					// describes one column, and its recNo is used as the field index into the
					// result record.
					if (header.recordCount > 0 && record.recordCount > 0) {
						checkForPhone(record);
						checkForEmail(record);
						// These are plain auto properties, so the combined flag is notified
						// explicitly here.
						hasEmailOrPhone = hasEmail || hasPhone;
						OnPropertyChanged("hasEmailOrPhone");

						header.first();
						while (!header.eof) {
							_buff.appendTypedRecord(null);
							_buff.fieldAsString["fieldName"] = header.fieldAsString["gridHeaderFieldName"];
							_buff.fieldAsString["fieldDescription"] = header.fieldAsString["gridHeaderShortCaption"];
							// Default font; the blob, null, boolean and fallback cases switch the
							// row to the icon font.
							_buff.fieldAsVariant["fontFamily"] = Application.Current.Resources["open-sans-regular"];

							var fieldType = RPCBuffer.tallarioToRpcFieldType(header.fieldAsInt["gridHeaderDataType"]);
							var fieldIndex = header.recNo;
							string value;
							switch (fieldType) {
								case RPCFieldType.dtDateTime: //dtDateTime
									// An empty value shows as an empty string; otherwise the
									// general date and time pattern is used.
									value = record.fieldValueIsEmpty(fieldIndex) ? "" : record.fieldAsDateTime[fieldIndex].ToString("G");
									break;
								case RPCFieldType.dtTime: //dtTime
									value = record.fieldValueIsEmpty(fieldIndex) ? "" : record.fieldAsDateTime[fieldIndex].ToString("T");
									break;
								case RPCFieldType.dtDate: //dtDate
									value = record.fieldValueIsEmpty(fieldIndex) ? "" : record.fieldAsDateTime[fieldIndex].ToString("d");

									break;
								case RPCFieldType.dtExtended: //dtFloat
									// A missing or zero decimal count falls back to 4, so 3.5 is
									// formatted with "N4" as 3.5000 (separators follow the current
									// culture).
									int decimals = header.fieldAsInt["gridHeaderDecimals"];
									if (decimals <= 0)
										decimals = 4;
									value = record.fieldAsFloat[fieldIndex].ToString(string.Format("N{0}", decimals));
									break;
								case RPCFieldType.dtCurrency: //dtCurrency
									// Currency falls back to 2 decimals and is formatted with
									// "C2".
									decimals = header.fieldAsInt["gridHeaderDecimals"];
									if (decimals <= 0)
										decimals = 2;
									value = record.fieldAsFloat[fieldIndex].ToString(string.Format("C{0}", decimals));
									break;
								// Null and blob columns show a placeholder label followed by an
								// icon glyph instead of their content.
								case RPCFieldType.dtNotTyped: //dtNull
								case RPCFieldType.dtBlob: //dtImage
									_buff.fieldAsVariant["fontFamily"] = Application.Current.Resources["fa-solid"];
									value = "(Blob) \uf070";
									break;
								case RPCFieldType.dtBoolean: //dtBoolean
									_buff.fieldAsVariant["fontFamily"] = Application.Current.Resources["fa-solid"];
									// The boolean value selects one of two glyphs, and the row
									// uses the icon font.
									if (record.fieldAsBool[fieldIndex] == true)
										value = "\uf205";
									else
										value = "\uf204";
									break;
								case RPCFieldType.dtString: //dtChar
								case RPCFieldType.dtInteger:
								case RPCFieldType.dtByte:
								case RPCFieldType.dtWord:
									value = record.fieldAsString[fieldIndex];
									break;
								default:
									_buff.fieldAsVariant["fontFamily"] = Application.Current.Resources["fa-solid"];
									// Other types show the runtime type name in parentheses, for
									// example "(Decimal)" followed by the glyph, or "(Null)" when
									// there is no value.
									var tmp = record.fieldAsVariant[fieldIndex];
									value = tmp == null ? "(Null) \uf070" : "(" + tmp.GetType().Name + ") \uf070";
									break;
							}
							int len = value.Length;
							// The longer the value, the smaller the font: 45 characters gives 11,
							// 25 gives 15, a short text gives 18, and a boolean glyph of length 1
							// gives 28.
							_buff.fieldAsInt["fontSize"] = len > 50 ? 9 : len > 40 ? 11 : len > 30 ? 13 : len > 20 ? 15 :
								fieldType == RPCFieldType.dtBoolean ? 28 :
								18;
							// The long caption replaces the short one only when it fits; a
							// 20-character caption with a 10-character value totals 30, below 35,
							// so the long caption is used.
							if (header.fieldAsString["gridHeaderCaption"].Length + len < 35) {
								_buff.fieldAsString["fieldDescription"] = header.fieldAsString["gridHeaderCaption"];
							}
							_buff.fieldAsString["fieldValue"] = value;
							header.next();
						}
					}
				} finally {
					(bool success, string message) = await grid.terminate();
					if (!success) {
						ScreenUtils.showException(message);
					}
				}
				return true;
			} catch (Exception e) {
				ScreenUtils.showException(e);
				return false;
			}
		}

		/// <summary>
		/// Tries three columns in order and stops at the first non-blank one. If all are blank or
		/// absent, hasEmail stays false. The finally block raises the notifications on every early
		/// return too.
		/// </summary>
		private void checkForEmail(BindableBuffer pData) {
			try {
				hasEmail = false;
				email = "";
				if (pData.fieldIndexByName("CON_CosEMail") >= 0) {
					email = pData.fieldAsString["CON_CosEMail"];
					hasEmail = !string.IsNullOrWhiteSpace(email);
					if (hasEmail)
						return;
				}
				if (pData.fieldIndexByName("CON_CosEMailPessoal") >= 0) {
					email = pData.fieldAsString["CON_CosEMailPessoal"];
					hasEmail = !string.IsNullOrWhiteSpace(email);
					if (hasEmail)
						return;
				}
				if (pData.fieldIndexByName("USR_CosEMail") >= 0) {
					email = pData.fieldAsString["USR_CosEMail"];
					hasEmail = !string.IsNullOrWhiteSpace(email);
					if (hasEmail)
						return;
				}
			} finally {
				OnPropertyChanged("hasEmail");
				OnPropertyChanged("email");
			}
		}

		/// <summary>
		/// Tries three column groups in order: corporate mobile, mobile and residential. A number
		/// is rejected when it is blank or parses to the integer 0, and the next group is tried.
		/// Accepted numbers get a non-zero area code and then a country code prefixed. For example,
		/// "912345678" with "11" and "55" becomes "+55 11 912345678".
		/// </summary>
		private void checkForPhone(BindableBuffer pData) {
			try {
				hasPhone = false;
				phone = "";
				int index = pData.fieldIndexByName("COE_NusTelefoneCelularCorp");
				int indexDDD = pData.fieldIndexByName("COE_CosTelefoneCelularCorpDDD");
				int indexDDI = pData.fieldIndexByName("COE_CosTelefoneCelularCorpDDI");
				if (index >= 0) {
					phone = pData.fieldAsString["COE_NusTelefoneCelularCorp"];
					hasPhone = !string.IsNullOrWhiteSpace(phone);
					// Values such as "0" or "000" parse to zero and count as no phone.
					if (hasPhone && int.TryParse(phone, out int i) && i == 0)
						hasPhone = false;
					if (hasPhone) {
						if (indexDDD > 0) {
							string tmpDDD = pData.fieldAsString["COE_CosTelefoneCelularCorpDDD"];
							if (!string.IsNullOrWhiteSpace(tmpDDD)) {
								// The empty block leaves the number unchanged when the area code
								// is zero.
								if (int.TryParse(tmpDDD, out int iDDD) && iDDD == 0) { }
								else {
									phone = tmpDDD + " " + phone;
									// The country code is added only after an area code was
									// prepended.
									if (indexDDI > 0) {
										string tmpDDI = pData.fieldAsString["COE_CosTelefoneCelularCorpDDI"];
										if (!string.IsNullOrWhiteSpace(tmpDDI)) {
											if (int.TryParse(tmpDDI, out int iDDI) && iDDI == 0) { }
											else {
												phone = "+" + tmpDDI + " " + phone;
											}
										}
									}

								}
							}
						}
						// Returning here skips the remaining groups; the finally block still
						// notifies.
						return;
					}
				}
				index = pData.fieldIndexByName("COE_NusTelefoneCelular");
				indexDDD = pData.fieldIndexByName("COE_CosTelefoneCelularDDD");
				indexDDI = pData.fieldIndexByName("COE_CosTelefoneCelularDDI");
				if (index >= 0) {
					phone = pData.fieldAsString["COE_NusTelefoneCelular"];
					hasPhone = !string.IsNullOrWhiteSpace(phone);
					if (hasPhone && int.TryParse(phone, out int i) && i == 0)
						hasPhone = false;
					if (hasPhone) {
						if (indexDDD > 0) {
							string tmpDDD = pData.fieldAsString["COE_CosTelefoneCelularDDD"];
							if (!string.IsNullOrWhiteSpace(tmpDDD)) {
								if (int.TryParse(tmpDDD, out int iDDD) && iDDD == 0) { }
								else {
									phone = tmpDDD + " " + phone;
									if (indexDDI > 0) {
										string tmpDDI = pData.fieldAsString["COE_CosTelefoneCelularDDI"];
										if (!string.IsNullOrWhiteSpace(tmpDDI)) {
											if (int.TryParse(tmpDDI, out int iDDI) && iDDI == 0) { }
											else {
												phone = "+" + tmpDDI + " " + phone;
											}
										}
									}

								}
							}
						}
						return;
					}
				}
				// The residential group takes an area code but no country code.
				index = pData.fieldIndexByName("CON_NusTelefoneNumero_Resid");
				indexDDD = pData.fieldIndexByName("CON_CosTelefoneDDD_Resid");
				if (index >= 0) {
					phone = pData.fieldAsString["CON_NusTelefoneNumero_Resid"];
					hasPhone = !string.IsNullOrWhiteSpace(phone);
					if (hasPhone && int.TryParse(phone, out int i) && i == 0)
						hasPhone = false;
					if (hasPhone && indexDDD > 0) {
						string tmpDDD = pData.fieldAsString["CON_CosTelefoneDDD_Resid"];
						if (!string.IsNullOrWhiteSpace(tmpDDD)) {
							if (int.TryParse(tmpDDD, out int iDDD) && iDDD == 0) { }
							else {
								phone = tmpDDD + " " + phone;
							}
						}
					}
				}
			} finally {
				OnPropertyChanged("hasPhone");
				OnPropertyChanged("phone");
			}
		}

		/// <summary>
		/// These are plain auto properties; the UI learns of changes only through the explicit
		/// notifications raised by the check methods and getPersonalData.
		/// </summary>
		public bool hasEmail { get; private set; }
		public bool hasPhone { get; private set; }
		public bool hasEmailOrPhone { get; private set; }

		public string email { get; private set; }
		public string phone { get; private set; }

		#endregion

		#region Event Handlers

		/// <summary>
		/// Every parameter the query requests gets the page's employee id, and loading is allowed
		/// to continue.
		/// </summary>
		private void gridParamsRequested(IRemoteDataComponentService pSender, RemoteParamStorage pParams, out bool pCanContinue) {
			foreach (var param in pParams.getAllParams())
				param.informedValue = _employeeId;
			pCanContinue = true;
		}

		#endregion

		#region Events on page

		/// <summary>
		/// Sends the user name and push id in one request pair and expects a reply under the same
		/// numeric key. On reOK, the first integer of the returned buffer becomes the form id, but
		/// only when this page shows the logged-in employee. Any other outcome stores 0.
		/// </summary>
		private async void callGetFormId() {
			RPCBuffer parameters = new RPCBuffer();
			parameters.writeStringField(true, App.client.userName);
			parameters.writeStringField(false, DependencyService.Get<ISettingsService>().GetPushID());  //Push Notification Manager

			(ExecutionResult execResult, uint execId, RequestPair[] pairs, string errorMessage) = await App.client.simpleTransactionExecute(
				"ExecuteQueriesGrid", "", new RequestPair[] { new RequestPair(1896153609u, parameters) }, new uint[] { 1896153609u });
			if (execResult == ExecutionResult.reOK) {
				if(_employeeId == App.client.employeeId)
					_formId = pairs[0].buffer.fieldAsInt[0]; //Id
				else
					_formId = 0;
			} else {
				_formId = 0;
			}

			OnPropertyChanged("ButtonEditVisible");
		}

		/// <summary>
		/// The full-page spinner wraps the whole load and is hidden in the finally block even if
		/// loading throws.
		/// </summary>
		private async void callGetPersonalData() {
			showOrHideFullPageActivityIndicator(true);
			try {
				await getPersonalData();

				// When the page is no longer initialized after the await, the list is not bound.
				if (!initialized)
					return;

				// BatchBegin and BatchCommit group the source change into one update, and
				// RefreshView then redraws the list.
				lstPersonalInfos.BatchBegin();
				try {
					lstPersonalInfos.ItemsSource = _buff.bindingSource;
				} finally {
					lstPersonalInfos.BatchCommit();
					lstPersonalInfos.RefreshView();
				}
			} finally {
				showOrHideFullPageActivityIndicator(false);
			}
		}

		/// <summary>
		/// Opens the picture bytes passed to the constructor.
		/// </summary>
		private void imgEmployee_Tapped(object pSender, EventArgs pE) {
			ScreenUtils.showFullscreenImage(employeeImg);
		}


		private void phoneClicked(object pSender, EventArgs pE) {
			// Dials the number as built by checkForPhone, including any area and country codes.
			if (hasPhone)
				PhoneDialer.Open(phone);
		}

		private async void emailClicked(object pSender, EventArgs pE) {
			if (hasEmail) {
				IShareService service = DependencyService.Get<IShareService>();
				try {
					// Uses the found address as recipient, along with the logged-in user's name
					// and this employee's name; failures are shown instead of thrown.
					await service.openEmail(email, App.client.userFullName, employeeName);
				} catch (Exception e) {
					ScreenUtils.showException(e);
				}
			}
		}

		private void btnUpdateInformation(object pSender, EventArgs pE) {
			App.pushPage(new PersonalInfoUpdate(), null);
		}

		#endregion

		public Style sendRequestStyle {
			// Picks one of two styles from the page resources according to sendRequestEnabled.
			get => (sendRequestEnabled) ? (Style)Resources["DefaultButtonEnabled"] : (Style)Resources["DefaultButtonDisabled"];
		}
	}
}
