/*
 * Sends and receives chat over a Socket.IO connection whose URL comes from SystemSetting in Awake.
 * Callers register event handlers, call Connect, and then send messages through OnSendMessage.
 * OnSendMessage blocks texts that contain NG words, encodes line breaks and escapes, and finds a
 * stamp id. It then posts the message either through a ProtocolService API request or by emitting
 * a socket event. Closing happens explicitly or when the object is destroyed.
 */
using Commons;
using SocketIO;
using System.Collections.Generic;
using UnityEngine;

namespace Commons
{
    /// <summary>
    /// チャット通信のマネージャクラス
    /// </summary>
    internal class ChatApiManager : MonoBehaviour
    {

        //----- params -----
        [SerializeField] private SocketIOComponent socket = default; // Socket通信コンポーネント

        //----- method -----

        /// <summary>
        /// イベント登録時のURLを設定する
        /// </summary>
        void Awake()
        {
            socket.url = MonoSingleton<SystemSetting>.instance.chaturl;
        }

        /// <summary>
        /// コールバック処理を設定する
        /// </summary>
        /// <param name="eventName"></param>
        /// <param name="callback"></param>
        internal void SetEventCallback(string eventName, System.Action<SocketIOEvent> callback)
        {
            // Empty event names and null callbacks are ignored without any error.
            if (!string.IsNullOrEmpty(eventName) && callback != null)
            {
                socket.On(eventName, callback);
            }
        }

        /// <summary>
        /// 接続する
        /// </summary>
        internal void Connect()
        {
            socket.Connect();
        }

        /// <summary>
        /// イベント送信
        /// </summary>
        /// <param name="eventName"></param>
        /// <param name="sendData"></param>
        internal void Emit(string eventName, Dictionary<string, string> sendData = null)
        {
            // Without data only the event name is sent. Otherwise the dictionary is sent as a JSON
            // object.
            if (sendData == null)
            {
                socket.Emit(eventName);
            }
            else
            {
                socket.Emit(eventName, new JSONObject(sendData));
            }
        }

        /// <summary>
        /// 発言時に呼び出される
        /// </summary>
        /// <param name="text"></param>
        /// <param name="eventName"></param>
        /// <param name="apiUrl"></param>
        /// <param name="requestParams"></param>
        /// <param name="successCallback"></param>
        /// <param name="connectionFailureCallback"></param>
        internal void OnSendMessage(string text, string eventName, string apiUrl,
            Dictionary<string, string> requestParams = null,
            System.Action successCallback = null,
            System.Action connectionFailureCallback = null)
        {
            // NGワードが含まれている場合はエラー表示へ遷移する
            if (MonoSingleton<DataManager>.instance.FindNGWord(text))
            {
                Alert.cautionDesc = Localization.Get("CMN_CANT_SAY_NG_WORD");
                MonoSingleton<SceneManager>.instance.AddScene(SceneId.Alert);
            }
            else
            {
                var chatText = text;
                // 改行コード
                chatText = chatText.Replace(System.Environment.NewLine, "[rn]");
                // CRLF is replaced before lone CR and LF so that a Windows line break becomes one
                // "[rn]" rather than two.
                chatText = chatText.Replace("\r\n", "[rn]").Replace("\r", "[rn]").Replace("\n", "[rn]");
                // \は\でエスケープ "は\"でエスケープ
                chatText = chatText.Replace("\\", "\\\\").Replace("\"", "\\\"");
                // スタンプならメッセージを変更して送る必要がある
                long validStampMid = ChatStampUtility.GetValidStampMid(text);
                if (socket.IsConnected)
                {
                    if (MonoSingleton<SystemSetting>.instance.isUseChatAPI)
                    {
                        // api経由で発言
                        var service = new ProtocolService.DefaultService();
                        service.url = apiUrl;
                        service.request.param.Add("msg", chatText);
                        service.request.param.Add("stamp", validStampMid);
                        if (requestParams != null)
                        {
                            foreach (var key in requestParams.Keys)
                            {
                                service.request.param.Add(key, requestParams[key]);
                            }
                        }
                        service.onRecieveResponse += (ProtocolService.ProtocolServiceBase response) =>
                        {
                            var param = response.responseObject.param;
                            object obj;
                            // A response without a status keeps 100, which matches no branch, so
                            // nothing happens. Status 0 reports success, 1 shows the NG-word
                            // alert, and 2 shows the unowned-stamp alert.
                            int status = 100;
                            if (param.TryGetValue("status", out obj))
                            {
                                status = int.Parse(obj.ToString());
                            }
                            if (status == 0)
                            {
                                if (successCallback != null)
                                {
                                    successCallback.Invoke();
                                }
                            }
                            else if (status == 1)
                            {
                                Alert.cautionDesc = Localization.Get("CMN_CANT_SAY_NG_WORD");
                                MonoSingleton<SceneManager>.instance.AddScene(SceneId.Alert);
                            }
                            else if (status == 2)
                            {
                                Alert.cautionDesc = Localization.Get("CMN_CANT_SEND_NO_OWN_STAMP");
                                MonoSingleton<SceneManager>.instance.AddScene(SceneId.Alert);
                            }
                        };
                        ProtocolManager.Request(service);
                    }
                    else
                    {
                        // 今までのチャット送信処理
                        // FORMAT text=chatText&stamp=validStampMid
                        Emit(eventName, new Dictionary<string, string>()
                        {
                            { "text", chatText },
                            { "stamp", validStampMid.ToString() }
                        });
                        if (successCallback != null)
                        {
                            successCallback.Invoke();
                        }
                    }
                }
                else
                {
                    // 接続が切れていた場合は繋ぎ直す
                    if (connectionFailureCallback != null)
                    {
                        connectionFailureCallback.Invoke();
                    }
                    socket.Connect();
                }
            }
        }

        /// <summary>
        /// チャットの接続を終了
        /// </summary>
        internal void Close()
        {
            // Closing an unset or disconnected socket is skipped, so calling Close repeatedly or
            // again from OnDestroy is harmless.
            if (socket != null && socket.IsConnected)
            {
                socket.Close();
            }
        }

        /// <summary>
        /// Destroy時
        /// </summary>
        private void OnDestroy()
        {
            Close();
        }
    }
}
