/*
 * Turns one attendance into an unprocessed ServiceReport row and inserts it; att.Menu, att.Service
 * and att.Person are all dereferenced, so each must be set.
 */
using Model;

namespace Model.DAO
{
    public class ServiceReportDBO
    {
        
        public static void createServiceReport(Attendance att)
        {
            ServiceReport servRep = new ServiceReport();

            servRep.menu_id = att.Menu.ID;
            servRep.service_id = att.Service.ID;
            // Without a person-specific menu, person_menu_id stays null.
            if (att.Service.PersonMenu != null)
            {
                servRep.person_menu_id = att.Service.PersonMenu.ID;
            }

            servRep.serviceName = att.Service.name;



            servRep.person_id = att.Person.person_id;
            servRep.device_user_id = att.Person.device_user_id;
            // "F" marks the row as not yet processed.
            servRep.processed = "F";
            servRep.time = att.time;
            servRep.verification_mode_id = att.verification_mode_id;
            servRep.work_code = att.work_code;

            MainDbModel.databaseManager.Insert(servRep);

        }

    }
}
