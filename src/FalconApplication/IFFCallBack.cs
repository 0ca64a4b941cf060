/*
 * Declares result-type codes and the one callback that receives a code together with an optional
 * message and number.
 */
using System;

namespace FalconApplication
{
    public interface IFFCallBack
    {

        /// <summary>
        /// ATT_FAILED is the only negative code; the others run from 0 to 5, and SHOW_MESSAGE is
        /// set apart at 100.
        /// </summary>
        const int ATT_FAILED = -1;

        const int SUCCESS_ATT = 0;

        const int CREATION_ATT = 1;

        const int SAVED_ATT = 2;
        const int ATT_PHOTO_REQUIRED = 3;
        const int ATT_FAKE_GPS = 4;
        const int CANNOT_GET_LOCATION= 5;

        const int SHOW_MESSAGE = 100;
        void ProcessResponse(int result_type, String message=null, int code = 0);
    }
}
