/*
 * Carries the result of a failed session: adid, message, timestamp, whether a retry will follow,
 * and the server's JSON response as a dictionary. It is filled either from a string map, where the
 * response is a JSON string parsed here, or from a whole JSON document, where the response is a
 * nested node. A null map or null parse result leaves the strings null and WillRetry false.
 * BuildJsonResponseFromString rebuilds the dictionary from separate text, and GetJsonResponse
 * returns it in compact form through the helper.
 */
using System;
using System.Collections.Generic;

namespace com.adjust.sdk
{
    public class AdjustSessionFailure
    {
        public AdjustSessionFailure() { }

        public AdjustSessionFailure(Dictionary<string, string> sessionFailureDataMap)
        {
            if (sessionFailureDataMap == null) return;

            Adid = AdjustUtils.TryGetValue(sessionFailureDataMap, AdjustUtils.KeyAdid);
            Message = AdjustUtils.TryGetValue(sessionFailureDataMap, AdjustUtils.KeyMessage);
            Timestamp = AdjustUtils.TryGetValue(sessionFailureDataMap, AdjustUtils.KeyTimestamp);
            bool willRetry;
            // bool.TryParse accepts only true or false, ignoring case and surrounding whitespace.
            // For example, "True" sets WillRetry, while "yes" or a missing value leaves it false.
            if (bool.TryParse(AdjustUtils.TryGetValue(sessionFailureDataMap, AdjustUtils.KeyWillRetry), out willRetry))
            {
                this.WillRetry = willRetry;
            }
            var jsonResponseString = AdjustUtils.TryGetValue(sessionFailureDataMap, AdjustUtils.KeyJsonResponse);
            JSONNode jsonResponse = JSON.Parse(jsonResponseString);
            if (jsonResponse != null && jsonResponse.AsObject != null)
            {
                this.JsonResponse = new Dictionary<string, object>();
                AdjustUtils.WriteJsonResponseDictionary(jsonResponse.AsObject, JsonResponse);
            }
        }

        public AdjustSessionFailure(string jsonString)
        {
            JSONNode sessionFailureDataMap = JSON.Parse(jsonString);
            if (sessionFailureDataMap == null) return;
            
            Adid = AdjustUtils.GetJsonString(sessionFailureDataMap, AdjustUtils.KeyAdid);
            Message = AdjustUtils.GetJsonString(sessionFailureDataMap, AdjustUtils.KeyMessage);
            Timestamp = AdjustUtils.GetJsonString(sessionFailureDataMap, AdjustUtils.KeyTimestamp);
            // Convert.ToBoolean turns null into false but throws FormatException for any other
            // text that is not true or false, unlike the TryParse path of the map constructor.
            WillRetry = Convert.ToBoolean(AdjustUtils.GetJsonString(sessionFailureDataMap, AdjustUtils.KeyWillRetry));
            
            JSONNode jsonResponse = sessionFailureDataMap[AdjustUtils.KeyJsonResponse];
            // A missing or non-object response leaves JsonResponse null, while the properties set
            // above stay filled.
            if (jsonResponse == null) return;
            if (jsonResponse.AsObject == null) return;
            
            JsonResponse = new Dictionary<string, object>();
            AdjustUtils.WriteJsonResponseDictionary(jsonResponse.AsObject, JsonResponse);
        }

        /* public properties */
        public string Adid { get; set; }
        public string Message { get; set; }
        public string Timestamp { get; set; }
        public bool WillRetry { get; set; }
        public Dictionary<string, object> JsonResponse { get; set; }

        public void BuildJsonResponseFromString(string jsonResponseString)
        {
            JSONNode jsonResponse = JSON.Parse(jsonResponseString);
            if (jsonResponse == null) return;

            JsonResponse = new Dictionary<string, object>();
            AdjustUtils.WriteJsonResponseDictionary(jsonResponse.AsObject, JsonResponse);
        }

        public String GetJsonResponse()
        {
            return AdjustUtils.GetJsonResponseCompact(JsonResponse);
        }
    }
}
