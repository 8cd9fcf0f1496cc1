/*
 * Settable holder for a field group's id, name and display order.
 */
namespace PelneRix.RemoteComponents.ApProvider
{
    public class FieldGroup
    {
        public int groupId { get; set; }

        public string groupName { get; set; }

        public int order { get; set; }

        public FieldGroup()
        {
        }
    }
}
