/*
 * Carries the result of a successful session: adid, message, timestamp, and the server's JSON
 * response as a dictionary. The map constructor parses the response from a JSON string value,
 * while the JSON constructor reads it as a nested node of the parsed document. A null map or null
 * parse result leaves every property null. BuildJsonResponseFromString rebuilds the dictionary
 * from separate text, and GetJsonResponse returns it in compact form through the helper.
 */
using System;
using System.Collections.Generic;

namespace com.adjust.sdk
{
    public class AdjustSessionSuccess
    {
        public AdjustSessionSuccess() { }

        public AdjustSessionSuccess(Dictionary<string, string> sessionSuccessDataMap)
        {
            if (sessionSuccessDataMap == null) return;

            Adid = AdjustUtils.TryGetValue(sessionSuccessDataMap, AdjustUtils.KeyAdid);
            Message = AdjustUtils.TryGetValue(sessionSuccessDataMap, AdjustUtils.KeyMessage);
            Timestamp = AdjustUtils.TryGetValue(sessionSuccessDataMap, AdjustUtils.KeyTimestamp);
            var jsonResponseString = AdjustUtils.TryGetValue(sessionSuccessDataMap, AdjustUtils.KeyJsonResponse);
            JSONNode jsonResponse = JSON.Parse(jsonResponseString);
            // Both checks are needed: only a response that parses to an object node gets a
            // dictionary.
            if (jsonResponse != null && jsonResponse.AsObject != null)
            {
                this.JsonResponse = new Dictionary<string, object>();
                AdjustUtils.WriteJsonResponseDictionary(jsonResponse.AsObject, JsonResponse);
            }
        }

        public AdjustSessionSuccess(string jsonString)
        {
            JSONNode sessionSuccessDataMap = JSON.Parse(jsonString);
            if (sessionSuccessDataMap == null) return;
            
            Adid = AdjustUtils.GetJsonString(sessionSuccessDataMap, AdjustUtils.KeyAdid);
            Message = AdjustUtils.GetJsonString(sessionSuccessDataMap, AdjustUtils.KeyMessage);
            Timestamp = AdjustUtils.GetJsonString(sessionSuccessDataMap, AdjustUtils.KeyTimestamp);
            
            JSONNode jsonResponse = sessionSuccessDataMap[AdjustUtils.KeyJsonResponse];
            // Returning here still keeps Adid, Message and Timestamp, which are set before the
            // response is examined.
            if (jsonResponse == null) return;
            if (jsonResponse.AsObject == null) return;
            
            JsonResponse = new Dictionary<string, object>();
            AdjustUtils.WriteJsonResponseDictionary(jsonResponse.AsObject, JsonResponse);
        }

        /* public properties */
        public string Adid { get; set; }
        public string Message { get; set; }
        public string Timestamp { get; set; }
        public Dictionary<string, object> JsonResponse { get; set; }

        public void BuildJsonResponseFromString(string jsonResponseString)
        {
            JSONNode jsonResponse = JSON.Parse(jsonResponseString);
            if (jsonResponse == null) return;

            // Replaces any earlier dictionary with a fresh one filled from the new string.
            JsonResponse = new Dictionary<string, object>();
            AdjustUtils.WriteJsonResponseDictionary(jsonResponse.AsObject, JsonResponse);
        }

        public String GetJsonResponse()
        {
            return AdjustUtils.GetJsonResponseCompact(JsonResponse);
        }
    }
}
