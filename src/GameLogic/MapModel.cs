/*
 * Stores the map screen's levels grouped by chapter ID, with chapters sorted in ascending order,
 * along with the current chapter and level selection. SetLevelsData rebuilds the grouping and then
 * tells the controller to refresh its list. GetLevelsData hands out the live dictionary, not a
 * copy.
 */
namespace GameLogic
{
    using GameCore;
    using System.Collections.Generic;

    internal class MapModel : UIModel
    {

        public CLevelItem curSelectLvData
        {
            get
            {
                // Both selection fields must be set first: while they still hold -1, the
                // dictionary lookup throws.
                return levelMap[curSelectChapter][curSelectLvIdx];
            }
        }

        SortedDictionary<int, List<CLevelItem>> levelMap = new SortedDictionary<int, List<CLevelItem>>();

        public int curSelectChapter = -1;
        public int curSelectLvIdx = -1;


        public SortedDictionary<int, List<CLevelItem>> GetLevelsData()
        {
            return levelMap;
        }

        public void SetLevelsData(CLevelItem[] levels)
        {
            levelMap.Clear();
            // Because this starts at 0, a negative first chapter ID stops reading at once. For
            // example, IDs 1,1,2,1,3 give {1:[a,b], 2:[c]}.
            int foreKey = 0;
            foreach (var lvl in levels)
            {
                //章节ID变小时停止读取
                if (foreKey > lvl.chapterID)
                    break;
                foreKey = lvl.chapterID;

                if (!levelMap.TryGetValue(lvl.chapterID, out List<CLevelItem> chapter))
                {
                    chapter = new List<CLevelItem>();
                    levelMap.Add(lvl.chapterID, chapter);
                }

                chapter.Add(lvl);
            }

            ctrl.Call("OnRefreshList");
        }
    }

}
