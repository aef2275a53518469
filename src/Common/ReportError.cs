/*
 * Posts an error report to the URL held in the app's report_url string resource, with device info
 * placed before the error body and separated by HTML line breaks. Any exception is swallowed, so
 * callers never see a failure.
 */
using System;

namespace TextVoiceG.Common
{
    public static class ReportError
    {
        public static void SendError(string errorBody)
        {
            try
            {
                string reportUrl = Android.App.Application.Context.GetString(Resource.String.report_url);
                string body = Utility.deviceInfo + "<br /><br />" + errorBody;

                using (WebClientWithTimeout client = new WebClientWithTimeout())
                {
                    client.UploadString(reportUrl, body);
                }
            }
            catch (Exception)
            {

            }
        }
    }
}
