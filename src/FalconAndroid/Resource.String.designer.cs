#pragma warning disable 1591

namespace FalconAndroid
{
    public partial class Resource
    {
        public partial class String
        {
            static String()
            {
                global::Android.Runtime.ResourceIdManager.UpdateIdValues();
            }
            
            private String()
            {
            }
            
            public const int abc_action_bar_home_description = 2131623991;
            
            public const int abc_action_bar_up_description = 2131623992;
            
            public const int abc_action_menu_overflow_description = 2131623993;
            
            public const int abc_action_mode_done = 2131623994;
            
            public const int abc_activity_chooser_view_see_all = 2131623995;
            
            public const int abc_activitychooserview_choose_application = 2131623996;
            
            public const int abc_capital_off = 2131623997;
            
            public const int abc_capital_on = 2131623998;
            
            public const int abc_menu_alt_shortcut_label = 2131623999;
            
            public const int abc_menu_ctrl_shortcut_label = 2131624000;
            
            public const int abc_menu_delete_shortcut_label = 2131624001;
            
            public const int abc_menu_enter_shortcut_label = 2131624002;
            
            public const int abc_menu_function_shortcut_label = 2131624003;
            
            public const int abc_menu_meta_shortcut_label = 2131624004;
            
            public const int abc_menu_shift_shortcut_label = 2131624005;
            
            public const int abc_menu_space_shortcut_label = 2131624006;
            
            public const int abc_menu_sym_shortcut_label = 2131624007;
            
            public const int abc_prepend_shortcut_label = 2131624008;
            
            public const int abc_search_hint = 2131624009;
            
            public const int abc_searchview_description_clear = 2131624010;
            
            public const int abc_searchview_description_query = 2131624011;
            
            public const int abc_searchview_description_search = 2131624012;
            
            public const int abc_searchview_description_submit = 2131624013;
            
            public const int abc_searchview_description_voice = 2131624014;
            
            public const int abc_shareactionprovider_share_with = 2131624015;
            
            public const int abc_shareactionprovider_share_with_application = 2131624016;
            
            public const int abc_toolbar_collapse_description = 2131624017;
            
            public const int About = 2131623937;
            
            public const int accessibility_fingerprint_dialog_help_area = 2131624018;
            
            public const int action_settings = 2131624019;
            
            public const int app_name = 2131624020;
            
            public const int appcenter_distribute_dialog_actioned_on_disabled_toast = 2131624021;
            
            public const int appcenter_distribute_download_progress_number_format = 2131624022;
            
            public const int appcenter_distribute_downloading_error = 2131624023;
            
            public const int appcenter_distribute_downloading_mandatory_update = 2131624024;
            
            public const int appcenter_distribute_downloading_update = 2131624025;
            
            public const int appcenter_distribute_install = 2131624026;
            
            public const int appcenter_distribute_install_ready_message = 2131624027;
            
            public const int appcenter_distribute_install_ready_title = 2131624028;
            
            public const int appcenter_distribute_notification_category = 2131624029;
            
            public const int appcenter_distribute_unknown_sources_dialog_message = 2131624030;
            
            public const int appcenter_distribute_unknown_sources_dialog_settings = 2131624031;
            
            public const int appcenter_distribute_update_dialog_download = 2131624032;
            
            public const int appcenter_distribute_update_dialog_message_mandatory = 2131624033;
            
            public const int appcenter_distribute_update_dialog_message_optional = 2131624034;
            
            public const int appcenter_distribute_update_dialog_postpone = 2131624035;
            
            public const int appcenter_distribute_update_dialog_title = 2131624036;
            
            public const int appcenter_distribute_update_dialog_view_release_notes = 2131624037;
            
            public const int appcenter_distribute_update_failed_dialog_ignore = 2131624038;
            
            public const int appcenter_distribute_update_failed_dialog_message = 2131624039;
            
            public const int appcenter_distribute_update_failed_dialog_reinstall = 2131624040;
            
            public const int appcenter_distribute_update_failed_dialog_title = 2131624041;
            
            public const int ApplicationName = 2131623938;
            
            public const int ATT_SUCCESS = 2131623936;
            
            public const int Author = 2131623939;
            
            public const int CanNotGetCamera = 2131623941;
            
            public const int CanNotGetLocation = 2131623942;
            
            public const int checkforupdate = 2131624042;
            
            public const int CheckNetwork = 2131623943;
            
            public const int common_google_play_services_enable_button = 2131624043;
            
            public const int common_google_play_services_enable_text = 2131624044;
            
            public const int common_google_play_services_enable_title = 2131624045;
            
            public const int common_google_play_services_install_button = 2131624046;
            
            public const int common_google_play_services_install_text = 2131624047;
            
            public const int common_google_play_services_install_title = 2131624048;
            
            public const int common_google_play_services_notification_channel_name = 2131624049;
            
            public const int common_google_play_services_notification_ticker = 2131624050;
            
            public const int common_google_play_services_unknown_issue = 2131624051;
            
            public const int common_google_play_services_unsupported_text = 2131624052;
            
            public const int common_google_play_services_update_button = 2131624053;
            
            public const int common_google_play_services_update_text = 2131624054;
            
            public const int common_google_play_services_update_title = 2131624055;
            
            public const int common_google_play_services_updating_text = 2131624056;
            
            public const int common_google_play_services_wear_update_text = 2131624057;
            
            public const int common_open_on_phone = 2131624058;
            
            public const int common_signin_button_text = 2131624059;
            
            public const int common_signin_button_text_long = 2131624060;
            
            public const int config_error = 2131624061;
            
            public const int confirm_device_credential_password = 2131624062;
            
            public const int conn_established = 2131624063;
            
            public const int connected = 2131624064;
            
            public const int CONNECTING = 2131623940;
            
            public const int default_error_msg = 2131624065;
            
            public const int EMail = 2131623944;
            
            public const int employee = 2131624066;
            
            public const int employee_list = 2131624067;
            
            public const int EmployListView = 2131623945;
            
            public const int EmployListViewNoResult = 2131623946;
            
            public const int Enroll = 2131623947;
            
            public const int EnrollEmployee = 2131623948;
            
            public const int Enter = 2131623949;
            
            public const int EnterCode = 2131623950;
            
            public const int EnterPhone = 2131623951;
            
            public const int EnterPhoneHint = 2131623952;
            
            public const int FAKE_GPS = 2131623953;
            
            public const int FailVerification = 2131623954;
            
            public const int FailVerificationTryAgain = 2131623955;
            
            public const int FalconError = 2131623956;
            
            public const int Feedback = 2131623957;
            
            public const int fingerprint_dialog_touch_sensor = 2131624068;
            
            public const int fingerprint_error_hw_not_available = 2131624069;
            
            public const int fingerprint_error_hw_not_present = 2131624070;
            
            public const int fingerprint_error_lockout = 2131624071;
            
            public const int fingerprint_error_no_fingerprints = 2131624072;
            
            public const int fingerprint_error_user_canceled = 2131624073;
            
            public const int fingerprint_not_recognized = 2131624074;
            
            public const int generic_error_user_canceled = 2131624075;
            
            public const int GointToCheckNumber = 2131623958;
            
            public const int Hello = 2131623959;
            
            public const int Identification = 2131623960;
            
            public const int KoalaError = 2131623961;
            
            public const int License = 2131623964;
            
            public const int LocalitionFound = 2131623965;
            
            public const int location = 2131624076;
            
            public const int LOGIN_ERROR = 2131623962;
            
            public const int LOGIN_SUCCESS = 2131623963;
            
            public const int Name = 2131623966;
            
            public const int No = 2131623967;
            
            public const int no_conn_alert_text = 2131624077;
            
            public const int no_conn_alert_text2 = 2131624078;
            
            public const int no_conn_alert_title = 2131624079;
            
            public const int numberAlreadyregistered = 2131624080;
            
            public const int NumberRegistered = 2131623968;
            
            public const int Ok = 2131623969;
            
            public const int OnLocation = 2131623970;
            
            public const int Others = 2131623971;
            
            public const int password = 2131624081;
            
            public const int permission_location_rationale = 2131624082;
            
            public const int PHOTO_REQUIRED = 2131623972;
            
            public const int Phrase = 2131623973;
            
            public const int PleaseSave = 2131623974;
            
            public const int PleaseSavePass = 2131623975;
            
            public const int PleaseWait = 2131623976;
            
            public const int Position = 2131623977;
            
            public const int search_menu_title = 2131624083;
            
            public const int SearchEmp = 2131623978;
            
            public const int SearchingLoc = 2131623979;
            
            public const int Send = 2131623980;
            
            public const int SessionNotFound = 2131623981;
            
            public const int SomethingWrongTryAgain = 2131623982;
            
            public const int status_bar_notification_info_overflow = 2131624084;
            
            public const int Verify = 2131623983;
            
            public const int VerifyEmployee = 2131623984;
            
            public const int WillVerifyCode = 2131623985;
            
            public const int WillVerifyEnrolled = 2131623986;
            
            public const int WillVerifyNumber = 2131623987;
            
            public const int WrongCode = 2131623988;
            
            public const int WrongNumber = 2131623989;
            
            public const int Yes = 2131623990;
        }
    }
}
