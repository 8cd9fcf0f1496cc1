/*
 * Immutable id and description pair whose ToString gives "id - description"; for example, id 5
 * with a null description gives "5 - ".
 */
namespace PelneRix.Models
{
    public readonly struct ApLookupTuple
    {
        public int id { get; }
        public string description { get; }

        public ApLookupTuple(int pId, string pDescripton)
        {
            id = pId;
            description = pDescripton;
        }

        public override string ToString() => $"{id} - {description ?? ""}";
    }
}
