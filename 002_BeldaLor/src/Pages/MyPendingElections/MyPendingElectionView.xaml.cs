/*
 * Shows the candidates of one pending election from a remote grid and lets the user pick
 * candidates, go on to vote, or undo a vote. The constructor builds the view model and the
 * load-more command. Initialization starts initGrid, which opens the grid with the object id,
 * binds its records to the list and hands the grid's remote handle to the view model. Scrolling
 * pages in more rows, typing filters by name, appearing rows prefetch their blob, and tapping a
 * row adds it with its blob to the view model's selection. The list's IsBusy flag keeps these
 * remote calls from overlapping, and internalFinalize detaches everything and terminates the grid.
 */
using PelneRix.RemoteComponents.DalriNex;
using BeldaLor.Helpers;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using PelneRix.Buffer;
using PelneRix.BufferRecord;
using PelneRix.Client;
using System.Collections.Generic;
using Syncfusion.ListView.XForms;
using Xamarin.Essentials;
using BeldaLor.CustomUIComponents.Inputs;
using static PelneRix.RemoteComponents.IRemoteBaseComponentService;

namespace BeldaLor.Pages.MyPendingElections
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class MyPendingElectionView : ContentPageBase
	{
		#region Constructors

		/// <summary>
		/// Used both as the request message and as the only reply message accepted when a tapped
		/// row's blob is fetched.
		/// </summary>
		private const uint MsgBrowserGridGetBlob = 1896153418u;

		private IDalriNexService _grid;
		private Command<object> _loadMoreCommand;
		private SearchBox _searchBox;
		private readonly MyPendingElectionsViewModel _viewModel;
		/// <summary>
		/// Written into the grid's init buffer by _onInitBufferBeforeParams.
		/// </summary>
		private int _objetcId;

		/// <summary>
		/// The view model is set as BindingContext before InitializeComponent, so the XAML bindings
		/// already find it when they are built.
		/// </summary>
		public MyPendingElectionView(string pSeverContext, int pObjectId,string pElection) : base(pSeverContext)
		{
			_viewModel = new MyPendingElectionsViewModel(pElection);
			_loadMoreCommand = new Command<object>(loadMoreItems, canLoadMoreItems);
			_objetcId = pObjectId;
			BindingContext = _viewModel;
			InitializeComponent();
		}

		#endregion

		#region Methods

		protected override bool internalInitialize()
		{
			// initGrid is async void and returns at its first await, so returning true only means
			// setup has started; errors after that point are shown inside initGrid rather than
			// caught here.
			canHideActivityIndicatorAfterInitialize = false;
			try
			{
				showOrHideFullPageActivityIndicator(true);

				initGrid();

				return true;
			}
			catch (Exception e)
			{
				ScreenUtils.showException(e);
				return false;
			}
			finally
			{
				showOrHideFullPageActivityIndicator(false);
			}
		}

		/// <summary>
		/// Unhooks the list's handlers and command so the list no longer calls into this page, then
		/// adds the search box and grid shutdown tasks to pEndTasks for the caller to await.
		/// </summary>
		protected override void internalFinalize(List<Task> pEndTasks)
		{
			listViewCandidate.ItemsSource = null;
			listViewCandidate.ItemAppearing -= listViewCandidate_ItemAppearing;
			listViewCandidate.ItemTapped -= listViewCandidate_ItemTapped;
			listViewCandidate.ScrollStateChanged -= listViewCandidate_ScrollStateChanged;
			_loadMoreCommand = null;
			listViewCandidate.LoadMoreCommand = null;

			_searchBox.finalize(pEndTasks);
			_searchBox = null;

			pEndTasks.Add(_grid.terminate());
		}

		private async void initGrid()
		{
			listViewCandidate.IsBusy = true;
			listViewCandidate.BatchBegin();

			try
			{
				var grid = new DalriNexRemote(App.client, "MinhasEleicoesPendentesMobileGrid", string.Empty)
				{
					maxPage = 30,
					thumbnailSize = 180
				};

				_grid = grid;
				
				// Attached before initialize so the handler is in place for any init buffer that
				// call builds.
				grid.onInitBufferBeforeParams += _onInitBufferBeforeParams;
				
				(bool ret, string msg) = await _grid.initialize(true).ConfigureAwait(true);
				
				if (!ret)
				{
					ScreenUtils.showException(msg);
					return;
				}

				listViewCandidate.ItemsSource = _grid.recordsData.bindingSource;
				listViewCandidate.LoadMoreCommand = _loadMoreCommand;
				// The list passes itself as the parameter, and loadMoreItems casts it back to
				// SfListView.
				listViewCandidate.LoadMoreCommandParameter = listViewCandidate;
				
				_viewModel.GridCandidateHandle = _grid.remoteHandle;
			}
			catch (Exception e)
			{
				ScreenUtils.showException(e);
			}
			finally
			{
				showOrHideFullPageActivityIndicator(false);
				listViewCandidate.BatchCommit();
				listViewCandidate.IsBusy = false;

				// This runs on success and on failure, including the early return: when no rows
				// were loaded, the page pops itself off the navigation stack.
				if (listViewCandidate.DataSource.Items.Count == 0)
				{
					await App.getNavigationPage().PopAsync();
				}
			}
		}

		private void _onInitBufferBeforeParams(RPCBuffer pInitBuffer)
		{
			try
			{
				// Writes "OBJ_ID", then this page's object id, then a zero.
				pInitBuffer.writeStringField(true, "OBJ_ID");
				pInitBuffer.writeIntField(false, _objetcId);
				pInitBuffer.writeIntField(false, 0);
			}
			catch (Exception ex)
			{
				ScreenUtils.showException(ex);
			}
		}

		private async void loadMoreItems(object pObj)
		{
			SfListView list = pObj as SfListView;

			try
			{
				// A request made while the list is busy is dropped, not queued; getNextRecord asks
				// the grid for its next page of records.
				if (initialized && !list.IsBusy)
				{
					list.IsBusy = true;
					list.BatchBegin();

					try
					{
						(bool ret, string msg) = await _grid.getNextRecord(true);

						// Failures that carry no message are not shown to the user.
						if (!ret && msg != null)
						{
							ScreenUtils.showException(msg);
						}
					}
					finally
					{
						list.BatchCommit();
						list.IsBusy = false;
					}
				}
			}
			catch (Exception e)
			{
				ScreenUtils.showException(e);
			}
		}

		private bool canLoadMoreItems(object pObj)
		{
			// Once the grid reports eof, the list stops asking for more rows.
			return initialized && !listViewCandidate.IsBusy && !_grid.eof;
		}

		private void listViewCandidate_ScrollStateChanged(object pSender, ScrollStateChangedEventArgs pE)
		{
			_searchBox?.unfocus();
		}

		private async void srcSearch_textTyped(object pSender, TextChangedEventArgs pE)
		{
			try
			{
				if (initialized && !listViewCandidate.IsBusy)
				{
					listViewCandidate.IsBusy = true;
					listViewCandidate.BatchBegin();

					try
					{
						// Blank or whitespace-only text sends a null filter. Otherwise the filter
						// names the CON_DssNome column by its index and carries the trimmed text,
						// so "  Ana " is searched as "Ana". Text typed while the list is busy is
						// not applied.
						RPCBuffer filter = null;

						if (!string.IsNullOrWhiteSpace(pE.NewTextValue))
						{
							filter = new RPCBuffer();

							var textSearch = pE.NewTextValue.Trim();

							filter.writeIntField(true, 0);
							filter.writeIntField(false, _grid.recordsData.fieldIndexByName("CON_DssNome"));
							filter.writeIntField(true, 1);
							filter.writeByteField(false, 12);
							filter.writeIntField(true, 2);
							filter.writeStringField(false, textSearch);
						}

						(bool ret, string msg) = await _grid.filter(filter, true);

						if (!ret && msg != null)
						{
							ScreenUtils.showException(msg);
						}
					}
					finally
					{
						listViewCandidate.BatchCommit();
						listViewCandidate.IsBusy = false;
					}
				}
			}
			catch (Exception e)
			{
				ScreenUtils.showException(e);
			}
		}

		private async void srcSearch_btnClearTapped(object pSender, EventArgs pE)
		{
			try
			{
				if (initialized && !listViewCandidate.IsBusy)
				{
					(bool ret, string msg) = await _grid.filter(new RPCBuffer(), true);

					if (!ret && msg != null)
					{
						ScreenUtils.showException(msg);
					}
				}
			}
			catch (Exception e)
			{
				ScreenUtils.showException(e);
			}
		}

		private void stackLayout_ChildAdded(object pSender, ElementEventArgs pE)
		{
			try
			{
				// Only the first SearchBox child is kept, but initialize is called on it again for
				// every child that is added later.
				if (_searchBox is null)
				{
					_searchBox = pE?.Element as SearchBox;
				}

				_searchBox?.initialize();

			}
			catch (Exception e)
			{
				ScreenUtils.showException(e);
			}
		}

		private void listViewCandidate_ItemAppearing(object pSender, ItemAppearingEventArgs pE)
		{
			try
			{
				// Prefetches the blob in field 6 as each row scrolls into view.
				if (pE.ItemData is DictionaryWrapper w)
				{
					RPCRecord rec = w;

					if (rec.fieldCount >= 6)
					{
						_grid.fetchBlob(rec[6]);
					}
				}
			}
			catch (Exception e)
			{
				ScreenUtils.showException(e);
			}
		}

		private async void listViewCandidate_ItemTapped(object pSender, Syncfusion.ListView.XForms.ItemTappedEventArgs pE)
		{
			try
			{
				// Taps on anything other than a record row, or while the list is busy, are
				// ignored.
				if (!listViewCandidate.IsBusy && pE.ItemType == ItemType.Record)
				{
					var item = pE.ItemData;

					if (item is DictionaryWrapper w)
					{
						var rec = w.recordOwner;
						var buf = new RPCBuffer();

						buf.writeIntField(true, 6); // BLOB field.
						// The request names field 6 and this record's index in the grid.
						buf.writeIntField(false, rec.recordIndex);

						var rp = await App.client.transactionExecute(_grid.remoteHandle, MsgBrowserGridGetBlob, buf,
							new []{MsgBrowserGridGetBlob}, -1);

						// Falls back to the row's own field 6 when the reply is a different
						// message or carries no data.
						var blob = (rp.message == MsgBrowserGridGetBlob && rp.buffer.hasData) ?
							rp.buffer.fieldAsByteArray[0] : rec[6].asByteArray;

							_viewModel.AddsCandidateSelectedList(w, blob);
					}
					else
					{
						ScreenUtils.showException("Invalid buffer instance.");
					}
				}
				
			}
			catch (Exception e)
			{
				ScreenUtils.showException(e);
			}
			finally
			{
				// Runs even after an error: waits briefly, then hides the full-page indicator.
				await Task.Delay(100);
				showOrHideFullPageActivityIndicator(false);
			}
		}

		private void btnVote_Clicked(object sender, EventArgs e)
		{
			try
			{
				// The same view model is passed on, so the selected candidates carry over to the
				// next page.
				App.pushPage(new SelectedCandidateView(_viewModel),null);
			}
			catch (Exception exception)
			{
				ScreenUtils.showException(exception);
			}
		}

		private async void addTappedUndoVote(object pSender, EventArgs pE)
		{
			try
			{
				// The vote is undone only if the user picks the undo option; the back option
				// leaves everything as it was. Success is told only once the server undid it.
				if (await DisplayAlert(null, "UndoVote".getDisplayString(), "UndoOption".getDisplayString(), "BackOption".getDisplayString())
					&& await _viewModel.ExecuteUndoVoteCommand())
				{
					// After the success message the user is taken back to the root page.
					await DisplayAlert("ComputedVote".getDisplayString(), "ConfirmVoteSendSuccess".getDisplayString(), "Complete".getDisplayString());
					await App.getNavigationPage().PopToRootAsync();
					
				}
			}
			catch (Exception e3)
			{
				ScreenUtils.showException(e3);
			}
		}

		#endregion
	}
}
