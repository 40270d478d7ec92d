using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class RemoteManager : MonoBehaviour
{
	public string url;
	private Dictionary<string, string> _header;

	public RemoteManager()
	{
	}

	public void Awake()
	{
		_header = new Dictionary<string, string>();
	}

	public void AddHeader(string name, string value)
	{
		// Dictionary.Add throws on a repeated name, and the dictionary exists only after Awake has
		// run.
		_header.Add(name, value);
	}

	public void ClearHeaders()
	{
		_header.Clear();
	}

	private IEnumerator sendRequest(IRequest request)
	{
		byte[] postData = request.parsePostData();

		WWW caller = null;

		if (postData != null)
		{
			caller = new WWW(url + request.prepareURL(), postData, _header);
		}
		else
		{
			caller = new WWW(url + request.prepareURL());
		}

		yield return caller;

		if (caller.error != null)
		{
			request.parseResponse(null, caller.error);
		}
		else
		{
			request.parseResponse(caller.bytes, null);
		}

		gameObject.SendMessage("OnRemoteComplete", null, SendMessageOptions.DontRequireReceiver);
	}

	public void Call(IRequest request)
	{
		StartCoroutine(sendRequest(request));
	}
}
