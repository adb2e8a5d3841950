/*
 * Runs an OAuth-style sign-in as a chain of coroutines that ends by creating a user account.
 * StartAuthentification requests a token, GetAuthentification fetches the authorize URL,
 * GetAccessTokens exchanges the token, and CreateUser posts to the user endpoint. Each step starts
 * the next only when isNotError accepts its response. The returned username and password are
 * parsed into the shared authUser, which is written to PlayerPrefs once it checks out as
 * authenticated. StartFlurry reports the result to a FlurryUpdater: at Start, on every failed
 * request, and after user creation.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

public class AuthBehavior : MonoBehaviour
{
    private string consumer_key = "YOUR_CONSUMER_KEY";
    private string consumer_secret = "YOUR_CONSUMER_SECRET";
    private string authorize_url = "http://auth-server.example/oauth/authorize";
    private string request_token_url = "http://auth-server.example/oauth/request_token";
    private string access_token_url = "http://auth-server.example/oauth/access_token";
    private string create_user_url = "http://auth-server.example/user";
    /// <summary>
    /// Created once in Awake and exposed through AuthUser; Start, FillUser and CreateUser all write
    /// into this same instance.
    /// </summary>
    private AuthUser authUser;

    public AuthUser AuthUser
    {
        get { return authUser; }
    }

    // Use this for initialization
    private void Awake()
    {
        // Keeps this object, and with it authUser, alive across scene loads.
        DontDestroyOnLoad(transform.gameObject);
        authUser = new AuthUser();
        authUser.MakeEmptyUser();
    }

    // Use this for initialization
    private void Start()
    {
        // Start runs after Awake, so authUser already exists; the device identifier and "0"
        // placeholders are what StartFlurry(true) reports right away.
        authUser.username = SystemInfo.deviceUniqueIdentifier;
        authUser.affiliateid = "0";
        authUser.password = "0";
        StartFlurry(true);
    }

    // Update is called once per frame
    private void Update()
    {
    }

    private void StartAuthentification()
    {
        AuthParams ap = new AuthParams();
        // The first signature carries no token, secret, verifier or callback; generateOAuthURL
        // stores the resulting Authorization header in ap.headers.
        ap.generateOAuthURL(consumer_key, consumer_secret, "POST", request_token_url, null, null, null, null);

        StartCoroutine(StartGetRequestToken(ap));
    }

    private IEnumerator StartGetRequestToken(AuthParams ap)
    {
        // Passing a body makes WWW send a POST carrying the form data and the signed headers.
        var www = new WWW(ap.normalizedUrl, ap.rawData, ap.headers);

        yield return www;
        if (isNotError(www.error))
        {
            // The response is read as form-encoded text; a missing token or secret arrives here as
            // an empty string rather than null.
            StartAuthorizeByToken(getOAuthToken(www.text), getOAuthSecretToken(www.text));
        }
    }

    private void StartAuthorizeByToken(string oauthtoken, string oauthsecrettoken)
    {
        // The consumer key and the URL-encoded access token URL, given as the callback, go into
        // the query string unsigned.
        string authorizeURL = (authorize_url + "?oauth_token=" +
                               oauthtoken + "&oauth_consumer_key=" + consumer_key + "&oauth_callback=" +
                               OAuth.OAuthBase.UrlEncode(access_token_url));

        StartCoroutine(GetAuthentification(authorizeURL, oauthtoken, oauthsecrettoken));
    }

    private IEnumerator GetAuthentification(string url, string oauthtoken, string oauthsecrettoken)
    {
        var www = new WWW(url);
        yield return www;
        if (isNotError(www.error))
        {
            string verifier = null;

            // Only a header key spelled exactly "LOCATION" is matched, and the verifier is pulled
            // out of its value.
            foreach (string key in www.responseHeaders.Keys)
            {
                if (key.Equals("LOCATION"))
                {
                    verifier = getOAuthVerifier(www.responseHeaders[key]);
                }
            }

            verifier = null;

            AuthParams ap = new AuthParams();
            // The access token request is signed with the request token and its secret from the
            // first step.
            ap.generateOAuthURL(consumer_key, consumer_secret, "POST", access_token_url, oauthtoken, oauthsecrettoken, verifier, null);

            StartCoroutine(GetAccessTokens(ap));
        }
    }

    private IEnumerator GetAccessTokens(AuthParams _ap)
    {
        var www = new WWW(_ap.normalizedUrl, _ap.rawData, _ap.headers);
        yield return www;
        if (isNotError(www.error))
        {
            AuthParams ap = new AuthParams();
            // The user creation request is signed with the access token and secret parsed from
            // this response.
            ap.generateOAuthURL(consumer_key, consumer_secret, "POST", create_user_url, getOAuthToken(www.text), getOAuthSecretToken(www.text), null, null);
            
            StartCoroutine(CreateUser(ap));
        }
    }

    private IEnumerator CreateUser(AuthParams ap)
    {
        // The Content-Type is replaced only if the WWWForm headers already carry it; the body
        // stays the form data built in AuthParams.
        if (ap != null && ap.headers != null && ap.headers.ContainsKey("Content-Type"))
        {
            ap.headers["Content-Type"] = "application/json";
        }

        var www = new WWW(ap.normalizedUrl, ap.rawData, ap.headers);
        yield return www;
        if (isNotError(www.error))
        {
            try
            {
                // Any exception from parsing, checking or saving is logged, and StartFlurry still
                // runs with whatever authenticated state resulted.
                FillUser(www.text);
                authUser.CheckAuthentication();
                if (authUser.authenticated)
                {
                    authUser.WriteToPlayerPrefs();
                }
            }
            catch(Exception e)
            {
                Debug.Log("user creation failed! " + e);
            }
            StartFlurry(authUser.authenticated);
        }
    }
    
    private string getOAuthToken(string response)
    {
        // The "=" right after oauth_token keeps this pattern off oauth_token_secret:
        // "oauth_token=abc&oauth_token_secret=xyz" yields "abc" here and "xyz" from
        // getOAuthSecretToken.
        return getResponseKeyValue(response, "oauth_token=([^&]+)");
    }

    private string getOAuthSecretToken(string response)
    {
        return getResponseKeyValue(response, "oauth_token_secret=([^&]+)");
    }

    /// <summary>
    /// Returns capture group 1 of the first match, so the value runs up to the next '&amp;' or the
    /// end of the string, or "" when nothing matches.
    /// </summary>
    private string getResponseKeyValue(string response, string regex)
    {
        var pattern = new Regex(regex);
        Match match = pattern.Match(response);
        if (match.Success)
        {
            return match.Groups[1].Value;
        }
        return "";
    }

    private GroupCollection getOAuthTokenGroup(string response)
    {
        return getResponseKey(response, "oauth_token=([^&]+)");
    }

    private GroupCollection getOAuthSecretTokenGroup(string response)
    {
        return getResponseKey(response, "oauth_token_secret=([^&]+)");
    }

    /// <summary>
    /// Returns every group of the first match (group 0 is the whole "key=value" text, group 1 the
    /// value), or null when nothing matches.
    /// </summary>
    private GroupCollection getResponseKey(string response, string regex)
    {
        var pattern = new Regex(regex);
        Match match = pattern.Match(response);
        if (match.Success)
        {
            return match.Groups;
        }
        return null;
    }

    private string getOAuthVerifier(string response)
    {
        return getResponseKeyValue(response, "oauth_verifier=([^&]+)");
    }

    /// <summary>
    /// A non-empty error is logged and reported as a failed sign-in, and returning false stops the
    /// coroutine chain at that step.
    /// </summary>
    private bool isNotError(string wwwError)
    {
        if (!String.IsNullOrEmpty(wwwError))
        {
            Debug.Log("auth error: " + wwwError);
            StartFlurry(false);
            return false;
        }
        return true;
    }

    private void StartFlurry(bool authed)
    {
        // Each link in the lookup, a GameObject named FlurryManager, then its FlurryBehavior, then
        // its updater, may be missing; any gap only logs a message.
        var flurryManagerGameObject = GameObject.Find("FlurryManager");
        FlurryBehavior flurryBehavior = null;
        FlurryUpdater flurryUpdater = null;
        if (flurryManagerGameObject != null)
        {
            flurryBehavior = flurryManagerGameObject.GetComponent<FlurryBehavior>();
        }
        if (flurryBehavior != null)
        {
            flurryUpdater = flurryBehavior.updater;
        }
        if (flurryUpdater != null)
        {
            if (authed)
            {
                flurryUpdater.OnAuthCompleted(authUser.username, authUser.affiliateid);
            }
            else
            {
                // Failures report "0" for both username and affiliate id instead of the stored
                // user values.
                flurryUpdater.OnAuthCompleted("0", "0");
            }
        }
        else
        {
            Debug.Log("flurryupdater not found");
        }
    }

    /// <summary>
    /// Scans the text rather than parsing it as JSON: in {"username":"u1","password":"p1"} the text
    /// after "username": is "\"u1\",...", with quotes at 0 and 3, so Substring(1, 2) gives "u1". A
    /// value ends at its next quote.
    /// </summary>
    private void FillUser(string text)
    {
        if (String.IsNullOrEmpty(text))
        {
            return;
        }

        try
        {
            string jsonArrayString = text;
            string QUOTE = "\"";

            string usernameKey = "\"username\":";
            string username = null;


            string passwordKey = "\"password\":";
            string password = null;

            text = jsonArrayString;

            int start = text.IndexOf(usernameKey);

            if (start >= 0)
            {
                text = text.Substring(start + usernameKey.Length);

                start = text.IndexOf(QUOTE);

                if (start >= 0)
                {
                    int end = text.IndexOf(QUOTE, start + 1);
                    if (end >= 0)
                    {
                        username = text.Substring(start + 1, end - start - 1);
                    }
                }
            }

            // Resets to the full response because the username search cut text down to the part
            // after its key.
            text = jsonArrayString;

            start = text.IndexOf(passwordKey);
            if (start >= 0)
            {
                text = text.Substring(start + passwordKey.Length);

                start = text.IndexOf(QUOTE);

                if (start >= 0)
                {
                    int end = text.IndexOf(QUOTE, start + 1);
                    if (end >= 0)
                    {
                        password = text.Substring(start + 1, end - start - 1);
                    }
                }
            }

            // Both fields are assigned even when a key was not found, so a missing key leaves that
            // field null.
            authUser.username = username;
            authUser.password = password;
        } catch(Exception e)
        {
            Debug.Log("user parsing failed" + e);
        }

    }

    /// <summary>
    /// Holds the pieces of one signed request: the post body, the headers with the Authorization
    /// entry, and the URL to send to.
    /// </summary>
    private class AuthParams
    {
        public Hashtable headers;
        public string totalUrl = "";
        public string normalizedUrl = "";
        public string authorizationHeader = "";
        public byte[] rawData;

        public AuthParams()
        {
            // The body and headers come from a WWWForm, so every request built from an AuthParams
            // is a POST.
            var wwwForm = new WWWForm();
            wwwForm.AddField("", "");
            headers = wwwForm.headers;
            rawData = wwwForm.data;
        }

        public void generateOAuthURL(string consumer_key,
                                     string consumer_secret,
                                     string method, string url,
                                     string oauthtoken,
                                     string oauthsecrettoken,
                                     string verifier,
                                     string callback)
        {
            var oauth = new OAuth.OAuthBase();
            string nonce = "";
            string timeStamp = "";
            nonce = oauth.GenerateNonce();
            timeStamp = oauth.GenerateTimeStamp();
            string normalizedUrl;
            string normalizedRequestParameters;
            // GenerateSignature also returns, through its out parameters, the normalized URL and
            // the sorted parameter string used below.
            string signature = oauth.GenerateSignature(new Uri(url), consumer_key, consumer_secret, oauthtoken,
                                                       oauthsecrettoken, method, timeStamp, nonce, verifier, callback,
                                                       out normalizedUrl, out normalizedRequestParameters);

            signature = OAuth.OAuthBase.UrlEncode(signature);
            string authHeader = "OAuth, ";

            // Each name=value pair becomes name="value", for example "a=1&b=2" gives OAuth, a="1",
            // b="2", oauth_signature="sig". A field with no '=' makes Split('=')[1] throw.
            foreach (string field in normalizedRequestParameters.Split('&'))
            {
                string key = field.Split('=')[0];
                string value = field.Split('=')[1];
                authHeader += key + "=\"" + value + "\", ";
            }

            authHeader += "oauth_signature=\"" + signature + "\"";
            authorizationHeader = authHeader;
            this.normalizedUrl = normalizedUrl;
            // totalUrl puts everything in the query string; the requests here use normalizedUrl
            // plus the Authorization header instead.
            totalUrl = normalizedUrl + "?" + normalizedRequestParameters + "&oauth_signature=" + signature;
            // This writes into the headers table taken from the WWWForm, so the WWW requests send
            // this header.
            headers["Authorization"] = authorizationHeader;
        }
    }
}
