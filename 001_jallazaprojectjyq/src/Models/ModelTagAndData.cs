/*
 * Pairs a ModelTag with a DataMainEditor; the constructor creates both, so neither starts out
 * null.
 */
namespace jallaza.project.jyq.Models
{
    public class ModelTagAndData
    {
        public ModelTag tag;
        public DataMainEditor data;

        public ModelTagAndData()
        {
            tag = new ModelTag();
            data = new DataMainEditor();
        }
    }
}
