using PelneRix.RemoteComponents.DalriNex;

namespace BeldaLor.Pages.FormularioWorkflow
{
    // Tokens of a grid filter buffer, under the names PendingRequests.searchTextTyped gives them.
    // The values are those the other filters (EmployeeList, MyPendingElectionView) write in the same
    // places: the tag fields 0 (column), 1 (operator), 2 (value), and the GridOperatorType codes.
    public enum ComparisonLogic { And = 0, Or = 1 }
    public enum SearchIndex { UsingIndex = 0 }
    public enum SearchMode { BeginsWith = 1 }
    public enum SearchDirection { OnRightSide = 2 }
    public enum BufferTypes : byte
    {
        Integer = GridOperatorType.otEqual,
        Index = GridOperatorType.otOr,
        String = GridOperatorType.otLike
    }
}
