/*
 * Gives callers one shared object whose GET, POST, cancel and cookie calls each go straight to
 * RestEasy with the same fixed session key, so all of them name one session.
 */
using System;
using System.Collections.Generic;
using ComunicationProtocol;

namespace SynchronizationProtocol
{
    class AuthCryptSessionChannel
    {
        private static AuthCryptSessionChannel instance;
        string session;
        private AuthCryptSessionChannel()
        {
            // Each forwarded call passes this string to RestEasy as its session key.
            session = "AuthCryptSessionChannel";
        }

        public static AuthCryptSessionChannel Instance
        { 
            get
            {
                // The object is created on first access; later reads return that same object.
                if (instance == null)
                {
                    instance = new AuthCryptSessionChannel();
                }
                return instance;
            }
        }

        public List<string> getURL(string ctcOnlineUrl)
        {
            return RestEasy.getURL(ctcOnlineUrl, session);
        }

        public string postUrl(string ctcOnlineUrl, string postDataP, int type, System.Threading.CancellationToken cancelToken = default(System.Threading.CancellationToken))
        {
            return RestEasy.postUrl(ctcOnlineUrl, postDataP, type, session, cancelToken);
        }

        public void CancelPendingRequests()
        {
            // Passes only this channel's session key to RestEasy, with no per-request identifier.
            RestEasy.CancelPendingRequests(session);
        }
        public void addCookie(string name = "Cookie", string value = "")
        {
            // Called with no arguments, the name is "Cookie" and the value is an empty string.
            RestEasy.addCookie(session, name, value);
        }

        private static readonly Object _object = new Object();
    }
}
