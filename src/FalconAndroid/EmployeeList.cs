/*
 * Gives SwipeGestureSearchList pages and a total count of persons filtered by one LIKE pattern on
 * three columns, so paging and counting agree.
 */
using Android.Widget;
using FalconApplication;
using Model;

namespace FalconAndroid
{
    /// <summary>
    /// The employee list: pages of the employees whose name, last name or identification contain
    /// the search text.
    /// </summary>
    public class EmployeeList : SwipeGestureSearchList<Person>
    {
        /// <summary>
        /// Three placeholders, each bound to the same pattern, in this order.
        /// </summary>
        private const string FILTER = "name LIKE ? OR last_name LIKE ? OR identification LIKE ?";
        private IFFCallBack callback;
        private IGPSCameraDevice gpsCamera;

        public EmployeeList(IFFCallBack callback, IGPSCameraDevice gpsCamera)
        {
            this.callback = callback;
            this.gpsCamera = gpsCamera;
        }

        private static string getPattern(string search)
        {
            // For example, "ana" gives "%ana%", a contains-match. A null search gives "%%", which
            // matches every non-null value.
            return "%" + (search ?? "") + "%";
        }

        protected override BaseAdapter<Person> CreateAdapter(int start, int num_items, int page, int pageCount, string search)
        {
            string pattern = getPattern(search);
            // Parameters bind in order: the three patterns, then LIMIT num_items, then OFFSET
            // start.
            var employs = MainDbModel.databaseManager.GetResult<Person>("SELECT * FROM Person WHERE " + FILTER + " ORDER BY name, last_name LIMIT ? OFFSET ?",
                pattern, pattern, pattern, num_items, start);
            return new EmployItemListAdapter(activity, employs, page, pageCount, callback, gpsCamera);
        }

        protected override int GetCount(string search)
        {
            string pattern = getPattern(search);
            // Uses the same filter and patterns as the page query, so the count matches what
            // paging can reach.
            return MainDbModel.databaseManager.GetCount<Person>(null, FILTER, pattern, pattern, pattern);
        }
    }
}
