/*
 * Wraps a set of remote game services for Unity code: a caller names a service, and the proxy
 * looks up its URL and method, sends an HTTP request in a coroutine and reports the outcome
 * through success and failure callbacks. POST bodies and GET payloads carrying an entity are
 * encrypted before sending, and their responses are decrypted. All responses then pass through
 * CheckResultForErrors, which treats a negative integer code, bare or inside an ErrorEntity, as
 * failure. When a callback is null, defaultSuccess or defaultFailure logs the result instead.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using SkyVuEngine.SkyVuNetwork.Client;
using SkyVuEngine.SkyVuNetwork.Client.Entities;
using SkyVuEngine.SkyVuNetwork.Client.Managers;

using SkyVu.Common;

public class SkyVuNetworkProxy : MonoBehaviour, ISkyVuNetworkProxy
{
	/// <summary>
	/// Built in Awake from SERVICE_URL, so the base host is fixed when the component wakes.
	/// </summary>
	ServiceLookup _serviceLookup;
	/// <summary>
	/// Encrypts outgoing payloads and decrypts encrypted responses for every request this proxy
	/// sends.
	/// </summary>
	SkyVuEngine.Core.Crypto.StandardEncryption _standardEncryption = new SkyVuEngine.Core.Crypto.StandardEncryption();

	static SkyVuNetworkProxy _instance = null;
	string SERVICE_URL
	{
		get
		{
			// The dev host is used only in a debug build that is not forced to production. Release
			// builds always get the production host.
			return (Debug.isDebugBuild && !FortressGameManager.Instance.ForceSkyVuNetworkProduction) ? "https://dev.gamenet.example" : "https://sn.gamenet.example";
		}
	}

	/// <summary>
	/// Lazily creates a persistent GameObject. AddComponent runs Awake, which sets _instance and
	/// the lookup before the getter returns, and DontDestroyOnLoad keeps the proxy across scene
	/// loads.
	/// </summary>
	public static SkyVuNetworkProxy Instance
	{
		get
		{
			if (_instance == null)
			{
				GameObject instance = new GameObject("SkyVuNetworkProxy");
				_instance = instance.AddComponent<SkyVuNetworkProxy>();

				DontDestroyOnLoad(instance);
			}

			return _instance;
		}
	}

	public void Awake()
	{
		// Also covers a proxy placed in a scene, so Instance returns it rather than creating
		// another.
		_instance = this;
		_serviceLookup = new ServiceLookup(SERVICE_URL);
	}

	public T GetEntity<T>(string json) where T : BaseEntity, new()
	{
		return _serviceLookup.GetEntity<T>(json);
	}

	public List<T> GetEntities<T>(string json) where T : BaseEntity, new()
	{
		return _serviceLookup.GetEntities<T>(json);
	}

	/// <summary>
	/// Without an entity, only GET services can be called. A POST service fails at once, and no
	/// request is sent.
	/// </summary>
	public void CallService(SkyVu.Common.Enums.Services service, Action<string> successCallback, Action<string> failureCallback)
	{
		ServiceRequest serviceRequest = _serviceLookup.GetServiceUrl(service);

		if(serviceRequest.IsGetMethod)
		{
			StartCoroutine(_CallGetService(serviceRequest, successCallback, failureCallback));
		}
		else
		{
			if(failureCallback != null)
				failureCallback("All post methods require an entity.");
		}
	}

	public void CallService<T>(SkyVu.Common.Enums.Services service, T entity, Action<string> successCallback, Action<string> failureCallback) where T: BaseEntity
	{
		ServiceRequest serviceRequest = _serviceLookup.GetServiceUrl(service);

		if(serviceRequest.IsGetMethod)
		{
			// A null entity sends a plain GET. Otherwise the serialized entity is encrypted and
			// appended to the URI.
			if(entity == null)
			{
				StartCoroutine(_CallGetService(serviceRequest, successCallback, failureCallback));
			}
			else
			{
				StartCoroutine(_CallGetService(serviceRequest, entity.Serialize(), successCallback, failureCallback));
			}
		}
		else
		{
			StartCoroutine(_CallPostService(serviceRequest, entity.Serialize(), successCallback, failureCallback));
		}
	}

	IEnumerator _CallPostService(ServiceRequest serviceRequest, string json, Action<string> successCallback, Action<string> failureCallback)
	{
		string result = string.Empty;
		
		WWWForm form = new WWWForm();

		// The encrypted JSON goes in the "Data" form field, alongside a fixed "Version" field.
		json = _standardEncryption.Encrypt(json);
		form.AddField("Data", json);
		form.AddField("Version", "1");

		WWW www = new WWW(serviceRequest.URI, form);
		yield return www;
		if (www.error != null)
		{
			if (failureCallback != null)
			{
				failureCallback(www.error);
			}

			yield break;
		}
		else if (www.text.Length > 0 && www.error == null)
		{
			result = www.text;
			// A response that parses as an integer is a status code and is kept as sent. Anything
			// else, detected by the parse throwing, is stripped of quotes and backslashes and then
			// decrypted.
			try
			{
				int intResult = SkyVu.Common.Parsers.ParseInt(result).Value;
			}
			catch
			{
				result = result.Replace("\"", string.Empty);
				result = result.Replace("\\", string.Empty);

				result = _standardEncryption.Decrypt(result);
			}

			CheckResultForErrors(result, successCallback, failureCallback);
		}
		else if (www.error != null)
		{
			if (failureCallback != null)
			{
				failureCallback(www.error);
			}
			else
			{
				defaultFailure(www.error);
			}
		}
		else if (failureCallback != null)
		{
			failureCallback("Empty string returned");
		}
		else
		{
			defaultFailure("Empty string returned");
		}	
	}

	IEnumerator _CallGetService(ServiceRequest serviceRequest, Action<string> successCallback, Action<string> failureCallback)
	{
		string result = string.Empty;
		// This overload sends no payload, so its response is only stripped of quotes and
		// backslashes and is never decrypted.
		WWW www = new WWW(serviceRequest.URI);

		Debug.Log ("URI call: " + serviceRequest.URI);
		yield return www;
		if (www.error != null)
		{
			if (failureCallback != null)
			{
				failureCallback(www.error);
			}

			yield break;
		}
		else if (www.text.Length > 0 && www.error == null)
		{
			result = www.text;
			result = result.Replace("\"", string.Empty);
			result = result.Replace("\\", string.Empty);

			CheckResultForErrors(result, successCallback, failureCallback);
		}
		else if (www.error != null)
		{
			if (failureCallback != null)
			{
				failureCallback(www.error);
			}
			else
			{
				defaultFailure(www.error);
			}
		}
		else if (failureCallback != null)
		{
			failureCallback("Empty string returned");
		}
		else
		{
			defaultFailure("Empty string returned");
		}
	}

	IEnumerator _CallGetService(ServiceRequest serviceRequest, string json, Action<string> successCallback, Action<string> failureCallback)
	{
		string result = string.Empty;
		WWW www = null;
		string log = string.Empty;

		if (json == null) 
		{
			www = new WWW(serviceRequest.URI);
		} 
		else 
		{
			json = _standardEncryption.Encrypt(json);
			// Encrypted text may contain '+' and '/', which would break a URL path. For example,
			// "ab+c/d" is sent as "ab_c!d".
			json = json.Replace ("+", "_");
			json = json.Replace ("/", "!");
			www = new WWW(serviceRequest.URI + json);
			log = serviceRequest.URI + json;
		}

		yield return www;
		if (www.error != null)
		{
			Debug.LogWarning(www.error + " from " + log);

			if (failureCallback != null)
			{
				failureCallback(www.error);
			}

			yield break;
		}
		else if (www.error == null && www.text.Length > 0 && www.text != "null")
		{
			string tempResult = www.text.Replace("\"", string.Empty);
			tempResult = tempResult.Replace("\\", string.Empty);

			result = _standardEncryption.Decrypt (tempResult);

			CheckResultForErrors(result, successCallback, failureCallback);
		}
		else if (www.text == "null")
		{
			result = www.text;

			if(successCallback != null)
			{
				successCallback(result);
			}
			else
			{
				defaultSuccess(result);
			}
		}
		else if (www.error != null)
		{
			if (failureCallback != null)
			{
				failureCallback(www.error);
			}
			else
			{
				defaultFailure(www.error);
			}
		}
		else if (failureCallback != null)
		{
			failureCallback("Empty string returned");
		}
		else
		{
			defaultFailure("Empty string returned");
		}
	}

	/// <summary>
	/// For an integer result, "-3" goes to failure as "-3" and "5" goes to success as "5". For any
	/// other result, an ErrorEntity is tried: a populated entity with a negative ErrorCode fails
	/// with that code as text. Anything else succeeds with the raw result.
	/// </summary>
	private void CheckResultForErrors(string result, Action<string> successCallback, Action<string> failureCallback)
	{
		int errorCode;

		if(int.TryParse(result, out errorCode))
		{
			if(errorCode < 0)
			{
				if(failureCallback != null)
				{
					failureCallback(result);
				}
				else
				{
					defaultFailure(result);
				}
			}
			else
			{
				if(successCallback != null)
				{
					successCallback(result);
				}
				else
				{
					defaultSuccess(result);
				}
			}
		}
		else
		{
			ErrorEntity error = new ErrorEntity();

			if(error.Populate(result))
			{
				if(error.ErrorCode < 0)
				{
					if(failureCallback != null)
					{
						failureCallback(error.ErrorCode.ToString());
					}
					else
					{
						defaultFailure(error.ErrorCode.ToString());
					}
				}
				else
				{
					if(successCallback != null)
					{
						successCallback(result);
					}
					else
					{
						defaultSuccess(result);
					}
				}
			}
			else
			{
				if(successCallback != null)
				{
					successCallback(result);
				}
				else
				{
					defaultSuccess(result);
				}
			}
		}
	}

	/// <summary>
	/// Used only when no success callback was supplied, so it logs at error level to flag the
	/// unhandled result.
	/// </summary>
	private void defaultSuccess(string json)
	{
		Debug.LogError("No success callback defined for json string: " + json);
	}

	private void defaultFailure(string fail)
	{
		int errorCode;

		// A numeric failure such as "-3" is logged as its ErrorCodes enum name. Other text is
		// logged verbatim.
		if(int.TryParse(fail, out errorCode))
		{
			Debug.LogError(((SkyVu.Common.Enums.ErrorCodes)errorCode).ToString());
		}
		else
		{
			Debug.LogError("Default failure with message: " + fail);
		}
	}
}
