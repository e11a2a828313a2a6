/*
 * Downloads a URL with a timeout per try and a limited number of retries, and is meant to run as a
 * coroutine while callers poll IsDone, Success and Error. A try that finishes, even with an HTTP
 * error, ends the download; only timeouts move on to the next try.
 */
using System.Collections;
using UnityEngine;

public class WWWExtension
{
    private WWW _www;
    private string _url;
    private float _timeout;
    private int _tries;

    private float _currDownloadingTime;
    private int _currTry;

    public bool IsDone { get; private set; }
    public bool Success{ get; private set;}

    public string URL { get { return _www.url; } }
    public string Text { get { return _www.text; } }
   
    public WWWExtension(string url, float timeout = 3f, int tries = 5)
    {
        _url = url;
        _timeout = timeout;
        _tries = tries;
		_currDownloadingTime = float.MaxValue;
		_currTry = 0;
		
        IsDone = false;
        Success = false;
    }

    public IEnumerator Downloading()
    {
        Debug.Log("WWWExtension.Downloading");

        while(_currTry < _tries)
        {
            if (_www != null)
                _www.Dispose();
            _www = new WWW(_url);
            _currDownloadingTime = 0f;
            bool timedOut = false;

            while (!_www.isDone)
            {
                yield return new WaitForEndOfFrame();
                // Time is counted in frame deltas after each end-of-frame wait, so with the
                // defaults the download gives up after about 5 tries of 3 seconds each.
                _currDownloadingTime += Time.deltaTime;
                if (_currDownloadingTime > _timeout)
                {
                    timedOut = true;
                    Debug.Log("WWWExtension.Downloading timed out once");
                    break;
                }
            }
            
            Debug.Log("WWWExtension.Downloading try finished");
	        if (timedOut)
	        {
		        _currTry++;
	        }
	        else
	        {
                Debug.Log("WWWExtension.Downloading done");
		        IsDone = true;
		        Success = string.IsNullOrEmpty(_www.error);
		        yield break;
	        }
        }

        IsDone = true;
    }

    public string Error
    {
        get
        {
            // Gives NOT_DONE_YET while running, ALL_TRIES_TIMEOUT after every try timed out, and
            // otherwise the last request's own error.
            if(!IsDone)
                return "NOT_DONE_YET";
            else if(_currTry >= _tries)
                return "ALL_TRIES_TIMEOUT";
            else
                return _www.error;
        }
    }
}
