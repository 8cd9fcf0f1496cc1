/*
 * Page that loads a remote hierarchy grid, copies its records into Employee objects and feeds them
 * to a diagram laid out as a left-oriented organizational tree. internalInitialize starts initGrid
 * without awaiting it. initGrid opens the grid, runs a transaction to obtain the query id later
 * handed to each node view, then builds the chart. Clicking a node calls focusEmployee, which sets
 * the clicked id as the grid parameter, refreshes and rebuilds the chart from the new records.
 * Each rebuild replaces the diagram's DataSourceSettings and restyles connectors as undecorated
 * dark gray lines, and internalFinalize queues the grid's termination.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using PelneRix.RemoteComponents;
using PelneRix.Client;
using PelneRix.RemoteComponents.DalriNex;
using PelneRix.Buffer;
using BeldaLor.Helpers;
using Syncfusion.SfDiagram.XForms;
using BeldaLor.CustomUIComponents.Charts;

namespace BeldaLor.Pages.Charts
{
  /// <summary>
  /// A página que renderiza o organograma
  /// </summary>
  [XamlCompilation(XamlCompilationOptions.Compile)]
  public partial class OrgChart : ContentPageBase
  {
    /// <summary>
    /// Stays null until initGrid assigns it, so internalFinalize and focusEmployee depend on
    /// initGrid having run.
    /// </summary>
    private IDalriNexService _grid;
    /// <summary>
    /// Read from the first field of the transaction reply in initGrid and 0 until then.
    /// </summary>
    private int _detailsQueryId = 0;
    /// <summary>
    /// Removes the target decorator and sets a dark gray stroke on every connector the diagram
    /// holds at the time of the call.
    /// </summary>
    private void adjustConnector()
    {
        foreach (Connector connector in diagram.Connectors)
        {
            connector.TargetDecoratorType = DecoratorType.None;
            connector.Style.StrokeBrush = new SolidBrush(Color.DarkGray);
        }
    }

    ///<summary>Verifica o retorno de uma requisição</summary>
    private bool checkReturn(Task<(bool,string)> pRet)
    {
      // Blocks the calling thread until the task completes; when item 1 is false, item 2 is shown
      // as the error message.
      pRet.Wait();
      if (pRet.Result.Item1 == true )
        return true;
      ScreenUtils.showException( pRet.Result.Item2 );
      return false;
    }

    public ObservableCollection<Employee> employees { get; set; }

    // O constructor da página
    public OrgChart(string pServerContext) :base(pServerContext)
    {
      InitializeComponent();

      employees = new ObservableCollection<Employee>();

      // Empty initial binding; Id and ParentId name the Employee properties that link each child
      // to its parent.
      diagram.DataSourceSettings = new DataSourceSettings()
      {
        DataSource = this.employees,
        Id = "id",
        ParentId = "parentId",
      };


      DirectedTreeLayout layout = new DirectedTreeLayout()
      {
        VerticalSpacing = 80,
        TreeOrientation = TreeOrientation.Left,
        IsDraggable = false,
        Type = LayoutType.OrganizationalChart
      };

      diagram.LayoutManager = new LayoutManager()
      {
        Layout = layout
      };


      diagram.BeginNodeRender += Diagram_BeginNodeRender;
      diagram.NodeClicked += Diagram_NodeClicked;
      diagram.BeginNodeLayout += Diagram_BeginNodeLayout;
      diagram.Loaded += Diagram_Loaded;
    }

    ///<summary>
    /// Atualiza a fonte de dados, baseado no que está na consulta
    ///</summary>
    private void updateDataSource()
    {
      // Clearing first makes each call show only the grid's current records, not an accumulation.
      employees.Clear();

      // Walks the records from first to eof, one Employee per row; foto goes through the image
      // setter, so a blob field starts a remote fetch.
      _grid.recordsData.first();
      while (!_grid.recordsData.eof)
      {
        employees.Add(new Employee(_grid) {
          id = _grid.recordsData.fieldAsInt["Id"],
          parentId = _grid.recordsData.fieldAsInt["ParentId"],
          name = _grid.recordsData.fieldAsString["Nome"],
          designation = _grid.recordsData.fieldAsString["Cargo"],
          image = _grid.recordsData.currentRecord["foto"]
        });
        _grid.recordsData.next();
      }

      // Root is the id of the first record, e.g. a first row with Id 12 gives Root "12"; with no
      // records Root is null.
      diagram.DataSourceSettings = new DataSourceSettings()
      {
        DataSource = employees,
        Id = "id",
        ParentId = "parentId",
        Root = employees.Count > 0 ? employees[0].id.ToString() : null
      };

      adjustConnector();
    }

    ///<summary>Inicia a consulta de dados</summary> 
    private async void initGrid()
    {
      this.showOrHideFullPageActivityIndicator(true);
      try
      {
        _grid = new ApBaseGridRemote(App.client, "NewHierarquiasWebGrid", String.Empty, false)
        {
          maxPage = 100,
          thumbnailSize = 180
        };

        (bool bRet, string error) = await _grid.initialize(true);

        // A failed initialize is only shown; execution still continues to the transaction below.
        if (bRet == false)
          ScreenUtils.showException( error);

        // The same numeric id is passed as the transaction id and as the single entry of the uint
        // array.
        RequestPair reqResult = await App.client.transactionExecute(
            _grid.remoteHandle,
            1896153422u,
            new RPCBuffer(),
            new uint[] { 1896153422u });

        _detailsQueryId = reqResult.buffer.fieldAsInt[0];

        updateDataSource();

        // Layout is rerun after the data source swap, then the view scrolls to the first node when
        // one exists.
        diagram.LayoutManager.Layout.UpdateLayout();

        if (diagram.Nodes.Count > 0)
        {
          diagram.BringToView(diagram.Nodes[0]);
        }
      }
      catch (Exception ex)
      {
        ScreenUtils.showException(ex.Message);
      }
      finally
      {
        this.showOrHideFullPageActivityIndicator(false);
      }
    }

    private void Diagram_BeginNodeRender(object sender, BeginNodeRenderEventArgs args)
    {
      Node node = args.Item;
      // Locks the node and turns off drag, resize, rotation and text editing.
      node.IsLocked = true;
      node.EnableDrag = false;
      node.EnableResize = false;
      node.EnableRotation = false;
      node.EnableTextEditing = false;

      // The lambda captures lItem, but _detailsQueryId is a field read each time the template
      // runs, not when it is assigned.
      Employee lItem = args.Item.Content as Employee;
      args.Item.Template = new DataTemplate(() =>
      {
        return new Nodes(lItem,_detailsQueryId);
      }
      );
    }

    ///<summary>Método executado quando o usuário clica em um nó do organograma</summary>
    private void Diagram_NodeClicked(object sender, NodeClickedEventArgs args)
    {
      // A click re-roots the chart on the clicked employee.
      focusEmployee(args.Item.Content as Employee);
    }

    private void Diagram_BeginNodeLayout(object sender, BeginNodeLayoutEventArgs args)
    {
      // Each node is laid out as a reporting chart in horizontal orientation, with its in and out
      // connectors styled as in adjustConnector.
      args.Type = ChartType.ReportingChart;
      args.Orientation = Orientation.Horizontal;

      foreach (Connector connector in args.Node.InConnectors)
      {
          connector.TargetDecoratorType = DecoratorType.None;
          connector.Style.StrokeBrush = new SolidBrush(Color.DarkGray);
      }

      foreach (Connector connector in args.Node.OutConnectors)
      {
          connector.TargetDecoratorType = DecoratorType.None;
          connector.Style.StrokeBrush = new SolidBrush(Color.DarkGray);
      }

    }

    protected override void internalFinalize(List<System.Threading.Tasks.Task> pEndTasks)
    {
      // Adds the grid's termination task to the list supplied by the base class on finalize.
      pEndTasks.Add(_grid.terminate());
    }

    protected override bool internalInitialize()
    {
      // initGrid is async void, so true returns before loading finishes, and its exceptions are
      // caught inside initGrid.
      initGrid();
      return true;
    }

    private void Diagram_Loaded(object sender)
    {

    }

    ///<summary>Foca na imagem do funcionário, atualizando o organograma com seus gestores</summary> 
    public async void focusEmployee(Employee pEmployee)
    {
        showOrHideFullPageActivityIndicator(true);
        try
        {

          RPCBuffer buffer = new RPCBuffer();
          // The employee id is the only parameter written.
          buffer.writeIntField(true, pEmployee.id);
          (bool bRet, string sError) = await _grid.setParams(buffer);
          if (bRet == false)
            ScreenUtils.showException( sError);

          (bRet, sError) = await _grid.refresh();
          // setParams and refresh failures are only shown; updateDataSource still runs on whatever
          // records the grid holds.
          if (bRet == false)
            ScreenUtils.showException( sError);

          updateDataSource();

          diagram.LayoutManager.Layout.UpdateLayout();
          if (diagram.Nodes.Count > 0)
            diagram.BringToView(diagram.Nodes[0]);
        }
        finally
        {
          this.showOrHideFullPageActivityIndicator(false);
        }
    }
  }
}
