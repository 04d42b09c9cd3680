/*
 * Fetches a URL in a coroutine run by the coroutine manager and passes the outcome to a callback.
 * The callback gets the response text on success, an empty string on error, or "TIME_OUT" if the
 * iterator's timeout fires first. The URL and handler reach the routine in a BaseRequestParameters
 * object stored on the iterator.
 */
using System;
using System.Collections;
using UnityEngine;
using Pelsatia;

namespace Pelsatia
{
    public class WebRequestHelper
    {
        public delegate void RequestHandler(string response);

        public void Request(string url, RequestHandler handler)
        {
            AppMonoManagerBase<CoroutineManager>.instance.AddCoroutine(
                null,
                new BaseRequestParameters(url, handler),
                0,
                RequestRoutine);
        }

        public IEnumerator RequestRoutine(CoroutineIterator iterator)
        {
            BaseRequestParameters parameters = iterator.parameter as BaseRequestParameters;
            
            Debug.Log("WWW: " + parameters.url);
            WWW www = new WWW(parameters.url);

            while (!www.isDone)
            {
                // On timeout the download is disposed, the handler gets "TIME_OUT" and the
                // iterator is asked to cancel. The routine then ends, so the later result branch
                // cannot call the handler a second time.
                if (iterator.CheckTimeout())
                {
                    Debug.LogWarning("Posse Request: " + parameters.url + " has timed out");
                    www.Dispose();
                    if (parameters.handler != null)
                    {
                        parameters.handler("TIME_OUT");
                    }
                    iterator.RequestCancel();
                    yield break;
                }
                yield return null;
            }
            yield return www;

            // The handler only runs here if the routine was not already completed, timed out or
            // cancelled.
            if (!iterator.completed && !iterator.CheckTimeout() && !iterator.CheckCancel())
            {
                if (www.error == null)
                {
                    if (parameters.handler != null)
                    {
                        parameters.handler(www.text);
                    }                    
                }
                else
                {
                    Debug.LogError("Posse request has error: " + www.error);
                    if (parameters.handler != null)
                    {
                        // Errors reach the handler as an empty string, not as the error text.
                        parameters.handler(System.String.Empty);
                    }
                }
            }
            www.Dispose();
        }

        public class BaseRequestParameters
        {
            public BaseRequestParameters(string _url, RequestHandler _handler)
            {
                handler = _handler;
                url = _url;
            }

            public RequestHandler handler { get; private set; }
            public string url { get; private set; }
        }
    }
}
