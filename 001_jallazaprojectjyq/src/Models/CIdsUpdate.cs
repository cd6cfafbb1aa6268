/*
 * Carries id lists for altered, deleted and deleted classify entries, plus CUCompleteItem lists
 * keyed by string; all start empty.
 */
using System.Collections.Generic;

namespace jallaza.project.jyq.Models
{
    public class CIdsUpdate
    {
        public List<string> listAlterIds = new List<string>();
        public List<string> listDelIds = new List<string>();
        public List<string> listDelClassifyIds = new List<string>();
        public Dictionary<string, List<CUCompleteItem>> dicComplete = new Dictionary<string, List<CUCompleteItem>>();
    }
}
