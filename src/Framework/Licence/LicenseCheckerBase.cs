using System;
using System.Collections;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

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
		var check = Post(WebserverCheckURL, form);
		yield return new WaitUntil(() => check.IsCompleted);

		JObject answer = null;
		try
		{
			answer = JObject.Parse(check.Result);
		}
		catch (Exception e)
		{
			Debug.LogWarning("Licence check failed: " + e.GetBaseException().Message);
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

		var confirm = Post(WebserverConfirmURL, form);
		yield return new WaitUntil(() => confirm.IsCompleted);
		onDone(new LicenseCheckMessage { IsError = false, Message = global::Language.Get("license-updated") }, response);
	}

	private static async Task<string> Post(string url, Dictionary<string, string> form)
	{
		using (var client = new HttpClient())
		using (var answer = await client.PostAsync(url, new FormUrlEncodedContent(form)))
		{
			return await answer.Content.ReadAsStringAsync();
		}
	}
}
