/*
 * Shows completed items, either all of them or those of one class, in the read-only editor, and
 * loads them page by page from the saved completion data. The constructor loads the last stored
 * page into ModelData.completeData and hooks loadNext to eveScrollbottom. init rebuilds the view
 * for a class id, where "-1" means every class. listDataDes records each page read as (file index,
 * item count), and its last entry tells getNextData where to look next. m_listClassIds grows in
 * step with the lines so the inherited right-click menu can map a row to its class.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using jallaza.project.jyq.Models;
using System.Windows.Forms;

namespace jallaza.project.jyq.JyqControls
{
    class CMainEditorComp : CMainEidtorByTime
    {
        /// <summary>
        /// One (page index, item count) entry per page read, in load order. The list is never empty
        /// after the constructor, so LastOrDefault in getNextData always finds an entry.
        /// </summary>
        List<Tuple<int, int>> listDataDes = new List<Tuple<int, int>>();
        string m_strClassId = "-1";
        public CMainEditorComp()
        {
            eveScrollbottom += loadNext;
            CCompleteData completeData = CCompleteData.getLastDataFromFile();
            ModelData.completeData = completeData;
            listDataDes.Clear();
            listDataDes.Add(Tuple.Create(completeData.index, completeData.datas.Count()));
        }
        public void init(string strClassId)
        {
            // When combinServ returns true, the completion data is saved to file before the view
            // is rebuilt from it.
            if(ModelData.completeData.combinServ())
            {
                ModelData.completeData.setDataToFile();
            }
            // Paging restarts from the page now held in ModelData.completeData.
            listDataDes = new List<Tuple<int, int>>() { Tuple.Create(ModelData.completeData.index, ModelData.completeData.datas.Count()) };
            m_strClassId = strClassId;
            List<CCompleteItem> listComp = null;
            if (strClassId == "-1")
            {
                listComp = ModelData.completeData.datas;
            }
            else
            {
                listComp = ModelData.completeData.datas.Where(m => m.classId == strClassId).ToList();
            }
            DataMainEditor data = new DataMainEditor();
            data.listLines.AddRange(listComp.ConvertAll(m => m.toDataLine()));
            m_listClassIds = listComp.ConvertAll(m => m.classId);
            setData(data);
        }
        /// <summary>
        /// Appends the next older page's items of the chosen class to a copy of the current lines
        /// and extends m_listClassIds and listDataDes in step.
        /// </summary>
        public void loadNext()
        {
            if (data == null)
            {
                return;
            }
            CCompleteData subData = getNextData();
            DataMainEditor dataOrg = new DataMainEditor();
            if (data != null)
            {
                dataOrg.listLines.AddRange(data.listLines);
            }
            List<CCompleteItem> listComp = subData.datas.Where(m => m_strClassId == "-1" || m.classId == m_strClassId).ToList();
            dataOrg.listLines.AddRange(listComp.ConvertAll(m => m.toDataLine()));
            m_listClassIds.AddRange(listComp.ConvertAll(m => m.classId));
            // The page is recorded even when it is empty or none of its items match the class, so
            // the next call searches below it.
            listDataDes.Add(Tuple.Create(subData.index, subData.datas.Count()));
            if (subData.datas.Count > 0)
            {
                // Carries dataIndex over so the first shown line stays the same after setData.
                dataOrg.dataIndex = data.dataIndex;
                setData(dataOrg);
            }
        }
        private CCompleteData getNextData(bool bFront = false)
        {
            CCompleteData subData = new CCompleteData();
            if (!bFront)
            {
                // Older pages sit at lower file indexes, so the search starts one below the last
                // loaded page and steps down past empty pages to page 0.
                int nIdx = listDataDes.LastOrDefault().Item1 - 1;
                while (true)
                {
                    // For example, with the last loaded page at index 5, pages 4, 3 and so on are
                    // read until one has items; if page 0 is empty too, its empty result is
                    // returned.
                    subData = CCompleteData.getSubDataFromFile(nIdx);
                    if (subData.datas.Count > 0)
                        break;
                    if (nIdx <= 0)
                        break;
                    nIdx--;
                }
            }
            else
            {
                // The loop body runs once: whichever count the page has, one of the two checks
                // exits, so only the page one above the last loaded page is read.
                while (true)
                {
                    subData = CCompleteData.getSubDataFromFile(listDataDes.LastOrDefault().Item1 + 1);
                    if (subData.datas.Count > 0)
                        break;
                    if (subData.datas.Count <= 0)
                        break;


                }
            }
            return subData;
        }
        protected override void contextMenuStrip1_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // The base check that enables goItem is not run here, so goItem keeps its last Enabled
            // state.
            ToolStripMenuItem_complete.Visible = false;
            ToolStripMenuItem_del.Visible = false;
        }
    }
}
