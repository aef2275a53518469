/*
 * Extends WebClient so that every WebRequest it builds gets a fixed timeout before being handed
 * back.
 */
using System;
using System.Net;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace TextVoiceG.Common
{
    class WebClientWithTimeout : WebClient
    {
        protected override WebRequest GetWebRequest(Uri address)
        {
            WebRequest wr = base.GetWebRequest(address);
            // 100000 ms equals 100 seconds per request.
            wr.Timeout = 100000; // timeout in milliseconds (ms)
            return wr;
        }
    }
}
