/*
 * Declares factory operations that add FingerPrint models to a database, delete them, shut devices
 * down and extract a template from JPG content.
 */
using System;
using Model;

namespace ComunicationProtocol
{
    public interface IDriverFactory
    {
        int AddToDB(FingerPrint fp);

        void DelDbFinger(FingerPrint fp);

        void CloseDevices();

        void Terminate();

        String getTemplateFromJPG(String content, out String format);
    }
}
