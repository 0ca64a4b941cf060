/*
 * Static helpers that read schedules (Menu rows) and their calendar services from
 * MainDbModel.databaseManager, and that recognise the default schedule by its pto_id.
 */
using NLog;
using System.Collections.Generic;

namespace Model
{
    public class MenuDBO
    {
        /// <summary>
        /// Returns true only for a non-null menu whose pto_id equals Menu.DEFAULT_PTOID, so a
        /// person with no menu counts as not default.
        /// </summary>
        public static bool isDefaultMenu(Menu schedule){
            if (schedule == null || schedule.pto_id != Menu.DEFAULT_PTOID)
                return false;
            return true;
        }
                
        public static bool isDefaultMenuPerson(Person person) {
            return isDefaultMenu(getPersonMenu(person));
        }
        
        public static Menu getPersonMenu(Person person){            
            return MainDbModel.databaseManager.getMenu(person);
        }

        /// <summary>
        /// Lists every service linked to the menu through MenuService, with none of the status or
        /// date filters that CalendarServiceDBO.getMenuCalendarServices applies.
        /// </summary>
        internal static List<CalendarService> getCalendarServices(Menu menu)
        {
            string query =
            @"
				SELECT cs.* FROM  CalendarService cs 
				INNER JOIN MenuService ms ON ms.service_id = cs.ID
				WHERE  ms.menu_id = ?
			";
            return MainDbModel.databaseManager.GetResult<CalendarService>(query, menu.ID);
        }

        internal static Menu getMenu(PersonMenu menu)
        {
            return MainDbModel.databaseManager.GetFromId<Menu>(menu.menu_id);
        }

        /// <summary>
        /// Returns the active default schedule with the highest ID, or null when there is none. The
        /// loop returns on its first row.
        /// </summary>
        public static Menu getDefaultSchedule() {
            string query =
            @"
				SELECT s.*
				FROM Menu s
				WHERE s.pto_id = ?
					AND  s.status_id = 1
					ORDER BY s.ID DESC
					LIMIT 1 OFFSET 0
			";
            
            foreach (Menu result in MainDbModel.databaseManager.GetResult<Menu>(query, Menu.DEFAULT_PTOID))
            {
                return result;
            }
            return null;
        }
    }
}
