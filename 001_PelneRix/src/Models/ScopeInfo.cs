/*
 * Plain holder of a scope's id, name, detail text and image bytes.
 */
namespace PelneRix.Models
{
    public class ScopeInfo
    {
        public int Id;
        public string Name;
        public string Detail;
        public byte[] Image;

        public ScopeInfo()
        {

        }
    }
}
