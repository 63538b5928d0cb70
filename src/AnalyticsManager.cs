/*
 * Holds analytics state and forwards game events to the game's own service and to the Kongregate
 * API. CommonFields is a JSON object cached in PlayerPrefs and merged from the common_fields
 * object in API responses. logCortexEvent sends events through Service as coroutines. The sale,
 * event and stat methods call the Kongregate API directly; when it is not initialized, the sale
 * and event methods log a warning and the stat methods do nothing.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using DorvaDex.Data;

[AddComponentMenu("Tyrant/Managers/Analytics Manager")]
public class AnalyticsManager : GameManager
{
	JSONObject _commonFields;
	public JSONObject	CommonFields
	{
		get {
			// Loaded lazily from PlayerPrefs on first read and kept in memory afterwards; returns
			// null until a value has been stored or assigned.
			if( _commonFields == null && PlayerPrefs.HasKey("common_fields") ) {
				_commonFields = new JSONObject(PlayerPrefs.GetString("common_fields"));
			}
			return _commonFields;
		}
		set {
			_commonFields = value;
			// Assigning null clears the in-memory value but leaves the stored copy, which the
			// getter will load again on the next read.
			if( _commonFields != null ) {
				PlayerPrefs.SetString("common_fields", _commonFields.ToString());
			}
		}
	}
		
	public override void Startup()
	{
		_status = TManagerStatus.Started;

		if (CommonFields == null) {
		}

	}
	
	public override void Shutdown()
	{
		_status = TManagerStatus.Shutdown;
	}

	public override void OnAPIResponse(JSONObject json)
	{		
		if (json.HasField("common_fields"))
		{
			// The first response's common_fields object is stored whole; later ones overwrite or
			// add individual keys.
			if (CommonFields == null) {
				CommonFields = json.GetField("common_fields");
			}
			else {

				foreach (string key in json.GetField("common_fields").keys)
				{
					JSONObject f = json.GetField("common_fields").GetField(key);
					// SetField changes the cached object only; PlayerPrefs keeps the copy from the
					// last assignment through the setter.
					CommonFields.SetField(key, f);
				}
			}
		}		
	}

	public void OnEndSession()
	{
	}


	void getAPIFields(WWWForm form)
	{
		KongregateAPI api = KongregateAPI.GetAPI();

		// Account fields are sent only for a signed-in, non-guest user, while kong_vars is added
		// whenever the API is ready.
		if (api != null && api.IsReady() && !api.Services.IsGuest())
		{
			form.AddField("kong_id", "" + api.Services.GetUserId());
			form.AddField("kong_token", api.Services.GetGameAuthToken());
			form.AddField("kong_name", api.Services.GetUsername());
		}

		if (api != null && api.IsReady()) {
			form.AddField("kong_vars", api.Analytics.GetAutoPropertiesJSON());
		}
	}

	public void logCortexEvent(string eventName, string subCategory, string item_id) {
		// Events are dropped without a warning when there is no service or no signed-in user ID.
		if (Service != null && !String.IsNullOrEmpty(Managers.Authentication.UserID)) {
			StartCoroutine(Service.LogEvent(eventName, subCategory, item_id));
		}
	}

	public void logCortexEvent(string eventName, Hashtable args) {
		if (Service != null && !String.IsNullOrEmpty(Managers.Authentication.UserID)) {
			StartCoroutine(Service.LogEvent(eventName, args));
		}
	}


	public void StartSale(string productID, int quantity) {
		if (KongregateAPI.GetAPI() != null) {
			Dictionary<string, object> props = new Dictionary<string, object>();
			props.Add("quantity", quantity);
			Debug.LogWarning("Start sale: " + quantity + " of " + productID);
			// The requested quantity travels in the properties, while the purchase call itself is
			// given a count of 1.
			KongregateAPI.GetAPI().Analytics.StartPurchase(productID, 1, props);
		}
		else {
			Debug.LogWarning("Kongregate API is not initialized. Could not start sale.");
		}
	}

	public void FinishSaleSuccess(string transactionID, string type, int hc, int sc, int sc2) {
		if (KongregateAPI.GetAPI() != null) {

			Dictionary<string, object> props = new Dictionary<string, object>();
			props.Add("type", type);
			props.Add("hard_currency_change", hc);
			props.Add("soft_currency_change", sc);
			props.Add("soft_currency_2_change", sc2);

			Debug.LogWarning("Finish sale: " + transactionID);
			KongregateAPI.GetAPI().Analytics.FinishPurchase("SUCCESS", transactionID, props);
		}
		else {
			Debug.LogWarning("Kongregate API is not initialized. Could not finish sale.");
		}
	}

	public void FinishSaleFailed(string transactionID) {
		if (KongregateAPI.GetAPI() != null) {

			Dictionary<string, object> props = new Dictionary<string, object>();

			Debug.LogWarning("Finish sale: " + transactionID);
			KongregateAPI.GetAPI().Analytics.FinishPurchase("FAIL", transactionID, props);
		}
		else {
			Debug.LogWarning("Kongregate API is not initialized. Could not finish sale.");
		}
	}

	public void FinishSaleWithResponse(bool success, VerifyPurchaseResponse response) {
		if (KongregateAPI.GetAPI() != null) {

			// Only successful purchases are reported; a failed one sends nothing.
			if (success)
			{
				Dictionary<string, object> props = new Dictionary<string, object>();
				props.Add("type", response.purchase_type);
				props.Add("hard_currency_change", response.hc);
				props.Add("soft_currency_change", response.sc);
				props.Add("soft_currency_2_change", response.sc2);

				Debug.LogWarning("Finish sale: success=" + success + " product=" + response.product_id);
				string s = success ? "SUCCESS" : "FAIL";
				KongregateAPI.GetAPI().Analytics.FinishPurchaseWithProductId(s, response.product_id, null, props);
			}
		}
		else {
			Debug.LogWarning("Kongregate API is not initialized. Could not finish sale.");
		}
	}
	

	protected void KAPI_SendEvent(string event_name, string key = "", string val = "")
	{	
		// Example: event_name Sale, key 4.99 and val USD send the one-entry parameters {4.99:
		// USD}; with the defaults, an empty key maps to an empty value.
		KAPI_SendEvent(event_name, new Dictionary<string,object>{{key,val}});
	}
	
	protected void KAPI_SendEvent(string event_name, Dictionary<string,object> event_params)
	{
		if (KongregateAPI.GetAPI() != null) {
			KongregateAPI.GetAPI().Analytics.AddEvent(event_name, event_params);
			Debug.Log("Sent event " + event_name + " with " + event_params.Count + " params");
		}
		else {
			Debug.LogWarning("Kongregate API is not initialized. Could not send event \"" + event_name + "\"");
		}
	}

	public void SendSimpleAdXEvent(string event_name, string numerical_value = "", string currency_code = "") {
	}


	public void SendFilteredAdXEvent(string event_name) {
	}

	public void SendPaymentEvent(string purchase_amount, string currency_code = "USD") {
		KAPI_SendEvent ("Sale", purchase_amount, currency_code);
	}

	public void SendBasicEvent(string event_name, Dictionary<string, object> args) {
		KAPI_SendEvent(event_name, args);
	}

	public void SendKongAPIStat(string statName, int statValue) {
		KongregateAPI api = KongregateAPI.GetAPI();
		
		// Stats are skipped silently unless the API exists and is ready.
		if (api != null && api.IsReady()) {
			api.Stats.Submit(statName, statValue);
		}
	}

	public void SendKongAPIStats(List<KeyValuePair<string, int>> stats) {
		KongregateAPI api = KongregateAPI.GetAPI();

		if (api != null && api.IsReady()) {
			foreach (KeyValuePair<string, int> stat in stats) {
				api.Stats.Submit(stat.Key, stat.Value);
			}
		}
	}
}
