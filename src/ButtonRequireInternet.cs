/*
 * Each click checks connectivity with an HTTP HEAD request to ping_uri, then invokes onFailure on
 * a network error or onSuccess otherwise; DEBUG_SUCCESS forces success. A new click aborts any
 * request in flight and restarts the check.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.Networking;
using System.Collections;

[RequireComponent(typeof(Button))]
public class ButtonRequireInternet : MonoBehaviour
{
    public bool DEBUG_SUCCESS = false;
    public UnityEvent onFailure;
    public UnityEvent onSuccess;
    private Button button;
    private UnityWebRequest req;
    public string  ping_uri = "http://www.google.com/";
    
    private void Awake()
    {
        button = GetComponent<Button>();
        button.onClick.AddListener(Invoked);
    }

    private void Invoked()
    {
        StopAllCoroutines();
        if(req != null)
        {
            req.Abort();
            req = null;
        }
        StartCoroutine(CoInvokeRequiredInternet());
    }
    private IEnumerator CoInvokeRequiredInternet()
    {
        req = UnityWebRequest.Head(ping_uri);
        yield return req.SendWebRequest();
        // Only network errors count, so an HTTP error status still leads to success.
        bool err = req.isNetworkError;
        if (err && !DEBUG_SUCCESS)
        {
            onFailure.Invoke();
        }            
        else            
            onSuccess.Invoke();
    }
}
