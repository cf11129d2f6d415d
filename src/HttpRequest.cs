/*
 * Sends HTTP requests to the configured game server with a JSON payload in the query string, and
 * delivers each response body on Unity's main thread. Send builds the URL and _Send starts an
 * asynchronous request that uses a shared cookie container and a timeout. OnFinishWebRequest reads
 * the body on a pool thread, resends the request when the body is "lock", and otherwise queues the
 * result. Update drains that queue, calling the per-request callback first and then the handlers
 * registered for the request's path in ascending priority. Awake must run before any other call,
 * because it creates the queue, the cookie store and the handler table.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Text;
using System.Threading;
using UnityEngine;


public class HttpRequest : Singleton<HttpRequest> 
{
	/// <summary>
	/// Ten seconds in milliseconds, used both as the request timeout and as the wait before an
	/// asynchronous request is aborted.
	/// </summary>
	static int ms_timeout = 10 * 1000;
	
	/// <summary>
	/// Carries one request from _Send through the pool-thread completion to Update; responseData is
	/// filled just before the context is queued.
	/// </summary>
	public class HttpRequestContext 
	{
		public HttpWebRequest request;
		public ResponseCallback responseCallback;
		public string responseData;
		
		public HttpRequestContext(HttpWebRequest request, ResponseCallback responseCallback)
		{
			this.request = request;
			this.responseCallback = responseCallback;
		}
	}

	public delegate void ResponseCallback(string responseData);

    /// <summary>
    /// Handlers keyed by URL path without the query string; each list is re-sorted on every change
    /// so that lower priority values run first.
    /// </summary>
    private Dictionary<string, List<OrderedResponseCallback>> path2Listeners;
	private string 				hostURL;
	private CookieContainer 	cookieContainer;
	/// <summary>
	/// Completion callbacks fill this on pool threads and Update drains it on the main thread, so
	/// every Enqueue and Dequeue takes a lock on it.
	/// </summary>
	private Queue<HttpRequestContext> responseDataQueue;
	
	public void Awake()
	{
        hostURL = Dev.instance.GAME_SERVER_HOST;
        Debug.Log("HttpRequest.Awake() host url: " + hostURL);
		
		cookieContainer = new CookieContainer();
		responseDataQueue = new Queue<HttpRequestContext>();
        path2Listeners = new Dictionary<string, List<OrderedResponseCallback>>();
	}

    private class OrderedResponseCallback : IComparable
    {
        public ResponseCallback responseHandler;
        public string path;
        public int priority;
        public int CompareTo(object b)
        {
            // Sorts in ascending priority, so handlers with priorities 5, -2 and 0 are called in
            // the order -2, 0, 5; List.Sort is not stable, so equal priorities have no fixed
            // order.
            return priority - (b as OrderedResponseCallback).priority;
        }
    }

    /// <summary>
    /// Registering the same delegate again for a path only changes its priority and re-sorts, so
    /// this method never holds a listener twice for one path.
    /// </summary>
    public void AddResponseHandler(string path, ResponseCallback listener, int priority)
    {
        try
        {
            if (!path2Listeners.ContainsKey(path))
            {
                path2Listeners.Add(path, new List<OrderedResponseCallback>());
            }

            List<OrderedResponseCallback> hubs = path2Listeners[path];
            for (int i = 0, cnt = hubs.Count; i < cnt; ++i)
            {
                OrderedResponseCallback hub = hubs[i];

                if (hub.responseHandler == listener)
                {
                    hub.priority = priority;
                    hubs.Sort();
                    return;
                }
            }

            OrderedResponseCallback h = new OrderedResponseCallback();
            h.responseHandler = listener;
            h.path = path;
            h.priority = priority;

            hubs.Add(h);
            hubs.Sort();
        }
        catch (Exception e)
        {
            UnityEngine.Debug.LogException(e);
        }
    }

    /// <summary>
    /// Removes every entry for the delegate on this path, and drops the path key once its list is
    /// empty so Update skips it.
    /// </summary>
    public void RemoveResponseHandler(string path, ResponseCallback listener)
    {
        if (!path2Listeners.ContainsKey(path))
        {
            return;
        }

        List<OrderedResponseCallback> hubs = path2Listeners[path];
        for (int i = hubs.Count - 1; i > -1; --i)
        {
            OrderedResponseCallback hub = hubs[i];

            if (hub.responseHandler == listener)
            {
                hubs.RemoveAt(i);
            }
        }

        if (hubs.Count > 0)
        {
            path2Listeners[path].Sort();
        }
        else
        {
            path2Listeners.Remove(path);
        }
    }
    /// <summary>
    /// Runs on the main thread once per frame and handles every queued response, so callbacks never
    /// run on the pool thread that read the body.
    /// </summary>
    private void Update()
	{
		while (responseDataQueue.Count > 0) 
		{
			HttpRequestContext context;
			lock (responseDataQueue)
			{
				context = responseDataQueue.Dequeue();
			}
			
			if ( context != null )
			{
                if (context.responseCallback != null)
                {
                    context.responseCallback(context.responseData);
                }

                // AbsolutePath leaves out the query string, so a request to /match?packet=...
                // reaches the handlers registered for /match.
                var key = context.request.RequestUri.AbsolutePath;
                if (path2Listeners.ContainsKey(key))
                {
                    List<OrderedResponseCallback> callbacks = path2Listeners[key];
                    for (int i = 0, cnt = callbacks.Count; i < cnt; ++i )
                    {
                        OrderedResponseCallback cb = callbacks[i];
                        if (cb != null && cb.responseHandler != null)
                            cb.responseHandler(context.responseData);
                    }
                }
            }
		}
	}
	
	
	/// <summary>
	/// The JSON goes into the query string escaped. An empty payload appends "{}" instead of a
	/// packet parameter.
	/// </summary>
	public void Send(string uri, string method, ResponseCallback callback, string jsonData)
	{
		_Send(uri + PacketArrayToPacketString(jsonData), method, callback);
	}
	
    private void _Send(string uri, string method, ResponseCallback responseCallback)
	{
		try
		{
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(this.hostURL + uri);

            if (null == request)
			{
				Debug.Log("in HttpRequest.Send(): request == null");
				return;
			}
			
			// All requests share one cookie container, so cookies set by one response go out with
			// later requests.
			request.CookieContainer = cookieContainer;
			request.Method = method;
			// A null proxy makes the request connect directly, without proxy lookup.
			request.Proxy = null;
			request.Timeout = ms_timeout;
			IAsyncResult result = request.BeginGetResponse(new AsyncCallback(OnFinishWebRequest), new HttpRequestContext(request, responseCallback));
			// Timeout does not apply to an asynchronous request, so it is aborted when the time is up.
			ThreadPool.RegisterWaitForSingleObject(result.AsyncWaitHandle, delegate(object state, bool timedOut) { if (timedOut) request.Abort(); }, null, ms_timeout, true);
			
			Debug.Log("BeginGetResponse: " + hostURL + uri);
            
        }
        catch (Exception e)
        {
            Debug.Log(e);
		}
			
	}
	
	/// <summary>
	/// Uri.EscapeDataString percent-encodes the JSON's braces, quotes and colons, so the whole
	/// payload travels as a single query value.
	/// </summary>
	private string PacketArrayToPacketString(string jsonData)
	{
		if (null != jsonData && jsonData.Length > 0) {
			return string.Format("?packet={0}", Uri.EscapeDataString(jsonData));
		}
		return "{}";
	}

	/// <summary>
	/// Runs on a thread-pool thread when the response arrives or the request is aborted; it either
	/// resends the request or queues the context for Update.
	/// </summary>
	private void OnFinishWebRequest(IAsyncResult result)
	{
		HttpRequestContext context = result.AsyncState as HttpRequestContext;
		HttpWebResponse response = null;
		try 
		{
			response = context.request.EndGetResponse(result) as HttpWebResponse;
			Stream responseStream = response.GetResponseStream();
			
			byte[] buffer = new byte[1000000];
			int pos = 0;
			while ( true )
			{
				// Reads until Read returns 0. Once pos reaches 1,000,000 the requested count is 0,
				// Read returns 0 and the loop ends, so at most 1,000,000 bytes are decoded.
				int size = responseStream.Read(buffer, pos, 1000000-pos);
				pos = pos + size;
				if ( size == 0 )
				{
					break;
				}
			}
			
			string data = System.Text.Encoding.UTF8.GetString(buffer, 0, pos);
			response.Close();
			
			// A body of "lock" means the server is busy, so the same request is sent again with no
			// delay or retry limit, its query string as it was.
			if ( data.Equals("lock") )
			{
				string retryUrl = context.request.RequestUri.OriginalString;
				// OriginalString begins with hostURL because _Send built it as hostURL + uri, so
				// cutting off that many characters gives back the uri with its query, and _Send
				// prefixes the host again.
				retryUrl = retryUrl.Substring(this.hostURL.Length);
				_Send(retryUrl, context.request.Method, context.responseCallback);
				return;
			}
			context.responseData = data;
			
			lock (responseDataQueue)
			{
				responseDataQueue.Enqueue(context);
			}
		}
		catch (Exception e)
		{
			if (response != null)
				response.Close();
			Debug.LogException(e);
			// A failed request still answers its callbacks, with an empty packet, which they take
			// as unsuccessful.
			context.responseData = "{}";
			lock (responseDataQueue)
			{
				responseDataQueue.Enqueue(context);
			}
		}
	}
}
