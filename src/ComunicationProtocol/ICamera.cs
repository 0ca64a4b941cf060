/*
 * Declares the camera contract: set up and open a numbered device, capture frames as untyped
 * objects, read and write integer-coded parameters, and build a gray array from a frame.
 */
using System;

namespace ComunicationProtocol
{
    public interface ICamera
    {
        bool InitCamera(ref String outStr);
        bool OpenCamera(int device, ref String outStr);
        bool IsOpened();
        Object Capture();
        Boolean CloseCamera();
        int GetParameter(int paramCode);
        Boolean SetParameter(int paramCode, int paramValue);
        Object BuildGrayArray(object frame);
        void FaceDetected(Boolean v);
    }
}
