using System;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// Checks licences with the licence server; subclasses give the server's addresses, what it is
/// told about the app, and where a confirmed licence is kept.
/// </summary>
public abstract class LicenseCheckerBase : ILicenseChecker
{
	public abstract string WebserverCheckURL { get; }
	public abstract string WebserverConfirmURL { get; }
	public abstract string LanguageZone { get; }
	public abstract int VersionAsInt { get; }
	public abstract string VersionAsString { get; }

	public abstract string GetVersionAsString(int version);

	/// <summary>
	/// Keeps a licence that the server confirmed; false when it could not be saved.
	/// </summary>
	protected abstract bool UpdateUserData(string id, string key, LicenseCheckResponse response);

	public IEnumerator CheckLicenseWithServer(string id, string key, Action<LicenseCheckMessage, LicenseCheckResponse> onDone)
	{
		var form = new Dictionary<string, string>
		{
			["id"] = id,
			["key"] = key,
			["zone"] = LanguageZone,
			["version"] = VersionAsInt.ToString(),
		};

		JObject answer = null;
		using (var check = UnityWebRequest.Post(WebserverCheckURL, form))
		{
			yield return check.SendWebRequest();
			try
			{
				if (check.result == UnityWebRequest.Result.Success)
					answer = JObject.Parse(check.downloadHandler.text);
				else
					Debug.LogWarning("Licence check failed: " + check.error);
			}
			catch (JsonException e)
			{
				Debug.LogWarning("Licence check failed: " + e.Message);
			}
		}

		if (answer == null)
		{
			onDone(new LicenseCheckMessage { IsError = true, Message = global::Language.Get("key-checker/no-connection") }, null);
			yield break;
		}

		// The server answers either with a message (a refused licence) or with the licence's features.
		if (answer["Message"] != null)
		{
			onDone(answer.ToObject<LicenseCheckMessage>(), null);
			yield break;
		}

		var response = answer.ToObject<LicenseCheckResponse>(JsonSerializer.Create(new JsonSerializerSettings { Converters = { new Newtonsoft.Json.Converters.StringEnumConverter() } }));
		if (!UpdateUserData(id, key, response))
		{
			onDone(new LicenseCheckMessage { IsError = true, Message = global::Language.Get("key-checker/save-failed") }, null);
			yield break;
		}

		using (var confirm = UnityWebRequest.Post(WebserverConfirmURL, form))
			yield return confirm.SendWebRequest();
		onDone(new LicenseCheckMessage { IsError = false, Message = global::Language.Get("license-updated") }, response);
	}
}
