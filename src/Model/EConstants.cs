/*
 * Shared constants: a fingerprint success code of 0, parameter codes, an enrolment count,
 * operation names and a shared logger.
 */
using NLog;

namespace Model
{
    public static class EConstants
    {
        /// <summary>
        /// MainDbModel.logTemplateError likewise skips logging when ret is 0.
        /// </summary>
        public const int ZKFP_ERR_OK = 0;
        public const int PARAM_CODE_WIDTH = 1;
        public const int PARAM_CODE_HEIGHT = 2;
        public const int MAX_REGISTER = 3;
        public static NLog.Logger loggerShift = LogManager.GetCurrentClassLogger();


        public static string OP_ENROLL = "enroll";
        public static string OP_VERIFY = "verify";

    }
}
