/*
 * Gives SwipeGestureSearchList its attendance pages; the search text is ignored, so every page and
 * the count cover all attendance marks.
 */
using Android.Widget;
using Model;

namespace FalconAndroid
{
    /// <summary>
    /// The main screen's list: pages of the latest attendance marks.
    /// </summary>
    public class AttendanceList : SwipeGestureSearchList<Attendance>
    {
        protected override BaseAdapter<Attendance> CreateAdapter(int start, int num_items, int page, int pageCount, string search)
        {
            // Loads only num_items rows starting at start, newest first as getLastAttendances
            // returns them.
            return new AttendanceItemListAdapter(activity, MainDbModel.databaseManager.getLastAttendances(start, num_items), false, page, pageCount);
        }

        protected override int GetCount(string search)
        {
            return MainDbModel.databaseManager.GetCount<Attendance>();
        }
    }
}
