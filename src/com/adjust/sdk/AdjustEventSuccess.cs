/*
 * Carries the result of a successful tracked event: adid, message, timestamp, event token, and the
 * server's JSON response as a dictionary. One constructor reads a string map in which the response
 * is itself a JSON string to parse. The other parses a whole JSON document in which the response
 * is a nested node. A null map or null parse result leaves every property null.
 * BuildJsonResponseFromString rebuilds the dictionary from separate text, and GetJsonResponse
 * hands it to the helper for compact output.
 */
using System;
using System.Collections.Generic;

namespace com.adjust.sdk
{
    public class AdjustEventSuccess
    {
        public AdjustEventSuccess() { }

        public AdjustEventSuccess(Dictionary<string, string> eventSuccessDataMap)
        {
            if (eventSuccessDataMap == null) return;

            Adid = AdjustUtils.TryGetValue(eventSuccessDataMap, AdjustUtils.KeyAdid);
            Message = AdjustUtils.TryGetValue(eventSuccessDataMap, AdjustUtils.KeyMessage);
            Timestamp = AdjustUtils.TryGetValue(eventSuccessDataMap, AdjustUtils.KeyTimestamp);
            EventToken = AdjustUtils.TryGetValue(eventSuccessDataMap, AdjustUtils.KeyEventToken);
            var jsonResponseString = AdjustUtils.TryGetValue(eventSuccessDataMap, AdjustUtils.KeyJsonResponse);
            JSONNode jsonResponse = JSON.Parse(jsonResponseString);
            // Both checks are needed: a response that parses to a non-object node yields no
            // dictionary, leaving JsonResponse null.
            if (jsonResponse != null && jsonResponse.AsObject != null)
            {
                this.JsonResponse = new Dictionary<string, object>();
                AdjustUtils.WriteJsonResponseDictionary(jsonResponse.AsObject, JsonResponse);
            }
        }

        public AdjustEventSuccess(string jsonString)
        {
            JSONNode eventSuccessDataMap = JSON.Parse(jsonString);
            if (eventSuccessDataMap == null) return;

            Adid = AdjustUtils.GetJsonString(eventSuccessDataMap, AdjustUtils.KeyAdid);
            Message = AdjustUtils.GetJsonString(eventSuccessDataMap, AdjustUtils.KeyMessage);
            Timestamp = AdjustUtils.GetJsonString(eventSuccessDataMap, AdjustUtils.KeyTimestamp);
            EventToken = AdjustUtils.GetJsonString(eventSuccessDataMap, AdjustUtils.KeyEventToken);

            // Here the response is a nested node of the same document, so it is read directly
            // instead of parsed again.
            JSONNode jsonResponse = eventSuccessDataMap[AdjustUtils.KeyJsonResponse];
            if (jsonResponse == null) return;
            if (jsonResponse.AsObject == null) return;

            JsonResponse = new Dictionary<string, object>();
            AdjustUtils.WriteJsonResponseDictionary(jsonResponse.AsObject, JsonResponse);
        }

        /* public properties */
        public string Adid { get; set; }
        public string Message { get; set; }
        public string Timestamp { get; set; }
        public string EventToken { get; set; }
        public Dictionary<string, object> JsonResponse { get; set; }

        public void BuildJsonResponseFromString(string jsonResponseString)
        {
            JSONNode jsonResponse = JSON.Parse(jsonResponseString);
            // Each call replaces any earlier dictionary; only a null parse leaves the previous one
            // in place.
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
