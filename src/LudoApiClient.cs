using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// The game server's client. It opens a guest session by itself and keeps trying until the server
/// answers. Every call is a coroutine that ends in its callback, with the failure value the caller
/// checks for (an empty code, seat -1, false or a null room) when the server refuses or can't be
/// reached.
/// </summary>
public sealed class LudoApiClient : MonoBehaviour
{
    // Points at the game server on this machine unless set before the scene's first frame.
    public string ServerUrl = "http://127.0.0.1:5080";

    private string session;

    public bool OnlineReady { get { return !string.IsNullOrEmpty(session); } }

    [Serializable]
    public sealed class Room
    {
        public string code;
        public string status;
        public int players;
        public string state;
    }

    [Serializable]
    private sealed class Reply
    {
        public string session;
        public string code;
        public int seat = -1;
        public string status;
        public bool ok;
        public int gems;
        public string name;
        public int points;
        public int wins;
        public int losses;
    }

    private void Start() { StartCoroutine(OpenSession()); }

    private IEnumerator OpenSession()
    {
        while (!OnlineReady)
        {
            yield return Call<Reply>("/guest", "{}", r => session = r != null ? r.session : null);
            if (!OnlineReady) yield return new WaitForSeconds(2f);
        }
    }

    /// <summary>
    /// Asks once a second to be paired with another searching player, and gives up with an empty
    /// code after 30 tries.
    /// </summary>
    public IEnumerator Matchmake(Action<string, int, string> done)
    {
        for (int i = 0; i < 30; i++)
        {
            Reply match = null;
            yield return Call<Reply>("/matchmake", "{}", r => match = r);
            if (match != null && !string.IsNullOrEmpty(match.code))
            {
                done(match.code, match.seat, match.status);
                yield break;
            }
            yield return new WaitForSeconds(1f);
        }
        done("", -1, "");
    }

    public IEnumerator CreateRoom(Action<string> done)
    {
        return Call<Reply>("/rooms", "{}", r => done(r != null ? r.code : null));
    }

    public IEnumerator JoinRoom(string code, Action<int> done)
    {
        return Call<Reply>("/rooms/" + code + "/join", "{}", r => done(r != null ? r.seat : -1));
    }

    public IEnumerator GetRoom(string code, Action<Room, int> done)
    {
        return Call<Room>("/rooms/" + code, null, r => done(r, r != null ? r.players : 0));
    }

    public IEnumerator StartRoom(string code, string state, Action<bool> done)
    {
        return Call<Reply>("/rooms/" + code + "/start", JsonUtility.ToJson(new Room { state = state }), r => done(r != null && r.ok));
    }

    public IEnumerator SendState(string code, string state)
    {
        return Call<Reply>("/rooms/" + code + "/state", JsonUtility.ToJson(new Room { state = state }), r => { });
    }

    /// <summary>
    /// Without an answer the callback isn't called, so the page keeps its "GEMS: ..." placeholder.
    /// </summary>
    public IEnumerator LoadWallet(Action<int> done)
    {
        return Call<Reply>("/wallet", null, r => { if (r != null) done(r.gems); });
    }

    public IEnumerator LoadProfile(Action<string, int, int, int> done)
    {
        return Call<Reply>("/profile", null, r => { if (r != null) done(r.name, r.points, r.wins, r.losses); });
    }

    /// <summary>
    /// A GET without a body, else a POST of the JSON body; the session rides in the query. The
    /// callback gets the parsed answer, or null when the request failed.
    /// </summary>
    private IEnumerator Call<T>(string path, string body, Action<T> done) where T : class
    {
        string url = ServerUrl + path + "?session=" + session;
        using (var request = body == null ? UnityWebRequest.Get(url) : UnityWebRequest.Post(url, body, "application/json"))
        {
            yield return request.SendWebRequest();
            done(request.result == UnityWebRequest.Result.Success ? JsonUtility.FromJson<T>(request.downloadHandler.text) : null);
        }
    }
}
