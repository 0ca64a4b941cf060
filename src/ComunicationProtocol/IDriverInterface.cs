/*
 * Declares the per-device fingerprint driver contract: initialise and open the device, wait for
 * and identify a fingerprint, register through several counted captures, merge them and store the
 * result, with an optional attached camera.
 */
using System;

namespace ComunicationProtocol
{
    public interface IDriverInterface
    {
        void SetCamera(ICamera camera);
        int GetDriverType();

        bool IsOpenDevice();

        int InitilizeDevice(ref String outStr);

        int OpenDevice(ref String outStr);

        void DelDbFinger(int idFinger);

        bool IsReadyFingerprint();
        
        Boolean IdentifyFingerPrint(ref int fid, ref String adaptTemplate);

        bool RegisterNotMatch(int RegisterCount);

        void RegisterFP(int RegisterCount);

        bool MergeFingerPrints();
        /// <summary>
        /// The template argument defaults to null, and ret is passed by reference so an integer
        /// comes back alongside the boolean.
        /// </summary>
        bool AddToDB(int fpID, ref int ret, byte[] template = null);

        void CloseDevice();

        void Terminate();

        String GetTemplate();

        Object GetFingerPrintImg();
        Object GetCurrentImg();

        String getTemplateFromJPG(String content, out String format);
        String GetTemplateFormat();
    }
}
