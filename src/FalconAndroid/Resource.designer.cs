#pragma warning disable 1591

namespace FalconAndroid {
	
	
	public partial class Resource {
		
		public partial class Drawable {
			
			public const int abc_ab_share_pack_mtrl_alpha = 2131165295;
			
			public const int abc_action_bar_item_background_material = 2131165296;
			
			public const int abc_btn_borderless_material = 2131165297;
			
			public const int abc_btn_check_material = 2131165298;
			
			public const int abc_btn_check_material_anim = 2131165299;
			
			public const int abc_btn_check_to_on_mtrl_000 = 2131165300;
			
			public const int abc_btn_check_to_on_mtrl_015 = 2131165301;
			
			public const int abc_btn_colored_material = 2131165302;
			
			public const int abc_btn_default_mtrl_shape = 2131165303;
			
			public const int abc_btn_radio_material = 2131165304;
			
			public const int abc_btn_radio_material_anim = 2131165305;
			
			public const int abc_btn_radio_to_on_mtrl_000 = 2131165306;
			
			public const int abc_btn_radio_to_on_mtrl_015 = 2131165307;
			
			public const int abc_btn_switch_to_on_mtrl_00001 = 2131165308;
			
			public const int abc_btn_switch_to_on_mtrl_00012 = 2131165309;
			
			public const int abc_cab_background_internal_bg = 2131165310;
			
			public const int abc_cab_background_top_material = 2131165311;
			
			public const int abc_cab_background_top_mtrl_alpha = 2131165312;
			
			public const int abc_control_background_material = 2131165313;
			
			public const int abc_dialog_material_background = 2131165314;
			
			public const int abc_edit_text_material = 2131165315;
			
			public const int abc_ic_ab_back_material = 2131165316;
			
			public const int abc_ic_arrow_drop_right_black_24dp = 2131165317;
			
			public const int abc_ic_clear_material = 2131165318;
			
			public const int abc_ic_commit_search_api_mtrl_alpha = 2131165319;
			
			public const int abc_ic_go_search_api_material = 2131165320;
			
			public const int abc_ic_menu_copy_mtrl_am_alpha = 2131165321;
			
			public const int abc_ic_menu_cut_mtrl_alpha = 2131165322;
			
			public const int abc_ic_menu_overflow_material = 2131165323;
			
			public const int abc_ic_menu_paste_mtrl_am_alpha = 2131165324;
			
			public const int abc_ic_menu_selectall_mtrl_alpha = 2131165325;
			
			public const int abc_ic_menu_share_mtrl_alpha = 2131165326;
			
			public const int abc_ic_search_api_material = 2131165327;
			
			public const int abc_ic_star_black_16dp = 2131165328;
			
			public const int abc_ic_star_black_36dp = 2131165329;
			
			public const int abc_ic_star_black_48dp = 2131165330;
			
			public const int abc_ic_star_half_black_16dp = 2131165331;
			
			public const int abc_ic_star_half_black_36dp = 2131165332;
			
			public const int abc_ic_star_half_black_48dp = 2131165333;
			
			public const int abc_ic_voice_search_api_material = 2131165334;
			
			public const int abc_item_background_holo_dark = 2131165335;
			
			public const int abc_item_background_holo_light = 2131165336;
			
			public const int abc_list_divider_material = 2131165337;
			
			public const int abc_list_divider_mtrl_alpha = 2131165338;
			
			public const int abc_list_focused_holo = 2131165339;
			
			public const int abc_list_longpressed_holo = 2131165340;
			
			public const int abc_list_pressed_holo_dark = 2131165341;
			
			public const int abc_list_pressed_holo_light = 2131165342;
			
			public const int abc_list_selector_background_transition_holo_dark = 2131165343;
			
			public const int abc_list_selector_background_transition_holo_light = 2131165344;
			
			public const int abc_list_selector_disabled_holo_dark = 2131165345;
			
			public const int abc_list_selector_disabled_holo_light = 2131165346;
			
			public const int abc_list_selector_holo_dark = 2131165347;
			
			public const int abc_list_selector_holo_light = 2131165348;
			
			public const int abc_menu_hardkey_panel_mtrl_mult = 2131165349;
			
			public const int abc_popup_background_mtrl_mult = 2131165350;
			
			public const int abc_ratingbar_indicator_material = 2131165351;
			
			public const int abc_ratingbar_material = 2131165352;
			
			public const int abc_ratingbar_small_material = 2131165353;
			
			public const int abc_scrubber_control_off_mtrl_alpha = 2131165354;
			
			public const int abc_scrubber_control_to_pressed_mtrl_000 = 2131165355;
			
			public const int abc_scrubber_control_to_pressed_mtrl_005 = 2131165356;
			
			public const int abc_scrubber_primary_mtrl_alpha = 2131165357;
			
			public const int abc_scrubber_track_mtrl_alpha = 2131165358;
			
			public const int abc_seekbar_thumb_material = 2131165359;
			
			public const int abc_seekbar_tick_mark_material = 2131165360;
			
			public const int abc_seekbar_track_material = 2131165361;
			
			public const int abc_spinner_mtrl_am_alpha = 2131165362;
			
			public const int abc_spinner_textfield_background_material = 2131165363;
			
			public const int abc_switch_thumb_material = 2131165364;
			
			public const int abc_switch_track_mtrl_alpha = 2131165365;
			
			public const int abc_tab_indicator_material = 2131165366;
			
			public const int abc_tab_indicator_mtrl_alpha = 2131165367;
			
			public const int abc_textfield_activated_mtrl_alpha = 2131165375;
			
			public const int abc_textfield_default_mtrl_alpha = 2131165376;
			
			public const int abc_textfield_search_activated_mtrl_alpha = 2131165377;
			
			public const int abc_textfield_search_default_mtrl_alpha = 2131165378;
			
			public const int abc_textfield_search_material = 2131165379;
			
			public const int abc_text_cursor_material = 2131165368;
			
			public const int abc_text_select_handle_left_mtrl_dark = 2131165369;
			
			public const int abc_text_select_handle_left_mtrl_light = 2131165370;
			
			public const int abc_text_select_handle_middle_mtrl_dark = 2131165371;
			
			public const int abc_text_select_handle_middle_mtrl_light = 2131165372;
			
			public const int abc_text_select_handle_right_mtrl_dark = 2131165373;
			
			public const int abc_text_select_handle_right_mtrl_light = 2131165374;
			
			public const int abc_vector_test = 2131165380;
			
			public const int alert = 2131165381;
			
			public const int background = 2131165382;
			
			public const int background_m = 2131165383;
			
			public const int btn_checkbox_checked_mtrl = 2131165384;
			
			public const int btn_checkbox_checked_to_unchecked_mtrl_animation = 2131165385;
			
			public const int btn_checkbox_unchecked_mtrl = 2131165386;
			
			public const int btn_checkbox_unchecked_to_checked_mtrl_animation = 2131165387;
			
			public const int btn_radio_off_mtrl = 2131165388;
			
			public const int btn_radio_off_to_on_mtrl_animation = 2131165389;
			
			public const int btn_radio_on_mtrl = 2131165390;
			
			public const int btn_radio_on_to_off_mtrl_animation = 2131165391;
			
			public const int button = 2131165392;
			
			public const int ButtonSignUpStyle = 2131165394;
			
			public const int ButtonStyle = 2131165395;
			
			public const int buttons_background = 2131165393;
			
			public const int common_full_open_on_phone = 2131165396;
			
			public const int common_google_signin_btn_icon_dark = 2131165397;
			
			public const int common_google_signin_btn_icon_dark_focused = 2131165398;
			
			public const int common_google_signin_btn_icon_dark_normal = 2131165399;
			
			public const int common_google_signin_btn_icon_dark_normal_background = 2131165400;
			
			public const int common_google_signin_btn_icon_disabled = 2131165401;
			
			public const int common_google_signin_btn_icon_light = 2131165402;
			
			public const int common_google_signin_btn_icon_light_focused = 2131165403;
			
			public const int common_google_signin_btn_icon_light_normal = 2131165404;
			
			public const int common_google_signin_btn_icon_light_normal_background = 2131165405;
			
			public const int common_google_signin_btn_text_dark = 2131165406;
			
			public const int common_google_signin_btn_text_dark_focused = 2131165407;
			
			public const int common_google_signin_btn_text_dark_normal = 2131165408;
			
			public const int common_google_signin_btn_text_dark_normal_background = 2131165409;
			
			public const int common_google_signin_btn_text_disabled = 2131165410;
			
			public const int common_google_signin_btn_text_light = 2131165411;
			
			public const int common_google_signin_btn_text_light_focused = 2131165412;
			
			public const int common_google_signin_btn_text_light_normal = 2131165413;
			
			public const int common_google_signin_btn_text_light_normal_background = 2131165414;
			
			public const int edit_text_style = 2131165415;
			
			public const int error = 2131165416;
			
			public const int face = 2131165417;
			
			public const int face_ok = 2131165418;
			
			public const int falcon = 2131165419;
			
			public const int fingerprint_dialog_error_to_fp = 2131165420;
			
			public const int fingerprint_dialog_fp_to_error = 2131165421;
			
			public const int googleg_disabled_color_18 = 2131165422;
			
			public const int googleg_standard_color_18 = 2131165423;
			
			public const int HidePass = 2131165424;
			
			public const int Icon = 2131165425;
			
			public const int icon_alert = 2131165426;
			
			public const int info_background = 2131165427;
			
			public const int listCell = 2131165428;
			
			public const int myBorder = 2131165429;
			
			public const int notification_action_background = 2131165430;
			
			public const int notification_bg = 2131165431;
			
			public const int notification_bg_low = 2131165432;
			
			public const int notification_bg_low_normal = 2131165433;
			
			public const int notification_bg_low_pressed = 2131165434;
			
			public const int notification_bg_normal = 2131165435;
			
			public const int notification_bg_normal_pressed = 2131165436;
			
			public const int notification_icon_background = 2131165437;
			
			public const int notification_template_icon_bg = 2131165438;
			
			public const int notification_template_icon_low_bg = 2131165439;
			
			public const int notification_tile_bg = 2131165440;
			
			public const int notify_panel_notification_icon_bg = 2131165441;
			
			public const int ok = 2131165442;
			
			public const int ok2 = 2131165443;
			
			public const int ShowPass = 2131165444;
			
			public const int simplemicrophone = 2131165445;
			
			public const int simplemicrophone_rec = 2131165446;
			
			public const int tooltip_frame_dark = 2131165447;
			
			public const int tooltip_frame_light = 2131165448;
			
			public const int white = 2131165449;
			
			public const int BGLabel1 = 2131165450;
			
			public const int connection = 2131165451;
			
			public const int enviado = 2131165452;
			
			public const int FalconApp = 2131165453;
			
			public const int fclouddev25 = 2131165454;
			
			public const int ic_fonts = 2131165455;
			
			public const int icsdlogo = 2131165456;
			
			public const int mic = 2131165457;
			
			public const int procesar = 2131165458;
			
			public const int red_dot = 2131165459;
			
			public const int stop = 2131165460;
			
			static Drawable() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Drawable() {
			}
		}
		
		public class Id {
			
			public const int About = 2131230721;
			
			public const int accept_button = 2131230728;
			
			public const int accessibility_action_clickable_span = 2131230729;
			
			public const int accessibility_custom_action_0 = 2131230730;
			
			public const int accessibility_custom_action_1 = 2131230731;
			
			public const int accessibility_custom_action_10 = 2131230732;
			
			public const int accessibility_custom_action_11 = 2131230733;
			
			public const int accessibility_custom_action_12 = 2131230734;
			
			public const int accessibility_custom_action_13 = 2131230735;
			
			public const int accessibility_custom_action_14 = 2131230736;
			
			public const int accessibility_custom_action_15 = 2131230737;
			
			public const int accessibility_custom_action_16 = 2131230738;
			
			public const int accessibility_custom_action_17 = 2131230739;
			
			public const int accessibility_custom_action_18 = 2131230740;
			
			public const int accessibility_custom_action_19 = 2131230741;
			
			public const int accessibility_custom_action_2 = 2131230742;
			
			public const int accessibility_custom_action_20 = 2131230743;
			
			public const int accessibility_custom_action_21 = 2131230744;
			
			public const int accessibility_custom_action_22 = 2131230745;
			
			public const int accessibility_custom_action_23 = 2131230746;
			
			public const int accessibility_custom_action_24 = 2131230747;
			
			public const int accessibility_custom_action_25 = 2131230748;
			
			public const int accessibility_custom_action_26 = 2131230749;
			
			public const int accessibility_custom_action_27 = 2131230750;
			
			public const int accessibility_custom_action_28 = 2131230751;
			
			public const int accessibility_custom_action_29 = 2131230752;
			
			public const int accessibility_custom_action_3 = 2131230753;
			
			public const int accessibility_custom_action_30 = 2131230754;
			
			public const int accessibility_custom_action_31 = 2131230755;
			
			public const int accessibility_custom_action_4 = 2131230756;
			
			public const int accessibility_custom_action_5 = 2131230757;
			
			public const int accessibility_custom_action_6 = 2131230758;
			
			public const int accessibility_custom_action_7 = 2131230759;
			
			public const int accessibility_custom_action_8 = 2131230760;
			
			public const int accessibility_custom_action_9 = 2131230761;
			
			public const int action0 = 2131230762;
			
			public const int actions = 2131230780;
			
			public const int action_bar = 2131230763;
			
			public const int action_bar_activity_content = 2131230764;
			
			public const int action_bar_container = 2131230765;
			
			public const int action_bar_root = 2131230766;
			
			public const int action_bar_spinner = 2131230767;
			
			public const int action_bar_subtitle = 2131230768;
			
			public const int action_bar_title = 2131230769;
			
			public const int action_container = 2131230770;
			
			public const int action_context_bar = 2131230771;
			
			public const int action_divider = 2131230772;
			
			public const int action_image = 2131230773;
			
			public const int action_menu_divider = 2131230774;
			
			public const int action_menu_presenter = 2131230775;
			
			public const int action_mode_bar = 2131230776;
			
			public const int action_mode_bar_stub = 2131230777;
			
			public const int action_mode_close_button = 2131230778;
			
			public const int action_text = 2131230779;
			
			public const int activity_chooser_view_content = 2131230781;
			
			public const int @add = 2131230782;
			
			public const int adjust_height = 2131230783;
			
			public const int adjust_width = 2131230784;
			
			public const int alertTitle = 2131230785;
			
			public const int all = 2131230786;
			
			public const int ALT = 2131230720;
			
			public const int always = 2131230787;
			
			public const int @async = 2131230788;
			
			public const int auto = 2131230789;
			
			public const int beginning = 2131230790;
			
			public const int blocking = 2131230791;
			
			public const int bottom = 2131230792;
			
			public const int browser_actions_header_text = 2131230793;
			
			public const int browser_actions_menu_items = 2131230796;
			
			public const int browser_actions_menu_item_icon = 2131230794;
			
			public const int browser_actions_menu_item_text = 2131230795;
			
			public const int browser_actions_menu_view = 2131230797;
			
			public const int btnCheck = 2131230798;
			
			public const int btnCode = 2131230799;
			
			public const int btnDialogContinue = 2131230800;
			
			public const int btnEnroll = 2131230801;
			
			public const int btnRecord = 2131230802;
			
			public const int btnVerify = 2131230803;
			
			public const int buttonPanel = 2131230804;
			
			public const int cancel_action = 2131230805;
			
			public const int center = 2131230806;
			
			public const int center_horizontal = 2131230807;
			
			public const int center_vertical = 2131230808;
			
			public const int checkbox = 2131230809;
			
			public const int @checked = 2131230810;
			
			public const int checkforupdate = 2131230811;
			
			public const int chronometer = 2131230812;
			
			public const int clip_horizontal = 2131230813;
			
			public const int clip_vertical = 2131230814;
			
			public const int collapseActionView = 2131230815;
			
			public const int content = 2131230816;
			
			public const int contentPanel = 2131230817;
			
			public const int CTRL = 2131230722;
			
			public const int custom = 2131230818;
			
			public const int customPanel = 2131230819;
			
			public const int dark = 2131230820;
			
			public const int debug = 2131230821;
			
			public const int decor_content_parent = 2131230822;
			
			public const int default_activity_button = 2131230823;
			
			public const int delete_db = 2131230824;
			
			public const int deviceSerialNumber = 2131230825;
			
			public const int device_config = 2131230826;
			
			public const int dialog_button = 2131230827;
			
			public const int disableHome = 2131230828;
			
			public const int Dntaccept_button = 2131230723;
			
			public const int edit_query = 2131230829;
			
			public const int email = 2131230830;
			
			public const int end = 2131230831;
			
			public const int end_padder = 2131230832;
			
			public const int enrollItem = 2131230833;
			
			public const int etCode = 2131230834;
			
			public const int etNumber = 2131230835;
			
			public const int etPasswordLV = 2131230836;
			
			public const int expand_activities_button = 2131230837;
			
			public const int expanded_menu = 2131230838;
			
			public const int fill = 2131230839;
			
			public const int fill_horizontal = 2131230840;
			
			public const int fill_vertical = 2131230841;
			
			public const int fingerButton = 2131230842;
			
			public const int fingerprint_description = 2131230843;
			
			public const int fingerprint_error = 2131230844;
			
			public const int fingerprint_icon = 2131230845;
			
			public const int fingerprint_subtitle = 2131230846;
			
			public const int forever = 2131230847;
			
			public const int FUNCTION = 2131230724;
			
			public const int group_divider = 2131230848;
			
			public const int group_templates = 2131230849;
			
			public const int home = 2131230850;
			
			public const int homeAsUp = 2131230851;
			
			public const int icon = 2131230852;
			
			public const int icon_group = 2131230853;
			
			public const int icon_only = 2131230854;
			
			public const int ifRoom = 2131230855;
			
			public const int image = 2131230856;
			
			public const int imageView1 = 2131230857;
			
			public const int imgCustomToast = 2131230858;
			
			public const int info = 2131230859;
			
			public const int italic = 2131230860;
			
			public const int itemImage1 = 2131230861;
			
			public const int itemImage2 = 2131230862;
			
			public const int itemText1 = 2131230863;
			
			public const int itemText2 = 2131230864;
			
			public const int layoutPassword = 2131230865;
			
			public const int layoutVoice = 2131230866;
			
			public const int left = 2131230867;
			
			public const int light = 2131230868;
			
			public const int line1 = 2131230869;
			
			public const int line3 = 2131230870;
			
			public const int linearLayout1 = 2131230871;
			
			public const int linearLayout2 = 2131230872;
			
			public const int linearLayout3 = 2131230873;
			
			public const int linearLayout4 = 2131230874;
			
			public const int linearLayout5 = 2131230875;
			
			public const int linearLayout6 = 2131230876;
			
			public const int linearLayout7 = 2131230877;
			
			public const int listMode = 2131230878;
			
			public const int list_item = 2131230879;
			
			public const int locationImageView = 2131230880;
			
			public const int locationTextView = 2131230881;
			
			public const int lvAttendance = 2131230882;
			
			public const int lvEmploys = 2131230883;
			
			public const int media_actions = 2131230884;
			
			public const int menu1 = 2131230885;
			
			public const int message = 2131230886;
			
			public const int META = 2131230725;
			
			public const int middle = 2131230887;
			
			public const int multiply = 2131230888;
			
			public const int never = 2131230889;
			
			public const int none = 2131230890;
			
			public const int normal = 2131230891;
			
			public const int notification_background = 2131230892;
			
			public const int notification_main_column = 2131230893;
			
			public const int notification_main_column_container = 2131230894;
			
			public const int off = 2131230895;
			
			public const int on = 2131230896;
			
			public const int parentPanel = 2131230897;
			
			public const int passwordButton = 2131230898;
			
			public const int passwordLayout = 2131230899;
			
			public const int passwordText = 2131230900;
			
			public const int progress_circular = 2131230901;
			
			public const int progress_horizontal = 2131230902;
			
			public const int radio = 2131230903;
			
			public const int radioDeviceType = 2131230904;
			
			public const int radioMultiple = 2131230905;
			
			public const int radioPersonal = 2131230906;
			
			public const int relativeLayout1 = 2131230907;
			
			public const int responseImageView = 2131230908;
			
			public const int responseTextView = 2131230909;
			
			public const int right = 2131230910;
			
			public const int right_icon = 2131230911;
			
			public const int right_side = 2131230912;
			
			public const int screen = 2131230913;
			
			public const int scrollIndicatorDown = 2131230914;
			
			public const int scrollIndicatorUp = 2131230915;
			
			public const int scrollView = 2131230916;
			
			public const int scrollView1 = 2131230917;
			
			public const int search_badge = 2131230918;
			
			public const int search_bar = 2131230919;
			
			public const int search_button = 2131230920;
			
			public const int search_close_btn = 2131230921;
			
			public const int search_edit_frame = 2131230922;
			
			public const int search_go_btn = 2131230923;
			
			public const int search_mag_icon = 2131230924;
			
			public const int search_plate = 2131230925;
			
			public const int search_src_text = 2131230926;
			
			public const int search_voice_btn = 2131230927;
			
			public const int select_dialog_listview = 2131230928;
			
			public const int SHIFT = 2131230726;
			
			public const int shortcut = 2131230929;
			
			public const int showCustom = 2131230930;
			
			public const int showHidePass = 2131230931;
			
			public const int showHome = 2131230932;
			
			public const int showTitle = 2131230933;
			
			public const int space2 = 2131230934;
			
			public const int space3 = 2131230935;
			
			public const int spacer = 2131230936;
			
			public const int split_action_bar = 2131230937;
			
			public const int src_atop = 2131230938;
			
			public const int src_in = 2131230939;
			
			public const int src_over = 2131230940;
			
			public const int standard = 2131230941;
			
			public const int start = 2131230942;
			
			public const int status_bar_latest_event_content = 2131230943;
			
			public const int submenuarrow = 2131230944;
			
			public const int submit_area = 2131230945;
			
			public const int swipeRefreshLayout = 2131230946;
			
			public const int SYM = 2131230727;
			
			public const int tableLayout1 = 2131230948;
			
			public const int tabMode = 2131230947;
			
			public const int tag_accessibility_actions = 2131230949;
			
			public const int tag_accessibility_clickable_spans = 2131230950;
			
			public const int tag_accessibility_heading = 2131230951;
			
			public const int tag_accessibility_pane_title = 2131230952;
			
			public const int tag_screen_reader_focusable = 2131230953;
			
			public const int tag_transition_group = 2131230954;
			
			public const int tag_unhandled_key_event_manager = 2131230955;
			
			public const int tag_unhandled_key_listeners = 2131230956;
			
			public const int text = 2131230957;
			
			public const int text2 = 2131230958;
			
			public const int textSpacerNoButtons = 2131230959;
			
			public const int textSpacerNoTitle = 2131230960;
			
			public const int textView1 = 2131230961;
			
			public const int textView3 = 2131230962;
			
			public const int textView7 = 2131230963;
			
			public const int time = 2131230964;
			
			public const int title = 2131230965;
			
			public const int titleDividerNoCustom = 2131230966;
			
			public const int title_template = 2131230967;
			
			public const int top = 2131230968;
			
			public const int topPanel = 2131230969;
			
			public const int tvEmployListView = 2131230970;
			
			public const int tvEnterNumber = 2131230971;
			
			public const int tvIdentification = 2131230972;
			
			public const int tvName = 2131230973;
			
			public const int tvPhrase = 2131230974;
			
			public const int txtCustomToast = 2131230975;
			
			public const int txtEnterpriseInitials = 2131230976;
			
			public const int txtLogin = 2131230977;
			
			public const int txtPassword = 2131230978;
			
			public const int @unchecked = 2131230979;
			
			public const int uniform = 2131230980;
			
			public const int up = 2131230981;
			
			public const int useLogo = 2131230982;
			
			public const int verifyItem = 2131230983;
			
			public const int version = 2131230984;
			
			public const int voiceButton = 2131230985;
			
			public const int webpage = 2131230987;
			
			public const int webpage_co = 2131230988;
			
			public const int webView = 2131230986;
			
			public const int wide = 2131230989;
			
			public const int withText = 2131230990;
			
			public const int wrap_content = 2131230991;
			
			public const int zip_debug = 2131230992;
			
			public const int btn_accept = 2131230993;
			
			public const int btn_cancel = 2131230994;
			
			public const int buttonRecord = 2131230995;
			
			public const int employeeListView = 2131230996;
			
			public const int employName = 2131230997;
			
			public const int etSearchEmployee = 2131230998;
			
			public const int falconcloud = 2131230999;
			
			public const int fingerbutton = 2131231000;
			
			public const int help = 2131231001;
			
			public const int idPerson = 2131231002;
			
			public const int imgLVOk = 2131231003;
			
			public const int imgLVUser = 2131231004;
			
			public const int layout_password = 2131231005;
			
			public const int layout_voice = 2131231006;
			
			public const int lstAttendances = 2131231007;
			
			public const int menuAbout = 2131231008;
			
			public const int menuDeleteDatabase = 2131231009;
			
			public const int menuLog = 2131231010;
			
			public const int menuMain = 2131231011;
			
			public const int menuSetup = 2131231012;
			
			public const int menuUpdate = 2131231013;
			
			public const int menuUploadLogFile = 2131231014;
			
			public const int passwordbutton = 2131231015;
			
			public const int phrase = 2131231016;
			
			public const int policy_text = 2131231017;
			
			public const int responseTv = 2131231018;
			
			public const int soporte = 2131231019;
			
			public const int swipe2 = 2131231020;
			
			public const int swipeRefreshLayoutID = 2131231021;
			
			public const int txtEMPasswordLV = 2131231022;
			
			public const int txtLVHours = 2131231023;
			
			public const int txtLVIdNum = 2131231024;
			
			public const int txtLVName = 2131231025;
			
			public const int voicebutton = 2131231026;
			
			static Id() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Id() {
			}
		}
		
		public partial class String {
			
			public const int att_saved = 2131624085;
			
			public const int attError1 = 2131624086;
			
			public const int attError2 = 2131624087;
			
			public const int attError4 = 2131624088;
			
			public const int attPhotoRequired = 2131624089;
			
			public const int cannot_get_location = 2131624090;
			
			public const int check_enroll_fail = 2131624091;
			
			public const int check_network = 2131624092;
			
			public const int CheckingRegisteredUser = 2131624093;
			
			public const int CheckInternetConn = 2131624094;
			
			public const int CommitRequest = 2131624095;
			
			public const int DeviceNoFound = 2131624096;
			
			public const int DeviceNoValid = 2131624097;
			
			public const int Enter_code = 2131624098;
			
			public const int gps_device_verify = 2131624099;
			
			public const int gps_disabled = 2131624100;
			
			public const int location_disabled = 2131624101;
			
			public const int LocationGranted = 2131624102;
			
			public const int msg_eth_error = 2131624103;
			
			public const int msg_gps = 2131624104;
			
			public const int no_camera_avaiable = 2131624105;
			
			public const int no_voice_message = 2131624106;
			
			public const int NoNetwork = 2131624107;
			
			public const int not_connected = 2131624108;
			
			public const int not_connected_described = 2131624109;
			
			public const int not_msg_again_log = 2131624110;
			
			public const int not_msg_picture_file = 2131624111;
			
			public const int ok = 2131624112;
			
			public const int send_att_ok = 2131624113;
			
			public const int SendingRequest = 2131624114;
			
			public const int UserExists = 2131624115;
			
			public const int UserVerified = 2131624116;
			
			public const int verify_not_working = 2131624117;
			
			public const int VerifyingCode = 2131624118;
			
			public const int VerifyingNumber = 2131624119;
			
			public const int voice_message = 2131624120;
			
			public const int VoiceSessionError = 2131624121;
			
		}
		
		public partial class Styleable {
			
			public static int[] ActionBar;
			
			public static int[] ActionBarLayout;
			
			public static int[] ActionMenuItemView;
			
			public static int[] ActionMenuView;
			
			public static int[] ActionMode;
			
			public static int[] ActivityChooserView;
			
			public static int[] AlertDialog;
			
			public static int[] AnimatedStateListDrawableCompat;
			
			public static int[] AnimatedStateListDrawableItem;
			
			public static int[] AnimatedStateListDrawableTransition;
			
			public static int[] AppCompatImageView;
			
			public static int[] AppCompatSeekBar;
			
			public static int[] AppCompatTextHelper;
			
			public static int[] AppCompatTextView;
			
			public static int[] AppCompatTheme;
			
			public static int[] ButtonBarLayout;
			
			public static int[] ColorStateListItem;
			
			public static int[] CompoundButton;
			
			public static int[] CoordinatorLayout;
			
			public static int[] CoordinatorLayout_Layout;
			
			public static int[] DrawerArrowToggle;
			
			public static int[] FontFamily;
			
			public static int[] FontFamilyFont;
			
			public static int[] GradientColor;
			
			public static int[] GradientColorItem;
			
			public static int[] LinearLayoutCompat;
			
			public static int[] LinearLayoutCompat_Layout;
			
			public static int[] ListPopupWindow;
			
			public static int[] LoadingImageView;
			
			public static int[] MenuGroup;
			
			public static int[] MenuItem;
			
			public static int[] MenuView;
			
			public static int[] PopupWindow;
			
			public static int[] PopupWindowBackgroundState;
			
			public static int[] RecycleListView;
			
			public static int[] SearchView;
			
			public static int[] SignInButton;
			
			public static int[] Spinner;
			
			public static int[] StateListDrawable;
			
			public static int[] StateListDrawableItem;
			
			public static int[] SwitchCompat;
			
			public static int[] TextAppearance;
			
			public static int[] Toolbar;
			
			public static int[] View;
			
			public static int[] ViewBackgroundHelper;
			
			public static int[] ViewStubCompat;
			
		}
		
		public class Integer {
			
			public const int abc_config_activityDefaultDur = 2131296256;
			
			public const int abc_config_activityShortDur = 2131296257;
			
			public const int cancel_button_image_alpha = 2131296258;
			
			public const int config_tooltipAnimTime = 2131296259;
			
			public const int google_play_services_version = 2131296260;
			
			public const int status_bar_notification_info_maxnum = 2131296261;
			
			static Integer() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Integer() {
			}
		}
		
		public class Interpolator {
			
			public const int btn_checkbox_checked_mtrl_animation_interpolator_0 = 2131361792;
			
			public const int btn_checkbox_checked_mtrl_animation_interpolator_1 = 2131361793;
			
			public const int btn_checkbox_unchecked_mtrl_animation_interpolator_0 = 2131361794;
			
			public const int btn_checkbox_unchecked_mtrl_animation_interpolator_1 = 2131361795;
			
			public const int btn_radio_to_off_mtrl_animation_interpolator_0 = 2131361796;
			
			public const int btn_radio_to_on_mtrl_animation_interpolator_0 = 2131361797;
			
			public const int fast_out_slow_in = 2131361798;
			
			static Interpolator() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Interpolator() {
			}
		}
		
		public class Layout {
			
			public const int abc_action_bar_title_item = 2131427328;
			
			public const int abc_action_bar_up_container = 2131427329;
			
			public const int abc_action_menu_item_layout = 2131427330;
			
			public const int abc_action_menu_layout = 2131427331;
			
			public const int abc_action_mode_bar = 2131427332;
			
			public const int abc_action_mode_close_item_material = 2131427333;
			
			public const int abc_activity_chooser_view = 2131427334;
			
			public const int abc_activity_chooser_view_list_item = 2131427335;
			
			public const int abc_alert_dialog_button_bar_material = 2131427336;
			
			public const int abc_alert_dialog_material = 2131427337;
			
			public const int abc_alert_dialog_title_material = 2131427338;
			
			public const int abc_cascading_menu_item_layout = 2131427339;
			
			public const int abc_dialog_title_material = 2131427340;
			
			public const int abc_expanded_menu_layout = 2131427341;
			
			public const int abc_list_menu_item_checkbox = 2131427342;
			
			public const int abc_list_menu_item_icon = 2131427343;
			
			public const int abc_list_menu_item_layout = 2131427344;
			
			public const int abc_list_menu_item_radio = 2131427345;
			
			public const int abc_popup_menu_header_item_layout = 2131427346;
			
			public const int abc_popup_menu_item_layout = 2131427347;
			
			public const int abc_screen_content_include = 2131427348;
			
			public const int abc_screen_simple = 2131427349;
			
			public const int abc_screen_simple_overlay_action_mode = 2131427350;
			
			public const int abc_screen_toolbar = 2131427351;
			
			public const int abc_search_dropdown_item_icons_2line = 2131427352;
			
			public const int abc_search_view = 2131427353;
			
			public const int abc_select_dialog_material = 2131427354;
			
			public const int abc_tooltip = 2131427355;
			
			public const int About = 2131427356;
			
			public const int browser_actions_context_menu_page = 2131427357;
			
			public const int browser_actions_context_menu_row = 2131427358;
			
			public const int custom_dialog = 2131427359;
			
			public const int custom_toast = 2131427360;
			
			public const int device_credential_handler_activity = 2131427361;
			
			public const int DeviceCreate = 2131427362;
			
			public const int Employ = 2131427363;
			
			public const int Enroll = 2131427364;
			
			public const int fingerprint_dialog_layout = 2131427365;
			
			public const int ItemAttView = 2131427366;
			
			public const int ItemEmployeeView = 2131427367;
			
			public const int Main = 2131427368;
			
			public const int NewEmploy = 2131427369;
			
			public const int notification_action = 2131427370;
			
			public const int notification_action_tombstone = 2131427371;
			
			public const int notification_media_action = 2131427372;
			
			public const int notification_media_cancel_action = 2131427373;
			
			public const int notification_template_big_media = 2131427374;
			
			public const int notification_template_big_media_custom = 2131427375;
			
			public const int notification_template_big_media_narrow = 2131427376;
			
			public const int notification_template_big_media_narrow_custom = 2131427377;
			
			public const int notification_template_custom_big = 2131427378;
			
			public const int notification_template_icon_group = 2131427379;
			
			public const int notification_template_lines_media = 2131427380;
			
			public const int notification_template_media = 2131427381;
			
			public const int notification_template_media_custom = 2131427382;
			
			public const int notification_template_part_chronometer = 2131427383;
			
			public const int notification_template_part_time = 2131427384;
			
			public const int select_dialog_item_material = 2131427385;
			
			public const int select_dialog_multichoice_material = 2131427386;
			
			public const int select_dialog_singlechoice_material = 2131427387;
			
			public const int support_simple_spinner_dropdown_item = 2131427388;
			
			public const int TermsAndConditions = 2131427389;
			
			public const int Verify = 2131427390;
			
			public const int AboutLayout = 2131427391;
			
			public const int activity_employ = 2131427392;
			
			public const int activity_enroll = 2131427393;
			
			public const int activity_main = 2131427394;
			
			public const int EmployeeList = 2131427395;
			
			public const int listview_item_attendance = 2131427396;
			
			public const int listview_item_certificate = 2131427397;
			
			public const int TermsAndConditionsView = 2131427398;
			
			static Layout() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Layout() {
			}
		}
		
		public class Menu {
			
			public const int action_menu = 2131492864;
			
			public const int menu_main = 2131492865;
			
			static Menu() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Menu() {
			}
		}
		
		public class Raw {
			
			public const int attendanceok = 2131558400;
			
			public const int camerashoot = 2131558401;
			
			static Raw() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Raw() {
			}
		}
	}
}
#pragma warning restore 1591
