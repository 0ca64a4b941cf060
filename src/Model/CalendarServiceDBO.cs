/*
 * Queries that collect the calendar services in force for a person or a schedule at a given
 * attendance time. getPersonMenus walks the person's dated PersonMenu assignments and resolves
 * each one either to its own service or to all services of its menu. The other two public queries
 * select active services (status_id 1), either across the enterprise or through the MenuService
 * link table, optionally narrowed by a date window around the time. All reads go through
 * MainDbModel.databaseManager with positional ? parameters.
 */
using NLog;
using System.Collections.Generic;
using Xamarin.Essentials;

namespace Model
{
    public class CalendarServiceDBO
    {
        private static NLog.Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Gets the person from the attendance, cached on att.Person, and then the PersonMenu rows
        /// whose date bounds contain att.time. An unknown person_id leaves person null, which
        /// throws here. An assignment whose service is found yields just that service; otherwise
        /// every service of its menu is added. Each added service is tagged with the menu and the
        /// assignment. For example, one assignment with a service plus one without, whose menu has
        /// three services, gives four entries.
        /// </summary>
        public static List<CalendarService> getPersonMenus(Attendance att)
        {
            Person person = PersonDBO.getPersonFromAtt(att);
            string time = att.time;
            string query = @"
                SELECT ps.* FROM  PersonMenu ps 
                WHERE  ps.person_id = ? 
                    AND ps.initial_date <= ?
                    AND ps.end_date >= ?
            ";
            List<PersonMenu> personMenus = MainDbModel.databaseManager.GetResult<PersonMenu>(query, person.person_id, time, time);
            List<CalendarService> ret = new List<CalendarService>();

            foreach (PersonMenu item in personMenus)
            {
                var menu = MenuDBO.getMenu(item);

                CalendarService calendarService = getCalendarService(item);
                if (calendarService != null)
                {
                    calendarService.setMenu(menu);
                    calendarService.setPersonMenu(item);
                    ret.Add(calendarService);
                }
                else
                {
                    foreach (CalendarService calendarItem in MenuDBO.getCalendarServices(menu))
                    {
                        calendarItem.setMenu(menu);
                        calendarItem.setPersonMenu(item);
                        ret.Add(calendarItem);
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Unless getall is true, DEFAULT_TYPE rows are excluded. With a time, a row passes when
        /// the time lies within its bounds, when both bounds are blank or null, when only the start
        /// is set and comes before the time, or when only the end is set and comes after it.
        /// BETWEEN is inclusive but the open-ended checks are strict, so a row with only
        /// initial_date equal to the time fails. A null time adds no date filter.
        /// </summary>
        public static List<CalendarService> getEnterpriseCalendarServices(string attTime, bool getall = false)
        {
            string extraCondition = " ";
            if (!getall) extraCondition = " AND  cs.date_type_id != " + CalendarService.DEFAULT_TYPE.ToString() ;

            if (attTime != null)
                extraCondition += @"
                    AND(( ?
                    BETWEEN  cs.initial_date
                    AND  cs.end_date)    
                           OR( coalesce(cs.initial_date, '') = ''  AND  coalesce(cs.end_date, '') = '' )    
                           OR( coalesce(cs.end_date, '') = '' AND  cs.initial_date < ?)    
                           OR( coalesce(cs.initial_date, '') = '' AND  cs.end_date > ?)      )
                ";

            string query = @"
                SELECT cs.*
                FROM CalendarService cs                    
                WHERE  cs.status_id = 1			
                " + extraCondition;

            return MainDbModel.databaseManager.GetResult<CalendarService>(query, attTime, attTime, attTime);
        }

        /// <summary>
        /// Uses the same filters as getEnterpriseCalendarServices, limited to services linked to
        /// schedule through MenuService. The menu ID fills the first placeholder, ahead of the
        /// three time values.
        /// </summary>
        public static List<CalendarService> getMenuCalendarServices(string attTime, Menu schedule, bool getall)
        {
            // A null schedule is logged and yields an empty list rather than an exception.
            if (schedule == null) { FalconFacade.Instance.logError("getMenuCalendarServices: NO schedule ", null);
                return new List<CalendarService>();
            }

            string extraCondition = " ";
            if (!getall) extraCondition = " AND  cs.date_type_id != " + CalendarService.DEFAULT_TYPE.ToString() ;

            if (attTime != null)
                extraCondition += @"
                    AND(( ?
                    BETWEEN  cs.initial_date
                    AND  cs.end_date)    
                           OR( coalesce(cs.initial_date, '') = '' AND coalesce(cs.end_date, '') = '')    
                           OR( coalesce(cs.end_date, '') = '' AND  cs.initial_date < ?)    
                           OR( coalesce(cs.initial_date, '') = '' AND  cs.end_date > ?)      )
                ";

            string query = @"
                SELECT cs.*
                FROM CalendarService cs
                    INNER JOIN MenuService ms ON ms.service_id = cs.id                    
                WHERE ms.menu_id = ?
                    AND cs.status_id = 1			
                " + extraCondition;

            var result = MainDbModel.databaseManager.GetResult<CalendarService>(query, schedule.ID, attTime, attTime, attTime);
            foreach (var item in result)
            {
                item.setMenu(schedule);
            }
            return result;
        }

        /// <summary>
        /// Looks up the service the assignment names directly. A null result makes getPersonMenus
        /// fall back to all of the menu's services.
        /// </summary>
        private static CalendarService getCalendarService(PersonMenu personMenu)
        {
            return MainDbModel.databaseManager.GetFromId<CalendarService>(personMenu.service_id);
        }
    }
}
