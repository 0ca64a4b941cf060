/*
 * Defines shared constants: integer command codes that CommandsMap.Str2Command returns for
 * recognised prefixes, field names used as keys in parsed name=value data, and result codes. The
 * result codes are strings, not ints, so they are compared as text.
 */
namespace ComunicationProtocol
{
    public static class Command
    {
        /// <summary>
        /// Str2Command returns this code when no known prefix starts the input.
        /// </summary>
        public const int UNKNOWN = -1;         //未获得

        /// <summary>
        /// Codes 0 to 15 run in sequence; CommandsMap maps several prefixes to one code, for
        /// example three prefixes to DATA_FP.
        /// </summary>
        public const int CREATE_USER = 0;      //新增用户
        public const int DATA_USER = 1;        //采集用户登录信息
        public const int DATA_FP = 2;          //采集指纹
        public const int DEL_USER = 3;         //删除用户
        public const int QUERY_USER = 4;       //获取记录
        public const int INFO = 5;             //读取设备信息
        public const int CHECK = 6;            //检查记录数
        public const int REBOOT = 7;           //重启设备
        public const int CLEAR_LOG = 8;        //清除记录数
        public const int CLEAR_DATA = 9;       //清除所有数据
        public const int CLEAR_PHOTO = 10;     //清除所有图片
        public const int SET_OPTION = 11;      //设置配置文件
        public const int DATA_UPDATE_USERAUTH = 12;     //修改或新增用户权限
        public const int DATA_UPDATE_BIOPHOTO = 13;     //修改用户照片
        public const int DATA_QUERY_TABLE = 14;         //读数据接口
        public const int SET_OPTIONS = 15;     //设置配置参数
        /// <summary>
        /// INSERT and DELETE sit apart at 100 and 101 and are matched by their bare words.
        /// </summary>
        public const int INSERT = 100;
        public const int DELETE = 101;

        public const string FUNCT_FP = "FP";
        public const string FUNCT_FACE = "FACE";
        public const string FUNCT_INSERT = "INSERT";

        //用户信息
        public const string PIN = "PIN";
        public const string Name = "Name";
        public const string Pri = "Pri";
        public const string Passwd = "Passwd";
        public const string Card = "Card";
        public const string TZ = "TZ";
        public const string Grp = "Grp";

        public const string branch_office_id = "branch_office_id";
        public const string area_id = "area_id";
        public const string identification = "identification";
        public const string person_id = "person_id";
        public const string last_name = "last_name";
        public const string profile_picture = "profile_picture";

        public const string FID = "FID";
        public const string Size = "Size";
        public const string Valid = "Valid";
        /// <summary>
        /// parseNameValueLines stores TMP, content and rule_parameters under these exact spellings,
        /// keeping every '=' in their values.
        /// </summary>
        public const string TMP = "TMP";

        /// <summary>
        /// The name FTYPE differs from its value, which is the lowercase "type".
        /// </summary>
        public const string FTYPE = "type";
        public const string CLASS = "CLASS";
        public const string CONTENT = "content";
        public const string RULE_PARAMETERS = "rule_parameters";

        public const string FUNCT_LOGIN = "LOGIN";
        public const string FUNCT_USERNAME = "USERNAME";
        public const string FUNCT_PASSWORD = "PASSWORD";

        /// <summary>
        /// The result codes are listed out of numeric order, and 7, 8, 13 and 14 have no constant.
        /// </summary>
        public const string SUCCESS = "0";              //成功
        public const string FP_EXISTS = "2";            //生物特征模板已经存在
        public const string DEREGISTRATION = "6";       //非激活
        public const string FP_REPETITION = "5";        //生物特征模板重复
        public const string FP_POOR_QUALITY = "4";      //生物特征模板质量差
        public const string PARAMETER_ERROR = "1";      //参数错误
        public const string ACCESS_ERROR = "3";         //访问错误
        public const string FP_SIZE_ERROR = "9";        //生物特征大小错误。
        public const string USER_NOT_EXISTS = "10";     //用户不存在。
        public const string FP_FORMAT_ERROR = "11";      //生物特征格式错误。
        public const string FP_INVALID_ERROR = "12";    //生物特征无效。
        public const string CONFIGURATION_ERROR = "15"; //设备配置错误。
        public const string TASK_ERROR = "16";          //任务队列已经存在。

        public const string VERIFY_PERMISSIONS = "verify_permissions"; //验证权限

        /// <summary>
        /// Unlike the rest, FAIL is a static field rather than a const, so it cannot serve as a
        /// switch case label.
        /// </summary>
        public static string FAIL = "FAIL";
    }
}
