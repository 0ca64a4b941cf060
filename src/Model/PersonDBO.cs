/*
 * Static helpers for person records: display names for privilege levels and T/F flags, conversion
 * between the att_id/att_card flags and a verification bit mask, and input checks for names, user
 * IDs and card numbers. The static constructor fills both lookup dictionaries before any member is
 * used. The ID and card checks query MainDbModel.databaseManager to reject values that are already
 * taken when isNew is true.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace Model

{
    public class PersonDBO
    {
        public enum structureUserPrivilege
        {
            Normal    = 0,
            Registrar = 1,
            Administrador = 2,
            SuperAdmin = 3
        }

        public enum structureYesNo {Si = 0, No = 1}
        public static Dictionary<int, String> userPrivilege;
        public static Dictionary<string, String> YesNo;
        
        /// <summary>
        /// Bit values for the verification mask, combined with OR. For example, ALPHANUMERIC plus
        /// CARD gives 9.
        /// </summary>
        private const int ALPHANUMERIC = 1;
        private const int NUMERIC = 2;
        private const int VOICE = 4;
        private const int CARD = 8;


        static PersonDBO(){
            userPrivilege = new Dictionary<int, string>();
            userPrivilege.Add(Person.PRI_NORMAL, "Normal");
            userPrivilege.Add(Person.PRI_REGISTRAR, "Registrar");
            userPrivilege.Add(Person.PRI_ADMIN, "Administrador");
            userPrivilege.Add(Person.PRI_SUPER_ADMIN, "SuperAdmin");

            YesNo = new Dictionary<string, String>();
            YesNo.Add("T", "Si");
            YesNo.Add("F", "No");
        }


        /** 
         * Returns the Person of an Attendance (Using Cache)
         */
        public static Person getPersonFromAtt(Attendance att) {
            if (att.Person != null)
                return att.Person;

            att.Person = MainDbModel.databaseManager.GetPerson(att.person_id);
            return att.Person;
        }

        public static string getPrivilegeName(int privilege) {

 		    if (userPrivilege.ContainsKey(privilege))
				return userPrivilege[privilege];
		
		    return "";
        }


        /// <summary>
        /// Maps "T" to "Si" and "F" to "No". Any other key gives an empty string, and a null key
        /// throws from ContainsKey.
        /// </summary>
        public static string getYesNoName(string TrueFalse)
        {

            if (YesNo.ContainsKey(TrueFalse))
                return YesNo[TrueFalse];

            return "";
        }


        /// <summary>
        /// att_id "T" sets 1 and att_card "T" sets 8, so a person with both gets 9. NUMERIC is
        /// never produced, and VOICE is never set because isVoiceLicense returns false.
        /// </summary>
        public static int getEntireMaskPasswordType(Person person)
        {
            int result = 0;

            if (isPasswordLicense(person))
                result = result | ALPHANUMERIC;
            if (isVoiceLicense(person))
                result = result | VOICE;
            if (isCardLicense(person))
                result = result | CARD;
		    return result;
	    }


        /// <summary>
        /// Reverse of getEntireMaskPasswordType, but both NUMERIC and ALPHANUMERIC set att_id to
        /// "T", so a mask of 2 reads back as 1. The VOICE bit is ignored. Both flags are reset to
        /// "F" first, so a mask of 0 clears them.
        /// </summary>
        public static void setMaskPasswordType(Person person, int verificationPermissions)
        {
		    person.att_id  = "F";
		    person.att_card  = "F";
            if ((verificationPermissions & NUMERIC) > 0)
                person.att_id = "T";
            if ((verificationPermissions & ALPHANUMERIC) > 0)
                person.att_id = "T";
            if ((verificationPermissions & CARD) > 0)
                person.att_card = "T";
        }

        public static bool isPasswordLicense(Person person) {
            return ((person.att_id != null) && (person.att_id == "T"));
        }
	
	    public static bool isVoiceLicense(Person person)	{
		    return false;
	    }
	
	    public static bool isCardLicense(Person person) {
            return ((person.att_card != null) && (person.att_card == "T"));
        }


        /// <summary>
        /// Accepts 1 to 50 characters made of ASCII letters, ñ, Ñ or spaces. Null or empty input
        /// returns false even though the pattern allows zero length.
        /// </summary>
        public static bool checkName(string name)
        {
            Regex regex = new Regex("^[a-zA-ZñÑ ]{0,50}$");
            bool result = false;
            if (!String.IsNullOrEmpty(name))
                result = regex.IsMatch(name);
            return result;
        }

        /// <summary>
        /// Requires a non-empty, all-digit ID. For a new person, an ID that GetPerson already finds
        /// is also rejected.
        /// </summary>
        public static bool checkID(string deviceUserId, bool isNew = true)
        {
            if (string.IsNullOrEmpty(deviceUserId))
            {
                return false;
            }
            if (isNew)
            {
                if (MainDbModel.databaseManager.GetPerson(deviceUserId) != null)
                {
                    return false;
                }
            }

            Regex regex = new Regex(@"^\d+$");
            return regex.IsMatch(deviceUserId);
        }

        public static bool checkCard(string card, bool isNew = true)
        {
            if (string.IsNullOrEmpty(card))
            {
                return false;
            }
            if (isNew)
            {
                // For a new card, leading zeros are stripped before both the lookup and the
                // pattern test, so "00123" is checked as "123" and "000" fails. An existing card
                // is tested exactly as given against digits with optional surrounding brackets.
                card = card.TrimStart(new char[] { '0' });
                if (MainDbModel.databaseManager.GetPersonByCard(card) != null)
                {
                    return false;
                }
            }
            Regex regex = new Regex(@"^\[?\d+\]?$");
            return regex.IsMatch(card);
        }
    }
}
