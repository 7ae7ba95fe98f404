/*
 * Fetches a redeemable code over HTTP and shares it through a static field and the static
 * OnCodeRetrieved callback. Awake reads a saved flag that picks one of two URLs, then fetches
 * unless a code from an earlier instance is already held, in which case it reports that code at
 * once. The coroutine parses the reply and invokes the callback only when it gets a well-formed
 * code. RefreshCode always starts a new fetch, and DeleteCode clears both the code and the saved
 * flag.
 */
using UnityEngine;
using System.Collections;
using System;


[AddComponentMenu("WelviTro/Components/Code Manager")]
public class CodeManager : MonoBehaviour {

    private const string k_usePostCodeKey = "PostCode";

    public string PreCodeURL = "http://www.coupons.example/coupons/?action=redeem&coupon=1";
    public string PostCodeURL = "http://www.coupons.example/coupons/?action=redeem&coupon=2";

    /// <summary>
    /// Static, so the code is shared by every instance and survives scene loads; null means nothing
    /// has been fetched yet.
    /// </summary>
    private static string ms_code = null;
    private bool m_usePostCode;

    public string Code
    {
        get { return ms_code; }
    }

    public bool IsCodeAvailable
    {
        get
        {
            return !string.IsNullOrEmpty(ms_code);
        }
    }

    public static Action<string> OnCodeRetrieved;


    private void Awake()
    {
        m_usePostCode = PlayerPrefs.GetInt(k_usePostCodeKey, 0) == 1;
        GetCode();
    }

    public void RefreshCode(bool usePost)
    {
        // Only a true argument switches to the second URL and saves that choice; false keeps the
        // current URL but still refetches.
        if (usePost)
        {
            m_usePostCode = usePost;
            PlayerPrefs.SetInt(k_usePostCodeKey, usePost ? 1 : 0);
            ms_code = null;
        }

        GetCode(true);
    }

    public void DeleteCode()
    {
       
        Debug.Log("Coupon code delected");
        ms_code = null;
        m_usePostCode = false;
        PlayerPrefs.SetInt(k_usePostCodeKey, 0);

    }

    private void GetCode(bool refresh = false)
    {
        if (refresh || string.IsNullOrEmpty(ms_code))
            StartCoroutine(GetCodeFromServer());
        else
        {
            if(OnCodeRetrieved != null)
                OnCodeRetrieved(ms_code);
        }
    }

    private IEnumerator GetCodeFromServer()
    {
        Debug.Log("Loading Code");

        WWW codeRequest = new WWW(m_usePostCode ? PostCodeURL : PreCodeURL);

        yield return codeRequest;

        if (codeRequest.error != null)
        {
            Debug.Log("There was an error getting the code: " + codeRequest.error);
        }
        else
        {
            string retrieved = codeRequest.text;

            if (string.IsNullOrEmpty(retrieved) || retrieved.LastIndexOf("Redeemed:") == -1 || retrieved.LastIndexOf("Redeemed:") + 9 > retrieved.Length)
            {
                Debug.Log("Badly formatted code");
            }
            else
            {
                Debug.Log("Code text retrieved: " + retrieved);

                // Takes at most nine characters after the last "Redeemed:" marker, then trims
                // them, so a reply ending "Redeemed: AB12CD" yields "AB12CD".
                retrieved = retrieved.Substring(retrieved.LastIndexOf("Redeemed:") + 9, Math.Min(9, retrieved.Length - retrieved.LastIndexOf("Redeemed:") - 9));
                retrieved = retrieved.Trim();

                Debug.Log("Code retrieved: " + retrieved);
                ms_code = retrieved;
                if(OnCodeRetrieved != null)
                    OnCodeRetrieved(ms_code);
            }
        }
    }


}
